/*
 * Tracks one car's progress along the waypoint path found in the scene and counts its laps at the
 * finish trigger. For the car tagged Player it also drives the nitrous visuals, the shared lap
 * count and the wrong-way respawn. Waypoint positions are cached from the path's children in
 * Awake, and cached again whenever that path object is turned off, since FindObjectOfType returns
 * only active objects. Each FixedUpdate first refreshes the path, then advances currentWaypoint,
 * then runs the wrong-way check, which reads currentWaypoint to decide where the car faces and
 * where it respawns. PositionManager reads currentWaypoint, lap, carID and isRaceFinish from here.
 */
using System.Collections.Generic;
using UnityEngine;


public class AICarController : MonoBehaviour
{
    /// <summary>
    /// Index into waypoints of the node the car is heading for. It must stay below the path's child
    /// count, and starting at 1 puts node 0 behind the car.
    /// </summary>
    public int currentWaypoint = 1;
    public bool isAI = true;
    public int lap = 1;
    public Communicator stats;
	public RCCCarControllerV2 carScript;
	public GameObject[] nitrousObjects;

	public Transform pathNodeArray;
	public Transform temp;
	public ParticleSystem sparks;
	public bool isColliding;
	public ParticleSystem sparks_hitOnce;
	public float minIntensity = 1f, maxIntensity = 2f;
	private float lastFliker;
	public float delay = 0.05f;
	public Light[] lightComponent;
	public List<Vector3> waypoints = new List<Vector3>();

	public GamePlay gamePlay;
	public bool goingWrongWay = false;
	public bool oldWrongWay = false;
	/// <summary>
	/// Holds -1 while the car faces the right way; otherwise it holds the Time.time at which the
	/// current wrong-way stretch began.
	/// </summary>
	public float timeWrongWayStarted = 0.0f;
	public float resetTime = 2.0f;
	private float timedif;
	public bool isRaceFinish;
	public float distanceBeforeNode = 40f;
	public float damping = 6f;
	public bool smooth = true;
	public RCCAIWaypointsContainer path;
	public bool isWrong;
	public int carID;
	public bool isRespawning;

	void Awake()
	{
		path = (RCCAIWaypointsContainer)FindObjectOfType(typeof(RCCAIWaypointsContainer));
		pathNodeArray = path.transform;
		InitWaypoints();
	}

	void InitWaypoints()
	{
		waypoints.Clear();
		for (int i = 0; i < pathNodeArray.childCount; i++)
		{
			waypoints.Add(pathNodeArray.GetChild(i).position);
		}
	}

	// Use this for initialization
	void Start()
	{
		stats = Communicator.GetInstance();
		carScript = gameObject.GetComponent<RCCCarControllerV2>();
		temp = gameObject.transform;
	}

	public void CheckActiveWayPoint()
	{
		// When the current path object is turned off, search again for an active container and
		// rebuild the cached positions, so the car follows whichever path is active.
		if (!pathNodeArray.gameObject.activeSelf)
		{
			path = (RCCAIWaypointsContainer)FindObjectOfType(typeof(RCCAIWaypointsContainer));
			pathNodeArray = path.transform;
			InitWaypoints();
		}
	}
	public int GetBackWayPoints()
	{
		int backWayPoint = currentWaypoint - 1;
		// Wraps: at node 0 the previous node is the last child, so 20 children give 19.
		if (currentWaypoint <= 0)
		{
			backWayPoint = pathNodeArray.childCount - 1;
		}
		return backWayPoint;
	}
	public int GetNextWayPoints()
	{
		int nextWayPoint = currentWaypoint + 1;
		// Wraps: from the last node (child count minus one) the next node is 0.
		if (currentWaypoint >= pathNodeArray.childCount - 1)
		{
			nextWayPoint = 0;
		}
		return nextWayPoint;
	}

	private void FixedUpdate()
	{
		CheckActiveWayPoint();
		if (gameObject.tag == "Player")
		{
			stats.currentLap = lap;
			// The nitrous objects toggle only on a change of state: boostInput above 1 shows both
			// objects, 1 or less hides them, and the lights flicker while they are shown.
			if (nitrousObjects.Length > 0)
			{
				if (carScript.boostInput > 1 && !nitrousObjects[0].activeSelf)
				{
					nitrousObjects[0].SetActive(true);
					nitrousObjects[1].SetActive(true);
				}
				else if (nitrousObjects[0].activeSelf && carScript.boostInput <= 1)
				{
					nitrousObjects[0].SetActive(false);
					nitrousObjects[1].SetActive(false);
				}

				if (nitrousObjects[0].activeSelf)
				{
					Fliker();
				}
			}
		}
		int back = GetBackWayPoints();
		// Squared distances are enough for the comparison. The car moves on once it is at least as
		// near the node ahead as the node behind, so 8 units from ahead and 12 from behind
		// advances it; this runs once per tick, so the car moves at most one node per tick.
		float distanceN = (transform.position - waypoints[currentWaypoint]).sqrMagnitude;
		float distanceB = (transform.position - waypoints[back]).sqrMagnitude;
		if(distanceN <= distanceB)
		{
			currentWaypoint = GetNextWayPoints();
		}

		if(gameObject.tag == "Player")
		{
			CheckIfWrongDirection();
		}
	}

	public void OnTriggerEnter(Collider other)
	{
		if (other.tag == "FinishLine")
		{
			Debug.Log("FinishLine");
			// Only a crossing on the final lap can finish the race, and isRaceFinish blocks a
			// second finish.
			if (lap == stats.totalLaps && !isRaceFinish)
			{
				if (gameObject.tag == "Player")
				{
					// The player's crossing counts only near the end of the path: with 50 nodes,
					// currentWaypoint must be 41 or more. AI cars count every crossing.
					if (currentWaypoint > pathNodeArray.childCount - 10)
					{
						// Race time counts from stats.startTime, the moment the cars were released.
						stats.timeTaken = Time.timeSinceLevelLoad - stats.startTime;
						stats.gameState = (int)GameManager.GameStates.Finished;
						Singleton<GameManager>.Instance.screenView.Transition("LevelCompleted");
						lap++;
						StopCars();
						isRaceFinish = true;
					}
				}
				else
				{
					// The AI driver component is removed so it no longer runs on the finished car.
					RCCAICarController aiController = gameObject.GetComponent<RCCAICarController>();
					if (aiController != null)
					{
						Destroy(aiController);
					}
					lap++;
					StopCars();
					isRaceFinish = true;
				}
			}
			else if (lap < stats.totalLaps && !isRaceFinish)
			{
				if (gameObject.tag == "Player")
				{
					if (currentWaypoint > pathNodeArray.childCount - 10)
					{
						lap++;
					}
				}
				else
				{
					lap++;
				}
			}
		}
	}

	public void StopCar()
	{
		gameObject.GetComponent<Rigidbody>().isKinematic = true;
	}

	public void StopCars()
	{
		RCCCarControllerV2 carController = gameObject.GetComponent<RCCCarControllerV2>();
		if (carController != null)
		{
			carController.canControl = false;
			carController.runEngineAtAwake = false;
			carController.engineRunning = false;
		}
		// Control and engine are cut at once, but the rigidbody is made kinematic only 2 seconds
		// later through StopCar.
		Invoke("StopCar",2f);
	}

	public void OnCollisionEnter(Collision other)
	{
		if (sparks != null)
		{
			ContactPoint[] hitPoints = other.contacts;

			// Both spark systems jump to the first contact point, and emission runs until
			// OnCollisionExit.
			sparks.transform.position = hitPoints[0].point;
			sparks_hitOnce.transform.position = hitPoints[0].point;
			sparks.enableEmission = true;
			sparks_hitOnce.gameObject.SetActive(true);
		}
		if (other.collider.tag == "Fence")
		{
			// isColliding follows fence contact only: it is set on entry and cleared on exit.
			isColliding = true;
		}
	}

	public void OnCollisionExit(Collision other)
	{
		if (sparks != null)
		{
			sparks.enableEmission = false;
			sparks_hitOnce.gameObject.SetActive(false);
		}
		if (other.collider.tag == "Fence")
		{
			isColliding = false;
		}
	}

	public void Fliker()
	{
		// Throttled by delay: with 0.05, the light intensity changes at most once per 0.05 s of
		// level time, each time to a random value between minIntensity and maxIntensity.
		if ((lastFliker + delay) < Time.timeSinceLevelLoad)
		{
			float intensity = Random.Range(minIntensity, maxIntensity);
			if (lightComponent.Length > 0)
			{
				lightComponent[0].intensity = intensity;
				lightComponent[1].intensity = intensity;
			}
			lastFliker = Time.timeSinceLevelLoad;
		}
	}

	//if the car goes the wrong way, show the wrong way indicator; if it keeps going the wrong way longer than resetTime, respawn it at the current waypoint and stop it.
	public void CheckIfWrongDirection()
	{
		if (gamePlay == null)
		{
			// The GamePlay screen is looked up lazily, only while screen 4 is current. Until it is
			// found, no indicator is shown and no respawn happens.
			if (Singleton<GameManager>.Instance.screenView.currentScreen == 4) // game play
			{
				gamePlay = Singleton<GameManager>.Instance.screenView.transform.GetComponentInChildren<GamePlay>();
			}
		}

		CheckWrongWay();

		if (goingWrongWay && !isRaceFinish)
		{
			// At -1 timedif is left as it is, keeping its last value.
			if (timeWrongWayStarted != -1.0f)
			{
				timedif = Time.time - timeWrongWayStarted;
			}

			// After resetTime (2 s by default) of wrong-way driving the car is respawned; a
			// quarter of that time (0.5 s) is enough to show the indicator.
			if (timedif > resetTime && gamePlay != null && timeWrongWayStarted > -3.0f)
			{
				gamePlay.ShowWrongWayIndicator(gameObject);
				Respawn();
			}

			if (timedif > resetTime / 4.0f && !isRaceFinish && gamePlay != null && timeWrongWayStarted > -1.0f)
			{
				gamePlay.ShowWrongWayIndicator(gameObject);
			}
		}
		else if (gameObject.GetComponent<RCCCarControllerV2>() != null && gamePlay != null && timeWrongWayStarted > -1.0f && !gameObject.GetComponent<RCCCarControllerV2>().AIController)
		{
			gamePlay.HideWrongWayIndicator(gameObject);
		}
	}

	public void StopCar(Vector3 pos)
	{
		RCCCarControllerV2 rcc = GetComponent<RCCCarControllerV2>();
		rcc.rigid.velocity = Vector3.zero;
		rcc.rigid.angularVelocity = Vector3.zero;
		RaycastHit hit;
		// Casting down from 300 units above puts the car 1 unit over the first surface hit; with
		// no hit, pos is used as given.
		if (Physics.Raycast(pos + Vector3.up * 300, -Vector3.up, out hit))
		{
			pos.y = hit.point.y + 1;
		}
		transform.position = pos;

	}

	void Respawn()
	{
		isRespawning = false;
		RCCCarControllerV2 rcc = GetComponent<RCCCarControllerV2>();
		rcc.rigid.velocity = Vector3.zero;
		rcc.rigid.angularVelocity = Vector3.zero;
		// The respawn uses the live position of the current node's child rather than the cached
		// waypoints, and the car is turned to face the next node.
		Transform currentNode = pathNodeArray.GetChild(currentWaypoint);
		Vector3 position = currentNode.position;
		RaycastHit hit;
		if (Physics.Raycast(position + Vector3.up * 300, -Vector3.up, out hit))
		{
			position.y = hit.point.y + 1;
		}
		transform.LookAt(pathNodeArray.GetChild(GetNextWayPoints()));
		transform.position = position;

		// The camera is moved to the car's new pose at once, and its height is refreshed when it
		// has a player car.
		RCCCarCamera carCamera = (RCCCarCamera)FindObjectOfType(typeof(RCCCarCamera));
		carCamera.transform.position = transform.position;
		carCamera.transform.rotation = transform.rotation;
		if (carCamera.playerCar != null)
		{
			carCamera.InstantUpdateHeight();
		}

	}

	public void CheckWrongWay()
	{
		// This is the current node in the car's local space, and Atan2(x, z) gives its angle from
		// the car's forward axis. A node at local (0,0,-5) gives 180 degrees and counts as wrong
		// way, while (3,0,3) gives 45.
		Vector3 dir = transform.InverseTransformPoint(pathNodeArray.GetChild(currentWaypoint).position);
		float d = Mathf.Atan2(dir.x, dir.z);
		d *= Mathf.Rad2Deg;
		if (d < -90 || d > 90)
		{
			goingWrongWay = true;
		}
		else
		{
			goingWrongWay = false;
			timeWrongWayStarted = -1.0f;
		}
		// Any change of direction, including turning back to the right way, restamps the start
		// time with Time.time, so it is not left at -1 on that frame.
		if (oldWrongWay != goingWrongWay)
			timeWrongWayStarted = Time.time;
		oldWrongWay = goingWrongWay;
	}
}
