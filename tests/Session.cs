using System;
using System.IO;
using UnityEngine;
using Xunit;

// The engine stand-in is static: one test at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Loads scene 0 through the frame loop with its own persistentDataPath, as a freshly started
/// player, and runs the player's commands.
/// </summary>
public sealed class Session : IDisposable
{
	readonly TextWriter console = Console.Out;
	readonly StringWriter log = new StringWriter();
	public readonly string DataPath;

	/// <param name="before">runs with the new data path set, before the scene loads (to seed prefs)</param>
	public Session(Action before = null, string dataPath = null)
	{
		DataPath = dataPath ?? Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N"));
		Application.persistentDataPath = DataPath;
		Application.quitRequested = false;
		Time.timeScale = 1f;
		AudioListener.volume = 1f;
		GameManager.reloadGame = GameManager.OnlyOnceSplashScreen = false;
		GameManager.NumberOfTimesGamePlayedCountForInterstitialAD = GameManager.NumberOfTimesGamePlayedCountForKetchappAD = 0;
		Console.SetOut(log);
		before?.Invoke();
		Engine.SceneBuilder = Scene.Build;
		Engine.LoadScene(0);
	}

	public GameManager Manager => GameManager.instance;

	/// <summary>What the game logged since the last call.</summary>
	public string Log()
	{
		string text = log.ToString();
		log.GetStringBuilder().Clear();
		return text;
	}

	/// <summary>Player commands, one a line.</summary>
	public Session Run(string commands)
	{
		foreach (string line in commands.Split('\n'))
			Program.Run(line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries));
		return this;
	}

	/// <summary>A new game, past the splash, with the first row in place.</summary>
	public Session StartGame() => Run("wait 2.1\nclick GameManager StartGamePlay\nwait 1");

	public Row RowAt(int index) => Manager.InstantiatedRowPrefabs[index].GetComponent<Row>();

	public void Dispose()
	{
		Console.SetOut(console);
	}
}
