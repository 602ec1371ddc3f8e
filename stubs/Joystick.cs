// Plain stand-in for Unity's mobile touch joystick script: a square pad (centre and half size in
// screen pixels, set by the scene) whose position is the finger's offset from the centre, -1..1.
using UnityEngine;

public class Joystick : MonoBehaviour
{
	public Vector2 center;
	public float radius = 80;
	public Vector2 position;

	public void Update()
	{
		position = Vector2.zero;
		for (int i = 0; i < Input.touchCount; i++)
		{
			Vector2 offset = (Input.GetTouch(i).position - center) / radius;
			if (Mathf.Abs(offset.x) <= 1 && Mathf.Abs(offset.y) <= 1) position = offset;
		}
	}
}
