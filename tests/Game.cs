using System;
using System.IO;
using UnityEngine;
using Vectrosity;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Drives the game as the host does: example's scene, the engine's frames and per-frame input.
static class Game
{
	public static readonly Vector2 StickUp = new Vector2(100, 180), StickDown = new Vector2(100, 20);

	public static void Load(bool freshPrefs = true)
	{
		if (freshPrefs) PlayerPrefs.path = Path.Combine(Path.GetTempPath(), "tank-test-" + Guid.NewGuid() + ".txt");
		UnityEngine.Random.seed = 7;
		Time.timeScale = 1;
		Screen.width = 800; Screen.height = 600;
		Manager.gameRunning = false; Manager.playerHit = false;
		Input.SetFingers();
		Engine.Load(Scene.Build);
	}

	public static void Wait(float seconds) { for (int i = (int)Math.Round(seconds * 60); i > 0; i--) Engine.Frame(); }
	public static void Touch(params Vector2[] fingers) { Input.SetFingers(fingers); Engine.Frame(); }
	public static void Tap(float x, float y) { Touch(new Vector2(x, y)); Touch(); }
	public static void Press(string name) { Input.Press(name); Engine.Frame(); }

	// A game 3 s in, the player at the origin facing +z, no obstacles, its first enemy still.
	public static void Play()
	{
		Load(); Wait(1); Tap(400, 300); Wait(3);
		GameObject o;
		while ((o = GameObject.Find("Obstacle")) != null) o.active = false;
		Player.position = new Vector3(0, 2.3f, 0);
		Player.eulerAngles = Vector3.zero;
		Enemy.enabled = false;
	}

	public static Transform Player { get { return Manager.playerTransform; } }
	public static EnemyTankControl Enemy { get { return (EnemyTankControl)Manager.use.enemies.Find(e => e).GetComponent(typeof(EnemyTankControl)); } }

	// Puts t at the offset in the player's frame, on the ground plane at height y.
	public static void Place(Transform t, Vector3 offset, float y = 2)
	{
		Vector3 p = Player.TransformPoint(offset);
		t.position = new Vector3(p.x, y, p.z);
	}

	public static string Line(string name) { return VectorLine.ScreenListing().Find(l => l.StartsWith("line " + name + " ")); }
	public static string Listing() { return string.Join("\n", VectorLine.ScreenListing()); }

	public static string Log(Action action)
	{
		TextWriter console = Console.Out;
		var log = new StringWriter();
		Console.SetOut(log);
		try { action(); } finally { Console.SetOut(console); }
		return log.ToString();
	}
}
