/*
 * Test harness that starts the game's player as a new run and keeps every line it logs. The
 * constructor makes a unique temporary data folder and calls Start, which can be called again for
 * a new run over the same folder. Start resets Host and three singletons and seeds the random
 * generator with 1, so runs repeat. Dispose unhooks the log and deletes the folder.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Starts the example's player afresh, as a new run of the game, and keeps what it logs
public class Play : IDisposable
{
	public readonly List<string> Log = new List<string>();
	public readonly string Data;

	public Play() : this(null, false)
	{
	}

	public Play(string channel, bool android)
	{
		Data = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));
		Start(channel, android);
	}

	// a new run with the same data folder
	public void Start(string channel, bool android)
	{
		Host.Reset();
		foreach (Type t in new Type[] { typeof(GameNetworking.GameNetwork), typeof(GameNetworking.Achievement), typeof(GameNetworking.Leaderboard) })
		{
			// Each of the three types needs a private static field named "instance".
			t.GetField("instance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
		}
		StageGeneration.RestoreInitialColor();
		UnityEngine.Random.seed = 1;
		// Removing the handler before adding it keeps repeated Starts from logging each line
		// twice.
		Application.logMessageReceived -= Logged;
		Application.logMessageReceived += Logged;
		if (android)
		{
			Host.platform = RuntimePlatform.Android;
		}
		Program.Start(Data, channel);
	}

	private void Logged(string condition, string stackTrace, LogType type)
	{
		Log.Add(condition);
	}

	public string Run(params string[] commands)
	{
		string shown = string.Empty;
		foreach (string command in commands)
		{
			shown += Program.Run(command);
		}
		return shown;
	}

	public bool Logged(string text)
	{
		return Log.Exists(line => line.Contains(text));
	}

	public static T Find<T>(string name) where T : Component
	{
		return GameObject.Find(name).GetComponent<T>();
	}

	public void Dispose()
	{
		Application.logMessageReceived -= Logged;
		Host.Reset();
		// A folder that cannot be deleted is left behind rather than failing the test.
		try
		{
			Directory.Delete(Data, true);
		}
		catch (IOException)
		{
		}
	}
}
