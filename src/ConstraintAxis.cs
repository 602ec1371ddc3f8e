/*
 * Serializable int-backed enum naming the three axes X, Y and Z, numbered 0 to 2.
 */
using UnityEngine;

[System.Serializable]
public enum ConstraintAxis : int
{
	X,
	Y,
	Z
}
