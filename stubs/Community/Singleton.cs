// Stand-in for the community Singleton script: Instance finds the scene's component, or makes one on a
// new object that outlives scene loads.
using UnityEngine;

public class Singleton<T> : MonoBehaviour where T : MonoBehaviour
{
	static T instance;

	public static T Instance
	{
		get
		{
			if (instance == null)
			{
				instance = (T)FindObjectOfType(typeof(T));
				if (instance == null)
				{
					GameObject holder = new GameObject(typeof(T).Name);
					instance = holder.AddComponent<T>();
					DontDestroyOnLoad(holder);
				}
			}
			return instance;
		}
	}
}
