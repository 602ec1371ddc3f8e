// The start: loads the scene with the engine stand-in's frame loop, then runs typed commands,
// one a line, until `quit` or the end of input.
using System;
using System.Globalization;
using UnityEngine;
using Vectrosity;

public static class Program
{
	public static void Main()
	{
		// Engine.Load runs Scene.Build and wakes the objects it made before any command is read,
		// and it keeps Scene.Build so that a later level load builds the same objects again.
		Engine.Load(Scene.Build);
		string line;
		while ((line = Console.ReadLine()) != null)
		{
			// Removing empty entries lets words be split by several spaces, and a blank line gives
			// no words, so it is skipped.
			string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
			if (words.Length == 0) continue;
			if (words[0] == "quit") break;
			try { Run(words); }
			catch (Exception e) when (e is FormatException || e is IndexOutOfRangeException) { Console.WriteLine("usage: wait S | touch X Y [X Y] | release | press NAME | screen W H | show | quit"); }
		}
		Engine.Quit();
	}

	/// <summary>
	/// Invariant culture makes "0.5" parse the same whatever the machine's locale.
	/// </summary>
	static float Number(string word) { return float.Parse(word, CultureInfo.InvariantCulture); }

	static void Run(string[] words)
	{
		switch (words[0])
		{
			case "wait":
				// Each second is 60 frames, so "wait 1.5" runs Round(90) = 90 frames and a zero or
				// negative time runs none; it returns before the extra frame at the end.
				for (int i = (int)Math.Round(Number(words[1]) * 60); i > 0; i--) Engine.Frame();
				return;
			case "touch":
				// Each X Y pair is one finger: "touch 10 20 30 40" has 5 words, and 5 / 2 = 2
				// fingers; a bare "touch" gives 0 fingers and so the usage line.
				Vector2[] fingers = new Vector2[words.Length / 2];
				for (int i = 0; i < fingers.Length; i++) fingers[i] = new Vector2(Number(words[1 + i * 2]), Number(words[2 + i * 2]));
				if (fingers.Length == 0) throw new FormatException();
				Input.SetFingers(fingers);
				break;
			case "release":
				Input.SetFingers();
				break;
			case "press":
				Input.Press(words[1]);
				break;
			case "screen":
				Screen.width = (int)Number(words[1]);
				Screen.height = (int)Number(words[2]);
				break;
			case "show":
				foreach (string entry in VectorLine.ScreenListing()) Console.WriteLine(entry);
				return;
			default:
				throw new FormatException();
		}
		// Touch, release, press and screen each run one frame so that the scripts see the change;
		// wait and show return before this.
		Engine.Frame();
	}
}
