// Small working replacement for Vectrosity's VectorManager: binds lines to the objects they
// draw, and gives the fog brightness by distance from the line camera.
using System.Collections.Generic;
using UnityEngine;
using Vectrosity;

public static class VectorManager
{
	static List<KeyValuePair<GameObject, VectorLine>> bindings = new List<KeyValuePair<GameObject, VectorLine>>();
	static float fadeOutDistance = 500, fullBrightDistance = 250;
	static int brightnessLevels = 32;

	public static void ObjectSetup(GameObject go, VectorLine line, Visibility visibility, Brightness brightness)
	{
		bindings.RemoveAll(b => b.Key == go);
		line.bound = true;
		bindings.Add(new KeyValuePair<GameObject, VectorLine>(go, line));
	}

	// A bound line goes with its object.
	internal static List<KeyValuePair<GameObject, VectorLine>> Bound()
	{
		foreach (var b in bindings) if (!b.Key) Object.Destroy(b.Value.vectorObject);
		bindings.RemoveAll(b => !b.Key);
		return bindings;
	}

	public static void SetBrightnessParameters(float fadeOutDistance, float fullBrightDistance, int levels, float frequency, Color fogColor)
	{
		VectorManager.fadeOutDistance = fadeOutDistance;
		VectorManager.fullBrightDistance = fullBrightDistance;
		brightnessLevels = levels;
	}

	// 1 within fullBrightDistance of the line camera, 0 past fadeOutDistance, in steps between.
	public static float GetBrightnessValue(Vector3 position)
	{
		if (!VectorLine.lineCamera) return 1;
		float distance = Vector3.Distance(VectorLine.lineCamera.transform.position, position);
		float t = Mathf.Clamp01((fadeOutDistance - distance) / (fadeOutDistance - fullBrightDistance));
		return Mathf.Floor(t * brightnessLevels) / brightnessLevels;
	}
}
