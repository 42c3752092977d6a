using UnityEngine;

/// <summary>
/// Base of the screens: each logs itself as a screen view when shown.
/// </summary>
public class BaseUI : MonoBehaviour
{
	public void LogScreens()
	{
		Singleton<GameManager>.Instance.googleAnalytics.LogScreen(gameObject.name);
	}
}
