using UnityEngine;
using System.Collections;
using Vectrosity;

public class ShellControl : MonoBehaviour 
{
	public float shellForce;					    // The force impacting the shell
	public float lifeTime;							// How long before it times out
	[HideInInspector] public string firedBy;		// This value is used to decide whether scores are incremented
	VectorLine line;								// The model line
	int objectNumber;								// The array element number that this shell is using
	bool collided = false;							// Flagging collision
	
	public ShellControl()							// Constructor for class variables
	{
		shellForce = 120.0f;
		lifeTime = 5.0f;
	}
	
	public void Start()
	{
		// Initialisation collection
		line = VectorLine.MakeLine("Shell", LineData.use.shellPoints);
		VectorManager.ObjectSetup(gameObject, line, Visibility.Dynamic, Brightness.Fog);
		objectNumber = Manager.use.ArrayAdd(transform, Manager.use.objects);		// Put this shell on the objects array
		
		// Launch
		rigidbody.AddRelativeForce(Vector3.forward * shellForce, ForceMode.VelocityChange);	// First apply the fowards force on the rigidbody
		Invoke("TimeUp", lifeTime);														// Call this function when lifetime has expired
	}
	
	public void OnCollisionEnter(Collision collisionInfo)
	{
		// OnCollisionEnter can fire again before Destroy takes effect at the end of the frame, so
		// this flag limits each shell to one explosion and one score.
		if (collided) return;													// If we've already collided with something
		
		// Get collision
		collided = true;
		Manager.use.MakeParticleExplosion(transform);							// Generate the explosion
		string tagName = collisionInfo.gameObject.name;							// Get the game object's name
		
		// Decide what has been hit
		if (tagName == "Enemy" || tagName == "SuperEnemy")						// If it was the enemy tank (either param passed will be the same)
		{
			// If it was the enemy
			Transform hitObject = collisionInfo.gameObject.transform;			
			Manager.use.MakeTankExplosion(hitObject.position, hitObject.rotation); // Make an enemy explosion
			((EnemyTankControl)collisionInfo.gameObject.GetComponent(typeof(EnemyTankControl))).StartCoroutine(((EnemyTankControl)collisionInfo.gameObject.GetComponent(typeof(EnemyTankControl))).DestroySelf(false));	// The shell is calling the coroutine on the enemy tank, but the same result would happen if the enemy tank's function were called from within itself
			if (firedBy == "Player")											// Add to the appropriate score if the player shot it
				UI.use.AddToScore( ((tagName == "Enemy") ? 1000 :2000) * Manager.currentNumberOfEnemies);	// This adds a bonus for fast completions
			StartCoroutine(DestroySelf(false));					// Destroy the shell - coroutines don't have to be called this way, but this is a convenient way to do it
		}
		else if (tagName == "Saucer")						// If it was the flying saucer
		{
			((SaucerControl)collisionInfo.collider.GetComponent(typeof(SaucerControl))).StartCoroutine(((SaucerControl)collisionInfo.collider.GetComponent(typeof(SaucerControl))).Disintegrate());
			if (firedBy == "Player") UI.use.AddToScore(5000);	// Only add to score if this is a player shot
			StartCoroutine(DestroySelf(false));
		}
		else if (tagName == "Player")				// If we've hit the player, either a ricochet or an enemy friendly fire
		{
			// The contact point passed on is where the shell touched the player, not the shell's
			// own position.
			Manager.use.StartCoroutine(Manager.use.PlayerHit(collisionInfo.contacts[0].point));	// Call this coroutine on the manager
			StartCoroutine(DestroySelf(true));
		}
		else
		{
			// Just destroy the shell if a non-specific object is hit
			StartCoroutine(DestroySelf(false));
		}
	}

	public void OnTriggerEnter()							// Play the explosion overridden audio clip for the visible ricochet
	{
		audio.Play();
	}
	
	public void TimeUp() 									// Destroy on lifetime expiry
	{
		StartCoroutine(DestroySelf(false));
	}

	public IEnumerator DestroySelf(bool wait)				// Explode
	{
		// Only a hit on the player passes true. The shell is pushed upwards and lives 0.1 seconds
		// longer before it is removed.
		if (wait)											// This provides a time delay to simulate a ricochet
		{
			rigidbody.AddForce(Vector3.up * 100000);		// To get the explosion to look like it arced up and down, the bomb blows up and to the floor
			yield return new WaitForSeconds(0.1f);
		}
		Destroy(gameObject);								// Destroy this shell, which takes it off the model layer as well
		// Destroy is deferred until the end of the frame, so the shell can still remove its slot
		// here. objectNumber is the slot it was given in Start.
		Manager.use.ArrayRemove(objectNumber, Manager.use.objects);	// Remove it from the objects array
	}
}
