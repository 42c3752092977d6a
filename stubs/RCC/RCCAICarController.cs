// Stand-in for the Realistic Car Controller asset's AI driver: it steers its car along the active
// waypoint path's nodes, holding the gas below its maximum speed, and marks the car as AI driven.
using UnityEngine;

public class RCCAICarController : MonoBehaviour
{
	public RCCAIWaypointsContainer waypointsContainer;
	public int currentWaypoint = -1;
	public float maximumSpeed = 22f;
	public float nextWaypointPassRadius = 12f;

	RCCCarControllerV2 carController;

	void Awake()
	{
		carController = GetComponent<RCCCarControllerV2>();
		carController.AIController = true;
	}

	void FixedUpdate()
	{
		if (waypointsContainer == null || !waypointsContainer.gameObject.activeInHierarchy)
		{
			waypointsContainer = FindObjectOfType<RCCAIWaypointsContainer>();
			currentWaypoint = -1;
		}
		if (waypointsContainer == null || waypointsContainer.waypoints.Count == 0) return;
		if (currentWaypoint < 0) currentWaypoint = NearestAhead();

		Vector3 target = transform.InverseTransformPoint(waypointsContainer.waypoints[currentWaypoint].position);
		target.y = 0f;
		if (target.magnitude < nextWaypointPassRadius)
			currentWaypoint = (currentWaypoint + 1) % waypointsContainer.waypoints.Count;

		carController.steerInput = Mathf.Clamp(Mathf.Atan2(target.x, target.z) * Mathf.Rad2Deg / 30f, -1f, 1f);
		carController.gasInput = carController.speed < maximumSpeed ? 1f : 0f;
		carController.brakeInput = 0f;
		carController.boostInput = 1f;
	}

	int NearestAhead()
	{
		int best = 0;
		float bestDistance = float.MaxValue;
		for (int i = 0; i < waypointsContainer.waypoints.Count; i++)
		{
			Vector3 local = transform.InverseTransformPoint(waypointsContainer.waypoints[i].position);
			if (local.z > 0f && local.magnitude < bestDistance)
			{
				best = i;
				bestDistance = local.magnitude;
			}
		}
		return best;
	}

	void OnDestroy()
	{
		carController.AIController = false;
		carController.gasInput = 0f;
		carController.steerInput = 0f;
	}
}
