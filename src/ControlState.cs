/*
 * Seven serializable int-backed touch-control states, numbered from zero in the order declared.
 */
using UnityEngine;

[System.Serializable]
public enum ControlState : int
{
	WaitingForFirstTouch,
	WaitingForSecondTouch,
	MovingCharacter,
	WaitingForMovement,
	ZoomingCamera,
	RotatingCamera,
	WaitingForNoFingers
}
