/*
 * Runs one race screen. On enable it finds the mobile control buttons, remembers where they start,
 * and hides them. StartLevel resets the lap, timer and finish state and stamps startTime. Update
 * measures time from startTime: it shows the Ready/3/2/1/GO countdown at whole seconds 1, 3, 5, 7
 * and 9, and after more than ten seconds calls StartRace, which gives the Player-tagged car to the
 * human and gives every other car an AI controller. While isEngineOn is set, Update refreshes
 * laps, elapsed time and position every frame, and when the shared game state reaches Finished it
 * writes the result once and hides the driving UI.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class GamePlay : BaseUI
{
	public GameObject wrongWayIndicator;
	public Text laps;
	/// <summary>
	/// Filled in OnEnable with every car controller in the scene; StartRace walks this array, so it
	/// has to be set before the countdown ends.
	/// </summary>
	public RCCCarControllerV2[] allCars;
	public GameObject currentCar;
	public int numberOfLaps = 1;
	public Light directionalLight;
	/// <summary>
	/// Latch that lets the finish results be written only once per race; StartLevel clears it, and
	/// while it is true Update will not start the race again.
	/// </summary>
	bool positionWritten = false;
	/// <summary>
	/// Set by Update once StartRace has run, cleared by StartLevel and at finish; it gates the
	/// per-frame HUD refresh.
	/// </summary>
	public bool isEngineOn = false;
	public Text position;
	public Text timeTaken;
	public RCCMobileButtons controlsCanvas;
	public Text timeRunning;
	public GameObject finalParticles;
	public GameObject nextLevelButton;
	/// <summary>
	/// Time.timeSinceLevelLoad when StartLevel ran; the countdown, the auto-start, and the pause
	/// and camera locks all count seconds from here.
	/// </summary>
	public float startTime;
	public CarSpwaner carSpwaner;
	public EMOpenCloseMotion mainCounter;
	public Text counterText;
	public GameObject gasPedalUI;
	public GameObject brakePedalUI;
	public GameObject leftArrowUI;
	public GameObject rightArrowUI;
	public GameObject handbrakeUI;
	public GameObject boostUI;
	public GameObject steerUI;

	/// <summary>
	/// Start positions of the control buttons, captured in OnEnable so a layout can later put a
	/// button back, as ChangeControlsUI does with brakePedal.
	/// </summary>
	public Vector3 gasPedal;
	public Vector3 brakePedal;
	public Vector3 leftArrow;
	public Vector3 rightArrow;
	public Vector3 handbrake;
	public Vector3 boost;
	public Vector3 steer;

   void Start()
   {
   }

	public void Exit()
	{
		Application.Quit();
	}

	void OnDisable()
	{
	}

	void OnEnable()
	{
		LogScreens();
		AudioController.PlayMusic("GamePlay");
		Singleton<GameManager>.Instance.ChangeGraphics();
		// The lookup and position capture run only while controlsCanvas is unset, so the stored
		// positions are the ones first seen and later enables do not overwrite them.
		if (controlsCanvas == null)
		{
			controlsCanvas = FindObjectOfType<RCCMobileButtons>();
			gasPedalUI = controlsCanvas.gasButton;
			brakePedalUI = controlsCanvas.brakeButton;
			leftArrowUI = controlsCanvas.leftButton;
			rightArrowUI = controlsCanvas.rightButton;
			handbrakeUI = controlsCanvas.handbrakeButton;
			boostUI = controlsCanvas.boostButton;
			steerUI = controlsCanvas.steeringWheel;

			gasPedal = gasPedalUI.transform.position;
			brakePedal = brakePedalUI.transform.position;
			leftArrow = leftArrowUI.transform.position;
			rightArrow = rightArrowUI.transform.position;
			handbrake = handbrakeUI.transform.position;
			boost = boostUI.transform.position;
			steer = steerUI.transform.position;

		}


		// Every button starts hidden; only a race that is running and not finished brings a scheme
		// back.
		gasPedalUI.SetActive(false);
		brakePedalUI.SetActive(false);
		leftArrowUI.SetActive(false);
		rightArrowUI.SetActive(false);
		handbrakeUI.SetActive(false);
		boostUI.SetActive(false);
		steerUI.SetActive(false);
		// Back from Pause while the race runs, the chosen scheme's buttons show again.
		if (isEngineOn && Singleton<GameManager>.Instance.stats.gameState != (int)GameManager.GameStates.Finished)
		{
			ChangeControlsUI();
		}
		allCars = FindObjectsOfType<RCCCarControllerV2>();

		if (carSpwaner == null)
		{
			carSpwaner = FindObjectOfType<CarSpwaner>();
		}
		foreach (RCCCarControllerV2 car in allCars)
		{
			// A null entry returns from OnEnable, so cars after it in the array are not set up.
			if (car == null) {
				return;
			}
			if (car.tag == "Player")
			{
				car.SetControls();
				if (carSpwaner.carCamera.playerCar!=null) {
					carSpwaner.carCamera.InstantUpdateHeight();
				}
			}
		}
	}

	/// <summary>
	/// Picks a button layout from the ControlSettings preference (default 0). Scheme 0 hides the
	/// wheel and arrows and moves the brake to where the left arrow sits; 1 shows the wheel and
	/// puts the brake at its stored start; 2 shows both arrows with the brake at its start.
	/// Handbrake, gas, boost and brake are shown in all three, and any other value changes nothing.
	/// </summary>
	public void ChangeControlsUI()
	{
		if (PlayerPrefs.GetInt("ControlSettings",0) == 0)
		{

			if (steerUI.activeSelf)
			{
				steerUI.SetActive(false);
			}
			if (leftArrowUI.gameObject.activeSelf)
			{
				leftArrowUI.gameObject.SetActive(false);
			}

			if (rightArrowUI.gameObject.activeSelf)
			{
				rightArrowUI.gameObject.SetActive(false);
			}

			if (!handbrakeUI.gameObject.activeSelf)
			{
				handbrakeUI.gameObject.SetActive(true);
			}
			if (!gasPedalUI.gameObject.activeSelf)
			{
				gasPedalUI.gameObject.SetActive(true);
			}
			if (!boostUI.gameObject.activeSelf)
			{
				boostUI.gameObject.SetActive(true);
			}
			if (!brakePedalUI.gameObject.activeSelf)
			{
				brakePedalUI.gameObject.SetActive(true);
			}

			brakePedalUI.transform.position = leftArrowUI.transform.position;

		}
		else if (PlayerPrefs.GetInt("ControlSettings", 0) == 1)
		{
			if (!steerUI.activeSelf)
			{
				steerUI.SetActive(true);
			}
			if (leftArrowUI.gameObject.activeSelf)
			{
				leftArrowUI.gameObject.SetActive(false);
			}

			if (rightArrowUI.gameObject.activeSelf)
			{
				rightArrowUI.gameObject.SetActive(false);
			}

			if (!handbrakeUI.gameObject.activeSelf)
			{
				handbrakeUI.gameObject.SetActive(true);
			}
			if (!gasPedalUI.gameObject.activeSelf)
			{
				gasPedalUI.gameObject.SetActive(true);
			}
			if (!boostUI.gameObject.activeSelf)
			{
				boostUI.gameObject.SetActive(true);
			}
			if (!brakePedalUI.gameObject.activeSelf)
			{
				brakePedalUI.gameObject.SetActive(true);
			}

			brakePedalUI.transform.position = brakePedal;
		}
		else if (PlayerPrefs.GetInt("ControlSettings", 0) == 2)
		{
			if (steerUI.activeSelf)
			{
				steerUI.SetActive(false);
			}
			if (!leftArrowUI.gameObject.activeSelf)
			{
					leftArrowUI.gameObject.SetActive(true);
			}

			if (!rightArrowUI.gameObject.activeSelf)
			{
					rightArrowUI.gameObject.SetActive(true);
			}

			if (!handbrakeUI.gameObject.activeSelf)
			{
				handbrakeUI.gameObject.SetActive(true);
			}
			if (!gasPedalUI.gameObject.activeSelf)
			{
				gasPedalUI.gameObject.SetActive(true);
			}
			if (!boostUI.gameObject.activeSelf)
			{
				boostUI.gameObject.SetActive(true);
			}
			if (!brakePedalUI.gameObject.activeSelf)
			{
				brakePedalUI.gameObject.SetActive(true);
			}

			brakePedalUI.transform.position = brakePedal;
		}
	}
	/// <summary>
	/// Resets the HUD and shared stats for a new attempt. Clearing isEngineOn and positionWritten
	/// lets Update run the countdown and auto-start again from the startTime stamped here.
	/// </summary>
	public void StartLevel()
	{
		if (carSpwaner == null)
		{
				carSpwaner = (CarSpwaner)FindObjectOfType(typeof(CarSpwaner));
		}
		Singleton<GameManager>.Instance.stats.controlSettings = PlayerPrefs.GetInt("ControlSettings",0);
		timeRunning.text = "Time : " + "00" + ":" + "00" + ":" + "00";
		wrongWayIndicator.gameObject.SetActive(false);
		startTime = Time.timeSinceLevelLoad;
		PlayerPrefs.SetFloat("startTime", startTime);
		laps.text = "LAPS : " + Singleton<GameManager>.Instance.stats.currentLap + "/" + Singleton<GameManager>.Instance.stats.totalLaps;
		Singleton<GameManager>.Instance.stats.gameState = (int)GameManager.GameStates.Starting;
		// Eight empty slots for the finishing order, made fresh on each start.
		Singleton<GameManager>.Instance.stats.finishList = new string[]{string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty,string.Empty};
		positionWritten = false;
		isEngineOn = false;
		controlsCanvas.gameObject.SetActive(true);
		laps.gameObject.SetActive(true);
		timeRunning.gameObject.SetActive(true);
	}

	public void SwitchCamera()
	{
		// Camera switching is locked for the first ten seconds after startTime. Distance cycles 7
		// to 10 to 5, and any other value, 5 included, goes back to 7.
		if ((int)(Time.timeSinceLevelLoad - startTime) > 10)
		{
			if (carSpwaner.carCamera.distance == 7)
			{
				carSpwaner.carCamera.distance = 10;
			}
			else if (carSpwaner.carCamera.distance == 10)
			{
				carSpwaner.carCamera.distance = 5;
			}
			else
			{
				carSpwaner.carCamera.distance = 7;
			}
		}
	}

	/// <summary>
	/// Called from Update when the countdown ends. Every car has its physics released. The Player
	/// car loses any AI controller, becomes currentCar and gets the camera snapped onto it; other
	/// cars get an AI controller if they lack one.
	/// </summary>
	public void StartRace()
	{
		ChangeControlsUI();
		foreach (RCCCarControllerV2 car in allCars)
		{
			if (car == null) {
				return;
			}
			car.GetComponent<Rigidbody>().isKinematic = false;
			if (car.tag == "Player")
			{
				RCCAICarController controller = car.gameObject.GetComponent<RCCAICarController>();
				if (controller != null)
				{
					Destroy(controller);
				}
				currentCar = car.gameObject;
				car.canControl = true;
				car.runEngineAtAwake = true;
				car.engineRunning = true;
				carSpwaner.carCamera.enabled = true;
				carSpwaner.carCamera.transform.position = car.transform.position;
				carSpwaner.carCamera.transform.rotation = car.transform.rotation;
				if (carSpwaner.carCamera.playerCar != null)
				{
					carSpwaner.carCamera.InstantUpdateHeight();
				}
			}
			else
			{
				if (car.gameObject.GetComponent<RCCAICarController>() == null)
				{
					car.gameObject.AddComponent<RCCAICarController>();
				}

				car.canControl = false;
				car.runEngineAtAwake = true;
				car.engineRunning = true;
			}
			car.ConfigureUI(controlsCanvas);
			car.KillOrStartEngine();
			// Reached from both branches, so canControl ends true for every car after
			// KillOrStartEngine.
			car.canControl = true;
		}
		// Update's running clock starts from this value, not from startTime, so the ten-second
		// countdown is left out of the race time.
		Singleton<GameManager>.Instance.stats.startTime = Time.timeSinceLevelLoad;
	}

	public void GoToPause()
	{
		// Pausing is refused during the countdown; Resume on the pause screen sets timeScale back
		// to 1.
		if ((int)(Time.timeSinceLevelLoad - startTime) > 10)
		{
			Singleton<GameManager>.Instance.screenView.Transition("Pause");
			AudioController.Play("Click");
			Time.timeScale = 0;
		}
	}

	public void HideWrongWayIndicator(GameObject target)
	{
		// Only the Player-tagged object toggles the indicator, and the activeSelf checks skip
		// SetActive calls when the state is already right.
		if (target.tag == "Player" && wrongWayIndicator.gameObject.activeSelf)
		{
			wrongWayIndicator.gameObject.SetActive(false);
		}
	}

	public void ShowWrongWayIndicator(GameObject target)
	{
		if (target.tag == "Player" && !wrongWayIndicator.gameObject.activeSelf)
		{
			wrongWayIndicator.gameObject.SetActive(true);
		}
	}
	public void SetControlsOnPause(int value)
	{
		// Needs currentCar, which only StartRace sets.
		currentCar.GetComponent<RCCCarControllerV2>().SetControls(value);
		ChangeControlsUI();
	}
	public void SetSenstivityOnPause(Slider value)
	{
		currentCar.GetComponent<RCCCarControllerV2>().SetTiltSenstivity(value.value);
	}

	/// <summary>
	/// The finish check runs first and clears isEngineOn, so in that frame the live HUD is not
	/// refreshed, and the auto-start below is blocked because positionWritten is now true.
	/// </summary>
	void Update()
	{
		if (Singleton<GameManager>.Instance.stats.gameState == (int)GameManager.GameStates.Finished)
		{
			if (!positionWritten)
			{
				positionWritten = true;
				isEngineOn = false;
				// Minutes and seconds from stats.timeTaken; for example, 125.7 shows 2 : 5 : 0,
				// and the last field is always 0.
				timeTaken.text = "Time Taken :: " + (int)(Singleton<GameManager>.Instance.stats.timeTaken / 60) + " : " + (int)(Singleton<GameManager>.Instance.stats.timeTaken % 60) + " : " + 0;
				position.text = "Position    ::    " + gameObject.GetComponent<PositionManager>().GetPlayerPosition();
				controlsCanvas.gameObject.SetActive(false);
				laps.gameObject.SetActive(false);
				timeRunning.gameObject.SetActive(false);
				// Only values 0 and 1 unlock the next-level button and the particles.
				if (Singleton<GameManager>.Instance.stats.currentPositionInList < 2)
				{
					nextLevelButton.SetActive(true);
				    finalParticles.SetActive(true);
				}
			}
		}
		if (isEngineOn)
		{
			laps.text = "LAPS : " + Singleton<GameManager>.Instance.stats.currentLap + "/" + Singleton<GameManager>.Instance.stats.totalLaps;
			// Elapsed race time as two-digit minutes and seconds; for example, 83.4 s after
			// stats.startTime shows 01:23 in the first two fields.
			timeRunning.text = "Time : " + ((int)((Time.timeSinceLevelLoad - Singleton<GameManager>.Instance.stats.startTime) / 60)).ToString().PadLeft(2, '0') +
		  ":" + ((int)((Time.timeSinceLevelLoad - Singleton<GameManager>.Instance.stats.startTime) % 60)).ToString().PadLeft(2, '0') + ":" + ((int)(Time.timeSinceLevelLoad % (int)Time.timeSinceLevelLoad * 100)).ToString().PadLeft(2, '0');
			position.text = "Position :: "+gameObject.GetComponent<PositionManager>().GetPlayerPositionNow();
		}
		// Fires on the first frame more than ten seconds after startTime. It fires once per race,
		// because isEngineOn is set right after, and not after a finish, while positionWritten
		// stays true.
		if (Time.timeSinceLevelLoad - startTime > 10 && !isEngineOn && !positionWritten)
		{
			StartRace();
			isEngineOn = true;
		}
		// Countdown keyed on whole seconds since startTime: 0 clears it, 1 shows Ready, and 3, 5,
		// 7 and 9 show 3, 2, 1 and GO. Each step needs mainCounter to be hidden, so a second that
		// spans many frames does not restart a counter that is still showing.
		if ((int)(Time.timeSinceLevelLoad - startTime) == 0)
		{
			counterText.text = string.Empty;
			mainCounter.gameObject.SetActive(false);
		}
		else if ((int)(Time.timeSinceLevelLoad - startTime) == 1)
		{
			if (!mainCounter.gameObject.activeSelf && !counterText.text.Contains("Ready"))
			{
				mainCounter.gameObject.SetActive(true);
				mainCounter.Open(true);
				counterText.color = Color.red;
				counterText.text = "Ready!";
				AudioController.Play("Ready");
				Debug.Log("Ready");

			}
		}
		else if ((int)(Time.timeSinceLevelLoad - startTime) == 3)
		{
			if (!mainCounter.gameObject.activeSelf && !counterText.text.Contains("1"))
			{
				mainCounter.gameObject.SetActive(true);
				mainCounter.Open(true);
				counterText.color = Color.yellow;
				counterText.text = "3";
				AudioController.Play("3");
				Debug.Log("One");
			}
		}
		else if ((int)(Time.timeSinceLevelLoad - startTime) == 5)
		{
			if (!mainCounter.gameObject.activeSelf && !counterText.text.Contains("2"))
			{
				mainCounter.gameObject.SetActive(true);
				mainCounter.Open(true);
				counterText.color = Color.yellow;
				counterText.text = "2";
				AudioController.Play("2");
				Debug.Log("Two");

			}
		}
		else if ((int)(Time.timeSinceLevelLoad - startTime) == 7)
		{
			if (!mainCounter.gameObject.activeSelf && !counterText.text.Contains("3"))
			{
				mainCounter.gameObject.SetActive(true);
				mainCounter.Open(true);
				counterText.color = Color.yellow;
				counterText.text = "1";
				AudioController.Play("1");
				Debug.Log("Three");
			}
		}
		else if ((int)(Time.timeSinceLevelLoad - startTime) == 9)
		{
			if (!mainCounter.gameObject.activeSelf && !counterText.text.Contains("GO"))
			{
				mainCounter.gameObject.SetActive(true);
				mainCounter.Open(true);
				counterText.color = Color.green;
				counterText.text = "GO!";
				Debug.Log("GO!");
				AudioController.Play("go");
			}
		}
	}

	/// <summary>
	/// Places the brake button by ControlSettings: 0 and 1 put it at the left arrow's position, 2
	/// and 3 at its stored start, and other values leave it where it is.
	/// </summary>
	public void SetControls()
	{
		if (PlayerPrefs.GetInt("ControlSettings", 0) == 0)
		{
			brakePedalUI.transform.position = leftArrowUI.transform.position;
		}
		else if (PlayerPrefs.GetInt("ControlSettings", 0) == 1)
		{
			brakePedalUI.transform.position = leftArrowUI.transform.position;
		}
		else if (PlayerPrefs.GetInt("ControlSettings", 0) == 2)
		{
			brakePedalUI.transform.position = brakePedal;
		}
		else if (PlayerPrefs.GetInt("ControlSettings", 0) == 3)
		{
			brakePedalUI.transform.position = brakePedal;
		}
	}
}
