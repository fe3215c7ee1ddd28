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
		UnityEngine.Random.InitState(7);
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

	/// <summary>Drags down from the first ball's place and lets go: the balls fly up.</summary>
	public Session Fire() => Run("down 360 900\nmove 360 700\nup");

	/// <summary>A whole turn that breaks nothing.</summary>
	public Session Turn() => Fire().Run("land\nwait 1.5");

	/// <summary>Turns that break nothing until the rows reach the bottom.</summary>
	public Session PlayToGameOver()
	{
		while (!Manager.isDead)
			Turn();
		return this;
	}

	/// <summary>The address (R.C) of the first block or item on the board that fits, or null.</summary>
	public string Slot(Func<GameObject, bool> fits)
	{
		for (int r = 0; r < 8; r++)
			if (Manager.InstantiatedRowPrefabs[r] != null)
				foreach (GameObject obj in Children(Manager.InstantiatedRowPrefabs[r]))
				{
					int slot = obj.GetComponent<Row>()?.myIndexInParent ?? obj.GetComponent<Break>()?.myIndexInParent ?? -1;
					if (obj.activeInHierarchy && slot >= 0 && fits(obj))
						return r + "." + slot;
				}
		return null;
	}

	/// <summary>Plays turns that break nothing until an item with the tag is on the board.</summary>
	public string Item(string tag)
	{
		string address;
		for (int turn = 0; (address = Slot(o => o.tag == tag)) == null && turn < 6; turn++)
			Turn();
		Assert.NotNull(address);
		return address;
	}

	public static GameObject[] Children(GameObject obj)
	{
		GameObject[] children = new GameObject[obj.transform.childCount];
		for (int i = 0; i < children.Length; i++)
			children[i] = obj.transform.GetChild(i).gameObject;
		return children;
	}

	public void Dispose()
	{
		Console.SetOut(console);
	}
}
