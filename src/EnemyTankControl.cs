/*
 * Drives an enemy tank. Start reads Manager.enemyCount to pick difficulty values, builds the
 * vector-line visuals and registers the tank in the manager's object and enemy arrays, then scales
 * the tank in and runs an endless loop of AttackPlayer, RotateSelf and MoveSelf coroutines. Those
 * coroutines only change currentSpeed or the rotation, and FixedUpdate turns currentSpeed into
 * movement each physics step. The AvoidObstacle component is shared state: its isTurning,
 * dontCheck, raycastDir and modSpeed fields gate or scale what these coroutines do. Repeating
 * invokes handle firing, reinforcements and the distance check, and DestroySelf undoes the
 * registration.
 */
using UnityEngine;
using System.Collections;
using Vectrosity;

[System.Serializable]
public class EnemyTankControl : MonoBehaviour
{
	public float moveSpeed = 20.0f;
	public float rotateSpeed = 30.0f; // Rotation speed in degrees per second
	public float accelerateSpeed = 1.0f; // Speed that the tank accelerates/decelerates
	public float fireRate = 3.0f;
	public Transform shell; // The shell object the bullet script is attached to; this is used for instantiating an object
	public AudioClip fireSound;

	private float currentSpeed;
	private VectorLine line;
	private Rigidbody myRigidbody;
	private Transform myTransform;
	private int enemyNumber;
	private int objectNumber;
	private float sqrDistance;
	private AvoidObstacle avoidScript;
	private float rangeLimit;
	private RaycastHit hit;
	private float inaccuracyLimit;
	private float stopChance;
	private float rotateChance;
	private float distanceTimer;
	private float breakoffTime;
	
	public IEnumerator Start ()
	{
		float attackChance, attackAgainChance, supertankChance;
		
		// Tiers get harder as enemyCount grows. For example, an enemyCount of 10 uses the third
		// tier: a 7 degree firing cone, a 0.4 stop chance and a 0.6 attack chance.
		if (Manager.enemyCount < 3)
		{
			inaccuracyLimit = 20;
			stopChance = 0.9f;
			attackChance = 0f;
			attackAgainChance = 0f;
			breakoffTime = 0f;
			supertankChance = 0f;
		}
		else if (Manager.enemyCount < 6)
		{
			inaccuracyLimit = 12;
			stopChance = 0.7f;
			attackChance = 0.3f;
			attackAgainChance = 0.1f;
			breakoffTime = 0f;
			supertankChance = 0f;
		}
		else if (Manager.enemyCount < 20)
		{
			inaccuracyLimit = 7;
			stopChance = 0.4f;
			attackChance = 0.6f;
			attackAgainChance = 0.3f;
			breakoffTime = 1f;
			supertankChance = 0.1f;
		}
		else if (Manager.enemyCount < 40)
		{
			inaccuracyLimit = 4;
			stopChance = 0.2f;
			attackChance = 0.75f;
			attackAgainChance = 0.6f;
			breakoffTime = 2f;
			supertankChance = 0.15f;
		}
		else
		{
			inaccuracyLimit = 2;
			stopChance = 0.15f;
			attackChance = 0.9f;
			attackAgainChance = 0.7f;
			breakoffTime = 3f;
			supertankChance = 0.2f;
		}
		
		moveSpeed += Manager.enemySpeedMod;
		rotateSpeed += Manager.enemyRotationMod;
		
		avoidScript = (AvoidObstacle)GetComponent(typeof(AvoidObstacle));
		myTransform = transform;
		myRigidbody = rigidbody;
		// Stored squared so DistanceCheck can compare it against sqrMagnitude without a square
		// root.
		rangeLimit = Manager.use.playerViewDistance * Manager.use.playerViewDistance;
		Physics.IgnoreCollision(collider, Manager.groundCollider);
		
		var rotateScript = (ObjectRotate)GetComponentInChildren(typeof(ObjectRotate));
		rotateScript.line = VectorLine.MakeLine("Radar", LineData.use.radarPoints);
		rotateScript.Startup();
		
		// In the first two tiers supertankChance is 0, so Random.value is always at least that and
		// a normal tank is built.
		if (Random.value >= supertankChance)
		{
			name = "Enemy";
			line = VectorLine.MakeLine("EnemyTank", LineData.use.tankPoints);
		}
		
		else
		{
			name = "SuperEnemy";
			line = VectorLine.MakeLine("EnemyTank", LineData.use.supertankPoints);
			// fireRate is the repeat interval for Fire, so scaling it by 0.65 fires more often,
			// e.g. every 1.95 s instead of 3 s. A lower accelerateSpeed makes each ChangeSpeed
			// ramp last longer.
			moveSpeed *= 1.6f;
			rotateSpeed *= 1.6f;
			accelerateSpeed *= 0.75f;
			fireRate *= 0.65f;
			
			Vector3 rPos = rotateScript.transform.localPosition;
			rPos.z = -1.71f;
			rotateScript.transform.localPosition = rPos;
			
			audio.pitch = 0.75f;
		}
		
		VectorManager.ObjectSetup(gameObject, line, Visibility.Dynamic, Brightness.None);
		// The returned indices are kept so DestroySelf can remove the same slots.
		objectNumber = Manager.use.ArrayAdd(myTransform, Manager.use.objects);
		enemyNumber = Manager.use.ArrayAdd(myTransform, Manager.use.enemies);
		// The first reinforcement comes after 60 s, then one every 45 s while this tank exists.
		InvokeRepeating("ReinforcementTimer", 60, 45);
		InvokeRepeating("DistanceCheck", 1, 1);
		
		// Animate the tank coming onscreen
		float t = 0f;
		// t rises by twice deltaTime, so this animation lasts about half a second, from a thin
		// tall column to full scale and from black to the normal colour.
		while (t < 1f)
		{
			t += Time.deltaTime * 2;
			myTransform.localScale = Vector3.Lerp(new Vector3(0.1f, 30, 0.1f), Vector3.one, t);
			line.SetColor(Color.Lerp(Color.black, Manager.use.normalColor, t));
			yield return null;
		}
		
		VectorManager.ObjectSetup(gameObject, line, Visibility.Dynamic, Brightness.Fog);
		yield return new WaitForSeconds(Random.Range(0.5f, 1.2f));
		rotateChance = 0.4f; // Lower chance of rotating on the first action
		
		while (true)
		{
			bool attacked = false;
			// attackChance gains 0.1 after every move round, so after enough rounds it reaches 1
			// and every pass attacks.
			if (Random.value < attackChance)
			{
				yield return StartCoroutine(AttackPlayer());
				attacked = true;
			}
			
			// A repeat attack skips rotating and moving, so rotateChance and attackChance stay
			// unchanged for that pass.
			if (Random.value <= attackAgainChance && attacked)
				continue;
			
			if (Random.value < rotateChance)
				yield return StartCoroutine(RotateSelf());
			yield return StartCoroutine(MoveSelf());
			// AttackPlayer may have set rotateChance to 0 or 1 for the roll above. It goes back to
			// 1 only after the move.
			rotateChance = 1f;
			attackChance += 0.1f;
		}
	}
	
	// Rotate to a random direction
	public virtual IEnumerator RotateSelf ()
	{
		if (avoidScript.isTurning) // Don't rotate if the tank is turning to avoid an object
			yield break;
			
		// The turn is between 45 and 179 degrees, left or right with equal odds.
		float rotateAmount = Random.Range(45f, 179f) * (Random.value >= 0.5f ? -1 : 1);
		// dontCheck stays raised only for the length of the MoveObject rotation.
		avoidScript.dontCheck = true;
		yield return MoveObject.use.StartCoroutine(MoveObject.use.Rotation(myTransform, rotateAmount, rotateSpeed));
		avoidScript.dontCheck = false;
	}
	
	// Move in a random direction
	public virtual IEnumerator MoveSelf ()
	{
		while (avoidScript.isTurning)
			yield return null;
		
		// 85% of moves go forward and 15% go in reverse.
		float dir = Random.value >= 0.15f ? 1f : -1f;
		avoidScript.raycastDir = (int)dir;
		yield return StartCoroutine(ChangeSpeed(currentSpeed, moveSpeed * Random.Range(0.75f, 1f) * dir));
		// Reverse drives last 30% as long, 0.9 to 1.8 s instead of 3 to 6 s.
		yield return new WaitForSeconds(Random.Range(3f, 6f) * (dir != -1 ? 1f : 0.3f));
		// A reverse always ends with a stop. A forward move may keep its speed into the next
		// action.
		if (Random.value < stopChance || dir == -1)
			yield return StartCoroutine(ChangeSpeed(currentSpeed, 0));
		avoidScript.raycastDir = 1;
	}
	
	/// <summary>
	/// t advances by accelerateSpeed per second, so the ramp takes 1/accelerateSpeed seconds.
	/// Mathf.Lerp clamps t, so the last step lands exactly on end.
	/// </summary>
	public virtual IEnumerator ChangeSpeed (float start, float end)
	{
		float t = 0.0f;
		while (t < 1)
		{
			t += Time.deltaTime * accelerateSpeed;
			currentSpeed = Mathf.Lerp(start, end, t);
			
			yield return null;
		}
	}
	
	// Rotate towards and fire at the player tank
	public virtual IEnumerator AttackPlayer ()
	{
		float angleModify = 1f;
		float attackTimer = 0f;
		// A full attack lasts 12 to 18 s, shortened by the tier's breakoffTime.
		float timerEnd = Random.Range(12f, 18f) - breakoffTime;
		// With moveTime 0 the tank starts driving on the first frame. Otherwise it waits 2 to 4 s
		// unless avoidance turning starts first.
		float moveTime = Random.value >= stopChance ? 0 : Random.Range(2f, 4f);
		bool isFiring = false;
		bool isMoving = false;
		
		while (attackTimer < timerEnd)
		{
			float angle = Vector3.Angle(Manager.playerTransform.position - myTransform.position, myTransform.forward);
			// angleModify falls by 0.15 per second to a floor of 0.1, reached after 6 s. This
			// narrows the dead zone from inaccuracyLimit to a tenth of it. The turn direction
			// comes from the sign of the player's local x.
			if (angle > inaccuracyLimit * angleModify && !avoidScript.isTurning)
				myTransform.Rotate(Vector3.up * Time.deltaTime * rotateSpeed * Mathf.Sign(myTransform.InverseTransformPoint(Manager.playerTransform.position).x));
			// Once started, firing continues until the CancelInvoke below, even if the aim drifts.
			if (angle <= inaccuracyLimit && !isFiring)
			{
				InvokeRepeating("Fire", 0.01f, fireRate);
				isFiring = true;
			}
			
			angleModify = Mathf.Max(0.1f, angleModify - Time.deltaTime * 0.15f);
			attackTimer += Time.deltaTime;
			
			if (!isMoving)
				if (attackTimer >= moveTime || avoidScript.isTurning)
				{
					// The ramp is not awaited, so it runs alongside the aiming loop.
					StartCoroutine(ChangeSpeed(currentSpeed, moveSpeed * Random.Range(0.75f, 1f)));
					isMoving = true;
				}
			
			// After 6 s, a player more than 45 degrees off the tank's heading ends the attack
			// early.
			if (angle > 45f && attackTimer > 6f)
				break;
			
			yield return null;
		}
		
		CancelInvoke("Fire");
		// A full-length attack forces a rotation next. An early break either stops the tank or
		// halves its speed.
		if (attackTimer >= timerEnd)
			rotateChance = 1f;
			
		else if (Random.value < stopChance)
			yield return StartCoroutine(ChangeSpeed(currentSpeed, 0));
			
		else
			yield return StartCoroutine(ChangeSpeed(currentSpeed, currentSpeed * 0.5f));
		
		if (avoidScript.isTurning)
			rotateChance = 0f;
	}
	
	public virtual void Fire ()
	{
		if (Manager.playerHit) // When the player is dead....
			return; // ...don't try to fire!
		
		audio.clip = fireSound;
		audio.Play();
		
		// The shell spawns 2 units ahead and 1.9 up, and it ignores collisions with this tank.
		var shellInstance = (Transform)Instantiate(shell, myTransform.position + (myTransform.forward * 2f) + (myTransform.up * 1.9f), myTransform.rotation);
		Physics.IgnoreCollision(shellInstance.collider, collider);
		var script = (ShellControl)shellInstance.GetComponent(typeof(ShellControl));
		script.firedBy = "Enemy";
	}
	
	public virtual void ReinforcementTimer ()
	{
		Manager.use.StartCoroutine(Manager.use.MakeEnemy());
	}
	
	public virtual void DistanceCheck ()
	{
		if (!Manager.playerTransform) return;
		sqrDistance = (myTransform.position - Manager.playerTransform.position).sqrMagnitude;
		// Called every second. Comparing squares with 1.2 means about 1.095 times the view
		// distance. Ten straight out-of-range checks spawn an enemy and raise the global
		// modifiers, which Start adds only for tanks set up later.
		if (sqrDistance > rangeLimit * 1.2f)
		{
			distanceTimer++;
			if (distanceTimer >= 10)
			{
				distanceTimer = 0;
				Manager.use.StartCoroutine(Manager.use.MakeEnemy());
				Manager.enemySpeedMod++;
				Manager.enemyRotationMod += 2f;
			}
		}
		
		else
			distanceTimer = 0f;
	}

	public virtual void FixedUpdate ()
	{
		// Velocity is cleared each step so the only motion comes from MovePosition, scaled by
		// avoidScript.modSpeed.
		myRigidbody.velocity = Vector3.zero;
		myRigidbody.MovePosition(myRigidbody.position + myTransform.forward * currentSpeed * Time.deltaTime * avoidScript.modSpeed);
	}
	
	public virtual IEnumerator DestroySelf (bool immediate)
	{
		myTransform.Translate(Vector3.up * -999); // Redundacy - move tank really far away before destroying
		if (!immediate)	yield return new WaitForSeconds(0.1f);
		// Destroy takes effect at the end of the frame, so the array removals and the count change
		// below still run.
		Destroy(gameObject);
		Manager.use.ArrayRemove(objectNumber, Manager.use.objects);
		Manager.use.ArrayRemove(enemyNumber, Manager.use.enemies);
		Manager.currentNumberOfEnemies--;
	}
}
