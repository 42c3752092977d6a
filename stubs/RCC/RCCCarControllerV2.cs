// Stand-in for the Realistic Car Controller asset's car controller. It moves its car on the ground
// plane from gas, brake, handbrake, steer and boost inputs, only while it can be controlled, its engine
// runs and its body is not kinematic. Inputs come from the AI (RCCAICarController) or, for the player,
// from the RCCMobileButtons handed to ConfigureUI under the saved control scheme.
using UnityEngine;

public class RCCCarControllerV2 : MonoBehaviour
{
	public bool canControl = true;
	public bool runEngineAtAwake = true;
	public bool engineRunning;
	public bool AIController;

	public float gasInput, brakeInput, handbrakeInput, steerInput;
	public float boostInput = 1f;

	public float maxSpeed = 28f;
	public float boostSpeed = 12f;
	public float acceleration = 9f;
	public float brakeForce = 20f;
	public float steerRate = 70f;
	public float minEngineRPM = 1000f, maxEngineRPM = 7000f;
	public float engineRPM;

	// 0: tilt the device, 1: steering wheel, 2: left and right arrows.
	public int controlType;
	public float tiltSensitivity = 2f;

	public Rigidbody rigid;
	public RCCMobileButtons mobileButtons;

	public float speed { get { return rigid == null ? 0f : Vector3.Dot(rigid.velocity, transform.forward); } }

	void Awake()
	{
		rigid = GetComponent<Rigidbody>();
	}

	void Start()
	{
		engineRunning = runEngineAtAwake;
		KillOrStartEngine();
	}

	public void ConfigureUI(RCCMobileButtons buttons)
	{
		mobileButtons = buttons;
	}

	public void SetControls()
	{
		controlType = PlayerPrefs.GetInt("ControlSettings", 0);
		tiltSensitivity = PlayerPrefs.GetFloat("Senstivity", 2f);
	}

	public void SetControls(int scheme)
	{
		PlayerPrefs.SetInt("ControlSettings", scheme);
		PlayerPrefs.Save();
		SetControls();
	}

	public void SetTiltSenstivity(float sensitivity)
	{
		PlayerPrefs.SetFloat("Senstivity", sensitivity);
		PlayerPrefs.Save();
		tiltSensitivity = sensitivity;
	}

	public void KillOrStartEngine()
	{
		engineRPM = engineRunning ? minEngineRPM : 0f;
	}

	void ReadMobileButtons()
	{
		RCCMobileButtons b = mobileButtons;
		gasInput = b.Input(b.gasButton, b.gas);
		brakeInput = b.Input(b.brakeButton, b.brake);
		handbrakeInput = b.Input(b.handbrakeButton, b.handbrake);
		boostInput = 1f + 1.5f * b.Input(b.boostButton, b.boost);
		if (controlType == 0)
			steerInput = Mathf.Clamp(b.tilt * tiltSensitivity, -1f, 1f);
		else if (controlType == 1)
			steerInput = b.Input(b.steeringWheel, b.steeringWheelAngle);
		else
			steerInput = b.Input(b.rightButton, b.right) - b.Input(b.leftButton, b.left);
	}

	void FixedUpdate()
	{
		if (!AIController && mobileButtons != null) ReadMobileButtons();
		if (rigid == null || rigid.isKinematic) return;

		float dt = Time.fixedDeltaTime;
		float v = speed;
		bool driving = canControl && engineRunning;
		float gas = driving ? gasInput : 0f;
		float boost = driving ? boostInput : 1f;
		float top = maxSpeed + (boost - 1f) * boostSpeed;
		if (gas > 0f && v < top) v = Mathf.Min(top, v + gas * acceleration * boost * dt);
		else v = Mathf.MoveTowards(v, 0f, (v > top ? acceleration : 2f) * dt);
		if (driving) v = Mathf.MoveTowards(v, 0f, (brakeInput + handbrakeInput) * brakeForce * dt);

		float steer = driving ? steerInput : 0f;
		float yaw = steer * steerRate * dt * Mathf.Clamp01(Mathf.Abs(v) / 5f) * Mathf.Sign(v);
		Vector3 heading = transform.forward;
		heading.y = 0f;
		transform.rotation = Quaternion.AngleAxis(yaw, Vector3.up) * Quaternion.LookRotation(heading, Vector3.up);
		rigid.velocity = transform.forward * v;
		engineRPM = engineRunning ? Mathf.Lerp(minEngineRPM, maxEngineRPM, Mathf.Abs(v) / top) : 0f;
	}
}
