using UnityEngine;

/// <summary>
/// Jagged arrays for the shape data in LineData.
/// </summary>
public class MultiDim
{
	/// <summary>
	/// An array of n Vector3 arrays, each null until filled.
	/// </summary>
	public static Vector3[][] JaggedVector3(int n)
	{
		return new Vector3[n][];
	}
}
