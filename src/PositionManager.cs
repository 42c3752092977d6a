/*
 * Ranks the cars of a race. FixedUpdate keeps the shared cars list ordered by waypoint progress,
 * making at most one neighbour swap per tick. It writes the resulting order into the
 * Communicator's finishList, from which the player's place is read as a fraction or an ordinal. A
 * second record, carRaceData with its carId-to-slot map currentCarToRank, is re-sorted whenever
 * SetCarRaceProgress feeds it a car's lap, point and distance, and that method also marks cars
 * finished. InitPositionManager must run first, since FixedUpdate does nothing until it has.
 */
using System.Collections.Generic;
using UnityEngine;

public class PositionManager : MonoBehaviour
{
    public List<GameObject> cars = new List<GameObject>();
    public List<Vector3> waypoints = new List<Vector3>();
    Communicator stats;

    GameObject temp;
    /// <summary>
    /// Position of the neighbour comparison in FixedUpdate, kept between ticks.
    /// </summary>
    int i;
    private string cacheString;
    /// <summary>
    /// Maps a car id to its current slot in carRaceData, so car ids must run from 0 to the car
    /// count minus one.
    /// </summary>
    public int[] currentCarToRank;

    public CarLapInfo[] carRaceData;

    public Transform pathNodeArray;
    public RCCAIWaypointsContainer path;
    Vector3 segment;
    Vector3 fromBack;
    Vector3 fromCurrent;
    Vector3 reverseSegment;
    Vector3 backSegment;
    public bool isInitialized;

    void Start () {
        stats = Communicator.GetInstance();
    }

    public void InitPositionManager(List<GameObject> cars)
    {
        // isInitialized stays false while the lists are rebuilt. this.cars is the caller's own
        // list, so the swaps in FixedUpdate reorder it for the caller too.
        isInitialized = false;
        this.cars = cars;
        path = (RCCAIWaypointsContainer)FindObjectOfType(typeof(RCCAIWaypointsContainer));
        pathNodeArray = path.transform;
        InitWaypoints();
        InitCarLapInfo();
        InitCarRank();
        isInitialized = true;

    }

    void InitWaypoints()
    {
        waypoints.Clear();
        for (int i = 0; i < pathNodeArray.childCount; i++)
        {
            waypoints.Add(pathNodeArray.GetChild(i).position);
        }
    }

    void InitCarLapInfo()
    {
        carRaceData = new CarLapInfo[cars.Count];
        currentCarToRank = new int[cars.Count];
        for (int i = 0; i < cars.Count; i++)
        {
            carRaceData[i] = new CarLapInfo();
        }
    }

    void InitCarRank()
    {
        for (int i = 0; i < cars.Count; i++)
        {
            carRaceData[i].carId = i;
            carRaceData[i].index = i;
            carRaceData[i].alreadyRecordTimeLap = -1;
            currentCarToRank[i] = i;
        }
    }

    public void SetCarRaceProgress(int carId, int currentLap, int currentPoint, float distance, string carTag)
    {
        // Looks up the car's slot and updates it, re-sorts all slots by CarLapInfo's own ordering,
        // then rebuilds the id-to-slot map and each slot's index. alreadyRecordTimeLap keeps the
        // highest lap passed in.
        int carIndex = currentCarToRank[carId];
        carRaceData[carIndex].distance = distance;
        carRaceData[carIndex].tag = carTag;
        carRaceData[carIndex].currentLap = currentLap;
        carRaceData[carIndex].currentPoint = currentPoint;
        carRaceData[carIndex].alreadyRecordTimeLap = carRaceData[carIndex].alreadyRecordTimeLap < currentLap ? currentLap : carRaceData[carIndex].alreadyRecordTimeLap;
        System.Array.Sort(carRaceData, 0, cars.Count);
        for (int i = 0; i < cars.Count; i++)
        {
            currentCarToRank[carRaceData[i].carId] = i;
            carRaceData[i].index = i;
        }

        // From the final lap on (lap 3 of 3 gives 3 > 2), the car is marked finished and its
        // distance is cut by 100 per slot below the end, so slot 1 of 4 loses 300.
        if (currentLap > stats.totalLaps - 1)
        {
            carIndex = currentCarToRank[carId];
            // FixedUpdate reorders cars, so the finished car is found by its id, not its slot.
            cars.Find(car => car.GetComponent<AICarController>().carID == carId).GetComponent<AICarController>().isRaceFinish = true;
            carRaceData[carIndex].distance = distance - ((cars.Count - carIndex) * 100);
        }
    }

    void CalculateCarDistance(AICarController car)
    {
        int current = car.currentWaypoint;
        int back = car.GetBackWayPoints();
        // If dot products with the segment show the car behind the back node or past the current
        // node, the segment steps back one node, wrapping from 0 to the last.
        segment = waypoints[current] - waypoints[back];
        fromBack = (car.transform.position - waypoints[back]);
        fromCurrent = car.transform.position - waypoints[current];
        reverseSegment = -segment;
        if (Vector3.Dot(segment, fromBack) <= 0 || Vector3.Dot(fromCurrent, reverseSegment) <= 0)
        {
            if (back <= 0)
            {
                back = waypoints.Count;
            }
            back--;
        }
        // now is the node after back, wrapping to 0.
        int now = back + 1 > waypoints.Count - 1 ? 0 : back + 1;
        backSegment = waypoints[back] - waypoints[now];
        // Distance still to go before node now along the segment. With back at (0,0,0), now at
        // (10,0,0) and the car at (4,0,0), the result is 60 / 10 = 6.
        float distanceAlongSegment = Vector3.Dot(backSegment, (car.transform.position - waypoints[now])) / backSegment.magnitude;
        if (!car.isRaceFinish)
        {
            // Node 0 is reported as the node count, so the closing leg ranks after the last node
            // rather than before the first.
            if (now == 0)
            {
                now = waypoints.Count;
            }
            SetCarRaceProgress(car.carID, car.lap, now, distanceAlongSegment, car.tag);
        }
        // Sends the slot of car id 0 plus one, over the car count (for example 2/6), to
        // SetPosition handlers on this object.
        SendMessage("SetPosition", (currentCarToRank[0] + 1).ToString() + "/" + cars.Count);
    }
    
    void FixedUpdate()
    {
        if (!isInitialized)
        {
            return;
        }
        stats.currentPositionRunTime = GetPlayerPositionNow();
        // The progress score is currentWaypoint plus lap times node count. With 50 nodes, lap 1
        // node 30 scores 80 and lap 2 node 5 scores 105, so the first car moves back. After a
        // swap, i steps back to recheck the new order; otherwise it moves on and wraps to 0 after
        // the last pair, so over many ticks the list settles with the leading car first.
        if (cars[i].GetComponent<AICarController>().currentWaypoint + cars[i].GetComponent<AICarController>().lap * cars[i].GetComponent<AICarController>().pathNodeArray.childCount < cars[i+1].GetComponent<AICarController>().currentWaypoint + cars[i+1].GetComponent<AICarController>().lap * cars[i+1].GetComponent<AICarController>().pathNodeArray.childCount)
        {
            temp = cars[i].gameObject;
            cars[i] = cars[i+1];
            cars[i+1] = temp;
            if (i != 0)
                i--;
        }
        else
        {
            if (i < cars.Count - 2)
                i++;
            else
                i = 0;
        }
    }

    public string GetPlayerPositionNow()
    {
        string toReturn = string.Empty;
        for (int i = 0; i < cars.Count; i++)
        {
            // finishList gets the tag Player for the player car and the object name for any other
            // car, in current list order; it holds 8 entries.
            if (cars[i].tag == "Player")
            {
                stats.finishList[i] = cars[i].tag;
                toReturn = (i + 1).ToString() + "/" + cars.Count.ToString();
            }
            else
            {
                stats.finishList[i] = cars[i].name;
            }
        }
        return toReturn;
    }

    public string GetPlayerPosition()
    {
        // Turns the player's finishList slot into an ordinal and stores the 1-based place. An
        // empty string comes back when no slot holds Player.
        for (int i = 0; i < stats.finishList.Length; i++)
        {
            if (stats.finishList[i] == "Player")
            {
                if(i == 0)
                {
                    stats.currentPositionInList = 1;
                    return "1st";
                }
                else if (i == 1)
                {
                    stats.currentPositionInList = 2;
                    return "2nd";
                }
                else if (i == 2)
                {
                    stats.currentPositionInList = 3;
                    return "3rd";
                }
                else if (i == 3)
                {
                    stats.currentPositionInList = 4;
                    return "4th";
                }
                else if (i == 4)
                {
                    stats.currentPositionInList = 5;
                    return "5th";
                }
                else if (i == 5)
                {
                    stats.currentPositionInList = 6;
                    return "6th";
                }
                else if (i == 6)
                {
                    stats.currentPositionInList = 7;
                    return "7th";
                }
                else if (i == 7)
                {
                    stats.currentPositionInList = 8;
                    return "8th";
                }
            }
        }
        return string.Empty;
    }
}
