/*
 * Runs the menu scene: it swaps the home, settings, shopping and video-ad panels behind a fading
 * overlay, loads the gameplay scene asynchronously, and shows an in-house video ad described by
 * the server. When GameManager asks for an ad, Start shows a spinner and requests ad details;
 * OnInHouseAdResult fades to home and, two seconds later, requests the video path;
 * OnInHouseVideoPathReceived plays it through VideoStreamer. The streamer's play and stop events
 * switch panels, pause or resume background music, and log Firebase Analytics events. Once
 * gameplay loading starts, isGameSceneLoading keeps the ad from playing or taking over the view.
 */
using Firebase.Analytics;
using System;
using System.Collections;
using System.Text;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class MenuGameSceneManager : GameSceneManager {

    public GameObject mainMenu, SettingMenu, ShoppingMenu, playOnTap;
    public Image homePanel;

    public GameObject inHouseVideoAdBox;
    public VideoStreamer videoStreamer;

    public Slider progressBar;
    public GameObject circularProgressBar, internalSettingButton;
    public CanvasGroup faderCanvasGroup;

    /// <summary>
    /// Set when StartGame begins loading and not reset anywhere in this class, so later play
    /// requests are ignored and ad playback is refused.
    /// </summary>
    private bool isGameSceneLoading = false;
    /// <summary>
    /// Length in seconds of each half of a fade; Fade derives its speed from it.
    /// </summary>
    float fadeDuration = 0.3f;
    /// <summary>
    /// Assigned in LoadAScene; OnGUI reads its progress every GUI event until the scene changes.
    /// </summary>
    AsyncOperation async = null;

    /// <summary>
    /// Stored by StartInHouseAd so the video-path callback can attach the cached file path to the
    /// same ad.
    /// </summary>
    InHouseAdData inHouseAdData;

    /// <summary>
    /// Handlers are added here and removed in OnDisable, so events only reach an enabled menu.
    /// GameManager.Instance must already exist.
    /// </summary>
    private void OnEnable() {
        videoStreamer.OnVideoPlay += OnVideoPlay;
        videoStreamer.OnVideoStop += OnVideoStop;
        GameManager.Instance.OnInHouseVideoPathCallback += OnInHouseVideoPathReceived;
        GameManager.Instance.OnInHouseAdResult += OnInHouseAdResult;
    }

    private void OnDisable() {

        videoStreamer.OnVideoPlay -= OnVideoPlay;
        videoStreamer.OnVideoStop -= OnVideoStop;
        GameManager.Instance.OnInHouseVideoPathCallback -= OnInHouseVideoPathReceived;
        GameManager.Instance.OnInHouseAdResult -= OnInHouseAdResult;
    }

    private void Awake() {
        // The tap button appears only with a gyroscope; without one, OnGamePlay already starts
        // without gyro control.
        playOnTap.SetActive(SystemInfo.supportsGyroscope);
        internalSettingButton.SetActive(Debug.isDebugBuild);
        isGameSceneLoading = false;
    }

    void Start() {
        // On the ad path the main menu stays hidden until OnInHouseAdResult fades to the home
        // view.
        if (GameManager.Instance.WillOpenInHouseAd) {
            mainMenu.SetActive(false);
            progressBar.gameObject.SetActive(false);
            circularProgressBar.SetActive(true);
            GameManager.Instance.GetInHouseAdDetailsFromServer();
        } else {
            circularProgressBar.SetActive(false);
            progressBar.gameObject.SetActive(false);
            StartCoroutine(FadeAndSwitchView("Home"));
        }

        if (GameManager.isFirebaseAvailable) {
            FirebaseAnalytics.LogEvent("scene_open", "name", "SceneHome");
        }
    }

    private void OnDestroy() {
        videoStreamer.Stop();
        StopCoroutine(StartInHouseAd());
    }

    public override void OnGamePlay() {
        StartGame(SystemInfo.supportsGyroscope);
    }

    public void PlayOnTap() {
        StartGame(false);
    }

    /// <summary>
    /// The gyro flag is updated on every call, even after loading has begun, but the scene load
    /// starts only once.
    /// </summary>
    private void StartGame(bool playWithGyro) {
        GameManager.Instance.IsGyroSensorEnabled = playWithGyro;
        if (!isGameSceneLoading) {
            isGameSceneLoading = true;
            progressBar.value = 0;
            progressBar.gameObject.SetActive(true);
            StartCoroutine(LoadAScene());
        }
    }

    IEnumerator LoadAScene() {
        // The real-time wait ignores Time.timeScale, so the one-second delay holds even while the
        // game is paused.
        yield return new WaitForSecondsRealtime(1);
        async = SceneManager.LoadSceneAsync(GameManager.Instance.CurrentPlayingSceneIndex);
        yield return async;
    }

    void OnGUI() {
        if(async != null) {
            // AsyncOperation.progress runs from 0 to 1 and is scaled by 100, so progress 0.45
            // shows as 45.
            progressBar.value = async.progress * 100;
        }
    }

    /// <summary>
    /// The result string is not read; any result returns to home and schedules the ad.
    /// </summary>
    private void OnInHouseAdResult(string result) {
        circularProgressBar.SetActive(false);
        StartCoroutine(FadeAndSwitchView("Home"));
        StartCoroutine(StartInHouseAd());
    }

    private IEnumerator StartInHouseAd() {
        // The two-second wait outlasts the home fade, which takes about 0.6 s (two halves of 0.3
        // s).
        yield return new WaitForSecondsRealtime(2);
        inHouseAdData = GameManager.Instance.FindInHouseAdData(GameManager.LaunchAdType);
        if (inHouseAdData != null)
            GameManager.Instance.GetVideoPath(inHouseAdData.adLink);
        yield return null;
    }

    public void OnInHouseVideoPathReceived(string path) {
        // The path is ignored when it is null, when no ad data was found, or once the game scene
        // is loading.
        if(path != null && inHouseAdData != null && !isGameSceneLoading) {
            inHouseAdData.CachePath = path;
            videoStreamer.Play(inHouseAdData);
        }
    }

    public void Settings() {
        StartCoroutine(FadeAndSwitchView("Settings"));
    }

    public void Shopping() {
        StartCoroutine(FadeAndSwitchView("Shopping"));
    }

    public void RemoveAds() {

    }

    public void BackToMainMenu() {
        StartCoroutine(FadeAndSwitchView("Home"));
    }

    public override void OnGameQuit() {
        Application.Quit();
    }

    public override void OnShare() {
        StringBuilder stringBuilder = new StringBuilder();
        stringBuilder.Append("I just played jump survival! can you beat my score? ");
        stringBuilder.Append(GameManager.Instance.BestScore);
        stringBuilder.Append(". for android: https://play.google.com/store/apps/details?id=com.example.game");
        new NativeShare().SetSubject("Beat my score!").SetText(stringBuilder.ToString()).Share();
        FirebaseAnalytics.LogEvent("share", "message", "Closed");
    }

    public void CloseInHouseAd() {
        videoStreamer.Stop();
        FirebaseAnalytics.LogEvent("in_house_ad", "status", "Closed");
        GC.Collect();
    }

    public void OpenAppStore() {
        // Clicks count only while the streamer allows interaction. Android opens the Play Store
        // link, and every other platform opens the App Store link.
        if (videoStreamer != null && videoStreamer.IsUserInteractionEnabled) {
            InHouseAdData inHouseAdData = GameManager.Instance.FindInHouseAdData(GameManager.LaunchAdType);
            if (inHouseAdData != null) {
                string storeURL = Application.platform == RuntimePlatform.Android ?
                inHouseAdData.dynamicLinkPlayStore : inHouseAdData.dynamicLinkAppStore;
                Application.OpenURL(storeURL);
                FirebaseAnalytics.LogEvent("in_house_ad_click", "ad_id", inHouseAdData.adId);
            }
        }
    }

    /// <summary>
    /// Fades the overlay in (or jumps straight to opaque when animation is off), swaps panels, then
    /// fades out. IN_HOUSE_AD leaves the main menu's state unchanged, and an unknown name only
    /// fades.
    /// </summary>
    IEnumerator FadeAndSwitchView(string viewName, bool enableAnimation = true) {
        yield return StartCoroutine(Fade(enableAnimation ? 1 : 0));
        if (viewName.Equals("Home")) {
            homePanel.enabled = true;
            mainMenu.SetActive(true);
            SettingMenu.SetActive(false);
            ShoppingMenu.SetActive(false);
            inHouseVideoAdBox.SetActive(false);
            progressBar.gameObject.SetActive(false);
        }else if (viewName.Equals("Settings")) {
            homePanel.enabled = true;
            mainMenu.SetActive(false);
            SettingMenu.SetActive(true);
            ShoppingMenu.SetActive(false);
            inHouseVideoAdBox.SetActive(false);
            progressBar.gameObject.SetActive(false);
        }else if (viewName.Equals("Shopping")) {
            homePanel.enabled = true;
            mainMenu.SetActive(false);
            SettingMenu.SetActive(false);
            ShoppingMenu.SetActive(true);
            inHouseVideoAdBox.SetActive(false);
            progressBar.gameObject.SetActive(false);
        }else if (viewName.Equals("IN_HOUSE_AD")) {
            homePanel.enabled = true;
            SettingMenu.SetActive(false);
            ShoppingMenu.SetActive(false);
            inHouseVideoAdBox.SetActive(true);
            progressBar.gameObject.SetActive(false);
        }
        yield return StartCoroutine(Fade(0));
    }

    IEnumerator Fade(float finalAlpha) {
        faderCanvasGroup.blocksRaycasts = true;
        // Speed is distance divided by duration, so every fade lasts fadeDuration: going from
        // alpha 0 to 1 over 0.3 s gives about 3.33 per second. When the alpha already matches, the
        // loop does not run.
        float fadeSpeed = Mathf.Abs(faderCanvasGroup.alpha - finalAlpha) / fadeDuration;
        while (!Mathf.Approximately(faderCanvasGroup.alpha, finalAlpha)) {
            faderCanvasGroup.alpha = Mathf.MoveTowards(faderCanvasGroup.alpha, finalAlpha, fadeSpeed * Time.deltaTime);
            yield return null;
        }
        // Raycasts are blocked for the whole fade, so taps cannot reach half-hidden panels.
        faderCanvasGroup.blocksRaycasts = false;
    }

    public void OnVideoPlay(InHouseAdData inHouseAdData) {
        StartCoroutine(ShowVideoView());
        Parameter[] parameters = {
             new Parameter("type", "Full Screen Video"),
             new Parameter("status", "Play"),
             new Parameter("ad_id", inHouseAdData.adId),
             new Parameter("ad_link", inHouseAdData.adLink),
             new Parameter("scene_name", "SceneHome")
        };
        FirebaseAnalytics.LogEvent("in_house_ad", parameters);
    }

    IEnumerator ShowVideoView() {
        // Waits one fade duration in real time, then pauses the music. The ad panel is shown only
        // if the game scene is not loading.
        yield return new WaitForSecondsRealtime(fadeDuration);
        GameManager.Instance.BackgroundAudioManager.Pause(AudioManager.SoundName.BackgroundMusic);
        if (!isGameSceneLoading) {
            yield return StartCoroutine(FadeAndSwitchView("IN_HOUSE_AD"));
        }
        GC.Collect();
        yield return null;
    }

    public void OnVideoStop(InHouseAdData inHouseAdData) {
        // Clearing the flag sends the next menu Start down the path without an ad.
        GameManager.Instance.WillOpenInHouseAd = false;
        inHouseVideoAdBox.SetActive(false);
        // The music is restarted only if it is not already playing, which avoids restarting it
        // from the top.
        if (!GameManager.Instance.BackgroundAudioManager.IsPlaying(AudioManager.SoundName.BackgroundMusic)) {
            GameManager.Instance.BackgroundAudioManager.Play(AudioManager.SoundName.BackgroundMusic, false);
        }
        Parameter[] parameters = {
             new Parameter("type", "Full Screen Video"),
             new Parameter("status", "End"),
             new Parameter("ad_id", inHouseAdData.adId),
             new Parameter("ad_link", inHouseAdData.adLink),
             new Parameter("scene_name", "SceneHome")
        };
        FirebaseAnalytics.LogEvent("in_house_ad", parameters);
    }
}
