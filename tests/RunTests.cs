/*
 * End-to-end tests that drive a whole play session through TestGame: launching, starting a run,
 * moving the ship, collecting items, losing, pausing and leaving. Each test runs inside its own
 * TestGame, which is disposed at the end. Helpers chain together: Start enters the play scene, and
 * Begin presses a key so the run spawns a ship, which Drop and HitShuriken then use. Levels and
 * Manager look up the live scene objects on every access, so they stay correct after a restart or
 * a scene change. Waits poll with TestGame.WaitFor, with an optional timeout in seconds.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using TMPro;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;
using Status = GameSceneManager.SceneStatus;

public class RunTests
{
	/// <summary>
	/// Enters the play scene and then starts a run, returning the spawned ship.
	/// </summary>
	static PlayerController Start()
	{
		TestGame.Play();
		return Begin();
	}

	static PlayerController Begin()
	{
		// The run stays idle until there is input, so a right arrow press is what spawns the ship.
		TestGame.Run("key RightArrow");
		PlayerController ship = null;
		// The assignment inside the condition keeps the found ship, so the method can return it
		// once the wait ends.
		TestGame.WaitFor(() => (ship = Object.FindObjectOfType<PlayerController>()) != null);
		return ship;
	}

	// A copy of the prefab put onto the ship, as if a wave had brought it there.
	static GameObject Drop(GameObject prefab, PlayerController ship)
	{
		// Placing the copy at the ship's position makes it touch the ship on the next physics
		// steps without needing any movement.
		GameObject copy = Object.Instantiate(prefab);
		copy.transform.position = ship.transform.position;
		return copy;
	}

	/// <summary>
	/// Puts a shuriken on the ship and allows up to 3 seconds for the game over panel to appear.
	/// </summary>
	static void HitShuriken(PlayerController ship)
	{
		Drop(Levels.shurikenPrefab1, ship);
		TestGame.WaitFor(() => TestGame.Active("GameOverPanel"), 3);
	}

	/// <summary>
	/// The fader stops blocking raycasts once a transition has finished, so a click sent earlier
	/// could be swallowed.
	/// </summary>
	static bool Clear { get { return !TestGame.Find<CanvasGroup>("Fader").blocksRaycasts; } }

	static LavelGenerator Levels { get { return Object.FindObjectOfType<LavelGenerator>(); } }

	static SceneOneManager Manager { get { return Object.FindObjectOfType<SceneOneManager>(); } }

	[Fact]
	public void PlayShowsTheProgressAndLoadsTheSelectedShipAndSkin()
	{
		using (TestGame game = new TestGame())
		{
			// The play button is only clicked after the menu is up, the loading circle has gone
			// and the fader is clear.
			TestGame.WaitFor(() => TestGame.Active("MainMenu") && !TestGame.Active("CircularProgressBar") && Clear);
			// Without a gyroscope, the tap-only play button is never shown.
			Assert.False(TestGame.Active("ButtonPlayOnTap"));
			// The selection is set just before clicking, and the ship loaded later must match it:
			// SHIP1 with SKIN2 gives the clone name Ship1Skin2(Clone) and the Spine skin Skin2.
			GameManager.Instance.SelectedShipName = "SHIP1";
			GameManager.Instance.SelectedSkinName = "SKIN2";
			TestGame.Run("click ButtonPlay");
			Assert.True(TestGame.Active("ProgressBar"));
			TestGame.WaitFor(() => Engine.activeScene == "ScenePlay");
			Host.Frame();
			Assert.True(TestGame.Active("PlayInstructionOnTapPanel"));
			PlayerController ship = Begin();
			Assert.Equal("Ship1Skin2(Clone)", ship.name);
			Assert.Equal("Skin2", ship.GetComponent<Spine.Unity.SkeletonAnimation>().Skeleton.SkinName);
		}
	}

	[Fact]
	public void WithAGyroscopePlayUsesTiltAndUpArrowWhilePlayOnTapDoesNot()
	{
		using (TestGame game = new TestGame())
		{
			// The flag is set before game.Start relaunches the game, so the menu is built in
			// gyroscope mode.
			SystemInfo.supportsGyroscope = true;
			game.Start();
			SceneOneManager run = TestGame.Play();
			Assert.True(TestGame.Active("PlayInstructionOnGyroPanel"));
			TestGame.Run("key LeftArrow");
			// In gyroscope mode, a left arrow press does not start the run; only the up arrow
			// does.
			Assert.Equal(Status.IDLE, run.CurrentSceneStatus);
			TestGame.Run("key UpArrow");
			Assert.Equal(Status.PLAY, run.CurrentSceneStatus);

			// As a phone: a touch while tilted left jumps left, even on the right half; a tilt to
			// the right then drifts the ship right, and one to the left drifts it left.
			Application.platform = RuntimePlatform.Android;
			PlayerController ship = Object.FindObjectOfType<PlayerController>();
			float x = ship.transform.position.x;
			// Tilt -0.5 leans left, and the touch at x 900 falls on the right half, yet the ship
			// is expected to move left.
			TestGame.Run("tilt -0.5");
			TestGame.Run("touch 900 500");
			Host.Wait(0.2);
			Assert.True(ship.transform.position.x < x);
			x = ship.transform.position.x;
			TestGame.Run("tilt 0.5");
			Host.Wait(0.5);
			Assert.True(ship.transform.position.x > x);
			x = ship.transform.position.x;
			TestGame.Run("tilt -0.5");
			Host.Wait(0.5);
			Assert.True(ship.transform.position.x < x);

			// Relaunches to the menu and chooses play on tap, which must switch the gyroscope off.
			game.Start();
			TestGame.WaitFor(() => TestGame.Active("ButtonPlayOnTap") && !TestGame.Active("CircularProgressBar") && Clear);
			TestGame.Run("click ButtonPlayOnTap");
			Assert.False(GameManager.Instance.IsGyroSensorEnabled);
		}
	}

	[Fact]
	public void ARunStartsOnInputScoresEachSecondAndSendsWavesThrough()
	{
		using (TestGame game = new TestGame())
		{
			TestGame.Play();
			Object.FindObjectOfType<PlayerData>().isHasPower = true;
			Host.Wait(1.5);
			// Even after 1.5 seconds, a run with no input has no ship and its score stays at 0.
			Assert.Equal("0", TestGame.Text("ScoreText"));
			Assert.Null(Object.FindObjectOfType<PlayerController>());

			TestGame.Run("key LeftArrow");
			// The first input starts level 1, whose title is shown by a GameTextDisplayer.
			TestGame.WaitFor(() => Object.FindObjectOfType<GameTextDisplayer>() != null);
			GameTextDisplayer level = Object.FindObjectOfType<GameTextDisplayer>();
			Assert.Same(level.GetComponent<TextMeshPro>(), level.textMeshPro);
			Assert.Equal("Level 1", level.textMeshPro.text);
			// Only the shown copy gets the title, so the prefab's own text stays empty.
			Assert.Equal(string.Empty, Levels.gameLavelIndicatorPrefab.GetComponent<TextMeshPro>().text);
			// The score gains a point each second, so reaching 2 within 5 seconds shows it is
			// counting.
			TestGame.WaitFor(() => int.Parse(TestGame.Text("ScoreText")) >= 2, 5);

			TestGame.WaitFor(() => Object.FindObjectOfType<Diamond>() != null);
			Diamond diamond = Object.FindObjectOfType<Diamond>();
			Vector3 from = diamond.transform.position;
			// The diamond's x is compared once the level title hides, so a change proves the first
			// wave is moving.
			TestGame.WaitFor(() => !level.gameObject.activeSelf);
			Assert.NotEqual(from.x, diamond.transform.position.x);
			// Later waves must bring both a shuriken and a diamond bag within 8 seconds.
			TestGame.WaitFor(() => Object.FindObjectOfType<Shuriken>() != null && Object.FindObjectOfType<DiamondBag>() != null, 8);
		}
	}

	[Fact]
	public void AWaveAfterTheFirstIsDrawnInsideItsItemsRangesAndKept()
	{
		using (TestGame game = new TestGame())
		{
			TestGame.Play();
			// The private queue is read through reflection; the list is live, so the wait sees it
			// fill.
			List<GameItem> queue = (List<GameItem>)typeof(LavelGenerator).GetField("gameItemQueue", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(Levels);
			TestGame.WaitFor(() => queue.Count > 0);
			foreach (GameItem item in queue)
			{
				// Whatever the getters return after these assignments must lie within each item's
				// min and max, and a second read must return the same value.
				item.Origin = Vector2.zero;
				item.Speed = Vector2.zero;
				item.OrientationDirection = -1;
				Vector2 origin = item.Origin, speed = item.Speed;
				float direction = item.OrientationDirection;
				Assert.InRange(origin.x, item.OriginMinX, item.OriginMaxX);
				Assert.InRange(origin.y, item.OriginMinY, item.OriginMaxY);
				Assert.InRange(speed.x, item.SpeedMinX, item.SpeedMaxX);
				Assert.InRange(speed.y, item.SpeedMinY, item.SpeedMaxY);
				Assert.InRange(direction, item.OrientationDirectionMin, item.OrientationDirectionMax);
				Assert.Equal(origin, item.Origin);
				Assert.Equal(speed, item.Speed);
				Assert.Equal(direction, item.OrientationDirection);
			}
		}
	}

	[Fact]
	public void ArrowsAndTouchesJumpTheShipWhichStaysInsideTheScreenAboveTheBanner()
	{
		using (TestGame game = new TestGame())
		{
			PlayerController ship = Start();
			Object.FindObjectOfType<PlayerData>().isHasPower = true;
			Vector2 screen = GameManager.Instance.ScreenSize;
			Vector3 size = ship.GetComponent<Renderer>().bounds.size;
			// Lowest point of the ship's centre, with ScreenSize used as a half extent: for
			// example, screen.y 5, banner 1 and ship height 2 give -(5 - 1 - 1) = -3.
			float floor = -(screen.y - AdMob.smartBannerSize.y - size.y / 2);
			TestGame.WaitFor(() => ship.transform.position.y <= floor + 0.001f, 5);
			// One more frame lets the clamp settle before the position is compared to three
			// decimals.
			Host.Frame();
			Assert.Equal(floor, ship.transform.position.y, 3);

			Vector3 before = ship.transform.position;
			// Each arrow press makes a jump, moving left and up.
			for (int i = 0; i < 5; i++)
				TestGame.Run("key LeftArrow");
			Assert.True(ship.transform.position.x < before.x && ship.transform.position.y > before.y);
			// Sixty presses are more than enough to reach the right edge, where x is clamped to
			// screen.x minus half the ship's width.
			for (int i = 0; i < 60; i++)
				TestGame.Run("key RightArrow");
			Assert.Equal(screen.x - size.x / 2, ship.transform.position.x, 3);
			Assert.True(ship.transform.position.y <= screen.y - size.y / 2 + 0.001f);

			Application.platform = RuntimePlatform.Android;
			// On Android, touches take over: thirty on the left half (x 100) pin the ship to the
			// left edge, and touches at x 900 then move it right.
			for (int i = 0; i < 30; i++)
				TestGame.Run("touch 100 500");
			before = ship.transform.position;
			Assert.Equal(-(screen.x - size.x / 2), before.x, 3);
			for (int i = 0; i < 5; i++)
				TestGame.Run("touch 900 500");
			Assert.True(ship.transform.position.x > before.x);
		}
	}

	[Fact]
	public void CollectingADiamondAndABagCountsShowsAndSignalsThem()
	{
		using (TestGame game = new TestGame())
		{
			// The total starts at 10, so one diamond gives 11; a bag then adds 5, giving 16 in
			// total and 6 for this run.
			GameManager.Instance.TotalDiamonds = 10;
			PlayerController ship = Start();
			GameObject diamond = Drop(Levels.coinPrefab, ship);
			TestGame.WaitFor(() => !diamond.activeSelf, 3);
			Assert.Equal(1, SceneOneManager.CurrentDiamonds);
			Assert.Equal(11, GameManager.Instance.TotalDiamonds);
			Assert.Equal("11", TestGame.Text("DiamondsText"));
			Assert.Contains(Object.FindObjectsOfType<RisingText>(), text => text.GetComponent<TextMeshPro>().text == "1");
			// The log must show the haptic and sound effects, with a diamond vibrating for 20 ms
			// and a bag for 25 ms.
			Assert.Contains("vibrate: 20 ms", game.Log);
			Assert.Contains("sound: one shot CoinCollected", game.Log);

			// At a frame rate where a frame's fade is under one step of alpha, the text still fades out.
			Object.FindObjectOfType<PlayerData>().isHasPower = true;
			// Frames are driven by hand with 1 ms sleeps, so each frame's fade is tiny; the loop
			// stops after 3 seconds of real time.
			RisingText risen = Object.FindObjectsOfType<RisingText>().First(text => text.GetComponent<TextMeshPro>().text == "1");
			float end = Time.realtimeSinceStartup + 3;
			while (risen.gameObject.activeSelf && Time.realtimeSinceStartup < end)
			{
				Engine.Frame();
				System.Threading.Thread.Sleep(1);
			}
			Assert.False(risen.gameObject.activeSelf);

			GameObject bag = Drop(Levels.moneyPrefab, ship);
			TestGame.WaitFor(() => !bag.activeSelf, 3);
			Assert.Equal(6, SceneOneManager.CurrentDiamonds);
			Assert.Equal(16, GameManager.Instance.TotalDiamonds);
			Assert.Equal("16", TestGame.Text("DiamondsText"));
			Assert.Contains(Object.FindObjectsOfType<RisingText>(), text => text.GetComponent<TextMeshPro>().text == "5");
			Assert.Contains("vibrate: 25 ms", game.Log);
		}
	}

	[Fact]
	public void AShurikenHitEndsTheRunFreezingTheScoreWhileTheTotalsCountUp()
	{
		using (TestGame game = new TestGame())
		{
			GameManager.Instance.BestScore = 50;
			PlayerController ship = Start();
			// With 100 diamonds this run, the total label counts up to 100 after the hit.
			SceneOneManager.CurrentDiamonds = 100;
			GameManager.Instance.TotalDiamonds = 100;
			Drop(Levels.shurikenPrefab1, ship);
			// At END the explosion is shown and the ship hidden, but time still runs at full
			// speed.
			TestGame.WaitFor(() => Manager.CurrentSceneStatus == Status.END, 3);
			float hit = Time.realtimeSinceStartup;
			Assert.True(TestGame.Active("Explosion(Clone)"));
			Assert.False(ship.gameObject.activeSelf);
			Assert.Equal(1f, Time.timeScale);
			TestGame.WaitFor(() => TestGame.Active("GameOverPanel"), 3);
			Assert.Equal(0f, Time.timeScale);
			// The panel must appear at least 0.25 seconds of real time after the hit, and it
			// freezes time.
			Assert.True(Time.realtimeSinceStartup - hit >= 0.25f);
			foreach (string button in new[] { "ButtonRestart", "ButtonShare", "ButtonHome" })
				Assert.True(TestGame.Find<Animator>(button).GetBool("Move"));

			// The score label waits on scaled time, the count-up (over 1.6 s here) on real time.
			string score = Manager.scoreText.text;
			// A score change after the run has ended must not reach the frozen score label or the
			// best score.
			GameManager.Instance.CurrentScore += 100;
			Assert.NotEqual("100", TestGame.Text("TotalDiamondsText"));
			TestGame.WaitFor(() => TestGame.Text("TotalDiamondsText") == "100", 5);
			Assert.Equal(score, Manager.scoreText.text);
			Assert.Equal(50, GameManager.Instance.BestScore);
			Assert.Equal("50", TestGame.Text("BestScoreText"));
		}
	}

	[Fact]
	public void GameOverButtonsShareQuitRestartAndGoHome()
	{
		using (TestGame game = new TestGame())
		{
			GameManager.Instance.BestScore = 77;
			GameManager manager = GameManager.Instance;
			PlayerController ship = Start();
			// On game over, Share logs a message with the best score, 77, and Quit sets the
			// engine's quit request.
			HitShuriken(ship);
			TestGame.Run("click ButtonShare");
			Assert.Contains("can you beat my score? 77.", game.Log);
			TestGame.Run("click ButtonQuit");
			Assert.True(Engine.quitRequested);

			// Restart reuses the same ship, moving it back to the origin with the score at 0.
			TestGame.Run("click ButtonRestart");
			TestGame.WaitFor(() => Manager.CurrentSceneStatus == Status.PLAY, 5);
			Assert.False(TestGame.Active("GameOverPanel"));
			Assert.Equal("0", TestGame.Text("ScoreText"));
			Assert.Equal(Vector3.zero, ship.transform.position);

			HitShuriken(ship);
			TestGame.Run("click ButtonHome");
			TestGame.WaitFor(() => Engine.activeScene == "SceneHome");
			Host.Frame();
			// Going home keeps the one GameManager, with no second copy added by the home scene.
			Assert.Same(manager, GameManager.Instance);
			Assert.Same(manager, Object.FindObjectsOfType<GameManager>().Single());
		}
	}

	[Fact]
	public void FocusLossPausesOnlyARunAndResumeRampsTimeBackUp()
	{
		using (TestGame game = new TestGame())
		{
			SceneOneManager run = TestGame.Play();
			// While the run is idle, losing focus neither pauses it nor stops time.
			TestGame.Run("focus off");
			Assert.Equal(Status.IDLE, run.CurrentSceneStatus);
			Assert.Equal(1f, Time.timeScale);

			TestGame.Run("key RightArrow");
			TestGame.WaitFor(() => int.Parse(TestGame.Text("ScoreText")) >= 1, 4);
			// During play, losing focus sets the time scale to 0, and the score does not change
			// over 1.2 seconds.
			TestGame.Run("focus off");
			Assert.Equal(0f, Time.timeScale);
			TestGame.WaitFor(() => TestGame.Active("GamePausePanel") && Clear, 3);
			int score = GameManager.Instance.CurrentScore;
			Host.Wait(1.2);
			Assert.Equal(score, GameManager.Instance.CurrentScore);

			// Every poll records the time scale, so a value from 0.1 up to just under 1 shows that
			// resume ramps time back up instead of jumping to 1.
			TestGame.Run("click ButtonResume");
			List<float> scales = new List<float>();
			TestGame.WaitFor(() =>
			{
				scales.Add(Time.timeScale);
				return Time.timeScale >= 1f;
			}, 5);
			Assert.Contains(scales, scale => scale >= 0.1f && scale < 1f);
			Assert.Equal(1f, Time.timeScale);
			Assert.Equal(Status.PLAY, run.CurrentSceneStatus);
			TestGame.WaitFor(() => GameManager.Instance.CurrentScore > score, 3);
		}
	}
}
