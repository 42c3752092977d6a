// The start's engine part: builds the boot scene and the "GamePlay" scene the game's scripts expect,
// wires each screen's buttons to the game's public handlers (as the scene's buttons would), and
// plays the player's part: pressing buttons, driving, boosting and turning the player's car.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using MaterialUI;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityStandardAssets.ImageEffects;

/// <summary>
/// Holds the built screens and a table of button handlers keyed by screen name, then button name.
/// Boot must run first, because Press, Describe and the driving methods all read the fields it
/// fills.
/// </summary>
public class Game
{
	/// <summary>
	/// Four tracks of twelve waypoint nodes each. BuildGamePlay sizes the spawn arrays from
	/// TrackCount, and NodeAngle spaces the nodes 360 / 12 = 30 degrees apart.
	/// </summary>
	public const int TrackCount = 4, NodesPerTrack = 12;

	public GameManager manager;
	public InitFPSServer server;
	public ScreenView screens;
	public GameObject promo;
	public MainMenu mainMenu;
	public SelectLevel selectLevel;
	public GamePlay gamePlay;
	public Pause pause;
	public LevelCompleted levelCompleted;
	public RCCMobileButtons controls;
	/// <summary>
	/// Maps screen name to button name to handler. Each handler gets the optional value typed after
	/// the button, such as a control scheme number or a slider value, or null when none is given.
	/// </summary>
	readonly Dictionary<string, Dictionary<string, Action<string>>> buttons = new Dictionary<string, Dictionary<string, Action<string>>>();

	/// <summary>Builds the boot scene and runs frames until the splash screen has moved on.</summary>
	public static Game Boot(string url, float timeout)
	{
		var game = new Game();
		// BuildGamePlay is registered under the scene name "GamePlay" before any frame runs.
		SceneManager.Register("GamePlay", BuildGamePlay);
		EngineHost.Build(() => game.BuildBoot(url, timeout));
		game.WireButtons();
		// Steps frames while screen 0 (the splash) shows, for at most timeout + 5 seconds of frame
		// time; with a 5 s timeout and a 0.02 s frame, that is at most 500 steps. One extra step
		// follows so the newly shown screen gets a frame.
		for (float waited = 0f; game.screens.currentScreen == 0 && waited < timeout + 5f; waited += EngineHost.FrameTime)
			EngineHost.Step();
		EngineHost.Step();
		return game;
	}

	/// <summary>
	/// Name of the ScreenView child at currentScreen. The button table and Describe both key on
	/// this name.
	/// </summary>
	public string ScreenName { get { return screens.transform.GetChild(screens.currentScreen).name; } }

	public static AICarController PlayerCar
	{
		// The car tagged "Player", which BuildCar gives only to Car1. Gives null while no such car
		// exists.
		get { return UnityEngine.Object.FindObjectsOfType<AICarController>().FirstOrDefault(c => c.tag == "Player"); }
	}

	/// <summary>
	/// Creates an object under parent (a root when parent is null), keeping its local coordinates,
	/// and adds each listed component type in order.
	/// </summary>
	static GameObject Make(string name, Transform parent, params Type[] components)
	{
		var go = new GameObject(name);
		go.transform.SetParent(parent, false);
		foreach (Type t in components) go.AddComponent(t);
		return go;
	}

	static Text MakeText(string name, Transform parent, string text = "")
	{
		Text t = Make(name, parent, typeof(Text)).GetComponent<Text>();
		t.text = text;
		return t;
	}

	/// <summary>
	/// A 1x1 sprite with a centred pivot. Its name lets Describe tell which picture an Image holds,
	/// for example "arrow" or "arrow_locked".
	/// </summary>
	static Sprite BlankSprite(string name)
	{
		Sprite s = Sprite.Create(new Texture2D(1, 1), new Rect(0, 0, 1, 1), new Vector2(0.5f, 0.5f));
		s.name = name;
		return s;
	}

	/// <summary>
	/// Builds the boot scene. It makes a root carrying the manager, server, analytics and reminder
	/// components, then one ScreenView child per screen in index order, then the promo overlay. It
	/// also sets the cross references the game's scripts read through these fields.
	/// </summary>
	void BuildBoot(string url, float timeout)
	{
		GameObject root = Make("GameManager", null, typeof(GameManager), typeof(InitFPSServer), typeof(GoogleAnalyticsV3), typeof(LocalNotification));
		manager = root.GetComponent<GameManager>();
		server = root.GetComponent<InitFPSServer>();
		server.url = url;
		server.timeout = timeout;
		manager.fpsServer = server;
		manager.googleAnalytics = root.GetComponent<GoogleAnalyticsV3>();
		LocalNotification reminder = root.GetComponent<LocalNotification>();
		reminder.packageName = GameConfig.BUNDLE_ID;
		reminder.Days = 1;

		screens = Make("ScreenView", root.transform, typeof(ScreenView)).GetComponent<ScreenView>();
		manager.screenView = screens;
		// Child order fixes the screen indices: Splash 0, MainMenu 1, SelectLevel 2, SelectVehicle
		// 3, GamePlay 4, Pause 5, LevelCompleted 6, settings 7. Reordering these calls changes
		// what each currentScreen value selects.
		Transform splash = Make("Splash", screens.transform).transform;
		MakeText("Loading", splash, "Loading...");

		mainMenu = Make("MainMenu", screens.transform, typeof(MainMenu)).GetComponent<MainMenu>();
		MakeText("Title", mainMenu.transform, "Truck Racing");

		selectLevel = Make("SelectLevel", screens.transform, typeof(SelectLevel)).GetComponent<SelectLevel>();
		selectLevel.levelScreenPlaceholder = Make("LevelPicture", selectLevel.transform, typeof(Image)).GetComponent<Image>();
		selectLevel.levelTextPlaceholder = MakeText("LevelInfo", selectLevel.transform);
		selectLevel.rightArrowLevelSelection = Make("NextArrow", selectLevel.transform, typeof(Image)).GetComponent<Image>();
		selectLevel.rightArrowLevelSelection.sprite = BlankSprite("arrow");
		selectLevel.rightArrowSpriteReplacement = BlankSprite("arrow_locked");
		// Eleven skybox materials, named Skybox1 to Skybox11 and held at indices 0 to 10.
		selectLevel.skybox = Enumerable.Range(1, 11).Select(i => new Material("Skybox" + i)).ToArray();

		Transform vehicle = Make("SelectVehicle", screens.transform).transform;
		MakeText("Title", vehicle, "Choose your truck");

		// The PositionManager sits on the GamePlay screen object, and SelectLevel gets a reference
		// to that same component.
		gamePlay = Make("GamePlay", screens.transform, typeof(GamePlay), typeof(PositionManager)).GetComponent<GamePlay>();
		selectLevel.positionManager = gamePlay.GetComponent<PositionManager>();
		Transform hud = gamePlay.transform;
		gamePlay.laps = MakeText("Laps", hud);
		gamePlay.timeRunning = MakeText("Time", hud);
		gamePlay.position = MakeText("Position", hud);
		gamePlay.timeTaken = MakeText("TimeTaken", hud);
		gamePlay.wrongWayIndicator = MakeText("WrongWay", hud, "WRONG WAY!").gameObject;
		gamePlay.mainCounter = Make("Counter", hud, typeof(EMOpenCloseMotion)).GetComponent<EMOpenCloseMotion>();
		// EMOpenCloseMotion hides the countdown counter again one second after each Open.
		gamePlay.mainCounter.closeAfter = 1f;
		gamePlay.counterText = MakeText("CounterText", gamePlay.mainCounter.transform);
		gamePlay.nextLevelButton = Make("NextLevelButton", hud);
		gamePlay.finalParticles = Make("FinalParticles", hud);
		gamePlay.nextLevelButton.SetActive(false);
		gamePlay.finalParticles.SetActive(false);
		controls = Make("Controls", hud, typeof(RCCMobileButtons)).GetComponent<RCCMobileButtons>();
		controls.gasButton = Make("Gas", controls.transform);
		controls.brakeButton = Make("Brake", controls.transform);
		controls.leftButton = Make("Left", controls.transform);
		controls.rightButton = Make("Right", controls.transform);
		controls.handbrakeButton = Make("Handbrake", controls.transform);
		controls.boostButton = Make("Boost", controls.transform);
		controls.steeringWheel = Make("SteeringWheel", controls.transform);
		// Spaces the seven control objects 100 units apart on x, from Gas at 0 to SteeringWheel at
		// 600.
		for (int i = 0; i < controls.transform.childCount; i++)
			controls.transform.GetChild(i).localPosition = new Vector3(100 * i, 0, 0);
		manager.buttons = controls;

		pause = Make("Pause", screens.transform, typeof(Pause)).GetComponent<Pause>();
		pause.select1 = Make("Tilt", pause.transform);
		pause.select2 = Make("SteeringWheel", pause.transform);
		pause.select3 = Make("Arrows", pause.transform);
		pause.slider = Make("Sensitivity", pause.transform, typeof(Slider)).GetComponent<Slider>();

		levelCompleted = Make("LevelCompleted", screens.transform, typeof(LevelCompleted)).GetComponent<LevelCompleted>();
		levelCompleted.position = MakeText("Position", levelCompleted.transform);
		levelCompleted.nextLevel = Make("NextLevel", levelCompleted.transform);

		// Named "7" because it is child index 7 of ScreenView. WireButtons and Describe find the
		// settings screen by this name.
		Transform settings = Make("7", screens.transform, typeof(Settings)).transform;
		MakeText("Title", settings, "Graphics: Low / Medium / High");

		// Hides every screen except Splash at index 0, so only the splash shows on the first
		// frame.
		for (int i = 1; i < screens.transform.childCount; i++) screens.transform.GetChild(i).gameObject.SetActive(false);

		// The promo is a sibling of ScreenView, not a screen. Press and Describe check its
		// activeSelf on their own, and its buttons take precedence while it shows.
		promo = Make("Promo", root.transform, typeof(Image), typeof(EMOpenCloseMotion));
		server.texture = promo.GetComponent<Image>();
		manager.inHouseAd = promo;
		MakeText("Title", promo.transform);
		MakeText("Description", promo.transform);
		promo.SetActive(false);
	}

	/// <summary>
	/// Builds the GamePlay scene. It makes the camera, the ground, the car changer and garage view,
	/// and four tracks with waypoints, grids, finish lines and fences. It then adds a four-bay
	/// garage and four template cars, and hands all of these to the spawner.
	/// </summary>
	static void BuildGamePlay()
	{
		GameObject camera = Make("Main Camera", null, typeof(Camera), typeof(RCCCarCamera), typeof(BloomOptimized));
		camera.tag = "MainCamera";
		camera.transform.position = new Vector3(0, 10, -30);
		Collider ground = Make("Ground", null, typeof(Collider)).GetComponent<Collider>();
		// The ground spans x from -900 to 2100 and z from -1500 to 1500, with its top at y 0. Its
		// centre at x 600 lies midway between the track centres at x 0 and 1200.
		ground.center = new Vector3(600, -0.5f, 0);
		ground.size = new Vector3(3000, 1, 3000);

		RCCCarChange carChange = Make("CarChange", null, typeof(RCCCarChange)).GetComponent<RCCCarChange>();
		carChange.carCamera = camera.GetComponent<RCCCarCamera>();
		GameObject garageView = Make("GarageView", null);
		// The garage view stands 4 units up at z -388 and looks toward the bays at z -400.
		garageView.transform.position = new Vector3(0, 4, -388);
		garageView.transform.LookAt(new Vector3(0, 0, -400));
		carChange.garageView = garageView.transform;

		SpwanPoints points = Make("SpwanPoints", null, typeof(SpwanPoints)).GetComponent<SpwanPoints>();
		points.wayPoints = new GameObject[TrackCount];
		points.spwanPoints = new GameObject[TrackCount];
		for (int k = 1; k <= TrackCount; k++) BuildTrack(k, points);

		GameObject garage = Make("Garage", null);
		// Places the bays at x -9, -3, 3 and 9, with y 0.5 and z -400. Describe counts a truck as
		// parked when it is within 1 unit of one of these points.
		for (int i = 0; i < 4; i++) Make("Bay" + (i + 1), garage.transform).transform.position = new Vector3(-9 + 6 * i, 0.5f, -400);

		GameObject holder = Make("CarPrefabs", null);
		// An inactive parent keeps its children inactive in the hierarchy, so the template cars
		// under it stay out of play.
		holder.SetActive(false);
		CarSpwaner spawner = Make("CarSpwaner", null, typeof(CarSpwaner)).GetComponent<CarSpwaner>();
		// Car1 to Car4; only Car1 is tagged Player.
		spawner.prefabs = Enumerable.Range(1, 4).Select(i => BuildCar(i, holder.transform)).ToArray();
		spawner.points = points;
		spawner.carChange = spawner.carHandler = carChange;
		spawner.carsPrefabs = holder;
		spawner.carsSpwanPoint = garage;
	}

	/// <summary>
	/// The radius grows with the track number: 60, 70, 80 and 90 for tracks 1 to 4.
	/// </summary>
	static float Radius(int track) { return 50f + 10f * track; }

	/// <summary>
	/// Track centres are 400 units apart on x, so even the largest circle (radius 90) stays clear
	/// of its neighbour.
	/// </summary>
	static Vector3 Center(int track) { return new Vector3((track - 1) * 400f, 0f, 0f); }

	// Angle of node i on the circle, in degrees: the finish line sits at 0, between the nodes
	// count - 2 and count - 1, and the grid just past it.
	static float NodeAngle(int i) { return (i - NodesPerTrack + 1.8f) * 360f / NodesPerTrack; }

	/// <summary>
	/// Point on the track's circle at the given angle, measured from +x toward +z; a negative
	/// radiusOffset moves it inward. For example, track 1 gives (60, 0, 0) at 0 degrees and (0, 0,
	/// 60) at 90 degrees.
	/// </summary>
	static Vector3 OnCircle(int track, float degrees, float radiusOffset = 0f)
	{
		float a = degrees * Mathf.Deg2Rad;
		return Center(track) + new Vector3((float)Math.Cos(a), 0f, (float)Math.Sin(a)) * (Radius(track) + radiusOffset);
	}

	/// <summary>
	/// Faces along the circle toward increasing angle, using the tangent (-sin, 0, cos); at 0
	/// degrees it faces +z.
	/// </summary>
	static Quaternion Along(float degrees)
	{
		float a = degrees * Mathf.Deg2Rad;
		return Quaternion.LookRotation(new Vector3(-(float)Math.Sin(a), 0f, (float)Math.Cos(a)), Vector3.up);
	}

	/// <summary>
	/// Lays out track k: twelve nodes under one waypoint container, a four-slot grid, a finish
	/// trigger and a fence. The container and grid are stored at index k - 1.
	/// </summary>
	static void BuildTrack(int k, SpwanPoints points)
	{
		GameObject path = Make("Track" + k + "Path", null, typeof(RCCAIWaypointsContainer));
		// Node 0 sits at -306 degrees (the same direction as 54), node 10 at -6 and node 11 at 24.
		for (int i = 0; i < NodesPerTrack; i++) Make("Node" + i, path.transform).transform.position = OnCircle(k, NodeAngle(i));
		points.wayPoints[k - 1] = path;

		GameObject grid = Make("Track" + k + "Grid", null);
		for (int i = 0; i < 4; i++)
		{
			Transform slot = Make("Slot" + (i + 1), grid.transform).transform;
			// Slots 1 and 2 sit at 11 degrees and slots 3 and 4 at 5 degrees, all past the finish
			// at 0. Even i goes 3 units inside the circle and odd i 3 units outside, so on track 1
			// slot 1 is at radius 57 and slot 2 at 63.
			float angle = i < 2 ? 11f : 5f;
			slot.position = OnCircle(k, angle, i % 2 == 0 ? -3f : 3f);
			slot.rotation = Along(angle);
		}
		points.spwanPoints[k - 1] = grid;

		Collider line = Make("FinishLine" + k, null, typeof(Collider)).GetComponent<Collider>();
		line.tag = "FinishLine";
		line.isTrigger = true;
		// At angle 0 the road runs along z, so the trigger is 24 wide across the road on x and 1
		// deep along it.
		line.transform.position = OnCircle(k, 0f);
		line.size = new Vector3(24, 4, 1);
		Collider fence = Make("Fence" + k, null, typeof(Collider)).GetComponent<Collider>();
		fence.tag = "Fence";
		// A straight fence along the outside of the road past the grid: a truck steered off to the
		// right from the grid (drive 2 right) runs into it.
		fence.transform.position = Center(k) + new Vector3(Radius(k) + 6f, 0f, 15f);
		// Centred at z 15, the fence spans z 0 to 30 along x = R + 6.
		fence.size = new Vector3(1, 4, 30);
	}

	/// <summary>
	/// Builds a template truck with a 2 x 0.8 x 4 collider, its engine off and control disabled.
	/// Its nitrous flames are hidden, its sparks do not emit and its hit sparks are hidden;
	/// DescribeTrucks reports each of these states.
	/// </summary>
	static GameObject BuildCar(int number, Transform holder)
	{
		GameObject car = Make("Car" + number, holder, typeof(Rigidbody), typeof(Collider), typeof(RCCCarControllerV2), typeof(AICarController));
		if (number == 1) car.tag = "Player";
		car.GetComponent<Collider>().size = new Vector3(2, 0.8f, 4);
		RCCCarControllerV2 controller = car.GetComponent<RCCCarControllerV2>();
		controller.canControl = false;
		controller.runEngineAtAwake = false;
		AICarController tracker = car.GetComponent<AICarController>();
		// carID runs from 0 to 3 for Car1 to Car4.
		tracker.carID = number - 1;
		tracker.nitrousObjects = new[] { Make("NitrousLeft", car.transform), Make("NitrousRight", car.transform) };
		foreach (GameObject flame in tracker.nitrousObjects) flame.SetActive(false);
		tracker.lightComponent = new[] { Make("NitrousLightLeft", car.transform, typeof(Light)).GetComponent<Light>(), Make("NitrousLightRight", car.transform, typeof(Light)).GetComponent<Light>() };
		tracker.sparks = Make("Sparks", car.transform, typeof(ParticleSystem)).GetComponent<ParticleSystem>();
		tracker.sparks.enableEmission = false;
		tracker.sparks_hitOnce = Make("SparksHit", car.transform, typeof(ParticleSystem)).GetComponent<ParticleSystem>();
		tracker.sparks_hitOnce.gameObject.SetActive(false);
		return car;
	}

	/// <summary>
	/// Creates the screen's table on first use. A second Add for the same screen and button
	/// replaces the earlier handler.
	/// </summary>
	void Add(string screen, string button, Action<string> handler)
	{
		if (!buttons.ContainsKey(screen)) buttons[screen] = new Dictionary<string, Action<string>>();
		buttons[screen][button] = handler;
	}

	/// <summary>
	/// The handlers read the live fields when pressed. Graphics levels 1 to 3 stand for low, medium
	/// and high.
	/// </summary>
	void WireButtons()
	{
		Add("MainMenu", "play", _ => mainMenu.GoToSelectLevel());
		Add("MainMenu", "settings", _ => mainMenu.GoToSettings());
		Add("MainMenu", "rate", _ => mainMenu.Rate());
		Add("MainMenu", "rated", _ => mainMenu.Rated());
		Add("MainMenu", "ads", _ => manager.ShowAds());
		Add("7", "low", _ => manager.SetGraphics(1));
		Add("7", "medium", _ => manager.SetGraphics(2));
		Add("7", "high", _ => manager.SetGraphics(3));
		Add("7", "back", _ => screens.Transition("MainMenu"));
		Add("SelectLevel", "next", _ => selectLevel.GoToNextLevel());
		Add("SelectLevel", "previous", _ => selectLevel.GoToPreviousLevel());
		Add("SelectLevel", "back", _ => selectLevel.GoToMainMenu());
		Add("SelectLevel", "select", _ => selectLevel.GoToSelectVehicle());
		Add("SelectVehicle", "race", _ => Race());
		Add("SelectVehicle", "back", _ => screens.PreviousScreen(false));
		Add("GamePlay", "pause", _ => gamePlay.GoToPause());
		Add("GamePlay", "camera", _ => gamePlay.SwitchCamera());
		Add("Pause", "resume", _ => pause.Resume());
		// The value goes through int.Parse, so a missing or non-numeric value throws; Press
		// catches the exception and logs it.
		Add("Pause", "scheme", arg => gamePlay.SetControlsOnPause(int.Parse(arg)));
		Add("Pause", "sensitivity", arg =>
		{
			// The slider value is set first because SetSenstivityOnPause is handed the slider
			// itself. The invariant culture makes "1.5" parse with a dot in any locale.
			pause.slider.value = float.Parse(arg, CultureInfo.InvariantCulture);
			gamePlay.SetSenstivityOnPause(pause.slider);
		});
		Add("Pause", "mute", _ => pause.MuteSound());
		// Acts only while the next-level object is active. Otherwise the press does nothing but
		// still runs a frame.
		Add("LevelCompleted", "next", _ => { if (levelCompleted.nextLevel.activeSelf) levelCompleted.NextLevel(); });
		Add("LevelCompleted", "restart", _ => Race());
		Add("LevelCompleted", "menu", _ => levelCompleted.MainMenu());
		Add("LevelCompleted", "exit", _ => levelCompleted.Exit());
		Add("Promo", "open", _ => manager.OpenURL());
		Add("Promo", "close", _ => manager.ClosePromotionAds());
	}

	/// <summary>
	/// Used by both "race" on the vehicle screen and "restart" after a level: it resets the
	/// level-completed state, then starts the level.
	/// </summary>
	void Race()
	{
		levelCompleted.Restart();
		gamePlay.StartLevel();
	}

	/// <summary>Presses a button of the shown screen (or of the promo, while it shows), then runs a frame.</summary>
	public bool Press(string button, string arg = null)
	{
		Action<string> handler = null;
		// Promo buttons win while the promo shows, and a name the promo lacks falls through to the
		// shown screen. When neither has the button, false is returned and no frame runs.
		bool onPromo = promo.activeSelf && buttons["Promo"].TryGetValue(button, out handler);
		if (!onPromo && !(buttons.TryGetValue(ScreenName, out var shown) && shown.TryGetValue(button, out handler))) return false;
		// A throwing handler is logged, not rethrown, so the frame still runs and true is
		// returned.
		try { handler(arg); }
		catch (Exception e) { Debug.LogException(e); }
		EngineHost.Step();
		return true;
	}

	public IEnumerable<string> ButtonsShown()
	{
		// A screen with no entry, such as Splash, lists only the promo's buttons, or none when the
		// promo is hidden.
		var names = buttons.TryGetValue(ScreenName, out var shown) ? shown.Keys.ToList() : new List<string>();
		if (promo.activeSelf) names.AddRange(buttons["Promo"].Keys);
		return names;
	}

	/// <summary>
	/// Runs frames for the given time with gas, boost and steering released on every frame.
	/// </summary>
	public void Wait(float seconds)
	{
		EngineHost.Run(seconds, () => Hold(false, false));
	}

	/// <summary>Holds the gas, and the boost when asked, steering toward the node the car aims at, or
	/// full to one side when side is -1 (left) or 1 (right).</summary>
	public void Drive(float seconds, bool boost, int side = 0)
	{
		// Hold is reapplied each frame so the steering follows the current target. The final Hold
		// releases the inputs for whatever runs next.
		EngineHost.Run(seconds, () => Hold(true, boost, side));
		Hold(false, false);
	}

	void Hold(bool gas, bool boost, int side = 0)
	{
		AICarController car = PlayerCar;
		float steer = side;
		if (gas && side == 0 && car != null && car.waypoints.Count > 0)
		{
			// Puts the target in the car's own space, with x to the right and z ahead, so Atan2(x,
			// z) is the heading error and 25 degrees maps to full lock. For example, a node 10
			// right and 20 ahead gives 26.6 degrees, then 1.06, clamped to 1.
			Vector3 target = car.transform.InverseTransformPoint(car.waypoints[car.currentWaypoint]);
			steer = Mathf.Clamp(Mathf.Atan2(target.x, target.z) * Mathf.Rad2Deg / 25f, -1f, 1f);
		}
		controls.gas = gas ? 1f : 0f;
		controls.boost = boost ? 1f : 0f;
		// Tilt divides by the saved sensitivity (default 2, at least 0.1), so steer 1 with
		// sensitivity 2 gives tilt 0.5. The left and right buttons count as pressed once steer
		// passes ±0.1, so a forced side always presses one.
		controls.tilt = steer / Mathf.Max(0.1f, PlayerPrefs.GetFloat("Senstivity", 2f));
		controls.steeringWheelAngle = steer;
		controls.right = steer > 0.1f ? 1f : 0f;
		controls.left = steer < -0.1f ? 1f : 0f;
	}

	/// <summary>Spins the player's car round to face the other way.</summary>
	public void Turn()
	{
		AICarController car = PlayerCar;
		if (car == null) return;
		// Rotates 180 degrees about world up and zeroes the velocity, so the turned truck does not
		// keep sliding along its old heading.
		car.transform.rotation = Quaternion.AngleAxis(180f, Vector3.up) * car.transform.rotation;
		car.GetComponent<Rigidbody>().velocity = Vector3.zero;
		EngineHost.Step();
	}

	/// <summary>The shown screen: its name, then the texts, pictures and indicators visible on it.</summary>
	public string Describe()
	{
		// Lists the shown screen, then the promo while it shows. It adds camera state on GamePlay,
		// settings and SelectLevel (distance only on GamePlay), trucks on GamePlay and parked
		// trucks on SelectVehicle. It ends with the buttons Press accepts.
		var text = new StringBuilder("== " + ScreenName + " ==\n");
		Describe(screens.transform.GetChild(screens.currentScreen), text);
		if (promo.activeSelf)
		{
			text.Append("  -- promo [picture " + Picture(promo.GetComponent<Image>()) + "] --\n");
			Describe(promo.transform, text);
		}
		RCCCarCamera camera = UnityEngine.Object.FindObjectOfType<RCCCarCamera>();
		if (camera != null && (ScreenName == "GamePlay" || ScreenName == "7" || ScreenName == "SelectLevel"))
		{
			string distance = ScreenName == "GamePlay" ? "distance " + camera.distance + ", " : "";
			string sky = RenderSettings.skybox == null ? "none" : RenderSettings.skybox.name;
			text.Append("  camera: " + distance + "bloom " + (camera.GetComponent<BloomOptimized>().enabled ? "on" : "off") + ", sky " + sky + "\n");
		}
		if (ScreenName == "GamePlay") DescribeTrucks(text);
		if (ScreenName == "SelectVehicle")
		{
			Transform garage = UnityEngine.Object.FindObjectOfType<CarSpwaner>().carsSpwanPoint.transform;
			var bays = Enumerable.Range(0, garage.childCount).Select(i => garage.GetChild(i).position).ToList();
			// A truck counts as parked when it is within 1 unit of any bay. Its name is stripped
			// of "(Clone)", and the list is sorted.
			var parked = UnityEngine.Object.FindObjectsOfType<AICarController>().Where(car => bays.Any(bay => Vector3.Distance(bay, car.transform.position) < 1f));
			text.Append("  garage: " + string.Join(", ", parked.Select(car => Truck(car)).OrderBy(name => name)) + "\n");
		}
		text.Append("  buttons: " + string.Join(", ", ButtonsShown()) + "\n");
		return text.ToString();
	}

	/// <summary>
	/// Strips the "(Clone)" suffix that Instantiate adds to copies, giving Car1 to Car4.
	/// </summary>
	static string Truck(AICarController car) { return car.name.Replace("(Clone)", ""); }

	static string Speed(AICarController car)
	{
		return car.GetComponent<RCCCarControllerV2>().speed.ToString("F1", CultureInfo.InvariantCulture);
	}

	// The player's truck: its speed, the nitrous flames and lights while they show, the sparks while
	// they fly; then each rival's speed.
	static void DescribeTrucks(StringBuilder text)
	{
		AICarController player = PlayerCar;
		if (player == null) return;
		text.Append("  truck: speed " + Speed(player));
		// Flames and light intensity are reported only while the left flame object is active; the
		// right one is not checked.
		if (player.nitrousObjects[0].activeSelf)
			text.Append(", nitrous flames, lights " + player.lightComponent[0].intensity.ToString("F2", CultureInfo.InvariantCulture));
		Vector3 sparks = player.sparks.transform.position;
		if (player.sparks.enableEmission) text.Append(string.Format(CultureInfo.InvariantCulture, ", sparks at ({0:F1}, {1:F1})", sparks.x, sparks.z));
		var rivals = UnityEngine.Object.FindObjectsOfType<AICarController>().Where(car => car != player).OrderBy(car => car.name);
		text.Append("\n  rivals: " + string.Join(", ", rivals.Select(car => Truck(car) + " speed " + Speed(car))) + "\n");
	}

	static string Picture(Image image)
	{
		Sprite s = image.sprite;
		// Sprite name plus texture size, for example "arrow 1x1". Trim drops the leading space
		// when the name is empty.
		return s == null ? "none" : (s.name + " " + s.texture.width + "x" + s.texture.height).Trim();
	}

	/// <summary>
	/// Walks the active children depth first, writing one line for each by the first component
	/// found. A text gives its text with newlines flattened, a picture its sprite and a slider its
	/// value. A bracketed name stands for an empty leaf. An object with children but none of these
	/// components prints nothing, and an inactive child is skipped with its whole subtree.
	/// </summary>
	static void Describe(Transform node, StringBuilder text)
	{
		for (int i = 0; i < node.childCount; i++)
		{
			GameObject child = node.GetChild(i).gameObject;
			if (!child.activeSelf) continue;
			Text label = child.GetComponent<Text>();
			Image image = child.GetComponent<Image>();
			Slider slider = child.GetComponent<Slider>();
			if (label != null) text.Append("  " + child.name + ": " + label.text.Replace("\n", " ") + "\n");
			else if (image != null) text.Append("  " + child.name + " [picture " + Picture(image) + "]\n");
			else if (slider != null) text.Append("  " + child.name + ": " + slider.value.ToString(CultureInfo.InvariantCulture) + "\n");
			else if (child.transform.childCount == 0) text.Append("  [" + child.name + "]\n");
			Describe(child.transform, text);
		}
	}
}
