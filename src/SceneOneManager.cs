/*
 * Runs the play scene: it spawns the ship prefab matching the saved ship and skin, waits on the
 * instruction panel until the first touch or arrow key, then moves CurrentSceneStatus through
 * IDLE, PLAY, PAUSE and END. A System.Timers.Timer adds one point per second of real time to
 * GameManager's score while playing, and Update copies that score to the screen at most about once
 * a second. Panel changes go through SwitchView, which fades a full-screen CanvasGroup in, swaps
 * panels and fades it back out. At game over it may offer a rewarded-video continue, show an
 * interstitial or play an in-house video ad, and it logs Firebase events along the way.
 */
using System;
using System.Collections;
using System.Timers;
using System.Text;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using TMPro;

public class SceneOneManager : GameSceneManager
{
	/// <summary>
	/// Ship prefabs, one per ship and skin; InitializeShip clones one of them, chosen by
	/// GameManager's SelectedShipName and SelectedSkinName.
	/// </summary>
	public GameObject ship0Skin0;
	public GameObject ship0Skin1;
	public GameObject ship0Skin2;
	public GameObject ship1Skin0;
	public GameObject ship1Skin1;
	public GameObject ship1Skin2;

	public GameObject ship2Skin0;
	public GameObject ship2Skin1;
	public GameObject ship2Skin2;

	public GameObject scorePanel;
	public GameObject gamePausePanel;
	public GameObject gameOverPanel;
	public GameObject gamePlayInstructionPanelOnTap;
	public GameObject gamePlayInstructionPanelOnGyro;
	/// <summary>
	/// Shown by UpdateDiamonds only while TotalDiamonds is above zero.
	/// </summary>
	public GameObject coinPanel;
	public Button buttonContinuePlaying;
	/// <summary>
	/// Its OnAnimationCompleted event hides the continue button and shows an interstitial without
	/// the 0.3 s delay.
	/// </summary>
	public SpriteAnimation imageAnimation;
	/// <summary>
	/// Prefab asset that GameOver moves to the ship's position before cloning it.
	/// </summary>
	public GameObject explosionParticlePrefab;

	public GameObject inHouseVideoAdBoxGameOver;
	public GameObject inHouseVideoAdBoxFullScreen;
	public VideoStreamer videoStreamerFullScreen;
	public VideoStreamer videoStreamerGameOver;


	public TextMeshProUGUI scoreText;
	public TextMeshProUGUI diamondsText;
	public GameObject restartButton;
	public GameObject shareButton;
	public GameObject homeButton;
	public Text currentScoreText;
	public Text bestScoreText;
	public Text totalDiamondsText;
	public TextMeshProUGUI fpsText;
	/// <summary>
	/// Either the gyro or the tap instruction panel, chosen in Start and faded out by
	/// RemovePlayInstructionPanel.
	/// </summary>
	GameObject currentPlayInstructionPanel = null;
	/// <summary>
	/// Created in OnEnable and disposed in OnDisable; its Elapsed handler adds a point every 1000
	/// ms of real time, so the score ignores Time.timeScale and pausing must disable the timer
	/// separately.
	/// </summary>
	Timer timer = null;
	/// <summary>
	/// Kept so OnDisable detaches the same delegate instance that OnEnable attached.
	/// </summary>
	ElapsedEventHandler elapsedEventHandler = null;
	/// <summary>
	/// Full-screen overlay: alpha 1 covers the scene, alpha 0 reveals it, and raycasts are blocked
	/// while a fade runs.
	/// </summary>
	public CanvasGroup faderCanvasGroup;
	/// <summary>
	/// Divisor in Fade's step size; the step is applied once per frame, so this is not a length in
	/// seconds (see Fade).
	/// </summary>
	float fadeDuration = 3f;

	public SceneStatus CurrentSceneStatus { get; private set; } // Track the current State of the game scene.
	/// <summary>
	/// Diamonds collected in the current run; reset to zero at each start or restart, and
	/// subtracted from TotalDiamonds at game end to recover the total before the run.
	/// </summary>
	public static int CurrentDiamonds { get; set; }

	AdMob adMob;
	GameObject currentShip;
	bool isGyroSensorEnabled = false;
	/// <summary>
	/// Zero means not yet measured, so the first frame rate read becomes the minimum.
	/// </summary>
	float minFps = 0f;
	float maxFps = 0f;
	float fps = 0f;
	StringBuilder fpsStringBuilder = new StringBuilder();
	InHouseAdData inHouseAdData = null;
	int timeSpend = 0;
	/// <summary>
	/// Set by the reward callback and checked when the rewarded video closes; cleared before each
	/// showing so an earlier reward does not carry over.
	/// </summary>
	bool isUserRewarded = false;
	/// <summary>
	/// Guards UpdateScore so only one refresh coroutine is live at a time.
	/// </summary>
	bool isScoreUpdatingInProgress = false;
	/// <summary>
	/// Cached to avoid a new allocation every second; it waits in scaled time, so score refreshes
	/// stop while Time.timeScale is 0.
	/// </summary>
	WaitForSeconds waitForSeconds = new WaitForSeconds(1f);
	/// <summary>
	/// Screenshot file path; null until TakeScreenShot sets it.
	/// </summary>
	string path = null;
	/// <summary>
	/// Keeps CaptureImage from starting a second capture before the first file has been read back.
	/// </summary>
	bool screenShotInProgress = false;

	void Awake()
	{
		// The scene starts idle, and Update waits in this state for the first input.
		CurrentSceneStatus = SceneStatus.IDLE;
	}

	void OnEnable()
	{
		// A new timer per enable, matched by Dispose in OnDisable; it is configured here but only
		// started by OnGamePlay.
		timer = new Timer();
		elapsedEventHandler = new ElapsedEventHandler(OnTimedEvent);
		timer.Elapsed += elapsedEventHandler;
		timer.Interval = 1000;
		imageAnimation.OnAnimationCompleted += OnAnimationCompleted; // Register an event

		// Each handler attached here is removed in OnDisable, so it is attached once per enable.
		adMob = new AdMob();
		adMob.OnRewardAdClosed += HandleRewardBasedVideoClosed;
		adMob.OnRewardAdRewarded += HandleRewardBasedVideoRewarded;
		videoStreamerFullScreen.OnVideoPlay += OnVideoPlayFullScreen;
		videoStreamerFullScreen.OnVideoStop += OnVideoStopFullScreen;
		videoStreamerGameOver.OnVideoPlay += OnVideoPlayGameOver;
		videoStreamerGameOver.OnVideoStop += OnVideoStopGameOver;
		// The launch ad's video path arrives here later, after StartInHouseAd asks GameManager for
		// it.
		GameManager.Instance.OnInHouseVideoPathCallback += OnInHouseVideoPathReceived;
	}

	void OnDisable()
	{
		timer.Elapsed -= elapsedEventHandler;
		timer.Dispose();
		imageAnimation.OnAnimationCompleted -= OnAnimationCompleted; // Unregister an event
		adMob.RemoveRewardBasedVideoAdDelegates();
		adMob.OnRewardAdClosed -= HandleRewardBasedVideoClosed;
		adMob.OnRewardAdRewarded -= HandleRewardBasedVideoRewarded;
		videoStreamerFullScreen.OnVideoPlay -= OnVideoPlayFullScreen;
		videoStreamerFullScreen.OnVideoStop -= OnVideoStopFullScreen;
		videoStreamerGameOver.OnVideoPlay -= OnVideoPlayGameOver;
		videoStreamerGameOver.OnVideoStop -= OnVideoStopGameOver;
		GameManager.Instance.OnInHouseVideoPathCallback -= OnInHouseVideoPathReceived;
	}

	void Start()
	{
		// timeScale persists across scene loads, and this class leaves it at 0 on pause and game
		// over, so it is reset before anything runs.
		Time.timeScale = 1;
		isGyroSensorEnabled = GameManager.Instance.IsGyroSensorEnabled;
		if (isGyroSensorEnabled)
		{
			currentPlayInstructionPanel = gamePlayInstructionPanelOnGyro;
		}
		else
		{
			currentPlayInstructionPanel = gamePlayInstructionPanelOnTap;
		}
		currentPlayInstructionPanel.SetActive(true);
		// Score and session seconds start at zero; OnGamePlay resets them again once input
		// arrives.
		GameManager.Instance.CurrentScore = 0;
		GameManager.Instance.currentPlayedSession = 0;
		scoreText.text = GameManager.Instance.CurrentScore.ToString();
		diamondsText.text = GameManager.Instance.TotalDiamonds.ToString();
		// The frame-rate readout exists only in development builds; Update also checks
		// isDebugBuild before writing to it.
		fpsText.gameObject.SetActive(Debug.isDebugBuild);
		InitializeShip();
		adMob.LoadAllAds();
		adMob.ShowAd(AdMob.AdType.BannerAd);
		// The launch in-house ad and the analytics run later in a coroutine without holding up
		// scene start.
		StartCoroutine(StartInHouseAd());
	}

	// Update is called once per frame
	void Update()
	{
		// Only the first input while idle starts a run; OnGamePlay switches to PLAY, so later
		// frames skip this block.
		if (CurrentSceneStatus == SceneStatus.IDLE)
		{
			// On phones any touch starts the game whatever the control mode; elsewhere the key
			// depends on the mode: Up arrow for gyro, Left or Right arrow for tap.
			if (Application.platform == RuntimePlatform.IPhonePlayer || Application.platform == RuntimePlatform.Android)   // Check mobile
			{
				if (Input.touchCount > 0)
				{
					StartCoroutine(RemovePlayInstructionPanel());
					OnGamePlay();
				}
			}
			else if (isGyroSensorEnabled)
			{
				if (Input.GetKeyDown(KeyCode.UpArrow))
				{
					StartCoroutine(RemovePlayInstructionPanel());
					OnGamePlay();
				}
			}
			else
			{
				if (Input.GetKeyDown(KeyCode.LeftArrow) || Input.GetKeyDown(KeyCode.RightArrow))
				{
					StartCoroutine(RemovePlayInstructionPanel());
					OnGamePlay();
				}
			}
		}

		// A new refresh starts only after the previous one finishes its one-second wait, which
		// limits score text updates to about one per second.
		if (!isScoreUpdatingInProgress)
		{
			StartCoroutine(UpdateScore());
		}
		if (Debug.isDebugBuild && fpsText != null && Time.timeScale >= 1f)
		{
			// Average frame rate since startup, not the current frame's: for example 600 frames
			// after 10 s gives 60.
			fps = Time.frameCount / Time.time;
			if (fps <= minFps || minFps == 0f)
			{
				minFps = fps;
			}
			else if (fps >= maxFps || maxFps == 0f)
			{
				maxFps = fps;
			}

			// Resetting the length reuses one builder instead of making a new buffer every frame.
			fpsStringBuilder.Length = 0;
			fpsStringBuilder.Append("Min fps: ");
			fpsStringBuilder.Append((int)minFps);
			fpsStringBuilder.Append("\n");
			fpsStringBuilder.Append("Fps: ");
			fpsStringBuilder.Append((int)fps);
			fpsStringBuilder.Append("\n");
			fpsStringBuilder.Append("Max fps: ");
			fpsStringBuilder.Append((int)maxFps);
			fpsText.text = fpsStringBuilder.ToString();
		}
	}


	void OnDestroy()
	{
		adMob.RemoveAd(AdMob.AdType.BannerAd);
		StopCoroutine(StartInHouseAd());
	}

	IEnumerator StartInHouseAd()
	{
		// When the launch ad is enabled, it waits four real seconds, unaffected by timeScale, then
		// asks for the video's local path; playback starts later in OnInHouseVideoPathReceived.
		if (GameManager.Instance.WillOpenInHouseAd)
		{
			yield return new WaitForSecondsRealtime(4);
			inHouseAdData = GameManager.Instance.FindInHouseAdData(GameManager.LaunchAdType);
			if (inHouseAdData != null)
			{
				GameManager.Instance.GetVideoPath(inHouseAdData.adLink);
			}
		}

		// These analytics run whether or not an ad was requested.
		Firebase.Analytics.FirebaseAnalytics.LogEvent("scene_open", "name", "ScenePlay");
		Firebase.Analytics.FirebaseAnalytics.SetUserProperty("gyro_enabled", isGyroSensorEnabled ? "YES" : "NO");
		Firebase.Analytics.FirebaseAnalytics.SetUserProperty("like_background_music", GameManager.Instance.IsBackgroundMusicOn ? "YES" : "NO");
		Firebase.Analytics.FirebaseAnalytics.SetUserProperty("like_sound", GameManager.Instance.IsSoundEffectOn ? "YES" : "NO");

		yield return null;
	}

	public void OnInHouseVideoPathReceived(string path)
	{
		// Plays only when a path arrived and StartInHouseAd found launch ad data.
		if (path != null && inHouseAdData != null)
		{
			inHouseAdData.CachePath = path;

			// Play
			videoStreamerFullScreen.Play(inHouseAdData);
		}
	}

	IEnumerator RemovePlayInstructionPanel()
	{
		if (currentPlayInstructionPanel != null)
		{
			SpriteRenderer[] spriteRenderers = currentPlayInstructionPanel.GetComponentsInChildren<SpriteRenderer>();
			// With no sprite renderers there is nothing to fade, so the panel is simply hidden.
			if (spriteRenderers == null || spriteRenderers.Length == 0)
			{
				currentPlayInstructionPanel.SetActive(false);
				yield return null;
			}
			else
			{
				// Alpha steps 1, 0.97, 0.94 and on down to about 0.01, roughly 34 steps; each
				// 0.001 s real-time wait lasts at least one frame, so the fade takes about 34
				// frames and still runs while time is frozen.
				for (float f = 1f; f > 0; f -= 0.03f)
				{
					for (int i = 0; i < spriteRenderers.Length; i++)
					{
						SpriteRenderer item = spriteRenderers[i];
						Color color = item.color;
						color.a = f;
						item.color = color;
					}
					yield return new WaitForSecondsRealtime(0.001f);
				}
				currentPlayInstructionPanel.SetActive(false);
				yield return null;
			}
		}
	}

	/// <summary>
	/// Matches the ship name first, then the skin; an unknown skin falls back to ship0Skin0, and an
	/// unknown ship uses ship 0's skins. OnGamePlay later activates the clone.
	/// </summary>
	void InitializeShip()
	{
		if (GameManager.Instance.SelectedShipName == "SHIP0")
		{
			if (GameManager.Instance.SelectedSkinName == "SKIN0")
			{
				currentShip = Instantiate(ship0Skin0);
			}
			else if (GameManager.Instance.SelectedSkinName == "SKIN1")
			{
				currentShip = Instantiate(ship0Skin1);
			}
			else if (GameManager.Instance.SelectedSkinName == "SKIN2")
			{
				currentShip = Instantiate(ship0Skin2);
			}
			else
			{
				currentShip = Instantiate(ship0Skin0);
			}
		}
		else if (GameManager.Instance.SelectedShipName == "SHIP1")
		{
			if (GameManager.Instance.SelectedSkinName == "SKIN0")
			{
				currentShip = Instantiate(ship1Skin0);
			}
			else if (GameManager.Instance.SelectedSkinName == "SKIN1")
			{
				currentShip = Instantiate(ship1Skin1);
			}
			else if (GameManager.Instance.SelectedSkinName == "SKIN2")
			{
				currentShip = Instantiate(ship1Skin2);
			}
			else
			{
				currentShip = Instantiate(ship0Skin0);
			}
		}
		else if (GameManager.Instance.SelectedShipName == "SHIP2")
		{
			if (GameManager.Instance.SelectedSkinName == "SKIN0")
			{
				currentShip = Instantiate(ship2Skin0);
			}
			else if (GameManager.Instance.SelectedSkinName == "SKIN1")
			{
				currentShip = Instantiate(ship2Skin1);
			}
			else if (GameManager.Instance.SelectedSkinName == "SKIN2")
			{
				currentShip = Instantiate(ship2Skin2);
			}
			else
			{
				currentShip = Instantiate(ship0Skin0);
			}
		}
		else
		{
			if (GameManager.Instance.SelectedSkinName == "SKIN0")
			{
				currentShip = Instantiate(ship0Skin0);
			}
			else if (GameManager.Instance.SelectedSkinName == "SKIN1")
			{
				currentShip = Instantiate(ship0Skin1);
			}
			else if (GameManager.Instance.SelectedSkinName == "SKIN2")
			{
				currentShip = Instantiate(ship0Skin2);
			}
			else
			{
				currentShip = Instantiate(ship0Skin0);
			}
		}
	}

	/// <summary>
	/// Only an active run is paused when focus is lost; the idle, paused and ended states are left
	/// as they are.
	/// </summary>
	void OnApplicationFocus(bool focus)
	{
		// If the _gameState is Playing while the application looses focus, set the _gameState to be in Paused mode.
		if (!focus)
		{
			switch (CurrentSceneStatus)
			{
				case SceneStatus.IDLE:
					break;
				case SceneStatus.PLAY:
					OnGamePause();
					break;
				case SceneStatus.PAUSE:
					break;
				case SceneStatus.END:
					break;
			}
		}
	}

	/// <summary>
	/// Raised by System.Timers.Timer on a thread-pool thread once per real second; each tick adds
	/// one point and one second of session time.
	/// </summary>
	void OnTimedEvent(object source, ElapsedEventArgs e)
	{
		GameManager.Instance.CurrentScore += 1;
		GameManager.Instance.currentPlayedSession += 1;
	}

	/// <summary>
	/// Starts a run: timer on, score and run diamonds back to zero, ship shown. Each run also
	/// counts toward both ad-frequency counters that ManagePanelVisibility compares at game end.
	/// </summary>
	public override void OnGamePlay()
	{
		CurrentSceneStatus = SceneStatus.PLAY;
		Time.timeScale = 1;
		timer.Start();
		timer.Enabled = true;
		GameManager.Instance.CurrentScore = 0;
		GameManager.Instance.currentPlayedSession = 0;
		CurrentDiamonds = 0;
		GameManager.Instance.IsGameOver = false;
		currentShip.SetActive(true);
		GameManager.Instance.NoOfPlayAfterInterstitialAd += 1;
		GameManager.Instance.NoOfPlayAfterRewardAd += 1;
		Firebase.Analytics.FirebaseAnalytics.LogEvent("game_play", "status", "Game Playing");
	}

	public override void OnGamePause()
	{
		CurrentSceneStatus = SceneStatus.PAUSE;
		// Stops physics and scaled waits; the score timer runs outside Unity's time, so it is
		// stopped separately.
		Time.timeScale = 0f;
		timer.Enabled = false;
		// Fade advances per frame rather than by scaled seconds, so the switch to the pause panel
		// still completes at timeScale 0.
		StartCoroutine(SwitchView(CurrentSceneStatus));
		Firebase.Analytics.FirebaseAnalytics.LogEvent("game_play", "status", "Game Pause");
	}

	/// <summary>
	/// Counts as another play for ad frequency, like OnGamePlay, but keeps the current score; the
	/// timer comes back on only after the view switch in GameResumed.
	/// </summary>
	public override void OnGameResume()
	{
		CurrentSceneStatus = SceneStatus.PLAY;
		currentShip.SetActive(true);
		GameManager.Instance.NoOfPlayAfterInterstitialAd += 1;
		GameManager.Instance.NoOfPlayAfterRewardAd += 1;
		StartCoroutine(RemovePlayInstructionPanel());
		StartCoroutine(GameResumed());
		Firebase.Analytics.FirebaseAnalytics.LogEvent("game_play", "status", "Game Resume");
	}

	IEnumerator GameResumed()
	{
		// timeScale stays at 0 until the panel fade completes; the timer and the game-over flag
		// are restored only after that.
		yield return StartCoroutine(SwitchView(CurrentSceneStatus));
		timer.Enabled = true;
		GameManager.Instance.IsGameOver = false;
		// timeScale grows by half of itself each frame: 0.1, 0.15, 0.225, 0.34, 0.51, 0.76 and
		// then 1. That is about six frames from slow motion to normal speed.
		Time.timeScale = 0.1f;

		while (Time.timeScale < 1f)
		{
			float value = Time.timeScale * 0.5f;
			if (Time.timeScale + value < 1f)
			{
				Time.timeScale += value;
			}
			else
			{
				Time.timeScale = 1f;
			}
			yield return 0;
		}
	}

	public override void OnGameHomeScreen()
	{
		Time.timeScale = 1f;
		// Clears the launch-ad flag that StartInHouseAd checks before it waits for and requests an
		// ad.
		GameManager.Instance.WillOpenInHouseAd = false;
		SceneManager.LoadScene("SceneHome");
	}

	public override void OnGameEnd()
	{
		// The END check turns every call after the first into a no-op, so the explosion and
		// analytics happen once per run.
		if (CurrentSceneStatus != SceneStatus.END)
		{
			CurrentSceneStatus = SceneStatus.END;
			GameManager.Instance.IsGameOver = true;
			// Stopping the timer freezes the score, so CurrentScore below is the final score for
			// this run.
			timer.Stop();
			StartCoroutine(GameOver());
			Firebase.Analytics.FirebaseAnalytics.LogEvent("game_play", "status", "Game Over");
			Firebase.Analytics.Parameter[] parameters = {
				new Firebase.Analytics.Parameter("current_score", GameManager.Instance.CurrentScore),
				new Firebase.Analytics.Parameter("best_score", GameManager.Instance.BestScore),
				new Firebase.Analytics.Parameter("current_diamonds", CurrentDiamonds),
				new Firebase.Analytics.Parameter("total_diamonds", GameManager.Instance.TotalDiamonds)
			};
			Firebase.Analytics.FirebaseAnalytics.LogEvent("game_data", parameters);
		}
	}

	IEnumerator GameOver()
	{
		// Moving the prefab asset before cloning makes the clone spawn where the ship was.
		explosionParticlePrefab.transform.position = currentShip.transform.position;
		Instantiate(explosionParticlePrefab);
		currentShip.SetActive(false);
		// This scaled wait lets the explosion play for 0.3 s before time freezes.
		yield return new WaitForSeconds(0.3f);
		Time.timeScale = 0f;
		// No fades here: the game-over panel appears at once, then SwitchView runs the count-up in
		// DisplayDataOnGameEnd.
		yield return StartCoroutine(SwitchView(CurrentSceneStatus, false, false));
	}

	public override void OnGameRestart()
	{
		// Restart is refused while an interstitial or rewarded ad is waiting to show, so a new run
		// cannot start underneath it.
		if (!adMob.IsInterstitialAdWaitingForShow && !adMob.IsRewardBasedVideoAdWaitingForShow)
		{
			StartCoroutine(GameRestart());
			videoStreamerGameOver.Stop();
			GameManager.Instance.GetInHouseAdDetailsFromServer();
			GameManager.Instance.SendUserDetailsToServer();
			Firebase.Analytics.FirebaseAnalytics.LogEvent("game_play", "status", "Game Restart");
		}
	}

	/// <summary>
	/// Fades to black, rebuilds the level while hidden, then SwitchView(PLAY) swaps panels and
	/// fades back; its own Fade(1f) ends at once because alpha is already 1. Only after that does
	/// OnGamePlay start the timer.
	/// </summary>
	IEnumerator GameRestart()
	{
		GameManager.Instance.IsGameOver = false;
		GameManager.Instance.CurrentScore = 0;
		GameManager.Instance.currentPlayedSession = 0;
		CurrentDiamonds = 0;
		scoreText.text = GameManager.Instance.CurrentScore.ToString();
		diamondsText.text = GameManager.Instance.TotalDiamonds.ToString();
		inHouseVideoAdBoxGameOver.SetActive(false);

		yield return StartCoroutine(Fade(1f));
		ResetGameObjects();
		yield return StartCoroutine(SwitchView(SceneStatus.PLAY));
		OnGamePlay();
	}

	public void CloseInHouseAd()
	{
		videoStreamerFullScreen.Stop();
		Firebase.Analytics.FirebaseAnalytics.LogEvent("in_house_ad", "status", "Closed");
	}

	public void OpenAppStore(int index)
	{
		// Index 0 is the full-screen launch ad, which takes clicks only once its streamer allows
		// interaction; any other index is the game-over ad.
		if (index == 0)
		{
			if (videoStreamerFullScreen == null || !videoStreamerFullScreen.IsUserInteractionEnabled)
			{
				return;
			}
		}

		string adType = index == 0 ? GameManager.LaunchAdType : GameManager.GameOverAdType;
		InHouseAdData adData = GameManager.Instance.FindInHouseAdData(adType);
		if (adData != null) {

			// Android gets the Play Store link; every other platform gets the App Store link.
			string storeUrl = Application.platform == RuntimePlatform.Android ? adData.dynamicLinkPlayStore : adData.dynamicLinkAppStore;
			Application.OpenURL(storeUrl);
			Firebase.Analytics.FirebaseAnalytics.LogEvent("in_house_ad_click", "ad_id", adData.adId);
		}
	}

	public override void OnGameQuit()
	{
		Application.Quit();
	}

	public override void OnShare()
	{
		StringBuilder msg = new StringBuilder();
		// The share text holds the best score, not the current run's score.
		msg.Append("I just played jump survival! can you beat my score? ");
		msg.Append(GameManager.Instance.BestScore);
		msg.Append(". for android: https://play.google.com/store/apps/details?id=com.example.jumpsurvival");
		new NativeShare().SetSubject("Beat my score!").SetText(msg.ToString()).Share();
		Firebase.Analytics.FirebaseAnalytics.LogEvent("share", "message", "Closed");
	}

	/// <summary>
	/// Continues after a rewarded video by clearing hazards and pickups closer to the camera centre
	/// than 80 % of its orthographic size, so the ship does not come back into them. With size 5
	/// the radius is 4 units: an object 3.9 units away is disabled, one 4.1 away stays.
	/// </summary>
	void OnContinuePlaying()
	{
		Shuriken[] shurikens = FindObjectsOfType<Shuriken>();
		for (int i = 0; i < shurikens.Length; i++)
		{
			float distance = Vector2.Distance(Camera.main.transform.position, shurikens[i].transform.position);
			if (distance < (Camera.main.orthographicSize * 0.8f))
			{
				shurikens[i].DisableGameObject();
			}
		}

		Diamond[] diamonds = FindObjectsOfType<Diamond>();
		for (int i = 0; i < diamonds.Length; i++)
		{
			float distance = Vector2.Distance(Camera.main.transform.position, diamonds[i].transform.position);
			if (distance < (Camera.main.orthographicSize * 0.8f))
			{
				diamonds[i].DisableGameObject();
			}
		}

		DiamondBag[] diamondBags = FindObjectsOfType<DiamondBag>();
		for (int i = 0; i < diamondBags.Length; i++)
		{
			float distance = Vector2.Distance(Camera.main.transform.position, diamondBags[i].transform.position);
			if (distance < (Camera.main.orthographicSize * 0.8f))
			{
				diamondBags[i].DisableGameObject();
			}
		}

		GameTextDisplayer[] gameTextDisplayers = FindObjectsOfType<GameTextDisplayer>();
		for (int i = 0; i < gameTextDisplayers.Length; i++)
		{
			float distance = Vector2.Distance(Camera.main.transform.position, gameTextDisplayers[i].transform.position);
			if (distance < (Camera.main.orthographicSize * 0.8f))
			{
				gameTextDisplayers[i].DisableGameObject();
			}
		}

		// Rising texts are cleared wherever they are, with no distance check.
		RisingText[] risingTexts = FindObjectsOfType<RisingText>();
		for (int i = 0; i < risingTexts.Length; i++)
		{
			risingTexts[i].DisableGameObject();
		}

		if (currentShip != null)
		{
			// The ship goes back to the origin before play resumes.
			currentShip.transform.position = Vector3.zero;
		}
		videoStreamerGameOver.Stop();

		Firebase.Analytics.FirebaseAnalytics.LogEvent("game_play", "status", "Continue Playing");
		OnGameResume();
	}

	void ResetGameObjects()
	{
		// Full reset for a restart: the level is regenerated, and every hazard, pickup and text is
		// disabled whatever its distance, unlike OnContinuePlaying.
		LavelGenerator levelGenerator = FindObjectOfType<LavelGenerator>();
		if (levelGenerator != null)
		{
			levelGenerator.CreateGameLavels();
		}

		Shuriken[] shurikens = FindObjectsOfType<Shuriken>();
		for (int i = 0; i < shurikens.Length; i++)
		{
			shurikens[i].DisableGameObject();
		}

		Diamond[] diamonds = FindObjectsOfType<Diamond>();
		for (int i = 0; i < diamonds.Length; i++)
		{
			diamonds[i].DisableGameObject();
		}

		DiamondBag[] diamondBags = FindObjectsOfType<DiamondBag>();
		for (int i = 0; i < diamondBags.Length; i++)
		{
			diamondBags[i].DisableGameObject();
		}

		GameTextDisplayer[] gameTextDisplayers = FindObjectsOfType<GameTextDisplayer>();
		for (int i = 0; i < gameTextDisplayers.Length; i++)
		{
			gameTextDisplayers[i].DisableGameObject();
		}

		RisingText[] risingTexts = FindObjectsOfType<RisingText>();
		for (int i = 0; i < risingTexts.Length; i++)
		{
			risingTexts[i].DisableGameObject();
		}

		if (currentShip != null)
		{
			currentShip.transform.position = Vector3.zero;
		}
	}

	/// <summary>
	/// The order matters: fade to black, switch panels while hidden, fade back, then for END start
	/// the count-up so it is seen. GameOver passes false for both fades.
	/// </summary>
	IEnumerator SwitchView(SceneStatus sceneStatus, bool enableFadeIn = true, bool enableFadeOut = true)
	{
		if (enableFadeIn)
		{
			yield return StartCoroutine(Fade(1f));
		}
		ManagePanelVisibility(sceneStatus);
		if (enableFadeOut)
		{
			yield return StartCoroutine(Fade(0f));
		}

		if (sceneStatus == SceneStatus.END)
		{
			yield return StartCoroutine(DisplayDataOnGameEnd());
		}
	}

	void ManagePanelVisibility(SceneStatus sceneStatus)
	{
		switch (sceneStatus)
		{
			case SceneStatus.IDLE:
				break;
			case SceneStatus.PLAY:
				scorePanel.SetActive(true);
				gamePausePanel.SetActive(false);
				gameOverPanel.SetActive(false);
				// Music is started only when it is not already playing.
				if (!GameManager.Instance.BackgroundAudioManager.IsPlaying(AudioManager.SoundName.BackgroundMusic))
				{
					GameManager.Instance.BackgroundAudioManager.Play(AudioManager.SoundName.BackgroundMusic, false);
				}
				break;
			case SceneStatus.PAUSE:
				scorePanel.SetActive(false);
				gamePausePanel.SetActive(true);
				gameOverPanel.SetActive(false);
				GameManager.Instance.BackgroundAudioManager.Pause(AudioManager.SoundName.BackgroundMusic);
				break;
			case SceneStatus.END:
				scorePanel.SetActive(false);
				gamePausePanel.SetActive(false);
				gameOverPanel.SetActive(true);
				buttonContinuePlaying.gameObject.SetActive(false);
				// First values shown; DisplayDataOnGameEnd then counts the best score and diamonds
				// up to their stored values.
				currentScoreText.text = GameManager.Instance.CurrentScore.ToString("#,###0");
				bestScoreText.text = GameManager.Instance.BestScore.ToString("#,###0");
				totalDiamondsText.text = GameManager.Instance.TotalDiamonds.ToString("#,###0");
				// The path callback can arrive later; when it brings a path, the ad plays in the
				// game-over box.
				InHouseAdData gameOverAdData = GameManager.Instance.FindInHouseAdData(GameManager.GameOverAdType);
				if (gameOverAdData != null)
				{
					// Get video's local path, download it if it is not availability.
					GameManager.Instance.GetVideoPath(gameOverAdData.adLink, (string path) =>
					{
						if (path != null)
						{
							gameOverAdData.CachePath = path;

							// Play
							videoStreamerGameOver.Play(gameOverAdData);
						}
					});
				}
				// A continue is offered once enough plays have passed and a rewarded ad is loaded;
				// the counter resets and break skips the interstitial for this game over. If none
				// is loaded, one is requested and the interstitial check still runs.
				if (GameManager.Instance.NoOfPlayAfterRewardAd >= GameManager.Instance.MaxPlayAfterRewardAd)
				{
					if (adMob.IsAdLoaded(AdMob.AdType.RewardVideoAd))
					{
						buttonContinuePlaying.gameObject.SetActive(true);
						GameManager.Instance.NoOfPlayAfterRewardAd = 0;
						break;
					}
					else
					{
						adMob.LoadAds(AdMob.AdType.RewardVideoAd);
					}
				}
				// For example, with MaxPlayInterstitialAd at 3, the third play since the last
				// interstitial triggers one here.
				if (GameManager.Instance.NoOfPlayAfterInterstitialAd >= GameManager.Instance.MaxPlayInterstitialAd)
				{
					buttonContinuePlaying.gameObject.SetActive(false);
					StartCoroutine(ShowInterstitialAd());
				}
				break;
		}
	}

	IEnumerator DisplayDataOnGameEnd()
	{
		currentScoreText.text = GameManager.Instance.CurrentScore.ToString("#,###0");
		// The diamond count-up starts from the total before this run: with 120 in total and 5
		// collected, it shows 115, 116 and on to 120.
		float currentDiamonds = GameManager.Instance.TotalDiamonds - CurrentDiamonds;
		float totalDiamond = GameManager.Instance.TotalDiamonds;
		float currentBestScore = GameManager.Instance.BestScore;
		// bestScore is read back after this write, so the count-up target is whatever the
		// BestScore property holds after the assignment.
		GameManager.Instance.BestScore = GameManager.Instance.CurrentScore;
		float bestScore = GameManager.Instance.BestScore;
		// Session seconds from the timer are added to both play-time totals once per game over.
		GameManager.Instance.LastSessionTime += GameManager.Instance.currentPlayedSession;
		GameManager.Instance.TotalPlayedTime += GameManager.Instance.currentPlayedSession;
		Animator restartButtonAnimator = restartButton.GetComponent<Animator>();
		restartButtonAnimator.SetBool("Move", true);
		Animator shareButtonAnimator = shareButton.GetComponent<Animator>();
		shareButtonAnimator.SetBool("Move", true);
		Animator homeButtonAnimator = homeButton.GetComponent<Animator>();
		homeButtonAnimator.SetBool("Move", true);

		// Both numbers step by one every 0.01 real seconds, each clamped at its target, until both
		// arrive; best 40 to 47 with diamonds 115 to 120 takes seven steps. Real-time waits keep
		// it going at timeScale 0.
		while (currentDiamonds < totalDiamond || currentBestScore < bestScore)
		{
			// Best Score
			currentBestScore += 1;
			currentBestScore = currentBestScore > bestScore ? bestScore : currentBestScore;
			// Diamonds
			currentDiamonds += 1;
			currentDiamonds = currentDiamonds > totalDiamond ? totalDiamond : currentDiamonds;
			bestScoreText.text = currentBestScore.ToString("#,###0");
			totalDiamondsText.text = currentDiamonds.ToString("#,###0");
			yield return new WaitForSecondsRealtime(0.01f);
		}
		// The final text is read from GameManager again, so it shows the stored values even when
		// no counting took place.
		totalDiamondsText.text = GameManager.Instance.TotalDiamonds.ToString("#,###0");
		bestScoreText.text = GameManager.Instance.BestScore.ToString("#,###0");
	}

	/// <summary>
	/// shouldWait adds a 0.3 s real-time delay, during which the waiting flag makes OnGameRestart
	/// refuse. A new interstitial is requested whether or not one was shown.
	/// </summary>
	IEnumerator ShowInterstitialAd(bool shouldWait = true)
	{
		if (adMob.IsAdLoaded(AdMob.AdType.InterstitialAd))
		{
			adMob.IsInterstitialAdWaitingForShow = true;
			if (shouldWait)
			{
				yield return new WaitForSecondsRealtime(0.3f);
			}
			GameManager.Instance.BackgroundAudioManager.Stop(AudioManager.SoundName.BackgroundMusic);
			GameManager.Instance.NoOfPlayAfterInterstitialAd = 0;
			adMob.ShowAd(AdMob.AdType.InterstitialAd);
			adMob.IsInterstitialAdWaitingForShow = false;
			Firebase.Analytics.FirebaseAnalytics.LogEvent("monetized_ad", "type", "Interstitial");
		}
		adMob.LoadAds(AdMob.AdType.InterstitialAd);
		yield return null;
	}

	public void OnSeeRewardVideo()
	{
		// With no rewarded video loaded, the player continues at once without watching one.
		if (adMob.IsAdLoaded(AdMob.AdType.RewardVideoAd))
		{
			adMob.IsRewardBasedVideoAdWaitingForShow = false;
			GameManager.Instance.BackgroundAudioManager.Stop(AudioManager.SoundName.BackgroundMusic);
			// Cleared before showing so only a reward from this showing lets the close handler
			// continue the game.
			isUserRewarded = false;
			buttonContinuePlaying.gameObject.SetActive(false);
			adMob.ShowAd(AdMob.AdType.RewardVideoAd);
			Firebase.Analytics.FirebaseAnalytics.LogEvent("monetized_ad", "type", "RewardVideo");
		}
		else
		{
			buttonContinuePlaying.gameObject.SetActive(false);
			OnContinuePlaying();
		}
	}

	public void HandleRewardBasedVideoClosed(object sender, EventArgs args)
	{
		// Closing without the reward callback leaves the player on the game-over screen.
		// StartCoroutine must be called on Unity's main thread, so the continue is queued through
		// Loom.QueueOnMainThread.
		if (isUserRewarded)
		{
			Loom.QueueOnMainThread(() =>
			{
				StartCoroutine(ContinueGame());
			});
		}
	}

	public void HandleRewardBasedVideoRewarded(object sender, GoogleMobileAds.Api.Reward args)
	{
		isUserRewarded = true;
	}

	public IEnumerator ContinueGame()
	{
		// Half a second of real time after the ad closes, before the area is cleared and play
		// resumes.
		yield return new WaitForSecondsRealtime(0.5f);
		OnContinuePlaying();
		yield return null;
	}

	public void OnAnimationCompleted()
	{
		buttonContinuePlaying.gameObject.SetActive(false);
		StartCoroutine(ShowInterstitialAd(false));
	}

	IEnumerator Fade(float finalAlpha)
	{
		// Input is blocked for the whole fade and released only at the end.
		faderCanvasGroup.blocksRaycasts = true;

		// The step per frame is fadeSpeed * 0.2: from 0 to 1 with fadeDuration 3 that is about
		// 0.067, so a full fade takes 15 frames at any frame rate. When alpha already equals the
		// target the step is 0 and the loop is skipped.
		float fadeSpeed = Mathf.Abs(faderCanvasGroup.alpha - finalAlpha) / fadeDuration;

		while (!Mathf.Approximately(faderCanvasGroup.alpha, finalAlpha))
		{
			faderCanvasGroup.alpha = Mathf.MoveTowards(faderCanvasGroup.alpha, finalAlpha, fadeSpeed * 0.2f);
			yield return null;
		}
		faderCanvasGroup.blocksRaycasts = false;
	}

	public override bool IsBannerAdShown()
	{
		// Reports whether a banner is loaded, not whether it is on screen.
		return adMob.IsAdLoaded(AdMob.AdType.BannerAd);
	}

	IEnumerator UpdateScore()
	{
		// The text updates at once, then the flag stays set for one scaled second.
		isScoreUpdatingInProgress = true;
		scoreText.text = GameManager.Instance.CurrentScore.ToString();
		yield return waitForSeconds;
		isScoreUpdatingInProgress = false;
		yield return null;
	}

	public override void UpdateDiamonds()
	{
		if (GameManager.Instance.TotalDiamonds > 0)
		{
			coinPanel.SetActive(true);
			// The #,###0 format groups thousands, so 12345 shows as 12,345.
			diamondsText.text = GameManager.Instance.TotalDiamonds.ToString("#,###0");
		}
		else
		{
			coinPanel.SetActive(false);
		}
	}

	void CaptureImage()
	{
		if (!screenShotInProgress)
		{
			screenShotInProgress = true;
			path = null;
			StartCoroutine(TakeScreenShot());
		}
	}

	IEnumerator TakeScreenShot()
	{
		// ReadPixels has to run after rendering finishes, which WaitForEndOfFrame ensures.
		yield return new WaitForEndOfFrame();
		path = Application.temporaryCachePath + "/CameraScreenshot.png";
		int w = 300;
		int h = 200;
		Texture2D texture2d = new Texture2D(w, h, TextureFormat.RGB24, false);
		texture2d.ReadPixels(new Rect(0, 0, Screen.width, Screen.height), 0, 0);

		// Apply
		texture2d.Apply();

		// Encode to PNG and write to a file
		System.IO.File.WriteAllBytes(path, texture2d.EncodeToPNG());
		Destroy(texture2d);
		// The file is read back, and the flag is cleared only when that load finishes, so no new
		// capture starts before then.
		WWW www = new WWW("file:///" + path);
		while (!www.isDone)
		{
			yield return 0;
		}
		screenShotInProgress = false;
	}

	public void OnVideoPlayGameOver(InHouseAdData inHouseAdData)
	{
		StartCoroutine(ShowVideoViewGameOver());
		// Play and stop log the same ad fields and differ only in status.
		Firebase.Analytics.Parameter[] parameters = {
					new Firebase.Analytics.Parameter("type", "Game Over Screen Video"),
					new Firebase.Analytics.Parameter("status", "Play"),
					new Firebase.Analytics.Parameter("ad_id", inHouseAdData.adId),
					new Firebase.Analytics.Parameter("ad_link", inHouseAdData.adLink),
					new Firebase.Analytics.Parameter("scene_name", "ScenePlay")
				};
		Firebase.Analytics.FirebaseAnalytics.LogEvent("in_house_ad", parameters);
	}

	IEnumerator ShowVideoViewGameOver()
	{
		// The music pauses, the box appears 0.2 s later in real time, and its animator's scale-in
		// is then triggered.
		GameManager.Instance.BackgroundAudioManager.Pause(AudioManager.SoundName.BackgroundMusic);
		yield return new WaitForSecondsRealtime(0.2f);
		inHouseVideoAdBoxGameOver.SetActive(true);
		Animator inHouseVideoAdBoxAnimator = inHouseVideoAdBoxGameOver.GetComponent<Animator>();
		inHouseVideoAdBoxAnimator.SetBool("Scale",true);
		yield return null;
	}

	public void OnVideoStopGameOver(InHouseAdData inHouseAdData)
	{
		inHouseVideoAdBoxGameOver.SetActive(false);
		if (!GameManager.Instance.BackgroundAudioManager.IsPlaying(AudioManager.SoundName.BackgroundMusic))
		{
			GameManager.Instance.BackgroundAudioManager.Play(AudioManager.SoundName.BackgroundMusic, false);
		}
		// An ad has been closed, record an event
		if (inHouseAdData != null)
		{
			Firebase.Analytics.Parameter[] parameters = {
						new Firebase.Analytics.Parameter("type", "Game Over Screen Video"),
						new Firebase.Analytics.Parameter("status", "End"),
						new Firebase.Analytics.Parameter("ad_id", inHouseAdData.adId),
						new Firebase.Analytics.Parameter("ad_link", inHouseAdData.adLink),
						new Firebase.Analytics.Parameter("scene_name", "ScenePlay")
					};
			Firebase.Analytics.FirebaseAnalytics.LogEvent("in_house_ad", parameters);
		}
	}

	public void OnVideoPlayFullScreen(InHouseAdData inHouseAdData)
	{
		// An ad that starts after the game has ended is stopped at once; one that starts during a
		// run pauses the game first. While idle nothing is running, so the ad plays without a
		// pause.
		if (CurrentSceneStatus == SceneStatus.END)
		{
			if (videoStreamerFullScreen != null)
			{
				videoStreamerFullScreen.Stop();
			}
			return;
		}
		if (CurrentSceneStatus != SceneStatus.IDLE)
		{
			OnGamePause();
		}



		StartCoroutine(ShowVideoViewFullScreen());

		Firebase.Analytics.Parameter[] parameters = {
					new Firebase.Analytics.Parameter("type", "Full Screen Video"),
					new Firebase.Analytics.Parameter("status", "Play"),
					new Firebase.Analytics.Parameter("ad_id", inHouseAdData.adId),
					new Firebase.Analytics.Parameter("ad_link", inHouseAdData.adLink),
					new Firebase.Analytics.Parameter("scene_name", "ScenePlay")
				};
		Firebase.Analytics.FirebaseAnalytics.LogEvent("in_house_ad", parameters);
	}

	IEnumerator ShowVideoViewFullScreen()
	{
		GameManager.Instance.BackgroundAudioManager.Pause(AudioManager.SoundName.BackgroundMusic);
		inHouseVideoAdBoxFullScreen.SetActive(true);
		yield return null;
	}

	public void OnVideoStopFullScreen(InHouseAdData inHouseAdData)
	{
		// Clears the launch-ad flag once the full-screen video stops.
		GameManager.Instance.WillOpenInHouseAd = false;
		inHouseVideoAdBoxFullScreen.SetActive(false);
		if (!GameManager.Instance.BackgroundAudioManager.IsPlaying(AudioManager.SoundName.BackgroundMusic))
		{
			GameManager.Instance.BackgroundAudioManager.Play(AudioManager.SoundName.BackgroundMusic, false);
		}
		// An ad has been closed, record an event
		Firebase.Analytics.Parameter[] parameters = {
					new Firebase.Analytics.Parameter("type", "Full Screen Video"),
					new Firebase.Analytics.Parameter("status", "End"),
					new Firebase.Analytics.Parameter("ad_id", inHouseAdData.adId),
					new Firebase.Analytics.Parameter("ad_link", inHouseAdData.adLink),
					new Firebase.Analytics.Parameter("scene_name", "ScenePlay")
				};
		Firebase.Analytics.FirebaseAnalytics.LogEvent("in_house_ad", parameters);
		GC.Collect();
	}
}
