using System;

/// <summary>
/// One car's race progress as PositionManager records it. Sorting puts more laps first, then the
/// further waypoint, then the smaller distance to the next node.
/// </summary>
public class CarLapInfo : IComparable<CarLapInfo>
{
	public int carId;
	public int index;
	public string tag;
	public int currentLap;
	public int currentPoint;
	public float distance;
	public int alreadyRecordTimeLap;

	public int CompareTo(CarLapInfo other)
	{
		if (currentLap != other.currentLap)
			return other.currentLap.CompareTo(currentLap);
		if (currentPoint != other.currentPoint)
			return other.currentPoint.CompareTo(currentPoint);
		return distance.CompareTo(other.distance);
	}
}
