using System;
using System.Collections.Concurrent;
using System.Threading;
using UnityEngine;

/// <summary>
/// Starts the game and reads one command a line from standard input (see README.md). The game
/// server's address comes from the first argument or GAME_SERVER_URL; the device from GAME_PLATFORM
/// (a RuntimePlatform name, LinuxPlayer when unset) and GAME_GYROSCOPE (1: it has a gyroscope).
/// </summary>
public static class Program
{
	public static void Main(string[] args)
	{
		string serverUrl = args.Length > 0 ? args[0] : Environment.GetEnvironmentVariable("GAME_SERVER_URL") ?? "http://127.0.0.1:8080/";
		BlockingCollection<string> commands = new BlockingCollection<string>();
		new Thread(() =>
		{
			string line;
			while ((line = Console.ReadLine()) != null)
				commands.Add(line);
			commands.CompleteAdding();
		}) { IsBackground = true }.Start();

		Application.platform = (RuntimePlatform)Enum.Parse(typeof(RuntimePlatform), Environment.GetEnvironmentVariable("GAME_PLATFORM") ?? "LinuxPlayer", true);
		SystemInfo.supportsGyroscope = Environment.GetEnvironmentVariable("GAME_GYROSCOPE") == "1";
		Host.Start(serverUrl);
		while (!Engine.quitRequested && !commands.IsCompleted)
		{
			if (commands.TryTake(out string command))
			{
				string said = Host.Run(command);
				if (said != null)
					Console.WriteLine(said);
			}
			else
				Host.Frame();
		}
	}
}
