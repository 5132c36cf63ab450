using System;
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;

// The engine stand-in keeps one scene for the whole process.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Boots a root prefab on the engine stand-in as Play does, and drives it with the same input.
/// </summary>
public sealed class GameHarness : IDisposable
{
	public readonly string DataPath;

	public GameHarness(string root = "Game", int seed = 1, string dataPath = null)
	{
		DataPath = dataPath ?? Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));
		Engine.Start(FindResources(), DataPath, seed);
		SceneManager.LoadScene(root);
		Engine.Run(1.5f);
	}

	public static GameManager Game { get { return GameManager.Instance; } }
	public static Player Player { get { return GameManager.Instance.Player; } }
	public static string Screen { get { return Engine.Describe(); } }

	public static void Key(KeyCode key)
	{
		Engine.KeyDown(key);
		Engine.Step();
		Engine.KeyUp(key);
		Engine.Run(1.5f);
	}

	public static void Click(Vector2 world, int button = 0, float holdSeconds = 0.1f)
	{
		Engine.SetMouseWorldPosition(world);
		Engine.MouseDown(button);
		Engine.Run(holdSeconds);
		Engine.MouseUp(button);
		Engine.Run(1.5f);
	}

	// Play's `drag`: the map follows the pointer from one world point to where the other was.
	public static void Drag(Vector2 from, Vector2 to)
	{
		Vector2 camera = Camera.main.transform.position;
		Engine.SetMouseWorldPosition(from);
		Engine.MouseDown(0);
		Engine.Step();
		for (int i = 1; i <= 10; i++)
		{
			Engine.SetMouseWorldPosition(Vector2.Lerp(from, to, i / 10f) + (Vector2)Camera.main.transform.position - camera);
			Engine.Step();
		}
		Engine.MouseUp(0);
		Engine.Run(1.5f);
	}

	public static void Press(string button)
	{
		if (!Engine.Press(button))
			throw new InvalidOperationException("No active button " + button + "\n" + Screen);
		Engine.Run(1.5f);
	}

	public static void Wait(float seconds)
	{
		Engine.Run(seconds);
	}

	/// <summary>Restarts the engine on the same data folder, as a second Play run would.</summary>
	public GameHarness Restart(string root = "Game", int seed = 2)
	{
		return new GameHarness(root, seed, DataPath);
	}

	public void Dispose()
	{
		Engine.Start(FindResources(), DataPath, 0);
		if (Directory.Exists(DataPath))
			Directory.Delete(DataPath, true);
	}

	static string FindResources()
	{
		for (DirectoryInfo d = new DirectoryInfo(AppContext.BaseDirectory); d != null; d = d.Parent)
		{
			string candidate = Path.Combine(d.FullName, "Assets", "Resources");
			if (Directory.Exists(candidate))
				return candidate;
		}
		throw new DirectoryNotFoundException("Assets/Resources");
	}
}
