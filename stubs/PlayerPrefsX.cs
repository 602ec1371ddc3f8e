// Plain stand-in for the PlayerPrefsX helper: booleans kept as PlayerPrefs ints.
using UnityEngine;

public static class PlayerPrefsX
{
	public static bool GetBool(string name) { return PlayerPrefs.GetInt(name, 0) == 1; }
}
