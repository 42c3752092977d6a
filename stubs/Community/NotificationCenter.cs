// Stand-in for the community NotificationCenter script: observers register for a notification name,
// and posting it sends that message to each of them.
using System.Collections.Generic;
using UnityEngine;

public class NotificationCenter : MonoBehaviour
{
	readonly Dictionary<string, List<Component>> observers = new Dictionary<string, List<Component>>();

	public void AddObserver(Component observer, string notificationName)
	{
		if (!observers.ContainsKey(notificationName)) observers[notificationName] = new List<Component>();
		if (!observers[notificationName].Contains(observer)) observers[notificationName].Add(observer);
	}

	public void PostNotification(Component sender, string notificationName)
	{
		if (!observers.ContainsKey(notificationName)) return;
		foreach (Component observer in observers[notificationName].ToArray())
		{
			if (observer == null) observers[notificationName].Remove(observer);
			else observer.SendMessage(notificationName, sender, SendMessageOptions.DontRequireReceiver);
		}
	}
}
