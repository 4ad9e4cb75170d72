/*
 * Ad, in-house video and analytics behaviour is checked end to end: each test opens a TestGame,
 * steers it with TestGame.Run commands and Host frames, and asserts on active objects, GameManager
 * state and game.Log lines. WaitForView and Crash supply the two steps most tests need: a menu
 * whose fade has ended, and a run forced to game over. Tests built with TestGame(true) also use
 * game.Server, checking the videos cached from it, its Url in logged links and the user details it
 * receives.
 */
using System.IO;
using UnityEngine;
using UnityEngine.Video;
using Xunit;
using Object = UnityEngine.Object;
using Status = GameSceneManager.SceneStatus;

public class AdTests
{
	/// <summary>
	/// The menu view once its fade has ended (MainMenu is active before the first frame's Start,
	/// and the fade's coroutine ends a frame after the alpha reaches 0).
	/// </summary>
	static void WaitForView(string name)
	{
		// Advancing one frame first keeps the wait from being satisfied by the menu state that
		// exists before Start has run.
		Host.Frame();
		TestGame.WaitFor(() => TestGame.Active(name) && !TestGame.Find<CanvasGroup>("Fader").blocksRaycasts);
	}

	/// <summary>
	/// Waits for the run, puts a shuriken on the ship and waits for the game-over panel.
	/// </summary>
	static void Crash(SceneOneManager manager)
	{
		// Waiting for PLAY makes sure the ship exists and the run is live before the shuriken is
		// placed.
		TestGame.WaitFor(() => manager.CurrentSceneStatus == Status.PLAY);
		GameObject ship = Object.FindObjectOfType<PlayerController>().gameObject;
		// The game over comes from this shuriken copy overlapping the ship; the wait below ends
		// only once that has shown GameOverPanel.
		GameObject shuriken = Object.Instantiate(Object.FindObjectOfType<LavelGenerator>().shurikenPrefab1);
		shuriken.transform.position = ship.transform.position;
		TestGame.WaitFor(() => TestGame.Active("GameOverPanel"));
	}

	/// <summary>
	/// Split gives one more piece than there are matches: "a x a" split on "a" yields three pieces,
	/// so 2 is returned.
	/// </summary>
	static int Count(string log, string text)
	{
		return log.Split(text).Length - 1;
	}

	static bool Music()
	{
		return GameManager.Instance.BackgroundAudioManager.IsPlaying(AudioManager.SoundName.BackgroundMusic);
	}

	[Fact]
	public void ContinueAfterTheRewardVideoResumesTheRunAtTheCentre()
	{
		using (TestGame game = new TestGame())
		{
			WaitForView("MainMenu");
			GameManager manager = GameManager.Instance;
			// Both counters start one short of their maxima, so this first crash reaches both
			// limits; the asserts then show the continue offered, the reward counter reset to 0
			// and no interstitial shown.
			manager.NoOfPlayAfterRewardAd = manager.MaxPlayAfterRewardAd - 1;
			manager.NoOfPlayAfterInterstitialAd = manager.MaxPlayInterstitialAd - 1;
			SceneOneManager scene = TestGame.Play();
			TestGame.Run("key LeftArrow");
			Crash(scene);
			Assert.True(TestGame.Active("ButtonContinue"));
			Assert.Equal(0, manager.NoOfPlayAfterRewardAd);
			SpriteAnimation countdown = TestGame.Find<SpriteAnimation>("Countdown");
			Assert.NotEmpty(countdown.sprites);
			Assert.Same(countdown.sprites[0], countdown.GetComponent<SpriteRenderer>().sprite);

			// Taken at the click so the PLAY wait can be checked to have lasted at least 0.5 s of
			// real time.
			float clicked = Time.realtimeSinceStartup;
			TestGame.Run("click ButtonContinue");
			Assert.False(TestGame.Active("ButtonContinue"));
			Assert.Contains("ads: reward video shown", game.Log);
			TestGame.WaitFor(() => scene.CurrentSceneStatus == Status.PLAY);
			Assert.True(Time.realtimeSinceStartup - clicked >= 0.5f);
			PlayerController ship = Object.FindObjectOfType<PlayerController>();
			Assert.True(ship != null);
			Assert.True(ship.transform.position == Vector3.zero);
			Assert.Contains("analytics: monetized_ad type=RewardVideo", game.Log);
			Assert.Contains("analytics: game_play status=Continue Playing", game.Log);
			Assert.DoesNotContain("ads: interstitial shown", game.Log);
		}
	}

	[Fact]
	public void InterstitialAndContinueFollowTheirCountersAndTheCountdownEndShowsAnInterstitial()
	{
		using (TestGame game = new TestGame())
		{
			WaitForView("MainMenu");
			GameManager manager = GameManager.Instance;
			SceneOneManager scene = TestGame.Play();
			TestGame.Run("key LeftArrow");
			Crash(scene);
			Assert.False(TestGame.Active("ButtonContinue"));

			manager.NoOfPlayAfterInterstitialAd = manager.MaxPlayInterstitialAd - 1;
			TestGame.Run("click ButtonRestart");
			Crash(scene);
			// No interstitial is logged yet when the panel appears; it shows up only after a
			// further wait.
			Assert.Equal(0, Count(game.Log, "ads: interstitial shown"));
			TestGame.WaitFor(() => game.Log.Contains("ads: interstitial shown"));
			Assert.Equal(0, manager.NoOfPlayAfterInterstitialAd);
			Assert.False(TestGame.Active("ButtonContinue"));
			Assert.Contains("analytics: monetized_ad type=Interstitial", game.Log);

			// The third play reaches MaxPlayAfterRewardAd: the continue is offered, not taken.
			TestGame.Run("click ButtonRestart");
			Crash(scene);
			Assert.True(TestGame.Active("ButtonContinue"));
			// The continue is left unclicked; once its countdown hides it, a second interstitial
			// must be logged.
			TestGame.WaitFor(() => !TestGame.Active("ButtonContinue"), 20);
			TestGame.WaitFor(() => Count(game.Log, "ads: interstitial shown") == 2);
		}
	}

	[Fact]
	public void BannerShowsInTheShopAndInPlayAndLeavesWithTheShop()
	{
		using (TestGame game = new TestGame())
		{
			WaitForView("MainMenu");
			TestGame.Run("click ButtonShop");
			WaitForView("ShoppingMenu");
			// Entering the shop shows the banner exactly once.
			Assert.Equal(1, Count(game.Log, "ads: banner shown"));
			// A freshly made AdMob reports the banner as loaded, so the banner state is not held
			// per AdMob instance.
			Assert.True(new AdMob().IsAdLoaded(AdMob.AdType.BannerAd));
			TestGame.Run("click ButtonShopHome");
			WaitForView("MainMenu");
			Assert.False(new AdMob().IsAdLoaded(AdMob.AdType.BannerAd));

			SceneOneManager scene = TestGame.Play();
			Assert.True(scene.IsBannerAdShown());
			Assert.Equal(2, Count(game.Log, "ads: banner shown"));
		}
	}

	[Fact]
	public void LaunchVideoPlaysSizedToTheViewAndOpensTheStoreOnlyAfterTheDelay()
	{
		using (TestGame game = new TestGame(true))
		{
			// The launch video must first be fetched into the cache, checked next, so this wait is
			// given a limit of its own.
			TestGame.WaitFor(() => TestGame.Active("InHouseVideoAdBox"), 15);
			Assert.True(File.Exists(Path.Combine(Application.temporaryCachePath, "launch.mp4")));
			Vector2 size = ((RectTransform)Host.Find("InHouseVideoAdBoxStore").transform).sizeDelta;
			// 562.5 is 1000 × 720 / 1280: the width scaled by the shape of the 1280×720 frames the
			// VideoPlayer stub reports.
			Assert.Equal(1000f, size.x, 2);
			Assert.Equal(562.5f, size.y, 2);
			Assert.False(Music());
			Assert.Contains("analytics: in_house_ad type=Full Screen Video status=Play ad_id=launch-1", game.Log);

			TestGame.WaitFor(() => !TestGame.Find<CanvasGroup>("Fader").blocksRaycasts);
			// Clicked before the streamer enables user interaction, the store button opens
			// nothing.
			TestGame.Run("click InHouseVideoAdBoxStore");
			Assert.DoesNotContain("open url:", game.Log);
			VideoStreamer streamer = TestGame.Find<VideoStreamer>("VideoStreamer");
			TestGame.WaitFor(() => streamer.IsUserInteractionEnabled);
			TestGame.Run("click InHouseVideoAdBoxStore");
			Assert.Contains("open url: https://apps.example/launch", game.Log);

			TestGame.Run("click InHouseVideoAdBoxClose");
			TestGame.WaitFor(() => !TestGame.Active("InHouseVideoAdBox"));
			Assert.True(Music());
			Assert.False(GameManager.Instance.WillOpenInHouseAd);
			Assert.Contains("analytics: in_house_ad type=Full Screen Video status=End ad_id=launch-1", game.Log);

			// Stopped while its file is not yet prepared, a video does not play with the next one.
			InHouseAdData ad = new InHouseAdData { CachePath = Path.Combine(Application.temporaryCachePath, "next.mp4") };
			streamer.Play(ad);
			Host.Frame();
			streamer.Stop();
			Host.Frame();
			ad.CachePath = Path.Combine(Application.temporaryCachePath, "launch.mp4");
			streamer.Play(ad);
			Host.Wait(0.2);
			// Two plays in all: the launch video earlier and this one; a third would mean the
			// stopped video had started too.
			Assert.Equal(2, Count(game.Log, "video: playing"));
		}
	}

	[Fact]
	public void LaunchVideoNotYetPlayedOpensFullScreenInPlayAfterFourSeconds()
	{
		using (TestGame game = new TestGame(true))
		{
			WaitForView("MainMenu");
			SceneOneManager scene = TestGame.Play();
			float opened = Time.realtimeSinceStartup;
			Assert.True(GameManager.Instance.WillOpenInHouseAd);
			TestGame.WaitFor(() => TestGame.Active("InHouseVideoAdBoxFullScreen"), 15);
			Assert.True(Time.realtimeSinceStartup - opened >= 4);
			Assert.False(Music());
			Assert.Equal(Status.IDLE, scene.CurrentSceneStatus);

			TestGame.Run("click InHouseVideoAdBoxFullScreenClose");
			TestGame.WaitFor(() => !TestGame.Active("InHouseVideoAdBoxFullScreen"));
			Assert.True(Music());
			Assert.False(GameManager.Instance.WillOpenInHouseAd);
			// The End line carries the served file's link, built from the server Url, and the
			// scene it played in.
			Assert.Contains("status=End ad_id=launch-1 ad_link=" + game.Server.Url + "videos/launch.mp4 scene_name=ScenePlay", game.Log);
		}
	}

	[Fact]
	public void GameOverVideoPlaysOnThePanelStopsOnRestartAndReplaysFromTheCacheWithTheServerDown()
	{
		using (TestGame game = new TestGame(true))
		{
			WaitForView("MainMenu");
			GameManager.Instance.WillOpenInHouseAd = false;
			SceneOneManager scene = TestGame.Play();
			TestGame.Run("key LeftArrow");
			Crash(scene);
			TestGame.WaitFor(() => TestGame.Active("InHouseVideoAdBoxGameOver"));
			Assert.True(TestGame.Find<Animator>("InHouseVideoAdBoxGameOver").GetBool("Scale"));
			Assert.True(File.Exists(Path.Combine(Application.temporaryCachePath, "gameover.mp4")));
			Assert.Contains("analytics: in_house_ad type=Game Over Screen Video status=Play ad_id=gameover-1", game.Log);
			VideoStreamer streamer = TestGame.Find<VideoStreamer>("VideoStreamerGameOver");
			Assert.True(streamer.IsPlaying());

			// With the server gone, the second game-over video can only come from the gameover.mp4
			// already cached.
			game.Server.Dispose();
			TestGame.Run("click ButtonRestart");
			Assert.False(TestGame.Active("InHouseVideoAdBoxGameOver"));
			Assert.False(streamer.IsPlaying());
			TestGame.WaitFor(() => game.Log.Contains("type=Game Over Screen Video status=End"));

			// Stop destroyed the VideoPlayer: the next Play adds a new one and plays the cached file.
			Crash(scene);
			TestGame.WaitFor(() => TestGame.Active("InHouseVideoAdBoxGameOver"));
			Assert.True(streamer.GetComponent<VideoPlayer>() != null && streamer.IsPlaying());
		}
	}

	[Fact]
	public void AnalyticsFollowEachStepAndRestartSendsTheStoredBestScoreToTheServer()
	{
		using (TestGame game = new TestGame(true))
		{
			WaitForView("MainMenu");
			GameManager.Instance.WillOpenInHouseAd = false;
			// Set before the run so the user details sent on restart carry this best score.
			GameManager.Instance.BestScore = 42;
			SceneOneManager scene = TestGame.Play();
			TestGame.Run("key LeftArrow");
			Crash(scene);
			TestGame.Run("click ButtonRestart");
			TestGame.WaitFor(() => game.Server.UserDetails.Count == 1);
			// StartsWith, because more parameters follow the best score in the same entry.
			Assert.StartsWith("action=user_details&best_score=42&", game.Server.UserDetails[0]);
			// Only the presence of each step is checked, not the order they were logged in.
			foreach (string step in new[] { "scene_open name=SceneHome", "scene_open name=ScenePlay", "game_play status=Game Playing", "game_play status=Game Over", "game_play status=Game Restart" })
			{
				Assert.Contains("analytics: " + step, game.Log);
			}
		}
	}
}
