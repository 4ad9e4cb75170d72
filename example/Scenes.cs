/*
 * Builds the home and play scenes in code and registers each builder with Engine under its scene
 * name. Each builder creates objects and adds the game's scripts to them. It then fills those
 * scripts' public fields, button listeners and slider listeners with the objects and handlers it
 * has just made. Small helpers make UI objects with a RectTransform, along with buttons, sliders,
 * faders and video boxes. Panels that start hidden are switched off once their children are in
 * place.
 */
using System;
using Spine.Unity;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// The two scenes as the editor would hold them: every object that the scripts' public fields
/// name, with the buttons and sliders wired to the scripts' public handlers.
/// </summary>
public static class Scenes
{
	public static void Register(string serverUrl)
	{
		// The lambda captures serverUrl, so each build of SceneHome hands GameManager the URL
		// given here; BuildPlay takes no argument and is passed as a method group.
		Engine.RegisterScene("SceneHome", () => BuildHome(serverUrl));
		Engine.RegisterScene("ScenePlay", BuildPlay);
	}

	static void BuildHome(string serverUrl)
	{
		Camera();
		GameObject gameManager = new GameObject("GameManager");
		gameManager.AddComponent<GameManager>().serverUrl = serverUrl;
		// Home music is an AudioManager with id 0, parented to GameManager and holding only the
		// looping background clip; the play scene's effects manager uses id 1.
		Audio("BackgroundAudio", gameManager.transform, 0, AudioManager.SoundName.BackgroundMusic);

		Transform canvas = Ui("Canvas", null).transform;
		Image homePanel = Ui("HomePanel", canvas).AddComponent<Image>();
		GameObject menuObject = new GameObject("MenuGameSceneManager");
		MenuGameSceneManager menu = menuObject.AddComponent<MenuGameSceneManager>();
		menu.homePanel = homePanel;

		menu.mainMenu = Ui("MainMenu", canvas);
		Transform main = menu.mainMenu.transform;
		Button("ButtonPlay", main, menu.OnGamePlay);
		menu.playOnTap = Button("ButtonPlayOnTap", main, menu.PlayOnTap).gameObject;
		Button("ButtonSettings", main, menu.Settings);
		Button("ButtonShop", main, menu.Shopping);
		Button("ButtonRemoveAds", main, menu.RemoveAds);
		Button("ButtonShare", main, menu.OnShare);
		Button("ButtonQuit", main, menu.OnGameQuit);
		menu.internalSettingButton = Button("ButtonInternalSettings", main, null).gameObject;

		menu.SettingMenu = Ui("SettingsMenu", canvas);
		// Switched off before Settings is added. AddComponent only wakes a script whose object is
		// active in the hierarchy, so Settings is not woken here; the shopping menu below is
		// handled the same way.
		menu.SettingMenu.SetActive(false);
		Settings settings = menu.SettingMenu.AddComponent<Settings>();
		Transform settingsView = menu.SettingMenu.transform;
		// The slider's float is dropped because both handlers take no argument; each slider runs
		// from the default minimum 0 up to 100.
		settings.backgroundMusicSlider = Slider("SliderBackgroundMusic", settingsView, 100, value => settings.OnBackgroundMusicValueChanged());
		settings.soundEffectSlider = Slider("SliderSoundEffect", settingsView, 100, value => settings.OnSoundEffectValueChanged());
		settings.backgroundMusicText = Text("TextBackgroundMusic", settingsView);
		settings.soundEffectText = Text("TextSoundEffect", settingsView);
		// Each Image goes on the toggle button's own object, so Settings holds the image of the
		// very button that calls the matching toggle.
		settings.imgBackgroundMusic = Button("ButtonBackgroundMusic", settingsView, settings.ToggleBackgroundMusic).gameObject.AddComponent<Image>();
		settings.imgSoundEffects = Button("ButtonSoundEffect", settingsView, settings.ToggleSoundEffect).gameObject.AddComponent<Image>();
		settings.imgGyroSensor = Button("ButtonGyroSensor", settingsView, settings.ToggleGyroSensor).gameObject.AddComponent<Image>();
		Button("ButtonSave", settingsView, settings.OnSaveSettings);
		Button("ButtonSettingsHome", settingsView, settings.OnHome);

		menu.ShoppingMenu = Ui("ShoppingMenu", canvas);
		menu.ShoppingMenu.SetActive(false);
		Shopping shopping = menu.ShoppingMenu.AddComponent<Shopping>();
		Transform shop = menu.ShoppingMenu.transform;
		shopping.totalDiamondsText = Text("TextTotalDiamonds", shop);
		shopping.rewardVideoPanel = Ui("RewardVideoPanel", shop);
		Button("ButtonRewardVideo", shopping.rewardVideoPanel.transform, shopping.OnGetRewardPoint);
		shopping.rewardVideoPointText = Text("TextRewardVideoPoint", shopping.rewardVideoPanel.transform);
		shopping.shipCells = new ShipCell[9];
		for (int i = 0; i < shopping.shipCells.Length; i++)
		{
			// A for loop shares one i, so capturing it directly would make every cell pass 9, its
			// value after the loop; with this copy, cell 4 calls OnGridViewItemClicked(4).
			int index = i;
			ShipCell cell = Button("ShipCell" + i, shop, () => shopping.OnGridViewItemClicked(index)).gameObject.AddComponent<ShipCell>();
			// The cost text sits inside the lock view, so hiding the lock hides the price too.
			cell.lockView = Ui("Lock" + i, cell.transform);
			cell.shipCost = Text("Cost" + i, cell.lockView.transform);
			cell.tickImage = Ui("Tick" + i, cell.transform);
			cell.tickImage.AddComponent<Image>();
			cell.shipImage = Ui("Ship" + i, cell.transform);
			cell.shipImage.AddComponent<Image>();
			shopping.shipCells[i] = cell;
		}
		Button("ButtonShopHome", shop, menu.BackToMainMenu);

		menu.inHouseVideoAdBox = Ui("InHouseVideoAdBox", canvas);
		// The streamer is a child of the canvas, not of the box, so switching the box off just
		// after leaves the streamer's object active.
		menu.videoStreamer = VideoStreamer("VideoStreamer", canvas, menu.inHouseVideoAdBox.transform, menu.CloseInHouseAd, menu.OpenAppStore);
		menu.inHouseVideoAdBox.SetActive(false);
		menu.progressBar = Slider("ProgressBar", canvas, 100, null);
		menu.circularProgressBar = Ui("CircularProgressBar", canvas);
		// Created last on the canvas at alpha 0 with raycasts off, so it is invisible and lets
		// clicks through.
		menu.faderCanvasGroup = Fader(canvas);
	}

	static void BuildPlay()
	{
		Camera().gameObject.AddComponent<ScreenshotHandler>();
		Audio("EffectsAudio", null, 1, AudioManager.SoundName.PlayerDie, AudioManager.SoundName.CoinCollected);
		new GameObject("PlayerData").AddComponent<PlayerData>();
		GameObject ground = new GameObject("Ground");
		// The 20 by 1 box centred at y -5.5 spans x from -10 to 10 and y from -6 to -5, so its top
		// edge is at y -5.
		ground.tag = "Ground";
		ground.transform.position = new Vector3(0, -5.5f, 0);
		ground.AddComponent<BoxCollider2D>().size = new Vector2(20, 1);

		GameObject risingText = Engine.Prefab(new GameObject("RisingText"));
		risingText.AddComponent<RisingText>();

		LavelGenerator levels = new GameObject("LavelGenerator").AddComponent<LavelGenerator>();
		levels.shurikenPrefab1 = Mover<Shuriken>("Shuriken1", "Shuriken", 0.5f);
		levels.shurikenPrefab2 = Mover<Shuriken>("Shuriken2", "Shuriken", 0.5f);
		levels.shurikenPrefab3 = Mover<Shuriken>("Shuriken3", "Shuriken", 0.5f);
		levels.shurikenPrefab4 = Mover<Shuriken>("Shuriken4", "Shuriken", 0.5f);
		// Size 0.4 gives a 40-pixel sprite and a 0.4 by 0.4 trigger.
		levels.coinPrefab = Mover<Diamond>("Diamond", "Coin", 0.4f);
		levels.moneyPrefab = Mover<DiamondBag>("DiamondBag", "MoneyBag", 0.5f);
		levels.gameLavelIndicatorPrefab = Engine.Prefab(new GameObject("LevelText"));
		GameTextDisplayer levelText = levels.gameLavelIndicatorPrefab.AddComponent<GameTextDisplayer>();
		levelText.textMeshPro = levels.gameLavelIndicatorPrefab.AddComponent<TextMeshPro>();

		GameObject managerObject = new GameObject("SceneOneManager");
		SceneOneManager manager = managerObject.AddComponent<SceneOneManager>();
		GameObject[] ships = new GameObject[9];
		for (int i = 0; i < ships.Length; i++)
			ships[i] = Ship("Ship" + i / 3 + "Skin" + i % 3, risingText);
		// Each shipNSkinM field takes ships[3 * N + M], the order the loop made them in.
		manager.ship0Skin0 = ships[0];
		manager.ship0Skin1 = ships[1];
		manager.ship0Skin2 = ships[2];
		manager.ship1Skin0 = ships[3];
		manager.ship1Skin1 = ships[4];
		manager.ship1Skin2 = ships[5];
		manager.ship2Skin0 = ships[6];
		manager.ship2Skin1 = ships[7];
		manager.ship2Skin2 = ships[8];
		GameObject explosion = Engine.Prefab(new GameObject("Explosion"));
		explosion.AddComponent<SpriteRenderer>();
		manager.explosionParticlePrefab = explosion;

		Transform canvas = Ui("Canvas", null).transform;
		manager.scorePanel = Ui("ScorePanel", canvas);
		manager.scoreText = TextPro("ScoreText", manager.scorePanel.transform);
		manager.coinPanel = Ui("CoinPanel", manager.scorePanel.transform);
		manager.diamondsText = TextPro("DiamondsText", manager.coinPanel.transform);
		manager.fpsText = TextPro("FpsText", canvas);
		manager.gamePlayInstructionPanelOnTap = Ui("PlayInstructionOnTapPanel", canvas);
		manager.gamePlayInstructionPanelOnTap.SetActive(false);
		manager.gamePlayInstructionPanelOnGyro = Ui("PlayInstructionOnGyroPanel", canvas);
		manager.gamePlayInstructionPanelOnGyro.SetActive(false);

		manager.gamePausePanel = Ui("GamePausePanel", canvas);
		Button("ButtonResume", manager.gamePausePanel.transform, manager.OnGameResume);
		Button("ButtonPauseHome", manager.gamePausePanel.transform, manager.OnGameHomeScreen);
		manager.gamePausePanel.SetActive(false);

		manager.gameOverPanel = Ui("GameOverPanel", canvas);
		Transform gameOver = manager.gameOverPanel.transform;
		manager.currentScoreText = Text("CurrentScoreText", gameOver);
		manager.bestScoreText = Text("BestScoreText", gameOver);
		manager.totalDiamondsText = Text("TotalDiamondsText", gameOver);
		manager.restartButton = Animated(Button("ButtonRestart", gameOver, manager.OnGameRestart).gameObject);
		manager.shareButton = Animated(Button("ButtonShare", gameOver, manager.OnShare).gameObject);
		manager.homeButton = Animated(Button("ButtonHome", gameOver, manager.OnGameHomeScreen).gameObject);
		Button("ButtonQuit", gameOver, manager.OnGameQuit);
		manager.buttonContinuePlaying = Button("ButtonContinue", gameOver, manager.OnSeeRewardVideo);
		// The countdown lives under the continue button, so hiding that button a few steps later
		// hides the countdown too.
		GameObject countdown = Ui("Countdown", manager.buttonContinuePlaying.transform);
		countdown.AddComponent<SpriteRenderer>();
		manager.imageAnimation = countdown.AddComponent<SpriteAnimation>();
		manager.imageAnimation.filePath = "Countdown";
		manager.imageAnimation.spritePerFrame = 60;
		manager.imageAnimation.loop = false;
		manager.buttonContinuePlaying.gameObject.SetActive(false);
		manager.inHouseVideoAdBoxGameOver = Animated(Ui("InHouseVideoAdBoxGameOver", gameOver));
		// No close button here (null onClose); a tap on the video calls OpenAppStore(1), and the
		// box sits inside the game-over panel.
		manager.videoStreamerGameOver = VideoStreamer("VideoStreamerGameOver", canvas, manager.inHouseVideoAdBoxGameOver.transform, null, () => manager.OpenAppStore(1));
		manager.inHouseVideoAdBoxGameOver.SetActive(false);
		// Switched off last, once everything inside is built; this also hides the continue button
		// and the game-over ad box, already off themselves.
		manager.gameOverPanel.SetActive(false);

		manager.inHouseVideoAdBoxFullScreen = Ui("InHouseVideoAdBoxFullScreen", canvas);
		manager.videoStreamerFullScreen = VideoStreamer("VideoStreamerFullScreen", canvas, manager.inHouseVideoAdBoxFullScreen.transform, manager.CloseInHouseAd, () => manager.OpenAppStore(0));
		manager.inHouseVideoAdBoxFullScreen.SetActive(false);
		manager.faderCanvasGroup = Fader(canvas);
	}

	static Camera Camera()
	{
		GameObject go = new GameObject("Main Camera");
		// Tagged MainCamera so Camera.main finds it, and moved to z -10 so objects at z 0 lie in
		// front of it.
		go.tag = "MainCamera";
		go.transform.position = new Vector3(0, 0, -10);
		return go.AddComponent<Camera>();
	}

	static void Audio(string name, Transform parent, int id, params AudioManager.SoundName[] names)
	{
		GameObject go = new GameObject(name);
		go.transform.SetParent(parent, false);
		AudioManager audio = go.AddComponent<AudioManager>();
		audio.id = id;
		// One clip per sound name, each requested as 44100 mono samples at 44100 Hz, one second
		// long; only BackgroundMusic loops.
		audio.sounds = Array.ConvertAll(names, soundName => new AudioManager.Sound
		{
			name = soundName,
			clip = AudioClip.Create(soundName.ToString(), 44100, 1, 44100, false),
			loop = soundName == AudioManager.SoundName.BackgroundMusic
		});
	}

	static GameObject Ui(string name, Transform parent)
	{
		GameObject go = new GameObject(name, typeof(RectTransform));
		// With worldPositionStays false the local position stays zero under the parent rather than
		// being offset; a null parent leaves it a root.
		go.transform.SetParent(parent, false);
		return go;
	}

	static Button Button(string name, Transform parent, UnityAction onClick)
	{
		Button button = Ui(name, parent).AddComponent<Button>();
		if (onClick != null)
			button.onClick.AddListener(onClick);
		return button;
	}

	static Text Text(string name, Transform parent)
	{
		return Ui(name, parent).AddComponent<Text>();
	}

	static TextMeshProUGUI TextPro(string name, Transform parent)
	{
		return Ui(name, parent).AddComponent<TextMeshProUGUI>();
	}

	static Slider Slider(string name, Transform parent, float maxValue, UnityAction<float> onValueChanged)
	{
		Slider slider = Ui(name, parent).AddComponent<Slider>();
		slider.maxValue = maxValue;
		if (onValueChanged != null)
			slider.onValueChanged.AddListener(onValueChanged);
		return slider;
	}

	static GameObject Animated(GameObject go)
	{
		go.AddComponent<Animator>();
		return go;
	}

	static CanvasGroup Fader(Transform canvas)
	{
		CanvasGroup fader = Ui("Fader", canvas).AddComponent<CanvasGroup>();
		fader.alpha = 0f;
		fader.blocksRaycasts = false;
		return fader;
	}

	/// <summary>
	/// A streamer kept active beside its box: the box holds the video view (1000x600), the close
	/// button and a store button over the view.
	/// </summary>
	static VideoStreamer VideoStreamer(string name, Transform canvas, Transform box, UnityAction onClose, UnityAction onStore)
	{
		VideoStreamer streamer = Ui(name, canvas).AddComponent<VideoStreamer>();
		// Children take the box's name: for InHouseVideoAdBox they are InHouseVideoAdBoxVideo,
		// InHouseVideoAdBoxStore and InHouseVideoAdBoxClose.
		streamer.videoBox = Ui(box.name + "Video", box);
		((RectTransform)streamer.videoBox.transform).sizeDelta = new Vector2(1000, 600);
		// The video view is itself the store button, inside the video box, so tapping the video
		// calls onStore.
		streamer.videoView = Button(box.name + "Store", streamer.videoBox.transform, onStore).gameObject;
		streamer.videoView.AddComponent<RawImage>();
		if (onClose != null)
			streamer.buttonCloseVideo = Button(box.name + "Close", box, onClose).gameObject;
		return streamer;
	}

	static Sprite Sprite(int pixels)
	{
		// A blank square texture with a full rect and a centred pivot; at Unity's default 100
		// pixels per unit, Sprite(50) is 0.5 units across.
		return UnityEngine.Sprite.Create(new Texture2D(pixels, pixels), new Rect(0, 0, pixels, pixels), new Vector2(0.5f, 0.5f));
	}

	/// <summary>
	/// A pooled prefab that moves through the screen: sprite, trigger collider and its script.
	/// </summary>
	static GameObject Mover<T>(string name, string tag, float size) where T : MonoBehaviour
	{
		GameObject go = Engine.Prefab(new GameObject(name));
		go.tag = tag;
		// size times 100, truncated, is the sprite edge in pixels, so at 100 pixels per unit the
		// sprite matches the size by size collider: 0.5 gives 50 px, which is 0.5 units.
		go.AddComponent<SpriteRenderer>().sprite = Sprite((int)(size * 100));
		BoxCollider2D collider = go.AddComponent<BoxCollider2D>();
		collider.size = new Vector2(size, size);
		collider.isTrigger = true;
		go.AddComponent<T>();
		return go;
	}

	/// <summary>
	/// A ship prefab, inactive until the run starts.
	/// </summary>
	static GameObject Ship(string name, GameObject risingText)
	{
		GameObject go = Engine.Prefab(new GameObject(name));
		go.tag = "Player";
		// Deactivated before any script is added, so AddComponent wakes none of the scripts added
		// after it; the 64-pixel sprite is 0.64 units, the size of the collider.
		go.SetActive(false);
		go.AddComponent<SpriteRenderer>().sprite = Sprite(64);
		go.AddComponent<BoxCollider2D>().size = new Vector2(0.64f, 0.64f);
		go.AddComponent<SkeletonAnimation>();
		go.AddComponent<PlayerController>().risingTextPrefab = risingText;
		return go;
	}
}
