using System;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Threading;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;

/// <summary>
/// The player's part: starts the game, runs frames in real time at about 60 a second and applies
/// the typed commands. The tests drive the game through the same calls.
/// </summary>
public static class Host
{
	const double FrameSeconds = 1.0 / 60;

	static double nextFrame;

	public static void Start(string serverUrl)
	{
		Engine.Reset();
		Scenes.Register(serverUrl);
		Engine.LoadScene(0);
	}

	public static void Frame()
	{
		double wait = nextFrame - Time.realtimeSinceStartup;
		if (wait > 0)
			Thread.Sleep(TimeSpan.FromSeconds(wait));
		nextFrame = Time.realtimeSinceStartup + FrameSeconds;
		Engine.Frame();
	}

	public static void Wait(double seconds)
	{
		double end = Time.realtimeSinceStartup + seconds;
		Frame();
		while (Time.realtimeSinceStartup < end && !Engine.quitRequested)
			Frame();
	}

	/// <summary>
	/// Runs frames until the condition holds; false when the time ran out first.
	/// </summary>
	public static bool WaitUntil(Func<bool> condition, double seconds)
	{
		double end = Time.realtimeSinceStartup + seconds;
		while (!condition())
		{
			if (Time.realtimeSinceStartup > end)
				return false;
			Frame();
		}
		return true;
	}

	public static GameObject Find(string name)
	{
		return GameObject.Find(name);
	}

	/// <summary>
	/// Applies one command at the next frame; returns what it has to say (look), or an error.
	/// </summary>
	public static string Run(string line)
	{
		string[] words = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
		if (words.Length == 0)
			return null;
		string argument = words.Length > 1 ? words[1] : null;
		switch (words[0])
		{
			case "click":
				Button button = Find(argument)?.GetComponent<Button>();
				if (button == null || !button.interactable)
					return "no active button " + argument;
				// A fading screen blocks taps, as the faders' CanvasGroups do.
				if (Object.FindObjectsOfType<CanvasGroup>().Any(fader => fader.blocksRaycasts))
					return "blocked by the fader";
				button.onClick.Invoke();
				break;
			case "slide":
				Slider slider = Find(argument)?.GetComponent<Slider>();
				if (slider == null || words.Length < 3)
					return "no active slider " + argument;
				slider.value = float.Parse(words[2], CultureInfo.InvariantCulture);
				break;
			case "key":
				Input.PressKey(Key(argument));
				break;
			case "hold":
				Input.HoldKey(Key(argument));
				break;
			case "release":
				Input.ReleaseKey(Key(argument));
				break;
			case "touch":
				Input.AddTouch(new Vector2(float.Parse(words[1], CultureInfo.InvariantCulture), float.Parse(words[2], CultureInfo.InvariantCulture)));
				break;
			case "tilt":
				// As a device's tilt would; it stays until the next tilt.
				Input.gyro.gravity = new Vector3(float.Parse(argument, CultureInfo.InvariantCulture), 0, 0);
				break;
			case "focus":
				Engine.SendToAll("OnApplicationFocus", argument == "on");
				break;
			case "wait":
				Wait(double.Parse(argument, CultureInfo.InvariantCulture));
				return null;
			case "look":
				return Look();
			case "quit":
				Application.Quit();
				return null;
			default:
				return "unknown command " + words[0];
		}
		Frame();
		return null;
	}

	static KeyCode Key(string name)
	{
		return (KeyCode)Enum.Parse(typeof(KeyCode), name, true);
	}

	/// <summary>
	/// The scene, its active panels, buttons and loading indicators, every active text, the ship and
	/// the pooled objects in play.
	/// </summary>
	public static string Look()
	{
		GameObject[] active = Engine.SceneObjects.Where(g => g.activeInHierarchy).ToArray();
		StringBuilder look = new StringBuilder();
		look.AppendLine("scene: " + Engine.activeScene);
		look.AppendLine("panels: " + string.Join(", ", active.Where(g => g.name.Contains("Panel") || g.name.EndsWith("Menu") || g.name.Contains("Box")).Select(g => g.name)));
		look.AppendLine("buttons: " + string.Join(", ", active.Where(g => g.GetComponent<Button>() != null).Select(g => g.name))
			+ "; loading: " + string.Join(", ", active.Where(g => g.name.EndsWith("ProgressBar")).Select(g => g.name + (g.GetComponent<Slider>() is Slider bar ? " " + bar.value : ""))));
		foreach (GameObject go in active)
		{
			string text = go.GetComponent<Text>()?.text ?? go.GetComponent<TMP_Text>()?.text;
			if (!string.IsNullOrEmpty(text))
				look.AppendLine("text " + go.name + ": " + text.Replace("\n", " | "));
		}
		PlayerController ship = Object.FindObjectOfType<PlayerController>();
		if (ship != null)
			look.AppendLine("ship: " + ship.name + " skin " + ship.GetComponent<Spine.Unity.SkeletonAnimation>().Skeleton.SkinName + " at " + ship.transform.position);
		look.AppendLine("in play: shurikens " + Object.FindObjectsOfType<Shuriken>().Length + ", diamonds " + Object.FindObjectsOfType<Diamond>().Length
			+ ", bags " + Object.FindObjectsOfType<DiamondBag>().Length + ", level texts " + Object.FindObjectsOfType<GameTextDisplayer>().Length);
		return look.ToString().TrimEnd();
	}
}
