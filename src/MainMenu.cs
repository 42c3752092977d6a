/*
 * Main menu screen: it plays the menu music on enable and sends its buttons to level selection,
 * settings or the store page, with a Rate flag kept in PlayerPrefs.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class MainMenu : BaseUI
{
	void OnEnable()
	{
		LogScreens();
		AudioController.PlayMusic("MainMenu");
		if (PlayerPrefs.GetInt("CompletedLevels",0)>2 && PlayerPrefs.GetInt("Rate",0) == 0)
		{
		}
	}

	public void GoToSelectLevel()
	{
		Singleton<GameManager>.Instance.screenView.NextScreen(true);
		AudioController.Play("Click");
	}

	public void GoToSettings()
	{
		// The settings screen is found through its child GameObject's name, which has to parse as
		// an integer screen index or Int32.Parse throws.
		Singleton<GameManager>.Instance.screenView.Transition(Int32.Parse(Singleton<GameManager>.Instance.screenView.GetComponentInChildren<Settings>().name));
		AudioController.Play("Click");
	}

	public void Rate()
	{
		// Rate and Rated both set this flag to 1, which the check in OnEnable reads.
		PlayerPrefs.SetInt("Rate", 1);
		PlayerPrefs.Save();
		Application.OpenURL("https://play.google.com/store/apps/details?id=com.RalleZa.CitySpeedRacing");
	}

	public void Rated()
	{
		PlayerPrefs.SetInt("Rate", 1);
		PlayerPrefs.Save();
	}
}
