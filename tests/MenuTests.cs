/*
 * Drives the menus through named button presses on a freshly booted game, then checks screen
 * names, stored PlayerPrefs values, the bloom effect and the static level and track tables. Each
 * test calls Boot and starts from the main menu. Where a test needs a stored value, such as a
 * graphics level or a completed-level count, it writes that value first and then presses the
 * button that reads it.
 */
using System.Linq;
using UnityEngine;
using UnityStandardAssets.ImageEffects;
using Xunit;

public class MenuTests : Harness
{
	[Fact]
	public void Promo_ad_opens_by_button_or_notification_links_to_the_market_and_closes()
	{
		Game game = Boot();
		// The promo opens in two ways. The button path is checked first. After "close" hides it,
		// posting "ShowAds" must open it again, so the last assertion depends on the notification
		// alone.
		game.Press("ads");
		Assert.True(game.promo.activeSelf);
		game.Press("open");
		Assert.Contains("Application.OpenURL: market://details?id=com.example.moregames", output.ToString());
		game.Press("close");
		Assert.False(game.promo.activeSelf);

		Singleton<NotificationCenter>.Instance.PostNotification(game.mainMenu, "ShowAds");
		Assert.True(game.promo.activeSelf);
	}

	[Fact]
	public void Main_menu_goes_to_settings_and_level_select_and_saves_the_rating()
	{
		Game game = Boot();
		game.Press("rate");
		Assert.Contains("Application.OpenURL: https://play.google.com/store/apps/details?id=com.RalleZa.CitySpeedRacing", output.ToString());
		Assert.Equal(1, PlayerPrefs.GetInt("Rate"));
		// Rate is reset to 0 so the "rated" press is checked by its own effect and not by the
		// value that "rate" left behind.
		PlayerPrefs.SetInt("Rate", 0);
		game.Press("rated");
		Assert.Equal(1, PlayerPrefs.GetInt("Rate"));

		game.Press("settings");
		// The settings screen is checked by its index on the screen switcher rather than by
		// ScreenName.
		Assert.Equal(7, game.screens.currentScreen);
		game.Press("back");
		game.Press("play");
		Assert.Equal("SelectLevel", game.ScreenName);
	}

	[Fact]
	public void Graphics_setting_is_saved_switches_bloom_and_is_applied_when_a_race_opens()
	{
		Game game = Boot();
		game.Press("settings");
		BloomOptimized bloom = Camera.main.GetComponent<BloomOptimized>();
		// Each tuple gives a button, the graphics level it must store and the bloom state it must
		// set. Low (1) is the only level here that turns bloom off, and high runs last, so bloom
		// is on when the race check starts.
		foreach (var (button, level, on) in new[] { ("medium", 2, true), ("low", 1, false), ("high", 3, true) })
		{
			game.Press(button);
			Assert.Equal(level, PlayerPrefs.GetInt("graphics"));
			Assert.Equal(on, bloom.enabled);
		}

		// Level 1 is written straight to PlayerPrefs while bloom is still on. Bloom being off at
		// the end can then only come from the race screen applying the stored level when it opens.
		PlayerPrefs.SetInt("graphics", 1);
		game.Press("back");
		game.Press("play");
		game.Press("select");
		game.Press("race");
		Assert.False(bloom.enabled);
	}

	[Fact]
	public void Level_select_stops_at_the_highest_unlocked_level_and_selects_into_the_garage()
	{
		Game game = Boot();
		SelectLevel select = game.selectLevel;
		game.Press("play");
		Assert.Equal("Level1", select.levelScreenPlaceholder.sprite.name);
		Assert.Equal(((BaseLevel.LevelData)DataProvider.GetLevelData()[0]).levelInfo, select.levelTextPlaceholder.text);
		// With no completed levels the right arrow shows the locked sprite, and the next and
		// previous presses must leave the selection at index 0.
		Assert.Equal("arrow_locked", select.rightArrowLevelSelection.sprite.name);
		game.Press("next");
		game.Press("previous");
		Assert.Equal(0, select.selectedLevel);
		game.Press("back");
		Assert.Equal("MainMenu", game.ScreenName);

		// With 2 completed levels, indices 0 to 2 are open. Three next presses from 0 stop at 2,
		// not 3, and each move also sets RenderSettings.skybox to the matching skybox entry.
		PlayerPrefs.SetInt("CompletedLevels", 2);
		game.Press("play");
		Assert.Equal("arrow", select.rightArrowLevelSelection.sprite.name);
		game.Press("next");
		Assert.Same(select.skybox[1], RenderSettings.skybox);
		game.Press("next");
		game.Press("next");
		Assert.Equal(2, select.selectedLevel);
		Assert.Same(select.skybox[2], RenderSettings.skybox);
		Assert.Equal("Level3", select.levelScreenPlaceholder.sprite.name);

		game.Press("select");
		Assert.Equal("SelectVehicle", game.ScreenName);
		// Selecting the level opens the garage with four cars at z near -400 (checked to one
		// decimal place), four laps, and index 2 saved under selectedLevel.
		Assert.All(Object.FindObjectsOfType<RCCCarControllerV2>(), car => Assert.Equal(-400f, car.transform.position.z, 1));
		Assert.Equal(4, Object.FindObjectsOfType<RCCCarControllerV2>().Length);
		Assert.Equal(4, Stats.totalLaps);
		Assert.Equal(2, PlayerPrefs.GetInt("selectedLevel"));
	}

	[Fact]
	public void Public_calls_give_levels_tracks_clones_state_and_targets()
	{
		Game game = Boot();
		// The level table holds 11 entries and only level "1" is unlocked. The track table holds 4
		// entries.
		var levels = DataProvider.GetLevelData().Cast<BaseLevel.LevelData>().ToList();
		Assert.Equal(11, levels.Count);
		Assert.Equal("1", levels.Single(l => !l.isLocked).levelId);
		Assert.Equal(4, DataProvider.GetTrackData().Count);
		// The key is built as the two arguments joined by an underscore, and the stored value is
		// the string "True".
		DataProvider.SaveDataToPrefs("truck", "red");
		Assert.Equal("True", PlayerPrefs.GetString("truck_red"));

		// Clone writes fields into an existing LevelData. Track index 3 gives id "4", and level
		// index 2 gives four laps on track 3.
		var level = new BaseLevel.LevelData();
		((BaseTrack.TrackData)DataProvider.GetTrackData()[3]).Clone(level);
		Assert.Equal(("4", "Destination", "Level4.png"), (level.levelId, level.levelName, level.levelImageId));
		levels[2].Clone(level);
		Assert.Equal(("3", 4, 3, "Rain", true), (level.levelId, level.laps, level.trackId, level.levelName, level.isLocked));

		// Time.timeScale is set to 0 before each state change, so the assertion shows that
		// UpdateState itself puts it back to 1. State "3" hides the controls, and "1" shows them
		// again and records "3" as the previous state.
		Time.timeScale = 0;
		game.manager.UpdateState("0");
		Assert.Equal(1f, Time.timeScale);
		game.manager.UpdateState("3");
		Assert.False(game.controls.gameObject.activeSelf);
		Time.timeScale = 0;
		game.manager.UpdateState("1");
		Assert.Equal((1f, "3", "1"), (Time.timeScale, game.manager.previousState, game.manager.currentState));
		Assert.True(game.controls.gameObject.activeSelf);

		FindTarget finder = new GameObject("Finder").AddComponent<FindTarget>();
		finder.ChangeTarget(game.screens.transform);
		Assert.Same(game.screens.transform, finder.target);
	}
}
