using UnityEngine;

/// <summary>
/// Settings screen. Its GameObject is named by its screen index, which MainMenu.GoToSettings reads.
/// </summary>
public class Settings : BaseUI
{
	void OnEnable()
	{
		LogScreens();
	}
}
