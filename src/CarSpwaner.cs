/*
 * Rebuilds the race field. It destroys any cars from a previous run, then creates one car per
 * prefab, either at the spawn points tied to the selected level's track or, in the garage variant,
 * at fixed children of carsSpwanPoint. A track is matched when its id appears as a whole number in
 * an object's name. Each new car is grounded and made kinematic two seconds later. The same list
 * object is then handed to carChange and positionManager, so those components see later changes to
 * it.
 */
using System.Collections;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using UnityEngine;

public class CarSpwaner : MonoBehaviour
{
    public List<GameObject> cars = new List<GameObject>();
    public GameObject[] prefabs;
    public RCCAIWaypointsContainer Waypoints;
    public SpwanPoints points;
    public ArrayList levelData;
    public RCCCarChange carChange;
    public PositionManager positionManager;
    public int selectedLevel;
    public RCCCarChange carHandler;
    public GameObject carsPrefabs;
    public GameObject carsSpwanPoint;
    public RCCCarCamera carCamera;

    private void OnEnable()
    {
        // A new list is built on each enable; selectedLevel indexes it, so 0 is the first level.
        levelData = DataProvider.GetLevelData();
        carCamera = (RCCCarCamera)FindObjectOfType(typeof(RCCCarCamera));
    }

    public void DestoryOld()
    {
        if (cars.Count > 0)
        {
            foreach (GameObject car in cars)
            {
                Destroy(car);
            }
            cars.Clear();
        }
    }

    public void DestoryOldCreatNew(int s)
    {
        selectedLevel = s;
        if (cars.Count > 0)
        {
            foreach (GameObject car in cars)
            {
                Destroy(car);
            }
            cars.Clear();
        }
        if (points == null)
        {
            points = FindObjectOfType<SpwanPoints>();
        }

		// Every waypoint and spawn object is turned off, then those whose names hold the track id
		// are turned back on. If several spawn objects match, the last one is used; if none match,
		// spwanPointCurrent stays null.
		for (int j = 0; j < points.wayPoints.Length; j++)
		{
			GameObject obj = points.wayPoints[j];
			obj.SetActive(false);
			// The name must hold the whole track id, so track id 1 does not match names holding 10 or 11.
			if (Regex.IsMatch(obj.name, "(?<!\\d)" + ((BaseLevel.LevelData)levelData[selectedLevel]).trackId + "(?!\\d)"))
			{
				obj.SetActive(true);
			}
        }

        GameObject spwanPointCurrent = null;

		for (int j = 0; j < points.spwanPoints.Length; j++)
		{
			GameObject obj = points.spwanPoints[j];
			obj.SetActive(false);
			if (Regex.IsMatch(obj.name, "(?<!\\d)" + ((BaseLevel.LevelData)levelData[selectedLevel]).trackId + "(?!\\d)"))
			{
				obj.SetActive(true);
                spwanPointCurrent = obj;
			}
        }


        if (carCamera.playerCar != null)
        {
            carCamera.InstantUpdateHeight();
        }

        foreach (GameObject obj in prefabs)
        {
            // Spawn child i is chosen when i+1 appears in the prefab name, and the first match
            // wins. A name holding 3 takes child 2, while a name holding 12 already matches child
            // 0 through its 1.
            Vector3 respawnPos = UpdateCarPositions(spwanPointCurrent, obj);
            Quaternion rotation = CarRotation(spwanPointCurrent, obj);
            GameObject car = Instantiate(obj, respawnPos, rotation) as GameObject;
            cars.Add(car);
            RaycastHit hit;
            // The car is dropped to half a unit above the first surface below a point 300 units
            // over it.
            if (Physics.Raycast(car.transform.position + Vector3.up * 300, -Vector3.up, out hit))
            {
                respawnPos.y = hit.point.y + .5f;
                car.transform.position = respawnPos;
            }
            // Each car's rigidbody is made kinematic after 2 seconds, holding it in place.
            StartCoroutine(ExecuteAfterTime(2f, car.GetComponent<Rigidbody>()));
        }
        // Both receive this same list object, not a copy.
        carChange.UpdateControl(cars);
        positionManager.InitPositionManager(cars);
    }


    public void DestoryOldCreatNew(int s,bool isGarage)
    {
        selectedLevel = s;
        if (cars.Count > 0)
        {
            foreach (GameObject car in cars)
            {
                Destroy(car);
            }
            cars.Clear();
        }

        for (int j = 0; j < prefabs.Length; j++)
        {
            GameObject obj = prefabs[j];
            // Prefab j takes child j's pose, so carsSpwanPoint needs at least as many children as
            // there are prefabs.
            Vector3 respawnPos = carsSpwanPoint.transform.GetChild(j).position;
            Quaternion rotation = carsSpwanPoint.transform.GetChild(j).rotation;
            GameObject car = Instantiate(obj, respawnPos, rotation) as GameObject;
            cars.Add(car);
            StartCoroutine(ExecuteAfterTime(2f, car.GetComponent<Rigidbody>()));
        }
        carChange.UpdateControl(cars);
        positionManager.InitPositionManager(cars);
    }

    private IEnumerator ExecuteAfterTime(float time, Rigidbody r)
    {
        yield return new WaitForSeconds(time);
        // The car may have been destroyed during the wait, which Unity reports as null.
        if (r != null)
        {
            r.isKinematic = true;
        }
    }

    private Vector3 UpdateCarPositions(GameObject spwanPointCurrent,GameObject obj)
    {
        for (int i = 0; i < spwanPointCurrent.transform.childCount; i++)
        {

            if (obj.name.Contains((i + 1).ToString()))
            {
                Debug.Log("yes");
                return spwanPointCurrent.transform.GetChild(i).position;
            }
        }
        // With no matching child the car goes to the world origin, and CarRotation falls back to
        // no rotation.
        return Vector3.zero;
    }

    private Quaternion CarRotation(GameObject spwanPointCurrent, GameObject obj)
    {
        for (int i = 0; i < spwanPointCurrent.transform.childCount; i++)
        {
            if (obj.name.Contains((i + 1).ToString()))
            {
                Debug.Log("yes");
                return spwanPointCurrent.transform.GetChild(i).rotation;
            }
        }
        return Quaternion.identity;
    }
}
