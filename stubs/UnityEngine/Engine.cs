// Plain stand-in for the Unity engine: the frame loop that the host drives, with time, screen,
// input, player prefs, application and debug output; only the members that are called.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;

namespace UnityEngine
{
	// The host's handle on the engine: load a scene, run frames, quit.
	public static class Engine
	{
		internal static List<GameObject> objects = new List<GameObject>();
		internal static List<Coroutine> coroutines = new List<Coroutine>();
		internal static List<InvokeEntry> invokes = new List<InvokeEntry>();
		internal static List<KeyValuePair<Object, double>> destroys = new List<KeyValuePair<Object, double>>();
		internal static int holdAwake;
		internal static double time, realTime, fixedTime;
		internal static float deltaTime;
		internal static int frameCount;
		internal static int levelToLoad = -1;
		static Action buildScene;
		static Dictionary<string, MethodInfo> methods = new Dictionary<string, MethodInfo>();

		internal class InvokeEntry { public MonoBehaviour owner; public string methodName; public double time; public float rate; }

		// Replaces the scene with a new build; its objects wake once the build is done, in
		// creation order.
		public static void Load(Action build)
		{
			foreach (GameObject go in objects.ToArray()) DestroyNow(go);
			coroutines.Clear(); invokes.Clear(); destroys.Clear();
			Physics.Reset();
			buildScene = build;
			holdAwake++;
			build();
			holdAwake--;
			foreach (GameObject go in objects.ToArray()) AwakeHierarchy(go);
		}

		public static void Frame()
		{
			frameCount++;
			// Each frame advances 1/60 s times timeScale, unlike Unity, which measures the real
			// length of each frame; with timeScale 1, the 0.02 s fixed steps below run five times
			// in every six frames.
			deltaTime = 1 / 60f * Time.timeScale;
			time += deltaTime;
			realTime += 1 / 60.0;
			StartNew();
			// Fixed steps run for each 0.02 s of scaled time; a small margin absorbs rounding.
			while (fixedTime + 0.02 <= time + 1e-9)
			{
				fixedTime += 0.02;
				deltaTime = 0.02f * Time.timeScale;
				Send("FixedUpdate");
				Physics.Step(0.02f);
			}
			deltaTime = 1 / 60f * Time.timeScale;
			StartNew();
			Send("Update");
			foreach (Coroutine c in coroutines.ToArray())
			{
				if (c.done || c.lastFrame == frameCount) continue;
				if (!c.owner.gameObject.activeInHierarchy) { c.done = true; continue; }
				if ((c.waitFor != null && !c.waitFor.done) || time < c.waitUntil - 1e-9) continue;
				Step(c);
			}
			coroutines.RemoveAll(c => c.done);
			foreach (InvokeEntry e in invokes.ToArray())
			{
				if (!invokes.Contains(e)) continue;
				if (!e.owner.gameObject.activeInHierarchy) { invokes.Remove(e); continue; }
				while (time >= e.time - 1e-9 && invokes.Contains(e))
				{
					if (e.rate > 0) e.time += e.rate; else invokes.Remove(e);
					Call(e.owner, e.methodName, null);
				}
			}
			Send("LateUpdate");
			foreach (var d in destroys.ToArray())
				if (d.Value <= time + 1e-9) { destroys.Remove(d); DestroyNow(d.Key); }
			Input.EndFrame();
			if (levelToLoad >= 0)
			{
				levelToLoad = -1;
				// This always rebuilds the last scene built and ignores the index given to
				// Application.LoadLevel, unlike Unity, which loads the scene with that build
				// index.
				Load(buildScene);
			}
		}

		public static void Quit() { Send("OnApplicationQuit", false); }

		internal static void AwakeHierarchy(GameObject go)
		{
			if (holdAwake > 0 || !go.activeInHierarchy) return;
			foreach (Component c in go.components.ToArray()) if (c is MonoBehaviour mb) Awake(mb);
			foreach (Transform child in go.transform.children.ToArray()) AwakeHierarchy(child.gameObject);
		}

		internal static void Awake(MonoBehaviour mb)
		{
			if (mb.awoken) return;
			mb.awoken = true;
			Call(mb, "Awake", null);
		}

		static void StartNew()
		{
			foreach (GameObject go in objects.ToArray())
				if (go.activeInHierarchy)
					foreach (Component c in go.components.ToArray())
						if (c is MonoBehaviour mb && mb.awoken && !mb.started && mb.enabled && !mb.destroyed)
						{
							mb.started = true;
							Call(mb, "Start", null);
						}
		}

		static void Send(string message, bool startedOnly = true)
		{
			foreach (GameObject go in objects.ToArray())
				if (go.activeInHierarchy)
					foreach (Component c in go.components.ToArray())
						if (c is MonoBehaviour mb && !mb.destroyed && (!startedOnly || (mb.started && mb.enabled)) && go.activeInHierarchy)
							Call(mb, message, null);
		}

		static void DestroyNow(Object obj)
		{
			if (obj.destroyed) return;
			obj.destroyed = true;
			if (obj is GameObject go)
			{
				foreach (Component c in go.components) c.destroyed = true;
				foreach (Transform child in go.transform.children.ToArray()) DestroyNow(child.gameObject);
				objects.Remove(go);
				if ((object)go.transform.parent != null) go.transform.parent.children.Remove(go.transform);
			}
			else if (obj is Component c) c.gameObject.components.Remove(c);
		}

		static MethodInfo Find(Type type, string name, object arg)
		{
			string key = type.FullName + "." + name + (arg == null ? "" : "+");
			if (!methods.TryGetValue(key, out MethodInfo found))
			{
				foreach (MethodInfo m in type.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
					if (m.Name == name && m.GetParameters().Length <= (arg == null ? 0 : 1) && (found == null || m.GetParameters().Length > 0))
						found = m;
				methods[key] = found;
			}
			return found;
		}

		internal static bool Has(MonoBehaviour mb, string name) { return Find(mb.GetType(), name, 0) != null; }

		// Calls a message by name, public or not; a method that returns IEnumerator is started
		// as a coroutine unless the caller wants the enumerator itself.
		internal static object Call(MonoBehaviour mb, string name, object arg, bool startCoroutine = true)
		{
			MethodInfo m = Find(mb.GetType(), name, arg);
			if (m == null) return null;
			object result;
			try { result = m.Invoke(mb, m.GetParameters().Length == 0 ? null : new[] { arg }); }
			catch (TargetInvocationException e) { Debug.LogError(e.InnerException); return null; }
			if (startCoroutine && result is IEnumerator routine) return StartCoroutine(mb, routine, null);
			return result;
		}

		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
		{
			Coroutine c = new Coroutine { owner = owner, routine = routine, methodName = methodName };
			coroutines.Add(c);
			Step(c);
			return c;
		}

		static void Step(Coroutine c)
		{
			c.lastFrame = frameCount;
			c.waitFor = null;
			c.waitUntil = 0;
			bool more;
			try { more = c.routine.MoveNext(); }
			catch (Exception e) { Debug.LogError(e); more = false; }
			if (!more) { c.done = true; return; }
			if (c.routine.Current is WaitForSeconds w) c.waitUntil = time + w.seconds;
			else if (c.routine.Current is Coroutine other) c.waitFor = other;
		}
	}

	public static class Time
	{
		public static float deltaTime { get { return Engine.deltaTime; } }
		public static float time { get { return (float)Engine.time; } }
		public static float realtimeSinceStartup { get { return (float)Engine.realTime; } }
		public static float timeScale = 1;
	}

	public static class Screen
	{
		/// <summary>
		/// These can be set in this stub, so the host can change the screen size; in Unity,
		/// Screen.width and Screen.height are read-only.
		/// </summary>
		public static int width = 800;
		public static int height = 600;
		public static bool fullScreen;
		public static bool showCursor = true;
	}

	public enum KeyCode { P }

	public struct Touch
	{
		public Vector2 position;
	}

	// Set by the host for each frame: fingers (the first is also the mouse), keys and buttons.
	public static class Input
	{
		static List<Touch> touches = new List<Touch>();
		static bool mouseDown;
		static HashSet<string> pressed = new HashSet<string>();
		public static Vector3 mousePosition;

		public static void SetFingers(params Vector2[] fingers)
		{
			mouseDown = touches.Count == 0 && fingers.Length > 0;
			touches.Clear();
			foreach (Vector2 f in fingers) touches.Add(new Touch { position = f });
			if (fingers.Length > 0) mousePosition = fingers[0];
		}
		public static void Press(string name) { pressed.Add(name); }
		internal static void EndFrame() { mouseDown = false; pressed.Clear(); }

		public static int touchCount { get { return touches.Count; } }
		public static Touch GetTouch(int index) { return touches[index]; }
		/// <summary>
		/// Only button 0 can report a press here, and only in the frame when the first finger comes
		/// down; Unity also reports buttons 1 and 2.
		/// </summary>
		public static bool GetMouseButtonDown(int button) { return button == 0 && mouseDown; }
		public static bool GetKeyDown(KeyCode key) { return pressed.Contains(key.ToString()); }
		public static bool GetButtonDown(string name) { return pressed.Contains(name); }
	}

	// Kept in a file, so a value set before quitting is read at the next start.
	public static class PlayerPrefs
	{
		public static string path = System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create), "vector-tanks-prefs.txt");
		static string loadedPath;
		static Dictionary<string, int> values;
		static Dictionary<string, int> Load()
		{
			if (loadedPath == path) return values;
			loadedPath = path;
			values = new Dictionary<string, int>();
			if (File.Exists(path))
				foreach (string line in File.ReadAllLines(path))
				{
					string[] kv = line.Split('=');
					if (kv.Length == 2 && int.TryParse(kv[1], out int v)) values[kv[0]] = v;
				}
			return values;
		}
		public static int GetInt(string key, int defaultValue) { return Load().TryGetValue(key, out int v) ? v : defaultValue; }
		public static void SetInt(string key, int value)
		{
			var values = Load();
			values[key] = value;
			var lines = new List<string>();
			foreach (var kv in values) lines.Add(kv.Key + "=" + kv.Value);
			File.WriteAllLines(path, lines);
		}
	}

	public static class Application
	{
		/// <summary>
		/// Nothing reads this value: the frame loop keeps its fixed 1/60 s step, unlike Unity,
		/// which uses it to pace the frames.
		/// </summary>
		public static int targetFrameRate;
		public static void LoadLevel(int index) { Engine.levelToLoad = index; }
	}

	public static class Debug
	{
		public static void Log(object message) { Console.WriteLine(message); }
		public static void LogError(object message) { Console.WriteLine("Error: " + message); }
	}
}
