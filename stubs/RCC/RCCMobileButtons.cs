// Stand-in for the Realistic Car Controller asset's mobile controls canvas: the seven button objects,
// and what the player presses on them (0 to 1), plus the device's tilt (-1 to 1). A hidden button
// gives no input.
using UnityEngine;

public class RCCMobileButtons : MonoBehaviour
{
	public GameObject gasButton, brakeButton, leftButton, rightButton, handbrakeButton, boostButton, steeringWheel;

	public float gas, brake, left, right, handbrake, boost, steeringWheelAngle, tilt;

	public float Input(GameObject button, float pressed)
	{
		return button != null && button.activeInHierarchy ? pressed : 0f;
	}
}
