/*
 * Drives the player tank from two on-screen joysticks: Update applies turning at once and stores
 * moveAmount, which FixedUpdate applies through the rigidbody. FixedUpdate also keeps the tank
 * inside a square of half-width fieldSize/4, jumping it across and passing the same offset to
 * Manager.use.MoveObjects. A repeating raycast swaps the target reticle, collisions shake the view
 * and start a looping blocked sound, and the Fire button launches a shell followed by a fireDelay
 * reload. Input and motion stop while Manager.playerHit is set.
 */
using UnityEngine;
using System;
using System.Collections;

[Serializable]
public class PlayerMove : MonoBehaviour
{
    public float rotateSpeed = 20.0f;
    public float moveSpeed = 5.0f;
    public float fireDelay = 3.0f;
    public GameObject shell;
    public float raycastFrequency = 0.1f;
    public AudioSource engineAudio;
    public AudioSource miscAudio;
    public AudioClip blockedSound;
    public AudioClip collideSound;
    private Transform myTransform;
    private Rigidbody myRigidbody;
    private bool canFire = true;
    private bool reloading;
    private RaycastHit hit;
    private bool enemyInSights;
    private Transform mountainTransform;
    private float originalY;
    private float playerFieldSize;
    private float raycastDistance = 400.0f;
    private bool blockedAudioPlaying;
    /// <summary>
    /// Count of colliders currently touching the tank; it rises on enter and falls on exit, and
    /// blocked feedback ends when it returns to zero.
    /// </summary>
    private int collisionCount;

    public Joystick moveTouchPad;
    public Joystick rotateTouchPad;
    /// <summary>
    /// Forward input from the latest Update, already damped by turning, that FixedUpdate reads.
    /// </summary>
    private float moveAmount;

    public virtual void Awake()
    {
        // Both joystick objects must exist in the scene under these names, or these lookups throw.
        moveTouchPad = (Joystick)GameObject.Find("LeftJoystick").GetComponent(typeof(Joystick));
        rotateTouchPad = (Joystick)GameObject.Find("RightJoystick").GetComponent(typeof(Joystick));

        myTransform = transform;
        myRigidbody = rigidbody;
        this.name = "Player";
        Vectrosity.VectorLine.SetCamera((Camera)GetComponentInChildren(typeof(Camera)));
        Manager.use.ShiftVanishingPoint((Camera)GetComponentInChildren(typeof(Camera)), new Vector2(0, -0.015f));
        originalY = myTransform.position.y;
        // The wrap edge is a quarter of the field size: fieldSize 400 gives ±100, and each
        // crossing jumps 200 units.
        playerFieldSize = Manager.use.fieldSize / 4;
        // The target ray stops 25 units short of the view distance.
        raycastDistance = Manager.use.playerViewDistance - 25;
        mountainTransform = Manager.mountainLine.vectorObject.transform;
        mountainTransform.position = new Vector3(0, Screen.height * -0.08f, 0);
        Manager.use.SetVolcanoParent(((Camera)GetComponentInChildren(typeof(Camera))).transform);
        UI.use.SetReticlePositions(0);
        UI.targetReticleNormal.vectorObject.renderer.enabled = true;
        UI.targetReticleActive.vectorObject.renderer.enabled = false;
        InvokeRepeating("CheckForTarget", 0.1f, raycastFrequency);
    }

    public virtual IEnumerator OnCollisionEnter()
    {
        collisionCount++;
        StartCoroutine(ShakeViewport());
        // Cleared so an exit during the impact sound does not cut it off; OnCollisionExit stops
        // audio only when this is set.
        blockedAudioPlaying = false;
        miscAudio.clip = collideSound;
        miscAudio.loop = false;
        miscAudio.Play();
        yield return new WaitForSeconds(0.5f);
        // Zero here means every contact ended during the half-second wait, so the blocked line and
        // looping sound are skipped.
        if (collisionCount == 0)
        {
            yield break;
        }
        UI.use.ShowLine(1, true);
        blockedAudioPlaying = true;
        miscAudio.clip = blockedSound;
        miscAudio.loop = true;
        miscAudio.Play();
    }

    public virtual IEnumerator ShakeViewport()
    {
        var  t = 0.0f;
        while(t < 1.0f)
        {
            // t grows by 4 per second, so the shake lasts 0.25 s; PingPong lifts the view up to
            // 0.5 units at t = 0.5 and back by t = 1.
            t += Time.deltaTime * 4.0f;
            var position = myTransform.position;
            position.y = originalY + Mathf.PingPong(t, 0.5f);
            myTransform.position = position;
            yield return null;
        }
        var endPosition = myTransform.position;
        // The last frame can overshoot t = 1 and leave a small offset, so y is snapped back to
        // originalY.
        endPosition.y = originalY;
        myTransform.position = endPosition;
    }

    public virtual void OnCollisionExit()
    {
        if ((collisionCount -= 1) == 0)
        {
            UI.use.ShowLine(1, false);
            if (blockedAudioPlaying) miscAudio.Stop();
        }
    }

    public virtual void CheckForTarget()
    {
        // The ray starts 2 units above the tank and runs along its heading; only objects named
        // Enemy or SuperEnemy switch the reticle, and renderers change only when the state flips.
        if (Physics.Raycast(myTransform.position + (Vector3.up * 2), myTransform.forward, out  hit, raycastDistance)) if (hit.collider.gameObject.name == "Enemy" || hit.collider.gameObject.name == "SuperEnemy")
        {
            if (!enemyInSights)
            {
                UI.targetReticleActive.vectorObject.renderer.enabled = true;
                UI.targetReticleNormal.vectorObject.renderer.enabled = false;
                enemyInSights = true;
            }
            return;
        }
        if (enemyInSights)
        {
            UI.targetReticleActive.vectorObject.renderer.enabled = false;
            UI.targetReticleNormal.vectorObject.renderer.enabled = true;
            enemyInSights = false;
        }
    }

    public virtual void FixedUpdate()
    {
        if (Manager.playerHit) return;
        // Velocity is cleared every step, so collision impulses cause no drift and motion comes
        // only from MovePosition.
        myRigidbody.velocity = Vector3.zero;
        if (moveAmount != 0)
        {
            if (collisionCount > 0)
            {
                // While touching anything, move input drops to 5%, e.g. 1 becomes 0.05.
                moveAmount *= 0.05f;
            }
            myRigidbody.MovePosition(myRigidbody.position + myTransform.forward * moveSpeed * Time.deltaTime * moveAmount);

            if (myTransform.position.x > playerFieldSize)
            {
                var position = myTransform.position;
                position.x -= playerFieldSize * 2;
                myTransform.position = position;
                Manager.use.MoveObjects(Vector3.right * (-playerFieldSize * 2));
            }
            else if (myTransform.position.x < -playerFieldSize)
            {
                var position = myTransform.position;
                position.x += playerFieldSize * 2;
                myTransform.position = position;
                Manager.use.MoveObjects(Vector3.right * (playerFieldSize * 2));
            } if (myTransform.position.z > playerFieldSize)
            {
                var position = myTransform.position;
                position.z -= playerFieldSize * 2;
                myTransform.position = position;
                Manager.use.MoveObjects(Vector3.forward * (-playerFieldSize * 2));
            }
            else if (myTransform.position.z < -playerFieldSize)
            {
                var position = myTransform.position;
                position.z += playerFieldSize * 2;
                myTransform.position = position;
                Manager.use.MoveObjects(Vector3.forward * (playerFieldSize * 2));
            }
        }
    }

    public virtual void Update()
    {
        // Firing is blocked while the stored touch flag is true, and for fireDelay after a shot.
        if (PlayerPrefsX.GetBool("isTouching"))
            canFire = false;
        else
            canFire = !reloading;
        if (Manager.playerHit) return;
        float rotateAmount = 0.0f;

        // This local shadows the field; it is copied into the field only after both are known.
        float moveAmount = 0.0f;

        
        
        // Joystick Movement
        var direction = myTransform.TransformDirection(new Vector3(
                                                          moveTouchPad.position.x,
                                                          0,
                                                          moveTouchPad.position.y
                                                      ));

        direction.y = 0;  

            // prevent speeding up diagonally by shortening direction vector
        direction.Normalize();

        Vector2 joystickPos = new Vector2(Mathf.Abs(moveTouchPad.position.x),
                                           Mathf.Abs(moveTouchPad.position.y));
        // Both branches scale by the same amount: 5 times the larger absolute joystick axis.
        if (joystickPos.y > joystickPos.x)
        {
            if (moveTouchPad.position.y > 0)
                direction *= 5 * joystickPos.y;
            else
                direction *= 5 * joystickPos.y;
        }
        else
            direction *= 5 * joystickPos.x;

        // Forward is the part of the transformed direction along the tank's own heading.
        moveAmount = Vector3.Dot(direction, myTransform.forward);
        rotateAmount = rotateTouchPad.position.x;


        this.moveAmount = moveAmount;
        // Damping is mutual and Lerp clamps its factor: full turn halves movement, and any
        // undamped |moveAmount| of 1 or more halves turning.
        this.moveAmount *= Mathf.Lerp(1, 0.5f, Mathf.Abs(rotateAmount));
        rotateAmount *= Mathf.Lerp(1, 0.5f, Mathf.Abs(moveAmount));


        var inputSum = Mathf.Abs(rotateAmount) + Mathf.Abs(this.moveAmount);
        // Because Lerp clamps, pitch and volume peak at 1.35 and 0.8 once inputSum reaches 1.
        engineAudio.pitch = Mathf.Lerp(1.0f, 1.35f, inputSum);
        engineAudio.volume = Mathf.Lerp(0.55f, 0.8f, inputSum);

        if (rotateAmount != 0)
        {
            myTransform.Rotate(Vector3.up * rotateSpeed * Time.deltaTime * rotateAmount);
            // The background is repositioned only on frames with turning, since it depends on
            // heading alone.
            SetBackgroundPosition();
        }
        if (canFire)
            if (Input.GetButtonDown("Fire")) StartCoroutine(FireShell());
    }

    public virtual void SetBackgroundPosition()
    {
        // Mountain and volcano x are both taken from the tank's yaw over 0–360 through
        // MathS.SuperLerp, the mountains in screen-height units between 0.85 and -4.26, the
        // volcano between 0.297 and -0.703; only x changes.
        var position = MathS.SuperLerp(Screen.height * 0.85f, Screen.height * -4.26f, 0, 360, myTransform.eulerAngles.y);
        var mountain = mountainTransform.localPosition;
        mountain.x = position;
        mountainTransform.localPosition = mountain;
        var volcano = Manager.use.volcano.transform.localPosition;
        volcano.x = MathS.SuperLerp(0.297f, -0.703f, 0, 360, myTransform.eulerAngles.y);
        Manager.use.volcano.transform.localPosition = volcano;
    }

    public virtual IEnumerator FireShell()
    {
        audio.Play();
        // The shell spawns 8 units ahead and 1 unit up, and ignores the tank's own collider.
        var shell = (GameObject)Instantiate(this.shell, myTransform.position + myTransform.forward * 8 + myTransform.up, myTransform.rotation);
        Physics.IgnoreCollision(shell.collider, collider);


        ((ShellControl)shell.GetComponent(typeof(ShellControl))).firedBy = "Player";
        canFire = false;
        // Update recomputes canFire from reloading every frame, so reloading is what holds the
        // block for fireDelay seconds.
        reloading = true;
        UI.use.StartCoroutine("BlinkReticle");
        yield return new WaitForSeconds(fireDelay);
        reloading = false;
        canFire = true;
        UI.use.StopCoroutine("BlinkReticle");
        // Reticle positions are reset only if the player was not hit during the reload.
        if (!Manager.playerHit) UI.use.SetReticlePositions(0);
    }

    public virtual void DestroySelf()
    {
        Destroy(gameObject);
    }
}
