/*
 * Schedules an Android local reminder when the component wakes, at most once per period. The delay
 * is Days, Hours, Minutes and Seconds added up in seconds and multiplied by Count, and the due
 * time is saved in PlayerPrefs with the Content text as the key. A later Awake schedules again
 * only once that saved time has passed. setNotification binds to a Java bridge on the current
 * activity the first time and passes each request on.
 */
using System;
using UnityEngine;
 
public class LocalNotification : MonoBehaviour
{
	static AndroidJavaObject notificationBridge;
	static AndroidJavaObject activityContext;

	public string Title = "Hey!";
	public string Content = "Come Back! I am waiting for you :)";
	public string packageName = string.Empty;
	public int Days;
	public int Hours;
	public int Minutes;
	public int Seconds;
	public int Count = 1;
	
	DateTime epochStart;
	int timestamp;
	int previousTime;
	int time;
	void Awake()
	{
			// For example, 1 day and 30 minutes with Count 2 gives (86400 + 1800) * 2 = 176400
			// seconds.
			time = ((Days * 24 * 60 * 60) + (Hours * 60 * 60) + (Minutes * 60) + Seconds) * Count;
			epochStart = new System.DateTime(1970, 1, 1, 8, 0, 0, System.DateTimeKind.Utc);
			// Whole seconds since epochStart, compared with the stored due time below.
			timestamp = Convert.ToInt32((System.DateTime.UtcNow - epochStart).TotalSeconds);

			// The key is Content itself, so components with different messages keep separate due
			// times, and changing Content starts over.
			if (!PlayerPrefs.HasKey(Content))
			{
					Debug.Log(Content+" in " + time.ToString() + " Seconds");
					PlayerPrefs.SetInt(Content, time + timestamp);
					// The stored due time uses the multiplied delay, while the plugin receives the
					// single period and Count on their own.
					setNotification(packageName, Title, Content, (Days * 24 * 60 * 60) + (Hours * 60 * 60) + (Minutes * 60) + Seconds, Count);
			}
			else
			{
					previousTime = PlayerPrefs.GetInt(Content);
					if (previousTime < timestamp)
					{
							Debug.Log(Content+" in " + time.ToString() + " Seconds");
							PlayerPrefs.SetInt(Content, time+ timestamp);
							setNotification(packageName, Title, Content, (Days * 24 * 60 * 60) + (Hours * 60 * 60) + (Minutes * 60) + Seconds, Count);
					}
			}
	}

	public static void setNotification(string package, string title, string content, int seconds, int count)
	{
			// notificationBridge is static, so the plugin is looked up once a process; every call then
			// schedules its own reminder.
			if (notificationBridge == null)
			{
					using (AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
					{
							activityContext = jc.GetStatic<AndroidJavaObject>("currentActivity");
					}

					using (AndroidJavaClass pluginClass = new AndroidJavaClass("com.fps.andnotify.Bridge"))
					{
							if (pluginClass != null)
							{
									notificationBridge = pluginClass.CallStatic<AndroidJavaObject>("instance");
									notificationBridge.Call("setContext", activityContext);
							}
					}
			}
			// The delay goes both as seconds and as milliseconds; the long literal makes the
			// multiply 64-bit, and count - 1 is the last argument.
			notificationBridge.Call("Notify", package, title, content, seconds, seconds * 1000L, (count - 1));
	}
}
