/*
 * Fetches the remote game configuration at startup and falls back to local data when the request
 * fails or is too slow, then applies the configuration and loads gameplay. Start arms a Timeout
 * call and sends an HTTP request. On success, the request callback hands the body to GameData on
 * the main thread and downloads the promotion icon. Every failure path, and the timer, load the
 * saved or bundled model instead. Each path checks and sets isServerConfigured, so once one path
 * has configured the game, the others skip loading.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using BestHTTP;
using Frankfort.Threading.Internal;
using DarkArtsStudios.Utilities;
using System.IO;
using System;
using UnityEngine.Networking;
using UnityEngine.UI;

public class InitFPSServer : MonoBehaviour
{
	#region Variables
	public string url = string.Empty;
	public string responseData = string.Empty;
	public bool isServerConfigured = false;

	HTTPRequest request;
	public string status = string.Empty;
	/// <summary>
	/// (1 MiB / 4) / 64 = 262144 / 64 = 4096 bytes.
	/// </summary>
	int fragmentSize = (1 * 1024 * 1024 / 4) / 64; // 4KB
	public float progress = 0f;
	#endregion

	#region Unity Methods
	public Image texture;
	public float timeout = 0f;


	void OnDestroy()
	{
		// The callbacks are cleared before aborting so the abort does not reach the callback
		// below, which would otherwise load local configurations for an object that is being
		// destroyed.
		if (request != null && request.State < HTTPRequestStates.Finished)
		{
			request.OnProgress = null;
			request.Callback = null;

			request.Abort();
		}
	}

	/// <summary>
	/// Downloads the icon named in the current model, caches it as icon.png for LoadLocalIcon, and
	/// shows it on the promotion image. The next screen opens whether the download succeeded or
	/// not.
	/// </summary>
	IEnumerator LoadRedirectionAds()
	{
		Debug.Log("WWW download >" + GameData.fpsModel.ads.trafficRedirectionInfo.icon);

		using (WWW www = new WWW(GameData.fpsModel.ads.trafficRedirectionInfo.icon))
		{
			yield return www;

			if (www.error != null)
			{
				Debug.Log("WWW download had an error:" + www.error);
			}
			else
			{
				Debug.Log(www.texture.name);
				byte[] bytes = www.texture.EncodeToPNG();
				var file = File.Open(Application.persistentDataPath + "/icon.png", FileMode.Create);
				var binary = new BinaryWriter(file);
				binary.Write(bytes);
				file.Close();

				this.texture.sprite = Sprite.Create(www.texture, new Rect(0, 0, www.texture.width, www.texture.height), new Vector2(0.5f, 0.5f));
				
			}
			Singleton<GameManager>.Instance.screenView.NextScreen(true);
		}
	}
    /// <summary>
    /// Prefers the icon cached by LoadRedirectionAds, then the bundled one. It returns null if
    /// neither exists.
    /// </summary>
    public static Texture2D LoadLocalIcon()
    {
        Texture2D icon = null;
        
        if (File.Exists(Application.persistentDataPath + "/icon.png"))
        {
            Debug.LogError(Application.persistentDataPath);
            icon = LoadPNG(Application.persistentDataPath + "/icon.png");
        }
        else
        {
            icon = Resources.Load<Texture2D>("ServerConfigurations/icon");
		}

		return icon;
    }

    public static Texture2D LoadPNG(string filePath)
    {

        Texture2D tex = null;
        if (File.Exists(filePath))
        {
            byte[] fileData = File.ReadAllBytes(filePath);
            tex = new Texture2D(2, 2);
            tex.LoadImage(fileData); //..this will auto-resize the texture dimensions.
        }
        return tex;
    }

    void RequestConfigurations()
	{
		this.request = new HTTPRequest(new Uri(url), (req, resp) =>
		{
			switch (req.State)
			{
				case HTTPRequestStates.Processing:
					status = "Processing";
					break;
				case HTTPRequestStates.Finished:
					{
						if (resp.IsSuccess)
						{
							// Skips the response if Timeout has already loaded local data. The
							// flag is set before dispatching so the timer cannot start a second
							// load in the meantime.
							if (!isServerConfigured)
							{
								// Decodes the body with the platform's default text encoding.
								responseData = System.Text.Encoding.Default.GetString(resp.Data);
								this.isServerConfigured = true;
								LoadServerConfigurations();
							}
							status = "Streaming finished!";	
							this.request = null;
						}
						else
						{
							status = string.Format("Request finished Successfully, but the server sent an error. Status Code: {0}-{1} Message: {2}", resp.StatusCode, resp.Message, resp.DataAsText);
							Debug.LogWarning(status);
							if (!isServerConfigured)
							{
								LoadLocalConfigurations();
							}
							this.request = null;
						}
					}
					break;

				case HTTPRequestStates.Error:
					status = "Request Finished with Error! " + (req.Exception != null ? (req.Exception.Message + "\n" + req.Exception.StackTrace) : "No Exception");
					Debug.LogError(status);
					if (!isServerConfigured)
					{
						LoadLocalConfigurations();
					}
					this.request = null;
					break;

				case HTTPRequestStates.Aborted:
					status = "Request Aborted!";
					Debug.LogWarning(status);
					if (!isServerConfigured)
					{
						LoadLocalConfigurations();
					}
					this.request = null;
					break;

				case HTTPRequestStates.ConnectionTimedOut:
					status = "Connection Timed Out!";
					Debug.LogError(status);
					if (!isServerConfigured)
					{
						LoadLocalConfigurations();
					}
					this.request = null;
					break;

				case HTTPRequestStates.TimedOut:
					status = "Processing the request Timed Out!";
					Debug.LogError(status);
					if (!isServerConfigured)
					{
						LoadLocalConfigurations();
					}
					this.request = null;
					break;
			}
		});

		this.request.DisableCache = true;
		this.request.UseStreaming = false;
		this.request.StreamFragmentSize = fragmentSize;
		this.request.Send();
	}

	public void Start()
	{
		MainThreadDispatcher.Init();
		// Armed before the request is sent, so a slow server cannot delay startup longer than
		// timeout seconds.
		Invoke("Timeout", timeout);
		RequestConfigurations ();
	}

	void Timeout()
	{
		if (!isServerConfigured)
		{
			isServerConfigured = true;
			LoadLocalConfigurations();
		}
	}


	void LoadServerConfigurations()
	{
		// Order matters: SaveFPSModel parses the response before the icon download reads its URL
		// and before ApplyConfigurations reads the model.
		Loom.DispatchToMainThread(() =>
		{
			GameData.SaveFPSModel(this.responseData);
			StartCoroutine(LoadRedirectionAds());
			ApplyConfigurations();
		}, false, true);
	}


	void LoadLocalConfigurations()
	{
		Debug.Log("Loading Local Configurations");
		// Sets the flag here as well, so a failure arriving through the HTTP callback also stops
		// the timer from loading a second time.
		this.isServerConfigured = true;
		GameData.LoadFPSModel();
        Texture2D icon = LoadLocalIcon();
        this.texture.sprite = Sprite.Create(icon, new Rect(0, 0, icon.width, icon.height), new Vector2(0.5f, 0.5f));
        
        ApplyConfigurations();
		Singleton<GameManager>.Instance.screenView.NextScreen(true);
	}

	void ApplyConfigurations()
	{
		// Converts two-character backslash-n sequences in the configured text into real line
		// breaks, so "Play\\nnow" shows on two lines. Child 0 must hold the title Text and child 1
		// the description Text.
		this.texture.transform.GetChild (0).GetComponent<Text> ().text = GameData.fpsModel.ads.trafficRedirectionInfo.title.Replace ("\\n", "\n");
		this.texture.transform.GetChild (1).GetComponent<Text> ().text = GameData.fpsModel.ads.trafficRedirectionInfo.description.Replace ("\\n", "\n");

		Singleton<GameManager>.Instance.googleAnalytics.enabled = GameData.fpsModel.fpsAnalytics.enabled;
		Singleton<GameManager>.Instance.googleAnalytics.androidTrackingCode = GameData.fpsModel.fpsAnalytics.androidID;
		Singleton<GameManager>.Instance.googleAnalytics.IOSTrackingCode = GameData.fpsModel.fpsAnalytics.iOSID;
		Singleton<GameManager>.Instance.googleAnalytics.otherTrackingCode = GameData.fpsModel.fpsAnalytics.windowID;

		// Comes last, so the analytics fields above are copied before the scene changes.
		SceneManager.LoadScene("GamePlay");
	}

	public bool IsServerConfigured
	{
		get
		{
			return isServerConfigured;
		}
	}

	#endregion
}
