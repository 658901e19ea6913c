using System;
using System.IO;
using System.Reflection;
using UnityEngine;
using Xunit;

// The engine stand-in is one static world: tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Starts the game as `dotnet run --project example` does — a fresh install (empty PlayerPrefs, a new
// GameData) booted at "Black" and on to the title — and drives it with the example's typed commands.
public abstract class GameTest : IDisposable {
	readonly TextWriter console = Console.Out;
	readonly StringWriter output = new StringWriter();

	protected GameTest() {
		Engine.Reset();
		Engine.PlayerPrefsPath = Path.Combine(Path.GetTempPath(), "horror-escape-tests-" + Environment.ProcessId, "PlayerPrefs.txt");
		PlayerPrefs.DeleteAll();
		Restart();
	}

	// A new process: the world and GameData are new, PlayerPrefs are kept.
	protected void Restart() {
		Engine.Reset();
		typeof(GameData).GetField("instance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
		UnityEngine.Random.InitState(1);
		Console.SetOut(output);
		Scenes.Boot();
	}

	protected static GameData Data { get { return GameData.GetInstance(); } }

	// The lines printed so far (Debug.Log, sounds, analytics, ...); Clear forgets them.
	protected string Output { get { return output.ToString(); } }
	protected void Clear() { output.GetStringBuilder().Clear(); }

	protected void Run(params string[] lines) {
		foreach (string line in lines) {
			Host.Run(line);
		}
	}

	protected static GameObject Find(string path) { return GameObject.Find(path); }

	// The room of that scene, entered as the game enters a room (LOAD_SCENE, the map, LOAR).
	protected void Enter(string scene) {
		Data.SceneString = scene;
		GlobalObject.LoadLevelWithString("test", "game");
		Run("wait 0.1");
	}

	public void Dispose() {
		Console.SetOut(console);
		Assert.DoesNotContain("[error]", output.ToString());
	}
}
