using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// The engine stand-in is one static world: the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Starts the game as the example does, in fresh data folders, with its output captured and,
/// when asked, the game server's stand-in on a free loopback port.
/// </summary>
public sealed class TestGame : IDisposable
{
	readonly TextWriter console = Console.Out;
	readonly StringWriter output = new StringWriter();
	readonly string folder = Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N"));

	public AdServer.Server Server { get; }

	public TestGame(bool withServer = false)
	{
		Application.persistentDataPath = Path.Combine(folder, "data");
		Application.temporaryCachePath = Path.Combine(folder, "cache");
		Application.platform = RuntimePlatform.LinuxPlayer;
		SystemInfo.supportsGyroscope = false;
		Input.gyro.gravity = Vector3.zero;
		Console.SetOut(TextWriter.Synchronized(output));
		if (withServer)
			Server = new AdServer.Server(FreePort());
		Start();
	}

	/// <summary>
	/// Starts the game again on the same data, as a restart of the app does.
	/// </summary>
	public void Start()
	{
		Host.Start(Server != null ? Server.Url : "http://127.0.0.1:" + FreePort() + "/");
	}

	public string Log { get { return output.ToString(); } }

	public static int FreePort()
	{
		TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
		listener.Start();
		int port = ((IPEndPoint)listener.LocalEndpoint).Port;
		listener.Stop();
		return port;
	}

	public static T Find<T>(string name)
	{
		GameObject go = Host.Find(name);
		return go == null ? default(T) : go.GetComponent<T>();
	}

	public static bool Active(string name)
	{
		return Host.Find(name) != null;
	}

	/// <summary>
	/// The text shown by the active Text or TextMeshPro of that name.
	/// </summary>
	public static string Text(string name)
	{
		GameObject go = Host.Find(name);
		return go.GetComponent<Text>()?.text ?? go.GetComponent<TMP_Text>().text;
	}

	public static void Run(string command)
	{
		Assert.Null(Host.Run(command));
	}

	public static void WaitFor(Func<bool> condition, double seconds = 10)
	{
		Assert.True(Host.WaitUntil(condition, seconds), "timed out");
	}

	/// <summary>
	/// Waits for the menu's Home view, then plays: the run waits for its first key.
	/// </summary>
	public static SceneOneManager Play()
	{
		WaitFor(() => Active("MainMenu") && !Active("CircularProgressBar") && !Find<CanvasGroup>("Fader").blocksRaycasts);
		Run("click ButtonPlay");
		WaitFor(() => Engine.activeScene == "ScenePlay");
		Host.Frame();
		return UnityEngine.Object.FindObjectOfType<SceneOneManager>();
	}

	public void Dispose()
	{
		Engine.Reset();
		Console.SetOut(console);
		Server?.Dispose();
		if (Directory.Exists(folder))
			Directory.Delete(folder, true);
	}
}
