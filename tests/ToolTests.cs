/*
 * Tests for helpers outside the run itself: a screenshot writer, an aspect ratio reducer, a tagged
 * logger and a REST client that runs as coroutines. Runner waits for the menu and returns
 * GameManager.Instance as the MonoBehaviour that hosts the coroutines. The REST tests pass true to
 * TestGame, which gives them the game.Server used for the URLs and for checking what arrived.
 */
using System;
using System.Buffers.Binary;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using UnityEngine;
using Xunit;

public class ToolTests
{
	/// <summary>
	/// The menu once the launch has settled; its GameManager runs the coroutines.
	/// </summary>
	static MonoBehaviour Runner()
	{
		// Runs one frame so the launch can start before the menu is awaited.
		Host.Frame();
		TestGame.WaitFor(() => TestGame.Active("MainMenu"));
		return GameManager.Instance;
	}

	[Fact]
	public void ScreenshotWritesAPngOfTheAskedSizeAfterTheNextFrame()
	{
		using (TestGame game = new TestGame())
		{
			Runner();
			TestGame.Play();
			string path = Path.Combine(Application.temporaryCachePath, "shot.png");
			// The shot is taken after the next frame, so no file exists until Host.Frame runs.
			ScreenshotHandler.TakeScreenshotStatic(320, 240, path);
			Assert.False(File.Exists(path));
			Host.Frame();
			byte[] png = File.ReadAllBytes(path);
			Assert.Equal(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 }, png.Take(8));
			Assert.Equal("IHDR", Encoding.ASCII.GetString(png, 12, 4));
			// In a PNG, the IHDR chunk stores width and height as big-endian integers at byte
			// offsets 16 and 20.
			Assert.Equal(320, BinaryPrimitives.ReadInt32BigEndian(png.AsSpan(16)));
			Assert.Equal(240, BinaryPrimitives.ReadInt32BigEndian(png.AsSpan(20)));
			// Once the capture is done, the main camera must be rendering to the screen again.
			Assert.True(Camera.main.targetTexture == null);
		}
	}

	[Fact]
	public void AspectRatioFindsTheSmallestWholeMultiplier()
	{
		using (TestGame game = new TestGame())
		{
			Runner();
			// Both sides are divided by their greatest common divisor: 1920 and 1080 share 120,
			// giving 16 by 9; 1280 and 800 share 160, giving 8 by 5.
			Vector2 wide = AspectRatio.GetAspectRatio(1920, 1080);
			Assert.Equal(16f, wide.x);
			Assert.Equal(9f, wide.y);
			Vector2 tall = AspectRatio.GetAspectRatio(1280, 800);
			Assert.Equal(8f, tall.x);
			Assert.Equal(5f, tall.y);
		}
	}

	[Fact]
	public void LoggerPrintsTheTagBeforeEachMessageAndErrorsAsErrors()
	{
		using (TestGame game = new TestGame())
		{
			Runner();
			Logger.D("debug line");
			Logger.W("warning line");
			Logger.E("error line");
			string[] lines = game.Log.Split('\n').Select(line => line.TrimEnd('\r')).ToArray();
			string debug = Array.Find(lines, line => line.EndsWith(" debug line"));
			// The tag is whatever comes before " debug line"; warning and error lines must use the
			// same tag after their "warning: " or "error: " prefix.
			string tag = debug.Substring(0, debug.Length - " debug line".Length);
			Assert.NotEmpty(tag);
			Assert.Contains("warning: " + tag + " warning line", lines);
			Assert.Contains("error: " + tag + " error line", lines);
		}
	}

	[Fact]
	public void CallRestApiGetsTheAdListSendsParametersAndDownloadsFromTheServer()
	{
		using (TestGame game = new TestGame(true))
		{
			MonoBehaviour runner = Runner();
			CallRestAPI api = new CallRestAPI();
			string action = null, list = null;
			// The callback gets back the action name it was given, along with the response body.
			runner.StartCoroutine(api.GetDataUsingGetMethod(game.Server.Url + "ads", "ads", (a, result) => { action = a; list = result; }));
			TestGame.WaitFor(() => list != null);
			Assert.Equal("ads", action);
			Assert.Contains("\"adType\":\"LAUNCH\"", list);
			Assert.Contains("\"adType\":\"GAME_OVER\"", list);

			string answer = null;
			float sent = Time.realtimeSinceStartup;
			// The skin value contains a space, # and &, and the server must receive them unescaped
			// in the query.
			Dictionary<string, string> bundle = new Dictionary<string, string> { { "best_score", "7" }, { "selected_ship", "SHIP1" }, { "selected_skin", "SKIN #2&3" } };
			runner.StartCoroutine(api.PostDataUsingGetMethod(game.Server.Url, "user_details", bundle, (a, result) => answer = result));
			TestGame.WaitFor(() => game.Server.UserDetails.Count == 1);
			Assert.Equal("action=user_details&best_score=7&selected_ship=SHIP1&selected_skin=SKIN #2&3", game.Server.UserDetails[0]);
			TestGame.WaitFor(() => answer != null);
			// The answer must arrive no sooner than 2 seconds after sending.
			Assert.True(Time.realtimeSinceStartup - sent >= 2);
			Assert.Equal("{\"status\":\"ok\"}", answer);

			byte[] video = null;
			runner.StartCoroutine(api.DownloadData(game.Server.Url + "videos/launch.mp4", bytes => video = bytes));
			TestGame.WaitFor(() => video != null);
			Assert.Equal(File.ReadAllBytes(Path.Combine(AppContext.BaseDirectory, "videos", "launch.mp4")), video);
		}
	}

	[Fact]
	public void CallRestApiGivesNullForAClosedPortAndAMissingFile()
	{
		using (TestGame game = new TestGame(true))
		{
			MonoBehaviour runner = Runner();
			CallRestAPI api = new CallRestAPI();
			bool listed = false, downloaded = false;
			// Non-null starting values, together with the flags, show that each callback actually
			// ran and passed null.
			string list = "unset";
			byte[] video = new byte[1];
			// The port from FreePort has no listener, so the GET fails, while the download fails
			// because the file is missing.
			string closed = "http://127.0.0.1:" + TestGame.FreePort() + "/";
			runner.StartCoroutine(api.GetDataUsingGetMethod(closed + "ads", "ads", (a, result) => { listed = true; list = result; }));
			runner.StartCoroutine(api.DownloadData(game.Server.Url + "videos/missing.mp4", bytes => { downloaded = true; video = bytes; }));
			TestGame.WaitFor(() => listed && downloaded);
			Assert.Null(list);
			Assert.Null(video);
		}
	}
}
