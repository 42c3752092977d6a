/*
 * Result screen shown after a race. On enable it shows the player's position from the spawner's
 * position manager; when that position text contains a 1 or a 2, it shows the next-level button
 * and may unlock one more level. Each button sets timeScale back to 1, then clears or rebuilds the
 * level through the spawner and switches screens.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class LevelCompleted : BaseUI
{
	public CarSpwaner carSpwaner;
	public Text position;
	public GameObject nextLevel;
	// Use this for initialization
	void Start()
	{
		if (carSpwaner == null)
		{
			carSpwaner = (CarSpwaner)FindObjectOfType(typeof(CarSpwaner));
		}
	}

	public void Exit()
	{
		Application.Quit();
	}
	void OnEnable()
	{
		LogScreens();
		AudioController.Play("Dialog");
		if (carSpwaner == null)
		{
			carSpwaner = (CarSpwaner)FindObjectOfType(typeof(CarSpwaner));
		}
		
		position.text = "Position : " + carSpwaner.positionManager.GetPlayerPosition();
		// This is a text match, so any position string that contains the digit 1 or 2 counts.
		if (carSpwaner.positionManager.GetPlayerPosition().Contains("1") || carSpwaner.positionManager.GetPlayerPosition().Contains("2"))
		{
			nextLevel.SetActive(true);
			// The first comparison holds for any stored value below int.MaxValue, so progress
			// rises only when the level just played equals CompletedLevels; for example, 2 and 2
			// gives 3, while replaying level 1 leaves it at 2.
			if (PlayerPrefs.GetInt("CompletedLevels",0) < (PlayerPrefs.GetInt("CompletedLevels", 0)+1) && (PlayerPrefs.GetInt("selectedLevel",0) == PlayerPrefs.GetInt("CompletedLevels",0)))
			{
				PlayerPrefs.SetInt("CompletedLevels", PlayerPrefs.GetInt("CompletedLevels",0)+1);
			}
			PlayerPrefs.Save();
		}
		else
		{
			nextLevel.SetActive(false);
		}
	}

	public void MainMenu()
	{
		if (carSpwaner == null)
		{
			carSpwaner = (CarSpwaner)FindObjectOfType(typeof(CarSpwaner));
		}
		Time.timeScale = 1;
		carSpwaner.DestoryOld();
		Singleton<GameManager>.Instance.screenView.Transition("MainMenu");
	}

	public void NextLevel()
	{
		if (carSpwaner == null)
		{
			carSpwaner = (CarSpwaner)FindObjectOfType(typeof(CarSpwaner));
		}
		Time.timeScale = 1;
		// Builds the next level index from the spawner's selectedLevel and goes to level selection
		// rather than straight into a race.
		carSpwaner.DestoryOldCreatNew(carSpwaner.selectedLevel + 1);
		carSpwaner.carHandler.SwitchSelcetionMode();
		Singleton<GameManager>.Instance.screenView.Transition("SelectLevel");
	}

	public void Restart()
	{
		if (carSpwaner == null)
		{
			carSpwaner = (CarSpwaner)FindObjectOfType(typeof(CarSpwaner));
		}
		Time.timeScale = 1;
		// Rebuilds the same level and returns to GamePlay, whose OnEnable runs its setup again.
		carSpwaner.DestoryOldCreatNew(carSpwaner.selectedLevel);
		Singleton<GameManager>.Instance.screenView.Transition("GamePlay");
		carSpwaner.carHandler.SwitchSelcetionMode();
	}
}
