using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

/// <summary>
/// The singleton of SceneHome, kept across scenes: the stored settings and totals, the tuning
/// values, the current run, and the in-house ads from the game server.
/// </summary>
public class GameManager : MonoBehaviour
{
	public const string LaunchAdType = "LAUNCH", GameOverAdType = "GAME_OVER";

	/// <summary>
	/// How far past the screen edge a moving object goes before it is disabled.
	/// </summary>
	public static float objectDisableOffset = 1f;
	public static bool isFirebaseAvailable = true;

	public static GameManager Instance { get; private set; }

	public float PlayerJumpSpeed = 5f;
	public float PlayerHorizontalDisplacement = 500f;
	public float PlayerGravityScale = 1f;
	public int MaxPlayAfterRewardAd = 3;
	public int MaxPlayInterstitialAd = 3;
	public int RewardVideoPoint = 50;
	public int CurrentPlayingSceneIndex = 1;
	/// <summary>
	/// True while the in-house launch ad is still due.
	/// </summary>
	public bool WillOpenInHouseAd = true;
	/// <summary>
	/// The game server's base address, ending in '/'.
	/// </summary>
	public string serverUrl;

	public Action<string> OnInHouseAdResult;
	public Action<string> OnInHouseVideoPathCallback;

	public int currentPlayedSession;
	public int CurrentScore { get; set; }
	public bool IsGameOver { get; set; }

	[Serializable]
	private class InHouseAdList
	{
		public InHouseAdData[] ads;
	}

	private readonly CallRestAPI callRestAPI = new CallRestAPI();
	private InHouseAdData[] inHouseAds;
	private AudioManager backgroundAudioManager;

	void Awake()
	{
		if (Instance != null && Instance != this)
		{
			Destroy(gameObject);
			return;
		}
		Instance = this;
		DontDestroyOnLoad(gameObject);
	}

	/// <summary>
	/// The AudioManager with id 0 on this object or its children.
	/// </summary>
	public AudioManager BackgroundAudioManager
	{
		get
		{
			if (backgroundAudioManager == null)
			{
				backgroundAudioManager = Array.Find(GetComponentsInChildren<AudioManager>(true), audioManager => audioManager.id == 0);
			}
			return backgroundAudioManager;
		}
	}

	/// <summary>
	/// Half the width and half the height of the main camera's view, in world units.
	/// </summary>
	public Vector2 ScreenSize
	{
		get
		{
			Camera camera = Camera.main;
			return new Vector2(camera.orthographicSize * camera.aspect, camera.orthographicSize);
		}
	}

	public float BackgroundMusicValue
	{
		get { return PlayerPrefs.GetFloat("BackgroundMusicValue", 1f); }
		set { PlayerPrefs.SetFloat("BackgroundMusicValue", value); }
	}

	public float SoundEffectValue
	{
		get { return PlayerPrefs.GetFloat("SoundEffectValue", 1f); }
		set { PlayerPrefs.SetFloat("SoundEffectValue", value); }
	}

	public bool IsBackgroundMusicOn
	{
		get { return PlayerPrefs.GetInt("IsBackgroundMusicOn", 1) == 1; }
		set { PlayerPrefs.SetInt("IsBackgroundMusicOn", value ? 1 : 0); }
	}

	public bool IsSoundEffectOn
	{
		get { return PlayerPrefs.GetInt("IsSoundEffectOn", 1) == 1; }
		set { PlayerPrefs.SetInt("IsSoundEffectOn", value ? 1 : 0); }
	}

	public bool IsGyroSensorEnabled
	{
		get { return PlayerPrefs.GetInt("IsGyroSensorEnabled", 0) == 1; }
		set { PlayerPrefs.SetInt("IsGyroSensorEnabled", value ? 1 : 0); }
	}

	public int TotalDiamonds
	{
		get { return PlayerPrefs.GetInt("TotalDiamonds", 0); }
		set { PlayerPrefs.SetInt("TotalDiamonds", value); }
	}

	/// <summary>
	/// Keeps the higher of the stored and the new score.
	/// </summary>
	public int BestScore
	{
		get { return PlayerPrefs.GetInt("BestScore", 0); }
		set { PlayerPrefs.SetInt("BestScore", Mathf.Max(BestScore, value)); }
	}

	public string SelectedShipName
	{
		get { return PlayerPrefs.GetString("SelectedShipName", "SHIP0"); }
		set { PlayerPrefs.SetString("SelectedShipName", value); }
	}

	public string SelectedSkinName
	{
		get { return PlayerPrefs.GetString("SelectedSkinName", "SKIN0"); }
		set { PlayerPrefs.SetString("SelectedSkinName", value); }
	}

	/// <summary>
	/// ShipDataHolder as JSON; until the shop stores it, the default in Resources/ShipData.
	/// </summary>
	public string ShipData
	{
		get { return PlayerPrefs.HasKey("ShipData") ? PlayerPrefs.GetString("ShipData") : Resources.Load<TextAsset>("ShipData").text; }
		set { PlayerPrefs.SetString("ShipData", value); }
	}

	public int NoOfPlayAfterInterstitialAd
	{
		get { return PlayerPrefs.GetInt("NoOfPlayAfterInterstitialAd", 0); }
		set { PlayerPrefs.SetInt("NoOfPlayAfterInterstitialAd", value); }
	}

	public int NoOfPlayAfterRewardAd
	{
		get { return PlayerPrefs.GetInt("NoOfPlayAfterRewardAd", 0); }
		set { PlayerPrefs.SetInt("NoOfPlayAfterRewardAd", value); }
	}

	/// <summary>
	/// Seconds played since the game started, added at each game over; not stored.
	/// </summary>
	public int LastSessionTime { get; set; }

	public int TotalPlayedTime
	{
		get { return PlayerPrefs.GetInt("TotalPlayedTime", 0); }
		set { PlayerPrefs.SetInt("TotalPlayedTime", value); }
	}

	/// <summary>
	/// Fetches the ad list and raises OnInHouseAdResult with the answer, or null on failure.
	/// </summary>
	public void GetInHouseAdDetailsFromServer()
	{
		StartCoroutine(callRestAPI.GetDataUsingGetMethod(serverUrl + "ads", "ads", OnInHouseAdDetailsReceived));
	}

	private void OnInHouseAdDetailsReceived(string action, string result)
	{
		if (result != null)
		{
			inHouseAds = JsonUtility.FromJson<InHouseAdList>(result).ads;
		}
		if (OnInHouseAdResult != null)
		{
			OnInHouseAdResult(result);
		}
	}

	/// <summary>
	/// The ad of that type from the last ad list, or null.
	/// </summary>
	public InHouseAdData FindInHouseAdData(string type)
	{
		return inHouseAds == null ? null : Array.Find(inHouseAds, ad => ad.adType == type);
	}

	/// <summary>
	/// Gives the local path of the video at link, downloading it into the cache when missing, or
	/// null when the download fails: to callback when given, else to OnInHouseVideoPathCallback.
	/// </summary>
	public void GetVideoPath(string link, Action<string> callback = null)
	{
		string path = Path.Combine(Application.temporaryCachePath, Path.GetFileName(new Uri(link).AbsolutePath));
		if (File.Exists(path))
		{
			GiveVideoPath(path, callback);
			return;
		}
		StartCoroutine(callRestAPI.DownloadData(link, bytes =>
		{
			if (bytes != null)
			{
				File.WriteAllBytes(path, bytes);
			}
			GiveVideoPath(bytes != null ? path : null, callback);
		}));
	}

	private void GiveVideoPath(string path, Action<string> callback)
	{
		if (callback != null)
		{
			callback(path);
		}
		else if (OnInHouseVideoPathCallback != null)
		{
			OnInHouseVideoPathCallback(path);
		}
	}

	public void SendUserDetailsToServer()
	{
		Dictionary<string, string> bundle = new Dictionary<string, string>
		{
			{ "best_score", BestScore.ToString() },
			{ "total_diamonds", TotalDiamonds.ToString() },
			{ "total_played_time", TotalPlayedTime.ToString() },
			{ "last_session_time", LastSessionTime.ToString() },
			{ "selected_ship", SelectedShipName },
			{ "selected_skin", SelectedSkinName }
		};
		StartCoroutine(callRestAPI.PostDataUsingGetMethod(serverUrl, "user_details", bundle, OnUserDetailsSent));
	}

	private void OnUserDetailsSent(string action, string result)
	{
		Logger.D(action + ": " + (result ?? "failed"));
	}
}
