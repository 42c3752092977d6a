/*
 * Boots the game fresh against a loopback server from Serve, a server answering 500, or no URL,
 * then checks the screen, saved files, promo text and sprite, tracking codes and that a CarSpwaner
 * exists. Reboot keeps the test's data folder, so a later boot reads what an earlier one saved,
 * and the reminder test tracks PlayerPrefs and printed output across three boots.
 */
using System.IO;
using System.Net.Http;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class BootTests : Harness
{
	/// <summary>
	/// The promo's first child holds the title: online boots expect the server's title, offline
	/// ones the shipped "More Truck Games".
	/// </summary>
	static string Title(Game game) { return game.promo.transform.GetChild(0).GetComponent<Text>().text; }

	[Fact]
	public void Online_boot_saves_the_server_config_and_icon_applies_them_and_shows_the_main_menu()
	{
		string url = Serve();
		Game game = Boot(url, 5f);

		Assert.Equal("MainMenu", game.ScreenName);
		Assert.True(File.Exists(Path.Combine(data, "FPSModel.bytes")));
		Assert.True(File.Exists(Path.Combine(data, "icon.png")));
		Assert.Equal("New: Night Racing", Title(game));
		Assert.Equal("Race under the lights\nin our new truck game!", game.promo.transform.GetChild(1).GetComponent<Text>().text);
		Assert.Equal(32, game.promo.GetComponent<Image>().sprite.texture.width);
		Assert.Equal("UA-00000000-2", game.manager.googleAnalytics.androidTrackingCode);
		Assert.Equal("UA-00000000-3", game.manager.googleAnalytics.IOSTrackingCode);
		Assert.NotNull(Object.FindObjectOfType<CarSpwaner>());

		// Fetches config.json again, changes one SKU value and saves the text as the model, so the
		// load below shows LoadFPSModel reads back what SaveFPSModel wrote.
		GameData.SaveFPSModel(new StreamReader(new HttpClient().Send(new HttpRequestMessage(HttpMethod.Get, url)).Content.ReadAsStream()).ReadToEnd().Replace("Unlock all levels", "Unlock every level"));
		GameData.LoadFPSModel();
		Assert.Equal("Unlock every level", GameData.fpsModel.fpsInApp.skus["unlock_all"]);
	}

	[Theory]
	[InlineData(false)]
	[InlineData(true)]
	public void Offline_boot_with_no_url_or_an_error_status_uses_the_shipped_config_and_icon(bool errorStatus)
	{
		Game game = errorStatus ? Boot(Serve(500), 5f) : Boot();

		Assert.Equal("MainMenu", game.ScreenName);
		Assert.Equal("More Truck Games", Title(game));
		Assert.Equal("icon", game.promo.GetComponent<Image>().sprite.name);
		Assert.Equal("UA-00000000-1", game.manager.googleAnalytics.androidTrackingCode);
		Assert.NotNull(Object.FindObjectOfType<CarSpwaner>());
	}

	[Fact]
	public void Offline_boot_after_an_online_one_reads_the_saved_config_and_icon()
	{
		Boot(Serve(), 5f);
		// FreePort has already stopped its probe listener, so this request should fail and the
		// files saved by the first boot must supply the title and the 32-pixel-wide icon.
		Game game = Reboot("http://127.0.0.1:" + FreePort() + "/config.json", 5f);

		Assert.Equal("MainMenu", game.ScreenName);
		Assert.Equal("New: Night Racing", Title(game));
		Assert.Equal(32, game.promo.GetComponent<Image>().sprite.texture.width);
	}

	[Fact]
	public void Reminder_is_scheduled_once_per_due_time()
	{
		const string content = "Come Back! I am waiting for you :)";
		Boot();
		Assert.Contains("Notify(\"com.fps.TruckPC\", \"Hey!\", \"" + content + "\", 86400, 86400000, 0)", output.ToString());
		int due = PlayerPrefs.GetInt(content);

		output.GetStringBuilder().Clear();
		Reboot();
		Assert.DoesNotContain("Notify", output.ToString());
		Assert.Equal(due, PlayerPrefs.GetInt(content));

		// Moving the stored due value 86401 lower makes the third boot notify again and store a
		// value no lower than before.
		PlayerPrefs.SetInt(content, due - 86401);
		Reboot();
		Assert.Contains("Notify", output.ToString());
		Assert.True(PlayerPrefs.GetInt(content) >= due);
	}
}
