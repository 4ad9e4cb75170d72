// Stand-in for the Loom helper (the real work): runs actions queued from any thread on the main thread.
using System;
using System.Collections.Generic;
using UnityEngine;

public class Loom : MonoBehaviour
{
	private static readonly object sync = new object();
	private static readonly List<(int frame, Action action)> queued = new List<(int frame, Action action)>();
	private static Loom instance;

	// The queue is safe from any thread; the action runs in the Loom's Update of a later frame.
	// The Loom object is made on first use, on the main thread where all the game's callers are.
	public static void QueueOnMainThread(Action action)
	{
		lock (sync)
		{
			if (instance == null)
			{
				// Actions left by a destroyed Loom (e.g. after Engine.Reset) belong to a finished run.
				queued.Clear();
				GameObject go = new GameObject("Loom");
				instance = go.AddComponent<Loom>();
				DontDestroyOnLoad(go);
			}
			queued.Add((Time.frameCount, action));
		}
	}

	private void Update()
	{
		// Only actions queued in an earlier frame run, so each waits at least for the next frame.
		List<Action> actions = new List<Action>();
		lock (sync)
		{
			int frame = Time.frameCount;
			foreach ((int queuedFrame, Action action) in queued)
			{
				if (queuedFrame < frame)
				{
					actions.Add(action);
				}
			}
			queued.RemoveAll(entry => entry.frame < frame);
		}
		foreach (Action action in actions)
		{
			action();
		}
	}
}
