/*
 * Keeps one shared configuration model in a static field and moves it between a JSON server
 * response, a binary file in the app's persistent data folder, and a bundled fallback asset.
 * SaveFPSModel first merges the response into the model through ParseContent, then writes the
 * whole model with BinaryFormatter. LoadFPSModel reads that file back, or reads the bundled asset
 * if no file has been saved yet, and logs the loaded fields. Parsing only overwrites keys present
 * in the response, so any setting the response omits keeps its previous value.
 */
using EasyMobile;
using System.Collections.Generic;
using System.IO;
using ANMiniJSON;
using System.Runtime.Serialization.Formatters.Binary;
using UnityEngine;
using UnityEngine.Networking;

[System.Serializable]
public static class GameData
{

	/// <summary>
	/// Shared by every caller. SaveFPSModel updates this object in place, while LoadFPSModel
	/// replaces it with a newly deserialized instance, so a reference taken before a load still
	/// points to the old object.
	/// </summary>
	public static FPSModel fpsModel = new FPSModel();

	/// <summary>
	/// Parsing comes first so the file written below holds the merged model rather than the raw
	/// response text.
	/// </summary>
	public static void SaveFPSModel(string serverResponse)
	{
		ParseContent(serverResponse);

		FileStream dataStream;
		BinaryFormatter converter = new BinaryFormatter();
		// File.Create overwrites any earlier file. LoadFPSModel reads this same path, so the two
		// paths must stay identical.
		dataStream = File.Create(Application.persistentDataPath + "/FPSModel.bytes");
		converter.Serialize(dataStream, fpsModel);
		dataStream.Close();

	}

	public static void LoadFPSModel()
	{
		FileStream dataStream;
		BinaryFormatter converter = new BinaryFormatter();

		// A file saved from an earlier server response takes priority over the copy bundled with
		// the build.
		if (File.Exists(Application.persistentDataPath + "/FPSModel.bytes"))
		{
			// The using block closes the stream even if Deserialize throws.
			using (dataStream = File.Open(Application.persistentDataPath + "/FPSModel.bytes", FileMode.Open))
			{
				fpsModel = (FPSModel)converter.Deserialize(dataStream);
			}
		}
		else
		{
			//If file does not exist, we use the FPS Model in the Resources folder
			TextAsset receivedFile = Resources.Load("ServerConfigurations/FPSModel") as TextAsset;
			// Resources.Load takes a path relative to a Resources folder, without the file
			// extension. The asset passes through the same Deserialize call as the saved file, so
			// it must hold bytes in the BinaryFormatter format that SaveFPSModel writes.
			fpsModel = converter.Deserialize(new MemoryStream(receivedFile.bytes)) as FPSModel;
		}
		// The logging below dereferences every nested section, so each of them must be non-null in
		// whichever model was loaded.
		Debug.Log(fpsModel.ads.enabled);
		foreach (var item in fpsModel.ads.statesAndRespectiveAds)
		{
			Debug.Log(item);
		}
		Debug.Log(fpsModel.ads.trafficRedirectionInfo.description);
		Debug.Log(fpsModel.ads.trafficRedirectionInfo.icon);
		Debug.Log(fpsModel.ads.trafficRedirectionInfo.marketURL);
		Debug.Log(fpsModel.ads.trafficRedirectionInfo.title);
		Debug.Log(fpsModel.socialNetworks.enabled);
		Debug.Log(fpsModel.socialNetworks.fpsFacebook.enabled);
		Debug.Log(fpsModel.socialNetworks.fpsFacebook.achievements);
		Debug.Log(fpsModel.socialNetworks.fpsFacebook.giftSystem);
		Debug.Log(fpsModel.socialNetworks.fpsFacebook.id);
		Debug.Log(fpsModel.socialNetworks.fpsFacebook.leaderboard);
		Debug.Log(fpsModel.socialNetworks.fpsFacebook.messages.inbox.general);
		Debug.Log(fpsModel.socialNetworks.fpsFacebook.messages.inbox.gift);
		Debug.Log(fpsModel.socialNetworks.fpsFacebook.messages.inbox.help);
		Debug.Log(fpsModel.socialNetworks.fpsFacebook.messages.ask.title);
		Debug.Log(fpsModel.socialNetworks.fpsFacebook.messages.ask.description);
		Debug.Log(fpsModel.socialNetworks.fpsFacebook.messages.gift.title);
		Debug.Log(fpsModel.socialNetworks.fpsFacebook.messages.gift.description);
		Debug.Log(fpsModel.socialNetworks.fpsFacebook.messages.invite.title);
		Debug.Log(fpsModel.socialNetworks.fpsFacebook.messages.invite.description);
		Debug.Log(fpsModel.socialNetworks.fpsFacebook.messages.share.title);
		Debug.Log(fpsModel.socialNetworks.fpsFacebook.messages.share.description);
		Debug.Log(fpsModel.socialNetworks.fpsFacebook.messages.share.icon);
		Debug.Log(fpsModel.socialNetworks.fpsFacebook.messages.share.url);
		Debug.Log(fpsModel.socialNetworks.fpsGoogle.enabled);
		Debug.Log(fpsModel.socialNetworks.fpsGoogle.achievements);
		Debug.Log(fpsModel.socialNetworks.fpsGoogle.leaderboard);
		Debug.Log(fpsModel.fpsAnalytics.enabled);
		Debug.Log(fpsModel.fpsAnalytics.androidID);
		Debug.Log(fpsModel.fpsInApp.enabled);
		foreach (var item in fpsModel.fpsInApp.skus)
		{
			Debug.Log(item);
		}
		Debug.Log(fpsModel.fpsAnalytics.androidID);
		Debug.Log(fpsModel.fpsAnalytics.enabled);
		Debug.Log(fpsModel.fpsDailyBonus.enabled);
	}

	/// <summary>
	/// Walks the MiniJSON tree by fixed key names and copies each value it finds into the matching
	/// field of fpsModel. Absent keys are skipped, and nothing is cleared beforehand. MiniJSON
	/// represents JSON objects as Dictionary&lt;string, object&gt;, so each nested section is cast
	/// to that type before its own keys are checked.
	/// </summary>
	static bool ParseContent(string serverResponse)
	{
		Dictionary<string, object> deserialized = Json.Deserialize(serverResponse) as Dictionary<string, object>;

		// A response that fails to parse, or whose top level is not an object, gives null here and
		// leaves the model untouched. An empty object such as {} does the same.
		if (deserialized != null && deserialized.Count > 0)
		{
			if (deserialized.ContainsKey("Ads"))
			{
				Dictionary<string, object> ads = deserialized["Ads"] as Dictionary<string, object>;
				// Booleans go through ToString and then Convert.ToBoolean. MiniJSON yields a bool
				// whose text is "True" or "False", and Convert accepts either spelling regardless
				// of case, as it does a JSON string such as "true". A number such as 1 becomes "1"
				// and makes Convert throw a FormatException.
				if (ads.ContainsKey("Enabled"))
					fpsModel.ads.enabled = System.Convert.ToBoolean(ads["Enabled"].ToString());

				if (ads.ContainsKey("StatesAndRespectiveAds"))
				{
					Dictionary<string, object> statesAndRespectiveAds = ads["StatesAndRespectiveAds"] as Dictionary<string, object>;
					if (statesAndRespectiveAds.Count > 0)
					{
						foreach (KeyValuePair<string, object> kvp in statesAndRespectiveAds)
						{
							// Writing through the indexer replaces an existing key and adds a new
							// one. Keys already in the model that the response omits stay in
							// place.
							fpsModel.ads.statesAndRespectiveAds[kvp.Key] = kvp.Value.ToString();
						}
					}
				}
				// Key names must match the response exactly, including the hyphen here and the
				// letter case throughout.
				if (ads.ContainsKey("Traffic-RedirectionInfo"))
				{
					Dictionary<string, object> trafficRedirectionInfo = ads["Traffic-RedirectionInfo"] as Dictionary<string, object>;
					if (trafficRedirectionInfo.ContainsKey("Title"))
						fpsModel.ads.trafficRedirectionInfo.title = trafficRedirectionInfo["Title"].ToString();
					if (trafficRedirectionInfo.ContainsKey("Description"))
						fpsModel.ads.trafficRedirectionInfo.description = trafficRedirectionInfo["Description"].ToString();
					if (trafficRedirectionInfo.ContainsKey("MarketURL"))
						fpsModel.ads.trafficRedirectionInfo.marketURL = trafficRedirectionInfo["MarketURL"].ToString();
					if (trafficRedirectionInfo.ContainsKey("Icon"))
						fpsModel.ads.trafficRedirectionInfo.icon = trafficRedirectionInfo["Icon"].ToString();
				}

			}
			if (deserialized.ContainsKey("SocialNetworks"))
			{
				// Each section below is handled on its own, so a response may carry any subset of
				// SocialNetworks, InApp, Notifications and Analytics.
				Dictionary<string, object> socialNetworks = deserialized["SocialNetworks"] as Dictionary<string, object>;
				if (socialNetworks.ContainsKey("Enabled"))
					fpsModel.socialNetworks.enabled = System.Convert.ToBoolean(socialNetworks["Enabled"].ToString());

				if (socialNetworks.ContainsKey("Facebook"))
				{
					Dictionary<string, object> fpsFacebook = socialNetworks["Facebook"] as Dictionary<string, object>;
					if (fpsFacebook.ContainsKey("Enabled"))
						fpsModel.socialNetworks.fpsFacebook.enabled = System.Convert.ToBoolean(fpsFacebook["Enabled"].ToString());
					if (fpsFacebook.ContainsKey("ID"))
						fpsModel.socialNetworks.fpsFacebook.id = fpsFacebook["ID"].ToString();
					if (fpsFacebook.ContainsKey("Name"))
						fpsModel.socialNetworks.fpsFacebook.name = fpsFacebook["Name"].ToString();

					if (fpsFacebook.ContainsKey("Leaderboard"))
						fpsModel.socialNetworks.fpsFacebook.leaderboard = System.Convert.ToBoolean(fpsFacebook["Leaderboard"].ToString());
					if (fpsFacebook.ContainsKey("GiftSystem"))
						fpsModel.socialNetworks.fpsFacebook.giftSystem = System.Convert.ToBoolean(fpsFacebook["GiftSystem"].ToString());
					if (fpsFacebook.ContainsKey("Achievements"))
						fpsModel.socialNetworks.fpsFacebook.achievements = System.Convert.ToBoolean(fpsFacebook["Achievements"].ToString());
					if (fpsFacebook.ContainsKey("Messages"))
					{
						// Inbox, Invite, Share, Ask and Gift are optional sub-objects. Each one
						// that is present only updates the fields it contains.
						Dictionary<string, object> messages = fpsFacebook["Messages"] as Dictionary<string, object>;
						if (messages.ContainsKey("Inbox"))
						{
							Dictionary<string, object> inbox = messages["Inbox"] as Dictionary<string, object>;
							if (inbox.ContainsKey("General"))
								fpsModel.socialNetworks.fpsFacebook.messages.inbox.general = inbox["General"].ToString();
							if (inbox.ContainsKey("Help"))
								fpsModel.socialNetworks.fpsFacebook.messages.inbox.help = inbox["Help"].ToString();
							if (inbox.ContainsKey("Gift"))
								fpsModel.socialNetworks.fpsFacebook.messages.inbox.gift = inbox["Gift"].ToString();
						}
						if (messages.ContainsKey("Invite"))
						{
							Dictionary<string, object> invite = messages["Invite"] as Dictionary<string, object>;
							if (invite.ContainsKey("Title"))
								fpsModel.socialNetworks.fpsFacebook.messages.invite.title = invite["Title"].ToString();
							if (invite.ContainsKey("Description"))
								fpsModel.socialNetworks.fpsFacebook.messages.invite.description = invite["Description"].ToString();
						}
						if (messages.ContainsKey("Share"))
						{
							Dictionary<string, object> share = messages["Share"] as Dictionary<string, object>;
							if (share.ContainsKey("Title"))
								fpsModel.socialNetworks.fpsFacebook.messages.share.title = share["Title"].ToString();
							if (share.ContainsKey("Description"))
								fpsModel.socialNetworks.fpsFacebook.messages.share.description = share["Description"].ToString();
							if (share.ContainsKey("URL"))
								fpsModel.socialNetworks.fpsFacebook.messages.share.url = share["URL"].ToString();
							if (share.ContainsKey("Icon"))
								fpsModel.socialNetworks.fpsFacebook.messages.share.icon = share["Icon"].ToString();
						}
						if (messages.ContainsKey("Ask"))
						{
							Dictionary<string, object> ask = messages["Ask"] as Dictionary<string, object>;
							if (ask.ContainsKey("Title"))
								fpsModel.socialNetworks.fpsFacebook.messages.ask.title = ask["Title"].ToString();
							if (ask.ContainsKey("Description"))
								fpsModel.socialNetworks.fpsFacebook.messages.ask.description = ask["Description"].ToString();
						}
						if (messages.ContainsKey("Gift"))
						{
							Dictionary<string, object> gift = messages["Gift"] as Dictionary<string, object>;
							if (gift.ContainsKey("Title"))
								fpsModel.socialNetworks.fpsFacebook.messages.gift.title = gift["Title"].ToString();
							if (gift.ContainsKey("Description"))
								fpsModel.socialNetworks.fpsFacebook.messages.gift.description = gift["Description"].ToString();
						}
					}
				}
				if (socialNetworks.ContainsKey("Google"))
				{
					Dictionary<string, object> fpsGoogle = socialNetworks["Google"] as Dictionary<string, object>;
					if (fpsGoogle.ContainsKey("Enabled"))
						fpsModel.socialNetworks.fpsGoogle.enabled = System.Convert.ToBoolean(fpsGoogle["Enabled"].ToString());

					if (fpsGoogle.ContainsKey("Achievements"))
						fpsModel.socialNetworks.fpsGoogle.achievements = System.Convert.ToBoolean(fpsGoogle["Achievements"].ToString());
					if (fpsGoogle.ContainsKey("Leaderboard"))
						fpsModel.socialNetworks.fpsGoogle.leaderboard = System.Convert.ToBoolean(fpsGoogle["Leaderboard"].ToString());
				}
			}

			if (deserialized.ContainsKey("InApp"))
			{
				Dictionary<string, object> fpsInApp = deserialized["InApp"] as Dictionary<string, object>;
				if (fpsInApp.ContainsKey("Enabled"))
					fpsModel.fpsInApp.enabled = System.Convert.ToBoolean(fpsInApp["Enabled"].ToString());
				if (fpsInApp.ContainsKey("SKUs"))
				{
					// Merges SKUs the same way as the ad states above: existing entries are
					// replaced, new ones are added, and omitted ones are kept.
					Dictionary<string, object> skus = fpsInApp["SKUs"] as Dictionary<string, object>;
					if (skus.Count > 0)
					{
						foreach (KeyValuePair<string, object> kvp in skus)
						{
							fpsModel.fpsInApp.skus[kvp.Key] = kvp.Value.ToString();
						}
					}
				}
			}

			if (deserialized.ContainsKey("Notifications"))
			{
				Dictionary<string, object> fpsNotifications = deserialized["Notifications"] as Dictionary<string, object>;
				if (fpsNotifications.ContainsKey("Local"))
					fpsModel.fpsNotifications.local = System.Convert.ToBoolean(fpsNotifications["Local"].ToString());
				if (fpsNotifications.ContainsKey("Push"))
					fpsModel.fpsNotifications.push = System.Convert.ToBoolean(fpsNotifications["Push"].ToString());
			}

			if (deserialized.ContainsKey("Analytics"))
			{
				Dictionary<string, object> analytics = deserialized["Analytics"] as Dictionary<string, object>;
				if (analytics.ContainsKey("Enabled"))
					fpsModel.fpsAnalytics.enabled = System.Convert.ToBoolean(analytics["Enabled"].ToString());
				// Response key names differ from the model's field names here: GoogleID fills
				// androidID and WPID fills windowID. Renaming either side means updating this
				// mapping.
				if (analytics.ContainsKey("GoogleID"))
					fpsModel.fpsAnalytics.androidID = analytics["GoogleID"].ToString();
				if (analytics.ContainsKey("iOSID"))
					fpsModel.fpsAnalytics.iOSID = analytics["iOSID"].ToString();
				if (analytics.ContainsKey("WPID"))
					fpsModel.fpsAnalytics.windowID = analytics["WPID"].ToString();
			}
		}
		// The result is true on every path, and SaveFPSModel does not read it.
		return true;
	}
}
