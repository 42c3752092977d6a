/*
 * A persistent MonoBehaviour that survives scene loads, tracks a string-coded game state and
 * toggles the on-screen driving buttons. UpdateState records the previous state, adjusts
 * Time.timeScale and posts ShowControls or HideControls. OnEnable registers this object for those
 * names, and it also has public methods by those names. The class also opens the in-house
 * promotion, sends the player to the promoted store link, and turns bloom on the main camera on or
 * off from a graphics level saved in PlayerPrefs.
 */
using UnityEngine;
using UnityStandardAssets.ImageEffects;
using Frankfort.Threading.Internal;
using DarkArtsStudios.Utilities;
using UnityEngine.Advertisements;
using UnityEngine.SceneManagement;

public class GameManager : Singleton<GameManager>
{
    public string previousState;
    public string currentState;
    bool processingMenus;
    public InitFPSServer fpsServer;
    public bool isInGame;
    bool showAd;
    public MaterialUI.ScreenView screenView;
    public GameObject inHouseAd;
    public GameObject adsHandler;
    public GoogleAnalyticsV3 googleAnalytics;
    public Communicator stats;
    public RCCMobileButtons buttons;

    /// <summary>
    /// Starting is 0 and Finished is 3. UpdateState works with the strings "0" to "4", not with
    /// this enum.
    /// </summary>
    public enum GameStates
    {
        Starting,
        Finished = 3
    }

    void Start()
    {
        // Keeps this object and its inspector references alive when ApplyConfigurations loads the
        // GamePlay scene.
        DontDestroyOnLoad(this.gameObject);
        stats = Communicator.GetInstance();
    }

    public void Home()
    {
        isInGame = false;
    }

    void OnEnable()
    {
        // Registration happens in OnEnable, so it runs again each time the component is
        // re-enabled.
        Singleton<NotificationCenter>.Instance.AddObserver(this, "ShowAds");
        Singleton<NotificationCenter>.Instance.AddObserver(this, "ShowControls");
        Singleton<NotificationCenter>.Instance.AddObserver(this, "HideControls");
    }

    public void ShowAds()
    {
        // The flag is set and then consumed at once by ResetPromotionAdsTweean, so the promotion
        // opens once per call.
        showAd = true;
        ResetPromotionAdsTweean();
    }

    public void ResetPromotionAdsTweean()
    {
        if (showAd)
        {
            // Needs fpsServer assigned, and its promotion image must carry an EMOpenCloseMotion
            // component.
            fpsServer.texture.gameObject.GetComponent<EMOpenCloseMotion>().Open(true);
            showAd = false;
        }
    }

    public void OpenURL()
    {
        // Reads the market link from whichever model is currently loaded, server or local.
        Application.OpenURL(GameData.fpsModel.ads.trafficRedirectionInfo.marketURL);
    }

    public void ClosePromotionAds()
    {
        inHouseAd.SetActive(false);
    }

    /// <summary>
    /// Example: moving from "1" to "3" leaves previousState as "1", posts HideControls and leaves
    /// timeScale unchanged. "2" and any unrecognized value only record the state.
    /// </summary>
    public void UpdateState(string g)
    {
        previousState = currentState;
        currentState = g;

        switch (currentState)
        {
            case "0":
                Time.timeScale = 1;
                break;

            case "1":
                Time.timeScale = 1;
                Singleton<NotificationCenter>.Instance.PostNotification(this, "ShowControls");
                break;

            case "2":
                break;

            case "3":
                Singleton<NotificationCenter>.Instance.PostNotification(this, "HideControls");
                break;

            case "4":
                Singleton<NotificationCenter>.Instance.PostNotification(this, "HideControls");
                break;

        }
    }

    public void ShowControls()
    {
        buttons.gameObject.SetActive(true);
    }

    public void HideControls()
    {
        buttons.gameObject.SetActive(false);
    }

    /// <summary>
    /// Levels 1 to 3 are stored under the graphics key and written to disk with Save. Only level 1
    /// turns bloom off, while levels 2 and 3 both turn it on. Any other id changes nothing.
    /// </summary>
    public void SetGraphics(int id)
    {
        switch (id)
        {
            case 1:
                PlayerPrefs.SetInt("graphics", 1);
                PlayerPrefs.Save();
                Camera.main.gameObject.GetComponent<BloomOptimized>().enabled = false;
                break;
            case 2:
                PlayerPrefs.SetInt("graphics", 2);
                PlayerPrefs.Save();
                Camera.main.gameObject.GetComponent<BloomOptimized>().enabled = true;
                break;
            case 3:
                PlayerPrefs.SetInt("graphics", 3);
                PlayerPrefs.Save();
                Camera.main.gameObject.GetComponent<BloomOptimized>().enabled = true;
                break;
        }
    }

    public void ChangeGraphics()
    {
        // Reapplies the saved level and defaults to 1, bloom off, when no level was ever saved. It
        // needs a main camera with a BloomOptimized component.
        switch (PlayerPrefs.GetInt("graphics", 1))
        {
            case 1:
                PlayerPrefs.SetInt("graphics", 1);
                PlayerPrefs.Save();
                Camera.main.gameObject.GetComponent<BloomOptimized>().enabled = false;
                break;
            case 2:
                PlayerPrefs.SetInt("graphics", 2);
                PlayerPrefs.Save();
                Camera.main.gameObject.GetComponent<BloomOptimized>().enabled = true;
                break;
            case 3:
                PlayerPrefs.SetInt("graphics", 3);
                PlayerPrefs.Save();
                Camera.main.gameObject.GetComponent<BloomOptimized>().enabled = true;
                break;
        }
    }
}
