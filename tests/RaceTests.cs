/*
 * Plays races and checks the rules that gameplay keeps: spawning on the selected track, the
 * countdown and release, lap and position counting, wrong-way recovery, boost effects, fence
 * sparks, pause and the level-completed screen. Most tests wait 10.2 seconds after Race. That is
 * the countdown traced in the first test (1.1 s to "Ready!", four 2 s steps, then 1 s to release)
 * plus a small margin, so the cars are free to move by then. ButtonsShown reports which mobile
 * controls each state turns on. Stats fields and PlayerPrefs are written directly where a test
 * needs a given finish order or saved progress.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class RaceTests : Harness
{
	/// <summary>
	/// Looked up on each access, so it returns whichever RCCMobileButtons object is present at that
	/// moment.
	/// </summary>
	static RCCMobileButtons Buttons { get { return Object.FindObjectOfType<RCCMobileButtons>(); } }

	/// <summary>
	/// Names of the active controls come back in a fixed order (gas, brake, left, right, handbrake,
	/// boost, wheel), and the tests compare them against ordered arrays.
	/// </summary>
	static string[] ButtonsShown()
	{
		RCCMobileButtons b = Buttons;
		return new[] { b.gasButton, b.brakeButton, b.leftButton, b.rightButton, b.handbrakeButton, b.boostButton, b.steeringWheel }
			.Where(button => button.activeSelf).Select(button => button.name).ToArray();
	}

	[Fact]
	public void Race_spawns_the_level_on_its_track_counts_down_and_releases_the_cars()
	{
		Game game = Boot();
		// A track 11 beside track 1, and track 1's grid turned with its slots left where they stand.
		SpwanPoints points = Object.FindObjectOfType<SpwanPoints>();
		GameObject path11 = new GameObject("Track11Path");
		path11.AddComponent<RCCAIWaypointsContainer>();
		points.wayPoints = points.wayPoints.Append(path11).ToArray();
		points.spwanPoints = points.spwanPoints.Append(new GameObject("Track11Grid")).ToArray();
		// The slots are detached before the grid turns and attached again after it, so their world
		// positions and headings stay where they were. The later heading check then shows that
		// cars take their direction from the slot and not from the grid.
		Transform grid = points.spwanPoints[0].transform;
		Transform[] slots = Enumerable.Range(0, grid.childCount).Select(grid.GetChild).ToArray();
		foreach (Transform slot in slots) slot.SetParent(null);
		grid.rotation = Quaternion.LookRotation(Vector3.right, Vector3.up);
		foreach (Transform slot in slots) slot.SetParent(grid);
		game.Press("play");
		game.Press("select");
		game.Press("race");
		Assert.Equal("GamePlay", game.ScreenName);
		// Only the level's own path must remain among the active containers, so the added
		// Track11Path is expected to be gone or disabled.
		Assert.Equal("Track1Path", Object.FindObjectsOfType<RCCAIWaypointsContainer>().Single().name);
		Assert.Equal(new[] { true, false, false, false, false }, points.spwanPoints.Select(p => p.activeSelf));
		AICarController[] cars = Object.FindObjectsOfType<AICarController>();
		Assert.Equal(4, cars.Length);
		// Cars are expected between z 3 and 15 on track 1's grid, and each must face the same way
		// as the slot matching its carID.
		Assert.All(cars, car => Assert.InRange(car.transform.position.z, 3f, 15f));
		Assert.All(cars, car => Assert.InRange(Vector3.Dot(car.transform.forward, slots[car.carID].forward), 0.99f, 1.01f));

		// "Ready!" appears after 1.1 s and each later count follows 2 s apart. No controls show
		// during the countdown, and the player's rigidbody stays kinematic until one second after
		// "GO!".
		foreach (string count in new[] { "Ready!", "3", "2", "1", "GO!" })
		{
			game.Wait(count == "Ready!" ? 1.1f : 2f);
			Assert.Equal(count, game.gamePlay.counterText.text);
			Assert.Empty(ButtonsShown());
		}
		Assert.True(Game.PlayerCar.GetComponent<Rigidbody>().isKinematic);

		game.Wait(1f);
		Assert.False(Game.PlayerCar.GetComponent<Rigidbody>().isKinematic);
		// The default scheme shows gas, brake, handbrake and boost, with no steering buttons. Only
		// the rivals receive the AI driver component.
		Assert.Equal(new[] { "Gas", "Brake", "Handbrake", "Boost" }, ButtonsShown());
		AICarController[] rivals = cars.Where(car => car.tag != "Player").ToArray();
		Assert.Null(Game.PlayerCar.GetComponent<RCCAICarController>());
		Assert.All(rivals, rival => Assert.NotNull(rival.GetComponent<RCCAICarController>()));
		game.Wait(6f);
		// Six seconds after release, each rival is expected to be between waypoint 2 and 4.
		Assert.All(rivals, rival => Assert.InRange(rival.currentWaypoint, 2, 4));
	}

	[Fact]
	public void Hud_shows_laps_time_from_the_release_position_and_switches_the_camera()
	{
		Game game = Race();
		RCCCarCamera camera = Object.FindObjectOfType<RCCCarCamera>();
		// The first press sets the camera distance to 7. Later presses cycle through 10, 5 and
		// back to 7.
		game.Press("camera");
		Assert.Equal(7f, camera.distance);
		game.Wait(10.2f);
		game.Drive(5f, false);
		Assert.Equal("LAPS : 1/2", game.gamePlay.laps.text);
		// The clock reads 00:05 after 5 seconds of driving, even though the wait before it took
		// 10.2 seconds. It therefore counts from the release, not from the level load.
		Assert.StartsWith("Time : 00:05:", game.gamePlay.timeRunning.text);
		Assert.Equal("Position :: 1/4", game.gamePlay.position.text);
		foreach (float distance in new[] { 10f, 5f, 7f })
		{
			game.Press("camera");
			Assert.Equal(distance, camera.distance);
		}
	}

	[Fact]
	public void Player_winning_the_last_lap_finishes_first_and_rivals_stop_after_their_finish()
	{
		Game game = Race();
		game.Wait(10.2f);
		// The car drives in 0.1 s steps for at most 900 steps (90 s) until the screen leaves
		// GamePlay. The recorded time must fall within 0.2 s before the measured race time.
		for (int i = 0; i < 900 && game.ScreenName == "GamePlay"; i++) game.Drive(0.1f, false);
		float raceTime = Time.timeSinceLevelLoad - Stats.startTime;

		Assert.Equal("LevelCompleted", game.ScreenName);
		Assert.Equal((int)GameManager.GameStates.Finished, Stats.gameState);
		Assert.InRange(Stats.timeTaken, raceTime - 0.2f, raceTime);
		Assert.Equal("Position : 1st", game.levelCompleted.position.text);
		Assert.True(game.levelCompleted.nextLevel.activeSelf);
		Assert.Equal(1, PlayerPrefs.GetInt("CompletedLevels"));

		// Rivals keep racing after the player finishes. At their own finish they lose the AI
		// driver, and 2.1 s later they are frozen with speed 0.
		AICarController rival = Object.FindObjectsOfType<AICarController>().First(car => car.tag != "Player");
		for (int i = 0; i < 900 && !rival.isRaceFinish; i++) game.Wait(0.1f);
		Assert.Null(rival.GetComponent<RCCAICarController>());
		Assert.False(rival.GetComponent<Rigidbody>().isKinematic);
		game.Wait(2.1f);
		Assert.True(rival.GetComponent<Rigidbody>().isKinematic);
		Assert.Equal(0f, rival.GetComponent<RCCCarControllerV2>().speed);
	}

	[Fact]
	public void Finish_line_counts_the_players_lap_only_near_the_end_of_the_path()
	{
		Game game = Race();
		game.Wait(10.2f);
		Collider line = Named<Collider>("FinishLine1");
		AICarController player = Game.PlayerCar;
		AICarController rival = Object.FindObjectsOfType<AICarController>().First(car => car.tag != "Player");

		// The player's lap stays at 1 when crossing at waypoint 2 and rises to 2 at waypoint 3.
		// The rival reaches lap 2 while at waypoint 1, so the waypoint condition is expected to
		// apply only to the player.
		player.currentWaypoint = 2;
		player.OnTriggerEnter(line);
		Assert.Equal(1, player.lap);
		player.currentWaypoint = 3;
		player.OnTriggerEnter(line);
		Assert.Equal(2, player.lap);
		rival.currentWaypoint = 1;
		rival.OnTriggerEnter(line);
		Assert.Equal(2, rival.lap);
	}

	[Fact]
	public void Positions_rank_by_lap_then_waypoint_then_distance_and_name_the_players_place()
	{
		Game game = Race();
		game.Wait(1f);
		// Swapping cars 2 and 3 separates list position from carID. Expecting carID 3 as the
		// finished car shows that SetCarRaceProgress's first argument is matched by carID.
		PositionManager positions = game.gamePlay.GetComponent<PositionManager>();
		(positions.cars[2], positions.cars[3]) = (positions.cars[3], positions.cars[2]);
		// The arguments are id, lap, waypoint, distance and name. Car4 on lap 2 leads, and Car3 at
		// waypoint 6 beats waypoint 5. Of the two cars at waypoint 5, Car2 with distance 1 ranks
		// ahead of the player with distance 3, giving the order 3, 2, 1, 0.
		positions.SetCarRaceProgress(0, 1, 5, 3f, "Player");
		positions.SetCarRaceProgress(1, 1, 5, 1f, "Car2");
		positions.SetCarRaceProgress(2, 1, 6, 9f, "Car3");
		positions.SetCarRaceProgress(3, 2, 1, 0f, "Car4");
		Assert.Equal(new[] { 3, 2, 1, 0 }, positions.carRaceData.Select(c => c.carId));
		Assert.Equal(new[] { 3 }, positions.cars.Select(car => car.GetComponent<AICarController>()).Where(car => car.isRaceFinish).Select(car => car.carID));

		// GetPlayerPosition finds "Player" in Stats.finishList and stores its one-based place. For
		// example, index 2 gives "3rd" and 3. With no "Player" entry it returns an empty string.
		string[] places = { "1st", "2nd", "3rd", "4th", "5th", "6th", "7th", "8th" };
		for (int i = 0; i < places.Length; i++)
		{
			Stats.finishList = Enumerable.Repeat("Car", 8).ToArray();
			Stats.finishList[i] = "Player";
			Assert.Equal(places[i], positions.GetPlayerPosition());
			Assert.Equal(i + 1, Stats.currentPositionInList);
		}
		Stats.finishList = Enumerable.Repeat("Car", 8).ToArray();
		Assert.Equal(string.Empty, positions.GetPlayerPosition());
	}

	[Fact]
	public void Wrong_way_shows_the_indicator_then_puts_the_car_back_on_its_node_facing_the_next()
	{
		Game game = Race();
		game.Wait(10.2f);
		game.Drive(3f, false);
		AICarController car = Game.PlayerCar;
		GameObject indicator = game.gamePlay.wrongWayIndicator;
		game.Turn();
		// The indicator must still be hidden 0.4 s after the turn and shown by 0.6 s. After 1.6 s
		// more, the car is back on its nearest waypoint (within 0.01 horizontally), facing the
		// next one, with the camera 6 to 9 units away.
		game.Wait(0.4f);
		Assert.False(indicator.activeSelf);
		game.Wait(0.2f);
		Assert.True(indicator.activeSelf);

		game.Wait(1.6f);
		int node = Enumerable.Range(0, car.waypoints.Count).OrderBy(i => Vector3.Distance(car.waypoints[i], car.transform.position)).First();
		Vector3 offset = car.transform.position - car.waypoints[node];
		Assert.InRange(new Vector3(offset.x, 0f, offset.z).magnitude, 0f, 0.01f);
		Vector3 ahead = (car.waypoints[(node + 1) % car.waypoints.Count] - car.transform.position).normalized;
		Assert.InRange(Vector3.Dot(car.transform.forward, ahead), 0.8f, 1.01f);
		Assert.InRange(Vector3.Distance(Camera.main.transform.position, car.transform.position), 6f, 9f);

		game.Drive(1f, false);
		Assert.False(indicator.activeSelf);
	}

	[Fact]
	public void Nitrous_shows_flames_and_flickers_lights_while_boosting()
	{
		Game game = Race();
		game.Wait(10.2f);
		AICarController car = Game.PlayerCar;
		// While boosting, the flames are on and every light's intensity sits between 1 and 2, with
		// the first light not at 1. The flames go off 0.1 s after boosting ends.
		game.Drive(0.5f, true);
		Assert.All(car.nitrousObjects, flame => Assert.True(flame.activeSelf));
		Assert.All(car.lightComponent, light => Assert.InRange(light.intensity, 1f, 2f));
		Assert.NotEqual(1f, car.lightComponent[0].intensity);
		game.Wait(0.1f);
		Assert.All(car.nitrousObjects, flame => Assert.False(flame.activeSelf));
	}

	[Fact]
	public void Driving_into_the_fence_throws_sparks_at_the_contact_while_pushing_and_leaving_stops_them()
	{
		Game game = Race();
		game.Wait(10.2f);
		AICarController car = Game.PlayerCar;
		Collider fence = Named<Collider>("Fence1");
		// The fence's near face is its centre x minus half its size. Sparks must appear within 0.6
		// units on the car's side of that face, and the car must be held 1 to 3 units short of it.
		float face = fence.transform.position.x - fence.size.x / 2f;
		game.Drive(2f, false, 1);
		Assert.True(car.isColliding);
		Assert.True(car.sparks.enableEmission);
		Assert.True(car.sparks_hitOnce.gameObject.activeSelf);
		Assert.InRange(car.sparks.transform.position.x, face - 0.6f, face + 0.01f);
		game.Drive(0.2f, false, 1);
		Assert.True(car.isColliding);
		Assert.InRange(car.transform.position.x, face - 3f, face - 0.99f);

		// Driving without the extra argument for 1.5 s ends the contact and the spark emission.
		game.Drive(1.5f, false);
		Assert.False(car.isColliding);
		Assert.False(car.sparks.enableEmission);
	}

	[Fact]
	public void Pause_stops_time_changes_the_scheme_and_sensitivity_and_resumes_with_the_buttons()
	{
		Game game = Race();
		// A pause press during the countdown is ignored. After 11 s, pausing opens the menu with
		// scheme 1 selected and sensitivity 2, and time does not advance.
		game.Press("pause");
		Assert.Equal("GamePlay", game.ScreenName);
		game.Wait(11f);

		game.Press("pause");
		Assert.Equal("Pause", game.ScreenName);
		Assert.Equal(new[] { true, false, false }, new[] { game.pause.select1, game.pause.select2, game.pause.select3 }.Select(m => m.activeSelf));
		Assert.Equal(2f, game.pause.slider.value);
		float time = Time.timeSinceLevelLoad;
		game.Wait(1f);
		Assert.Equal(time, Time.timeSinceLevelLoad);

		// Scheme 2 adds the left and right buttons after resuming, and the game clock runs again.
		game.Press("scheme", "2");
		game.Press("sensitivity", "3.5");
		Assert.Equal((2, 3.5f), (PlayerPrefs.GetInt("ControlSettings"), PlayerPrefs.GetFloat("Senstivity")));
		game.Press("resume");
		Assert.Equal("GamePlay", game.ScreenName);
		Assert.Equal(new[] { "Gas", "Brake", "Left", "Right", "Handbrake", "Boost" }, ButtonsShown());
		game.Wait(0.5f);
		Assert.True(Time.timeSinceLevelLoad > time);
	}

	[Fact]
	public void Level_completed_unlocks_only_from_the_highest_level_and_its_buttons_work()
	{
		Game game = Race();
		game.Wait(10.2f);
		// Each tuple gives the finish index, the completed count before, the count after, and
		// whether the next-level button shows. A win with 0 completed unlocks one level. A win
		// with 1 already completed changes nothing. Third place neither unlocks a level nor shows
		// the button.
		foreach (var (place, completedBefore, completedAfter, next) in new[] { (0, 0, 1, true), (1, 1, 1, true), (2, 0, 0, false) })
		{
			PlayerPrefs.SetInt("CompletedLevels", completedBefore);
			Stats.finishList = Enumerable.Repeat("Car", 8).ToArray();
			Stats.finishList[place] = "Player";
			game.screens.Transition("LevelCompleted");
			Assert.Equal(next, game.levelCompleted.nextLevel.activeSelf);
			Assert.Equal(completedAfter, PlayerPrefs.GetInt("CompletedLevels"));
			game.screens.Transition("GamePlay");
		}

		game.screens.Transition("LevelCompleted");
		// Restart restarts the countdown. Menu removes every car, next opens level select, and
		// exit requests the application to quit.
		game.Press("restart");
		Assert.Equal("GamePlay", game.ScreenName);
		game.Wait(1.1f);
		Assert.Equal("Ready!", game.gamePlay.counterText.text);
		game.screens.Transition("LevelCompleted");
		game.Press("menu");
		Assert.Equal("MainMenu", game.ScreenName);
		Assert.Empty(Object.FindObjectsOfType<AICarController>());

		game.screens.Transition("LevelCompleted");
		game.Press("next");
		Assert.Equal("SelectLevel", game.ScreenName);
		game.screens.Transition("LevelCompleted");
		game.Press("exit");
		Assert.True(Application.quitRequested);
	}
}
