using UnityEngine;
using System.Collections;

/// <summary>
/// Steers enemy tanks and the saucer away from whatever is ahead of them. EnemyTankControl and
/// SaucerControl apply modSpeed in FixedUpdate and pause the check with dontCheck while they turn.
/// </summary>
[System.Serializable]
public class AvoidObstacle : MonoBehaviour
{
	private float checkDistance = 20;
	private float checkInterval = 0.25f;
	private float turnAmount = 90;
	private float turnSpeed = 90;
	private float turnSpeedFactor = 0.3f;
	[HideInInspector]
	public bool isTurning;
	[HideInInspector]
	public bool dontCheck;
	[HideInInspector]
	public int raycastDir = 1;
	[HideInInspector]
	public float modSpeed = 1;
	private RaycastHit hit;

	public virtual void Start()
	{
		InvokeRepeating("CheckAhead", checkInterval, checkInterval);
	}

	public virtual void CheckAhead()
	{
		// Invokes keep running on a disabled script, so the check tests enabled itself.
		if (!enabled || isTurning || dontCheck) return;
		if (Physics.Raycast(transform.position + Vector3.up, transform.forward * raycastDir, out hit, checkDistance) && hit.collider.gameObject.name != "Player")
			StartCoroutine(TurnAway());
	}

	public virtual IEnumerator TurnAway()
	{
		isTurning = true;
		modSpeed = turnSpeedFactor;
		// Turns left when the obstacle lies to the right, and right otherwise.
		float side = transform.InverseTransformPoint(hit.point).x > 0 ? -1 : 1;
		yield return MoveObject.use.StartCoroutine(MoveObject.use.Rotation(transform, turnAmount * side, turnSpeed));
		modSpeed = 1;
		isTurning = false;
	}
}
