// Stand-in for the Realistic Car Controller asset's chase camera: it follows playerCar from distance
// behind at height, easing into the height; InstantUpdateHeight snaps it into place.
using UnityEngine;

public class RCCCarCamera : MonoBehaviour
{
	public Transform playerCar;
	public float distance = 7f;
	public float height = 2.5f;
	public float heightDamping = 2f;
	float currentHeight;

	void LateUpdate()
	{
		if (playerCar == null) return;
		currentHeight = Mathf.Lerp(currentHeight, height, heightDamping * Time.deltaTime);
		Follow();
	}

	public void InstantUpdateHeight()
	{
		currentHeight = height;
		Follow();
	}

	void Follow()
	{
		Vector3 back = playerCar.forward;
		back.y = 0f;
		transform.position = playerCar.position - back.normalized * distance + Vector3.up * currentHeight;
		transform.LookAt(playerCar);
	}
}
