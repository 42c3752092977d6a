/*
 * Pause screen: on enable it marks the current control scheme (select1 to select3 for
 * ControlSettings 0 to 2) and loads the sensitivity slider from PlayerPrefs, defaulting to 2.
 * Resume sets timeScale back to 1 and returns to GamePlay.
 */
using UnityEngine;
using UnityEngine.UI;

public class Pause : BaseUI
{
	public GameObject select1;
	public GameObject select2;
	public GameObject select3;
	public Slider slider;
	void OnEnable()
	{
		LogScreens();
		// All three markers are cleared first so only one stays lit; a scheme outside 0 to 2
		// leaves none lit.
		select1.SetActive(false);
		select2.SetActive(false);
		select3.SetActive(false);
		AudioController.Play("Dialog");
		if (PlayerPrefs.GetInt("ControlSettings", 0) == 0)
		{
			select1.SetActive(true);
		}
		else if (PlayerPrefs.GetInt("ControlSettings", 0) == 1)
		{
			select2.SetActive(true);
		}
		else if (PlayerPrefs.GetInt("ControlSettings", 0) == 2)
		{
			select3.SetActive(true);
		}

		slider.value = PlayerPrefs.GetFloat("Senstivity", 2f);
	}

	public void Resume()
	{
		Time.timeScale = 1;
		Singleton<GameManager>.Instance.screenView.Transition("GamePlay");
	}

	public void MuteSound()
	{
	}
}
