// Stand-in for the Google Analytics plugin: it holds the tracking codes and, while enabled, prints
// each screen view with the Android code.
using System;
using UnityEngine;

public class GoogleAnalyticsV3 : MonoBehaviour
{
	public string androidTrackingCode = string.Empty;
	public string IOSTrackingCode = string.Empty;
	public string otherTrackingCode = string.Empty;

	public void LogScreen(string title)
	{
		if (enabled) Console.WriteLine("Analytics " + androidTrackingCode + ": screen " + title);
	}
}
