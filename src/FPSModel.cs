/*
 * Holds the server configuration as one tree of serializable classes, with a nested class for each
 * section: ads with a traffic redirection card, social networks with Facebook messages and Google
 * switches, in-app SKUs, notifications, analytics IDs and the daily bonus. Every reference field
 * starts as a new object, an empty string or an empty dictionary. So a model made with new can be
 * read along any path, such as ads.trafficRedirectionInfo.title, with no null checks. Sections
 * with an enabled flag let each feature be turned off on its own.
 */
using System;
using System.Collections.Generic;

/// <summary>
/// The server configuration that GameData parses from the server's JSON and saves with the
/// BinaryFormatter; every nested part is created up front so parsing can fill it.
/// </summary>
[Serializable]
public class FPSModel
{
	public FPSAds ads = new FPSAds();
	public FPSSocialNetworks socialNetworks = new FPSSocialNetworks();
	public FPSInApp fpsInApp = new FPSInApp();
	public FPSNotifications fpsNotifications = new FPSNotifications();
	public FPSAnalytics fpsAnalytics = new FPSAnalytics();
	public FPSDailyBonus fpsDailyBonus = new FPSDailyBonus();

	/// <summary>
	/// Each nested class needs its own [Serializable] as well: BinaryFormatter throws
	/// SerializationException when any object in the graph has a type without it.
	/// </summary>
	[Serializable]
	public class FPSAds
	{
		public bool enabled;
		public Dictionary<string, string> statesAndRespectiveAds = new Dictionary<string, string>();
		public TrafficRedirectionInfo trafficRedirectionInfo = new TrafficRedirectionInfo();
	}

	[Serializable]
	public class TrafficRedirectionInfo
	{
		public string title = string.Empty;
		public string description = string.Empty;
		public string marketURL = string.Empty;
		public string icon = string.Empty;
	}

	[Serializable]
	public class FPSSocialNetworks
	{
		public bool enabled;
		public FPSFacebook fpsFacebook = new FPSFacebook();
		public FPSGoogle fpsGoogle = new FPSGoogle();
	}

	[Serializable]
	public class FPSFacebook
	{
		public bool enabled;
		public string id = string.Empty;
		public string name = string.Empty;
		public bool leaderboard;
		public bool giftSystem;
		public bool achievements;
		public FPSMessages messages = new FPSMessages();
	}

	[Serializable]
	public class FPSMessages
	{
		public FPSInbox inbox = new FPSInbox();
		public FPSMessage invite = new FPSMessage();
		public FPSMessage share = new FPSMessage();
		public FPSMessage ask = new FPSMessage();
		public FPSMessage gift = new FPSMessage();
	}

	[Serializable]
	public class FPSInbox
	{
		public string general = string.Empty;
		public string help = string.Empty;
		public string gift = string.Empty;
	}

	[Serializable]
	public class FPSMessage
	{
		public string title = string.Empty;
		public string description = string.Empty;
		public string url = string.Empty;
		public string icon = string.Empty;
	}

	[Serializable]
	public class FPSGoogle
	{
		public bool enabled;
		public bool achievements;
		public bool leaderboard;
	}

	[Serializable]
	public class FPSInApp
	{
		public bool enabled;
		public Dictionary<string, string> skus = new Dictionary<string, string>();
	}

	[Serializable]
	public class FPSNotifications
	{
		public bool local;
		public bool push;
	}

	[Serializable]
	public class FPSAnalytics
	{
		public bool enabled;
		public string androidID = string.Empty;
		public string iOSID = string.Empty;
		public string windowID = string.Empty;
	}

	[Serializable]
	public class FPSDailyBonus
	{
		public bool enabled;
	}
}
