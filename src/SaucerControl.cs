/*
 * Drives a wandering saucer that registers itself in the manager's object array and, every 5 to 10
 * seconds, turns to a random heading while its avoidance checks are suspended. FixedUpdate pushes
 * it forward, Update holds it at its starting height and removes it beyond slightly more than the
 * player's view distance, and after a 15 to 30 second lifetime it fades its sound and leaves once
 * out of the camera's view. Disintegrate darkens its line, and the distance check, lifetime end
 * and FadeOut all finish in DestroySelf.
 */
using UnityEngine;
using System.Collections;

[System.Serializable]
public class SaucerControl : MonoBehaviour
{
	public float moveSpeed = 20f;

	private Rigidbody myRigidbody;
	private Transform myTransform;
	/// <summary>
	/// Index returned by ArrayAdd, later passed to ArrayRemove in DestroySelf.
	/// </summary>
	private int objectNumber;
	private ObjectRotate rotateScript;
	private float destroyDistance;
	private bool isDestroyed;
	private float originalY;
	private AvoidObstacle avoidScript;
	/// <summary>
	/// Colour blend progress advanced by FadeOut; Start uses its own local timer, not this field.
	/// </summary>
	private float timer;

	public virtual IEnumerator Start()
	{
		if (!Manager.playerTransform)
		{
			Object.Destroy(gameObject);
			yield break;
		}
		name = "Saucer";
		avoidScript = (AvoidObstacle)GetComponent(typeof(AvoidObstacle));
		// Squared so Update can compare against sqrMagnitude without a square root; a view
		// distance of 100 gives 102.5 squared, 10506.25.
		destroyDistance = Manager.use.playerViewDistance * 1.025f;
		destroyDistance *= destroyDistance;
		myTransform = transform;
		myRigidbody = rigidbody;
		originalY = myTransform.position.y;
		objectNumber = Manager.use.ArrayAdd(myTransform, Manager.use.objects);
		rotateScript = (ObjectRotate)GetComponentInChildren(typeof(ObjectRotate));
		rotateScript.line = Vectrosity.VectorLine.MakeLine("Saucer", LineData.use.saucerPoints);
		rotateScript.Startup();
		float timer = Time.time + Random.Range(15f, 30f);
		Camera playerCam = (Camera)Manager.playerTransform.GetComponentInChildren(typeof(Camera));
		while (!(Time.time >= timer) && !isDestroyed)
		{
			yield return new WaitForSeconds(Random.Range(5f, 10f));
			if (!isDestroyed && !avoidScript.isTurning)
			{
				avoidScript.dontCheck = true;
				yield return MoveObject.use.StartCoroutine(MoveObject.use.Rotation(myTransform, Random.Range(-179f, 179f), 180f));
				avoidScript.dontCheck = false;
			}
			Vector3 screenPoint;
			if (playerCam)
			{
				screenPoint = playerCam.WorldToScreenPoint(myTransform.position);
				// Once the lifetime has passed, a saucer in front of the camera and horizontally
				// on screen gets one more second, so it only leaves while out of view.
				if (!(Time.time < timer) && !(screenPoint.z <= 0) && !(screenPoint.x < 0) && !(screenPoint.x > Screen.width)) timer = Time.time + 1f;
			}
		}
		if (isDestroyed) yield break;
		yield return StartCoroutine(FadeVolume());
		StartCoroutine(DestroySelf(false));
	}

	public virtual IEnumerator FadeVolume()
	{
		float i = 1f;
		while (i > 0f)
		{
			// Volume drops by the frame time, so going from full to silent takes about one second.
			audio.volume = i;
			yield return null;
			i -= Time.deltaTime;
		}
	}

	public virtual void Update()
	{
		if (isDestroyed || !Manager.playerTransform) return;
		if ((myTransform.position - Manager.playerTransform.position).sqrMagnitude > destroyDistance) { StartCoroutine(DestroySelf(false)); return; }
		Vector3 position = myTransform.position;
		position.y = originalY;
		myTransform.position = position;
	}

	public virtual void FixedUpdate()
	{
		// Velocity is cleared each step so only the MovePosition offset, scaled by the avoidance
		// speed factor, moves it.
		myRigidbody.velocity = Vector3.zero;
		myRigidbody.MovePosition(myRigidbody.position + (myTransform.forward * moveSpeed * Time.deltaTime * avoidScript.modSpeed));
	}

	public virtual IEnumerator Disintegrate()
	{
		isDestroyed = true;
		gameObject.name = "Destroyed";
		avoidScript.enabled = false;
		moveSpeed = 0;
		rotateScript.rotateSpeed = 0;
		rotateScript.RemoveFog();
		audio.pitch = 1.8f;
		InvokeRepeating("FadeOut", 0.01f, 0.1f);
		yield return new WaitForSeconds(1f);
		StartCoroutine(FadeVolume());
	}

	public virtual void FadeOut()
	{
		// Invoked every 0.1 seconds adding 0.05, so the line reaches black and the saucer is
		// removed after about 20 calls, roughly two seconds.
		timer += 0.05f;
		rotateScript.line.SetColor(MathS.ColorLerp(Manager.use.normalColor, Color.black, timer));
		if (timer > 1f) StartCoroutine(DestroySelf(false));
	}

	public virtual IEnumerator DestroySelf(bool immediate)
	{
		// Flagged first, so Update neither pins it back to its height nor starts this again.
		isDestroyed = true;
		// Dropped 999 units out of sight for the 0.1 second wait before the object is destroyed.
		myTransform.Translate(Vector3.up * -999f);
		if (!immediate) yield return new WaitForSeconds(0.1f);
		Object.Destroy(gameObject);
		Manager.use.ArrayRemove(objectNumber, Manager.use.objects);
	}
}
