// Stand-in for the Realistic Car Controller asset's waypoint path: its child nodes, in order.
using System.Collections.Generic;
using UnityEngine;

public class RCCAIWaypointsContainer : MonoBehaviour
{
	public List<Transform> waypoints = new List<Transform>();

	void Awake()
	{
		waypoints.Clear();
		for (int i = 0; i < transform.childCount; i++) waypoints.Add(transform.GetChild(i));
	}
}
