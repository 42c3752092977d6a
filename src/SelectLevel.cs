/*
 * Level picker. On enable it loads the level data, creates CompletedLevels if it is missing, hands
 * its position manager to the spawner and shows the selected level's image and text. The arrow
 * buttons move selectedLevel, and ChangeRightArrowGraphic locks the right arrow at the first level
 * not yet completed by swapping two sprites. GoToSelectVehicle builds the chosen level, records
 * its lap count and saves selectedLevel.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class SelectLevel : BaseUI
{

	public RCCCarChange carHandler;
	public  int selectedLevel;
	/// <summary>
	/// Tracks which of the two swapped sprites is showing, so it has to change together with every
	/// swap.
	/// </summary>
	public bool isRightlocked;
	public Image rightArrowLevelSelection;
	public Sprite rightArrowSpriteReplacement;
	public Image levelScreenPlaceholder;
	public Text levelTextPlaceholder;
	public ArrayList levelData;
	public CarSpwaner carSpwaner;
	public PositionManager positionManager;
	public Material[] skybox;
	void OnEnable()
	{
		LogScreens();
		levelData = DataProvider.GetLevelData();

		if (!PlayerPrefs.HasKey("CompletedLevels"))
		{
			PlayerPrefs.SetInt("CompletedLevels",0);
		}
		carHandler = (RCCCarChange)FindObjectOfType(typeof(RCCCarChange));
		if (carSpwaner == null)
		{
			carSpwaner = (CarSpwaner)FindObjectOfType(typeof(CarSpwaner));
		}
		// The spawner keeps this manager, and LevelCompleted later reads the player's position
		// through it.
		carSpwaner.positionManager = this.positionManager;

		ApplyUIChanges("Levels/");
		ChangeRightArrowGraphic();
	}

	void Start()
	{
	}
	public void GoToSelectVehicle()
	{
		Singleton<GameManager>.Instance.screenView.NextScreen(false);
		AudioController.Play("Click");
		carSpwaner.DestoryOldCreatNew(selectedLevel, true);
		carHandler.SwitchSelectVehicleMode();
		Singleton<GameManager>.Instance.stats.totalLaps = (levelData[selectedLevel] as BaseLevel.LevelData).laps;
		PlayerPrefs.SetInt("selectedLevel", selectedLevel);
	}

	public void GoToMainMenu()
	{
		Singleton<GameManager>.Instance.screenView.PreviousScreen(false);
		AudioController.Play("Click");
	}

	public void GoToNextLevel()
	{
		if (!isRightlocked)
		{
			selectedLevel += 1;
			// Wraps to 0 after the last level; skybox needs one entry for each level index.
			if (selectedLevel == levelData.Count)
				selectedLevel = 0;
			RenderSettings.skybox = skybox[selectedLevel];
			ApplyUIChanges("Levels/");
			ChangeRightArrowGraphic();
			AudioController.Play("Click");
		}
	}

	/// <summary>
	/// Returns the first direct child whose name contains objName as a substring, or null;
	/// grandchildren are not searched.
	/// </summary>
	public GameObject GetChild(string objName, GameObject obj)
	{
		for (int i = 0; i < obj.transform.childCount; i++)
		{
			if (obj.transform.GetChild(i).name.Contains(objName))
			{
				return obj.transform.GetChild(i).gameObject;
			}
		}
		return null;
	}

	public void ApplyUIChanges(string resourcePath)
	{
		// The path is resourcePath followed by the level's image id; Resources.Load gives null
		// when nothing is found there.
		Texture2D levelTexture = Resources.Load<Texture2D>(resourcePath+ (levelData[selectedLevel] as BaseLevel.LevelData).levelImageId);
		Debug.Log(levelTexture.name);
		levelScreenPlaceholder.sprite = Sprite.Create(levelTexture, new Rect(0, 0, levelTexture.width, levelTexture.height), new Vector2(0.5f, 0.5f));
		levelTextPlaceholder.text = (levelData[selectedLevel] as BaseLevel.LevelData).levelInfo;
	}

	public void GoToPreviousLevel()
	{
		// Clamps at 0 instead of wrapping as GoToNextLevel does.
		selectedLevel -= 1;
		if (selectedLevel < 0)
			selectedLevel = 0;
		ApplyUIChanges("Levels/");
		ChangeRightArrowGraphic();
		AudioController.Play("Click");
	}

	/// <summary>
	/// Locks the arrow when selectedLevel is at or past CompletedLevels and unlocks it when below,
	/// swapping sprites on each change. For example, with CompletedLevels at 1, level 0 leaves the
	/// arrow open and level 1 locks it. GetInt returns 0 when the key is missing.
	/// </summary>
	public  void ChangeRightArrowGraphic()
	{
		if (PlayerPrefs.GetInt("CompletedLevels") == selectedLevel && !isRightlocked)
		{
			Sprite temp = rightArrowLevelSelection.sprite;
			rightArrowLevelSelection.sprite = rightArrowSpriteReplacement;
			rightArrowSpriteReplacement = temp;
			isRightlocked = true;
		}
		else if (PlayerPrefs.GetInt("CompletedLevels")< selectedLevel && !isRightlocked)
		{
			Sprite temp = rightArrowLevelSelection.sprite;
			rightArrowLevelSelection.sprite = rightArrowSpriteReplacement;
			rightArrowSpriteReplacement = temp;
			isRightlocked = true;
		}
		else if (PlayerPrefs.GetInt("CompletedLevels") > selectedLevel && isRightlocked)
		{
			Sprite temp = rightArrowLevelSelection.sprite;
			rightArrowLevelSelection.sprite = rightArrowSpriteReplacement;
			rightArrowSpriteReplacement = temp;
			isRightlocked = false;
		}
		else if (PlayerPrefs.GetInt("CompletedLevels") == selectedLevel && !isRightlocked)
		{
			Sprite temp = rightArrowLevelSelection.sprite;
			rightArrowLevelSelection.sprite = rightArrowSpriteReplacement;
			rightArrowSpriteReplacement = temp;
			isRightlocked = true;
		}

	}

}
