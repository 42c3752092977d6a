// Stand-in for the Realistic Car Controller asset's car switcher: it points the camera at the car
// tagged Player, and switches the camera between the garage view and following the car.
using System.Collections.Generic;
using UnityEngine;

public class RCCCarChange : MonoBehaviour
{
	public RCCCarCamera carCamera;
	public Transform garageView;
	public bool selectVehicleMode;

	public void UpdateControl(List<GameObject> cars)
	{
		foreach (GameObject car in cars)
			if (car.tag == "Player") carCamera.playerCar = car.transform;
	}

	public void SwitchSelectVehicleMode()
	{
		selectVehicleMode = true;
		carCamera.enabled = false;
		carCamera.transform.position = garageView.position;
		carCamera.transform.rotation = garageView.rotation;
	}

	public void SwitchSelcetionMode()
	{
		selectVehicleMode = false;
		carCamera.enabled = true;
		if (carCamera.playerCar != null) carCamera.InstantUpdateHeight();
	}
}
