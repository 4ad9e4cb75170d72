/*
 * Menu, settings, music and shop behaviour is checked by driving TestGame with click and slide
 * commands and waiting on the Fader CanvasGroup, so each command lands on a view whose fade has
 * ended. Most tests wait for Home first; a mid-test game.Start relaunches the game while keeping
 * stored values, which is how persistence of settings, balance and the chosen ship is checked.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class MenuTests
{
	static CanvasGroup Fader { get { return TestGame.Find<CanvasGroup>("Fader"); } }

	/// <summary>
	/// The AudioSource on the background audio manager, whose volume follows the music slider.
	/// </summary>
	static AudioSource Music { get { return GameManager.Instance.BackgroundAudioManager.GetComponent<AudioSource>(); } }

	static bool MusicPlaying()
	{
		return GameManager.Instance.BackgroundAudioManager.IsPlaying(AudioManager.SoundName.BackgroundMusic);
	}

	/// <summary>
	/// The switch's Image sprite, compared by reference with the on and off sprites loaded from
	/// Resources.
	/// </summary>
	static Sprite Switch(string button)
	{
		return TestGame.Find<Image>(button).sprite;
	}

	/// <summary>
	/// Ticks are hidden by disabling the Image, not the GameObject, unlike locks, which the tests
	/// check with Active.
	/// </summary>
	static bool Shown(string image)
	{
		return TestGame.Find<Image>(image).enabled;
	}

	/// <summary>
	/// Waits until the view is up and the fade over it has ended.
	/// </summary>
	static void WaitForView(string view)
	{
		// alpha must be 0 as well, because the new view turns active while the fade is still
		// showing.
		TestGame.WaitFor(() => TestGame.Active(view) && Fader.alpha == 0 && !Fader.blocksRaycasts);
	}

	/// <summary>
	/// Waits for Home after the launch: the scene is built with the menu showing, until its Start.
	/// </summary>
	static void WaitForHome()
	{
		TestGame.WaitFor(() => !TestGame.Active("CircularProgressBar"));
		WaitForView("MainMenu");
	}

	static void Open(string button, string view)
	{
		TestGame.Run("click " + button);
		WaitForView(view);
	}

	[Fact]
	public void LaunchShowsTheSpinnerUntilTheFailedAdListThenHome()
	{
		using (TestGame game = new TestGame())
		{
			// One frame in, the spinner is up and the menu not yet shown; the failed ad list still
			// leads on to Home.
			Host.Frame();
			Assert.True(TestGame.Active("CircularProgressBar"));
			Assert.False(TestGame.Active("MainMenu"));
			TestGame.WaitFor(() => TestGame.Active("MainMenu"));
			Assert.False(TestGame.Active("CircularProgressBar"));
			Assert.Contains("analytics: scene_open name=SceneHome", game.Log);
		}
	}

	[Fact]
	public void MenuSwitchesToSettingsShopAndHomeBehindTheFade()
	{
		using (TestGame game = new TestGame())
		{
			WaitForHome();
			TestGame.Run("click ButtonSettings");
			// The click starts the fade at once, with the old view still active underneath.
			Assert.True(Fader.alpha > 0 && Fader.blocksRaycasts);
			Assert.True(TestGame.Active("MainMenu"));
			TestGame.WaitFor(() => TestGame.Active("SettingsMenu"));
			// The view swap happens in the middle of the fade: the new view is active while alpha
			// is still above 0.
			Assert.True(Fader.alpha > 0);
			Assert.False(TestGame.Active("MainMenu"));
			WaitForView("SettingsMenu");
			Open("ButtonSettingsHome", "MainMenu");
			Assert.False(TestGame.Active("SettingsMenu"));
			Open("ButtonShop", "ShoppingMenu");
			Assert.False(TestGame.Active("MainMenu"));
			Assert.False(TestGame.Active("SettingsMenu"));
			Open("ButtonShopHome", "MainMenu");
			Assert.False(TestGame.Active("ShoppingMenu"));
		}
	}

	[Fact]
	public void SettingsPreviewLiveSaveStoresAndHomeDiscardsAllButGyro()
	{
		using (TestGame game = new TestGame())
		{
			Sprite on = Resources.Load<Sprite>("UI/ic_on_switch");
			Sprite off = Resources.Load<Sprite>("UI/ic_off_switch");
			WaitForHome();
			Open("ButtonSettings", "SettingsMenu");
			Assert.Equal("100 %", TestGame.Text("TextBackgroundMusic"));
			Assert.Same(on, Switch("ButtonBackgroundMusic"));
			Assert.Same(on, Switch("ButtonSoundEffect"));
			Assert.Same(off, Switch("ButtonGyroSensor"));

			// Slide values are percentages: 40 gives the text "40 %" and a music volume of 0.4.
			TestGame.Run("slide SliderBackgroundMusic 40");
			TestGame.Run("slide SliderSoundEffect 30");
			Assert.Equal("40 %", TestGame.Text("TextBackgroundMusic"));
			Assert.Equal("30 %", TestGame.Text("TextSoundEffect"));
			Assert.Equal(0.4, Music.volume, 3);
			TestGame.Run("click ButtonBackgroundMusic");
			TestGame.Run("click ButtonSoundEffect");
			TestGame.Run("click ButtonGyroSensor");
			Assert.Same(off, Switch("ButtonBackgroundMusic"));
			Assert.Same(off, Switch("ButtonSoundEffect"));
			Assert.Same(on, Switch("ButtonGyroSensor"));
			// Toggles preview at once, so the music stops, but the stored music flag stays on
			// until Save; the gyro flag, unlike it, changes on click.
			Assert.False(MusicPlaying());
			Assert.True(GameManager.Instance.IsBackgroundMusicOn);
			Assert.True(GameManager.Instance.IsGyroSensorEnabled);

			// Save keeps the previewed values: 0.4 and 0.3, and both sounds off.
			TestGame.Run("click ButtonSave");
			Assert.Equal(0.4, GameManager.Instance.BackgroundMusicValue, 3);
			Assert.Equal(0.3, GameManager.Instance.SoundEffectValue, 3);
			Assert.False(GameManager.Instance.IsBackgroundMusicOn);
			Assert.False(GameManager.Instance.IsSoundEffectOn);
			WaitForView("MainMenu");

			Open("ButtonSettings", "SettingsMenu");
			TestGame.Run("slide SliderBackgroundMusic 80");
			TestGame.Run("click ButtonBackgroundMusic");
			TestGame.Run("click ButtonGyroSensor");
			Assert.True(MusicPlaying());
			Assert.Equal(0.8, Music.volume, 3);
			// Home restores the stored music value 0.4 and flag off, and the music stops again;
			// gyro, saved on and switched off here on click, stays off.
			TestGame.Run("click ButtonSettingsHome");
			Assert.Equal(0.4, GameManager.Instance.BackgroundMusicValue, 3);
			Assert.False(GameManager.Instance.IsBackgroundMusicOn);
			Assert.False(GameManager.Instance.IsGyroSensorEnabled);
			Assert.False(MusicPlaying());
			Assert.Equal(0.4, Music.volume, 3);
			WaitForView("MainMenu");

			Open("ButtonSettings", "SettingsMenu");
			Assert.Equal("40 %", TestGame.Text("TextBackgroundMusic"));
			Assert.Same(off, Switch("ButtonBackgroundMusic"));
			Assert.Same(off, Switch("ButtonGyroSensor"));
		}
	}

	[Fact]
	public void MusicFollowsTheStoredSettingAfterARestart()
	{
		using (TestGame game = new TestGame())
		{
			WaitForHome();
			Assert.True(MusicPlaying());
			Open("ButtonSettings", "SettingsMenu");
			TestGame.Run("click ButtonBackgroundMusic");
			TestGame.Run("click ButtonSave");

			// Relaunches the game within the same TestGame; the saved music-off setting must hold.
			game.Start();
			WaitForHome();
			Assert.False(MusicPlaying());
			Open("ButtonSettings", "SettingsMenu");
			Assert.False(MusicPlaying());
			TestGame.Run("click ButtonBackgroundMusic");
			TestGame.Run("click ButtonSave");

			game.Start();
			WaitForHome();
			Assert.True(MusicPlaying());
		}
	}

	[Fact]
	public void ShopBuysALockedShipTheBalanceCoversAndKeepsItAfterARestart()
	{
		using (TestGame game = new TestGame())
		{
			WaitForHome();
			// Set before the shop opens so its balance text shows 120.
			GameManager.Instance.TotalDiamonds = 120;
			Open("ButtonShop", "ShoppingMenu");
			Assert.Equal("120", TestGame.Text("TextTotalDiamonds"));
			Assert.False(TestGame.Active("Lock0"));
			Assert.True(Shown("Tick0"));
			Assert.Equal("50", TestGame.Text("Cost1"));
			Assert.Equal("400", TestGame.Text("Cost8"));
			Assert.False(Shown("Tick1"));

			TestGame.Run("click ShipCell1");
			// Buying ship 1 at its cost of 50 leaves 120 − 50 = 70 and selects it at once.
			Assert.Equal("70", TestGame.Text("TextTotalDiamonds"));
			Assert.Equal(70, GameManager.Instance.TotalDiamonds);
			Assert.False(TestGame.Active("Lock1"));
			Assert.True(Shown("Tick1"));
			Assert.False(Shown("Tick0"));
			// Switching between owned ships costs nothing: the balance stays 70.
			TestGame.Run("click ShipCell0");
			Assert.True(Shown("Tick0"));
			TestGame.Run("click ShipCell1");
			Assert.True(Shown("Tick1"));
			Assert.Equal(70, GameManager.Instance.TotalDiamonds);

			game.Start();
			WaitForHome();
			Open("ButtonShop", "ShoppingMenu");
			Assert.Equal("70", TestGame.Text("TextTotalDiamonds"));
			Assert.False(TestGame.Active("Lock1"));
			Assert.True(Shown("Tick1"));
			Assert.False(Shown("Tick0"));
			Assert.Equal("SKIN1", GameManager.Instance.SelectedSkinName);
		}
	}

	[Fact]
	public void ShopRefusesAShipTheBalanceDoesNotCover()
	{
		using (TestGame game = new TestGame())
		{
			WaitForHome();
			GameManager.Instance.TotalDiamonds = 40;
			Open("ButtonShop", "ShoppingMenu");
			// 40 is below the cost of 50, so the ship stays locked, nothing is spent and SKIN0
			// stays selected.
			TestGame.Run("click ShipCell1");
			Assert.True(TestGame.Active("Lock1"));
			Assert.Equal("40", TestGame.Text("TextTotalDiamonds"));
			Assert.Equal(40, GameManager.Instance.TotalDiamonds);
			Assert.True(Shown("Tick0"));
			Assert.False(Shown("Tick1"));
			Assert.Equal("SKIN0", GameManager.Instance.SelectedSkinName);
		}
	}

	[Fact]
	public void ShopRewardVideoCreditsItsPointsAndCountsTheBalanceUp()
	{
		using (TestGame game = new TestGame())
		{
			WaitForHome();
			GameManager.Instance.TotalDiamonds = 60;
			Open("ButtonShop", "ShoppingMenu");
			Assert.True(TestGame.Active("RewardVideoPanel"));
			Assert.Equal("50", TestGame.Text("TextRewardVideoPoint"));
			TestGame.Run("click ShipCell1");
			Assert.Equal("10", TestGame.Text("TextTotalDiamonds"));

			// The reward counts up from the balance left after the purchase, and a new video is offered.
			TestGame.Run("click ButtonRewardVideo");
			Assert.Contains("ads: reward video shown", game.Log);
			// The stored balance becomes 10 + 50 = 60 at once, while its text only counts up to
			// it.
			Assert.Equal(60, GameManager.Instance.TotalDiamonds);
			Assert.True(TestGame.Active("RewardVideoPanel"));
			Assert.True(MusicPlaying());
			// Every text seen while waiting is kept, so at least one value other than 10 and 60
			// proves a count-up rather than a jump.
			HashSet<string> shown = new HashSet<string>();
			TestGame.WaitFor(() =>
			{
				shown.Add(TestGame.Text("TextTotalDiamonds"));
				return TestGame.Text("TextTotalDiamonds") == "60";
			});
			Assert.Contains(shown, text => text != "10" && text != "60");
		}
	}
}
