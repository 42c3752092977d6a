/*
 * A single shared race-state object, created on the first GetInstance and reused after that.
 * DestroyInstance only drops the static reference, so the next GetInstance builds a fresh object
 * while holders of the old one keep it.
 */
using UnityEngine;

/// <summary>
/// Communicator class
/// </summary>
[System.Serializable]
public class Communicator
{
    public static Communicator instance;
    public int controlSettings;
    public int selectedVehicleId;
    public int gameState;
    public float startTime;
    public float timeTaken;
    public int selectedCarID;
    public int currentPositionInList;
    public string currentPositionRunTime;
    /// <summary>
    /// Eight slots, filled in race order by PositionManager.
    /// </summary>
    public string[] finishList = {string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty };
    public int allPlayerPositionInList;
    public int currentLap = 1;
    public int totalLaps = 1;
    /// <summary>
    /// Initializes a new instance of the <see cref="Communicator" />
    /// class.
    /// </summary>
    private Communicator()
    {
    }

    public static Communicator GetInstance()
    {
        if (instance == null)
            instance = new Communicator();
        return instance;
    }
    public void DestroyInstance()
    {
        instance = null;
    }
}
