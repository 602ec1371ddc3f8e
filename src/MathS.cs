using UnityEngine;

/// <summary>
/// Small maths helpers shared by the scripts.
/// </summary>
public class MathS
{
	/// <summary>
	/// Eased blend from from to to; t is clamped to 0..1.
	/// </summary>
	public static float SmoothStep(float from, float to, float t)
	{
		t = Mathf.Clamp01(t);
		t = t * t * (3 - 2 * t);
		return from + (to - from) * t;
	}

	/// <summary>
	/// Maps value from the range from2..to2 onto from..to, clamped to it. A heading of 0..360
	/// becomes the mountains' offset, a distance of 0..view distance a volume of 1..0.1.
	/// </summary>
	public static float SuperLerp(float from, float to, float from2, float to2, float value)
	{
		return Mathf.Lerp(from, to, (value - from2) / (to2 - from2));
	}

	public static Color ColorLerp(Color a, Color b, float t)
	{
		return Color.Lerp(a, b, t);
	}
}
