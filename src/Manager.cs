/*
 * Runs a vector-line tank game from one scene object. Awake sets gravity, line defaults and the
 * blocker. Start is a coroutine that repeats between an attract mode and a play session. The
 * attract mode uses a turning demo camera, the title and blinking "game over" text. The play
 * session spawns the player, enemies and saucers until lives reach zero. Static fields such as
 * use, playerTransform, gameRunning, lives and the enemy counters are state that other scripts
 * read and write, and the objects and enemies lists keep fixed slots through ArrayAdd and
 * ArrayRemove. Update watches the screen size, and ChangeRes rescales every screen-space line from
 * the previous size to the new one.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Vectrosity;

/// <summary>
/// Update compares the screen width and height with the stored values, so a change in either
/// triggers ChangeRes.
/// </summary>
[System.Serializable]
public class Manager : MonoBehaviour{

	public Color normalColor = Color.green;
	public Color uiColor = Color.red;
	public Material lineMaterial;
	public Material dotMaterial;
	public float lineWidth = 12;
	/// <summary>
	/// Set in Awake to lineWidth * 0.05, so the default width 12 gives 0.6.
	/// </summary>
	[HideInInspector]
	public float capLength; 
	/// <summary>
	/// Used as the camera far clip, the brightness fade range, the enemy-warning radius and the
	/// base for spawn distances and sound volume.
	/// </summary>
	public float playerViewDistance = 500;
	/// <summary>
	/// MakeObstacles lays a grid of cellSize cells over fieldSize; the defaults 1000 and 125 give 8
	/// cells per axis.
	/// </summary>
	public int fieldSize = 1000;
	public int cellSize = 125;
	public GameObject obstacle;
	public Transform playerTank;
	public GameObject enemyTank;
	public GameObject saucer;
	public GameObject explosionParticles;
	public Transform tankPart;
	public float explodeForce = 45;
	public GameObject volcanoParticles;
	public Transform blocker;
	public AudioClip explosionSound;
	public AudioClip explosionSound2;
	public Transform demoCam;
	public float mountainScale = 12.26f;
	/// <summary>
	/// Caps how many enemies exist at once and how high minimumEnemies can climb.
	/// </summary>
	public int enemyLimit = 5;
	public int extraLifeLimit = 6;	
	[System.NonSerialized]
	public static VectorLine mountainLine;
	VectorLine gameOverLine;
	VectorLine crackLine;
	/// <summary>
	/// The 200 slots back crackLine; CrackScreen writes them in pairs, one pair per crack segment.
	/// </summary>
	Vector2[] crackPoints;
	/// <summary>
	/// Holds the points of the "game over" text so ChangeRes can rescale them in place.
	/// </summary>
	Vector2[] gameOverPoints;
	[System.NonSerialized]
	public static Transform playerTransform;
	Camera playerCam;
	[System.NonSerialized]
	public static Collider playerCollider;
	[HideInInspector]
	public GameObject volcano;
	[HideInInspector]
	public List<Transform> objects;
	[HideInInspector]
	public List<Transform> enemies;
	List<GameObject> obstacles;
	[System.NonSerialized]
	public static bool gameRunning = false;
	public int playerLives = 3;
	[System.NonSerialized]
	public static int lives;
	public TitleObject title;
	[System.NonSerialized]
	public static int enemyCount;
	[System.NonSerialized]
	public static int currentNumberOfEnemies;
	[System.NonSerialized]
	public static int minimumEnemies;
	[System.NonSerialized]
	public static float enemySpeedMod;
	[System.NonSerialized]
	public static float enemyRotationMod;
	[System.NonSerialized]
	public static int[] bonusLifeScores = {25000, 100000, 500000, int.MaxValue};
	Transform myTransform;
	/// <summary>
	/// Starts outside 0..2, so the first direction found always differs and sets the warning text.
	/// </summary>
	int lastCheck = -99;
	/// <summary>
	/// Indexed by the direction code from CheckEnemies: 0 left, 1 right, 2 rear.
	/// </summary>
	string[] locationStrings = {"enemy to left", "enemy to right", "enemy to rear"};
	[System.NonSerialized]
	public static int bonusCounter = 0;
	[System.NonSerialized]
	public static Collider groundCollider;
	[System.NonSerialized]
	public static bool playerHit;
	PlayerMove playerScript;
	/// <summary>
	/// The size ScalePointsToScreen scales from: 64x48 after Awake, then the previous screen size
	/// after each ChangeRes.
	/// </summary>
	int originalWidth;
	int originalHeight;
	/// <summary>
	/// Set by PlayerHit so the next MakeEnemy waits 1 second instead of 4.
	/// </summary>
	bool shortEnemyDelay;
	int oldScreenWidth;
	int oldScreenHeight;
	public int uiDepth = 5;
	
	[System.NonSerialized]
	public static Manager use;
	
	/// <summary>
	/// Must run before Start, which reads use, the line defaults and groundCollider.
	/// </summary>
	public virtual void Awake() {
		fattaUnaPartita = false;
		BBCanStart = false;
		use = this;
		Application.targetFrameRate = 120;
		// Only the y component of gravity changes; x and z keep their current values.
		Vector3 gravity = Physics.gravity;
		gravity.y = -19.81f;
		Physics.gravity = gravity;
		capLength = lineWidth * 0.05f;
		VectorLine.SetLineParameters(normalColor, lineMaterial, lineWidth, capLength, 0, LineType.Discrete, Joins.None);
		VectorManager.SetBrightnessParameters (playerViewDistance, playerViewDistance/2, 32, 0.2f, Color.black);
		// Lines draw through the demo camera until a game starts.
		VectorLine.SetCamera (demoCam.camera);		
		SetBlockerPosition();
		originalWidth = 64;
		originalHeight = 48;
		enemies = new List<Transform>(enemyLimit);
		// Capacity only; with enemyLimit 5 this reserves 22 entries, and the list can still grow.
		objects = new List<Transform>(enemyLimit * 4 + 2);
		myTransform = transform;
		// Needs a scene object named "Ground"; without one this line throws.
		groundCollider = GameObject.Find("Ground").collider;
		if (Screen.fullScreen) Screen.showCursor = false;
		// Storing the current size here keeps Update from calling ChangeRes on the first frame.
		oldScreenWidth = Screen.width;
		oldScreenHeight = Screen.height;
	}
	bool BBCanStart;
	/// <summary>
	/// The blocker spans the full screen width and is placed on the vector layer so the vector
	/// camera renders it. Its centre sits at 1.305 of the screen height, so a 1080-pixel screen
	/// puts it at y = 540 + 869.4 = 1409.4.
	/// </summary>
	public virtual void SetBlockerPosition() {
		const float zDepth = 1;
		blocker.localScale = new Vector3(Screen.width, 1, Screen.height * 0.1f);
		blocker.position = new Vector3(Screen.width / 2, Screen.height/2 + Screen.height * 0.805f, 0);
		blocker.gameObject.layer = VectorLine.vectorLayer;
		VectorLine.SetDepth(blocker, (int)zDepth);
	}
	public bool fattaUnaPartita;
	public virtual void Update() {
		// A change in either dimension is enough to rescale.
		if (Screen.height != oldScreenHeight || Screen.width != oldScreenWidth) ChangeRes();
	}
	
	public virtual void ChangeRes() {
		// The points still match the old screen, so the old size must become the scale source
		// before ScalePointsToScreen runs.
		originalWidth = oldScreenWidth;
		originalHeight = oldScreenHeight;
		VectorLine.SetCamera();	
		((PlayerRadar)FindObjectOfType(typeof(PlayerRadar))).SetLine();
		UI.use.SetLines();
		UI.use.SetReticleLines();
		UI.use.SetAllText();
		if (gameRunning) ((PlayerMove)FindObjectOfType(typeof(PlayerMove))).SetBackgroundPosition();
		// The mountain points are scaled in place, so each resize builds on the last one.
		ScalePointsToScreen(LineData.use.mountainPoints);
		Vector3 mountainPos = mountainLine.vectorObject.transform.position;
		mountainPos.y = Screen.height * -0.08f;
		mountainLine.vectorObject.transform.position = mountainPos;
		mountainLine.Draw();
		((ParticleRenderer)volcano.GetComponent(typeof(ParticleRenderer))).maxParticleSize = 1f/Screen.width * lineWidth * 2;
		ScalePointsToScreen(gameOverPoints);
		gameOverLine.Draw();
		// ShiftVanishingPoint reads the current matrix, so without this reset the offsets would
		// add up with each resize.
		Camera.main.ResetProjectionMatrix();
		ShiftVanishingPoint(Camera.main, new Vector2(0,-0.015f));
		SetBlockerPosition();
		// The stored size is updated last, after every rescale that needs the old value.
		oldScreenWidth = Screen.width;
		oldScreenHeight = Screen.height;
		Screen.showCursor = Screen.fullScreen ? false : true;
	}
	
	/// <summary>
	/// Called once, 3 seconds after Start. Once a game has been played, it lets the title loop
	/// reload level 0.
	/// </summary>
	public virtual void autoStart() {
		BBCanStart = true;
		Debug.Log("autoStart************");
	}
	public virtual IEnumerator Start() {
		Invoke("autoStart", 3.0f);
		
		// (y + 24/s) * s = y*s + 24, so the points are scaled by mountainScale and then raised by
		// exactly 24 units.
		for (int i = 0; i < LineData.use.mountainPoints.Length; i++) {
			LineData.use.mountainPoints[i].y += 24 / mountainScale;
			LineData.use.mountainPoints[i] *= mountainScale;
		}
		// A Discrete line takes one color per point pair, hence Length/2. The index ranges below
		// need at least 109 segments, which is 218 points.
		Color[] mountainColors = new Color[LineData.use.mountainPoints.Length / 2];
		for (int i = 0; i < mountainColors.Length; i++) {
			// Color * float scales alpha too, so these segments are also more transparent.
			mountainColors[i] = normalColor * 0.6f;
		}
		for (int i = 85; i < 94; i++) {
			mountainColors[i] = normalColor * 0.9f;
		}
		for (int i = 97; i < 109; i++) {
			mountainColors[i] = normalColor * 0.9f;
		}
		ScalePointsToScreen(LineData.use.mountainPoints);
		mountainLine = VectorLine.MakeLine("Mountains", LineData.use.mountainPoints, mountainColors);
		mountainLine.Draw();

		volcano = (GameObject)Instantiate(volcanoParticles);
		((ParticleRenderer)volcano.GetComponent(typeof(ParticleRenderer))).material.SetColor("_TintColor", normalColor * 0.45f);
		((ParticleRenderer)volcano.GetComponent(typeof(ParticleRenderer))).maxParticleSize = 1f/Screen.width * lineWidth * 2;

		// The two-point placeholder is replaced by MakeText. gameOverPoints is read after the text
		// is made, so it gets the text's points.
		gameOverLine = VectorLine.MakeLine("GameOver", new Vector2[2]);
		// Placed at x = w/2 - 0.2h and y = 0.72h, with a character size of 5% of the screen
		// height.
		gameOverLine.MakeText("game over", new Vector2(Screen.width / 2 - Screen.height * 0.20f , Screen.height / 2 + Screen.height * 0.22f), Screen.height * 0.05f);
		gameOverPoints = gameOverLine.points2;
		gameOverLine.Draw();
		
		crackPoints = new Vector2[200];
		crackLine = VectorLine.MakeLine("Crack", crackPoints);
		
		UI.use.StartUp();
		UI.use.score = 0;
		UI.use.AddToScore(0);
			
		// Shifted once, outside the loop, so the offset is not applied again on each pass.
		ShiftVanishingPoint(demoCam.camera, new Vector2(0,-0.015f));			
		// Each pass is attract mode, then one game. The pass ends when gameRunning turns false.
		while (true) {
			demoCam.gameObject.active = true;
			VectorLine.SetCamera(demoCam.camera);
			mountainLine.vectorObject.transform.position = new Vector3(0, Screen.height * -0.08f);
			demoCam.position = demoCam.eulerAngles = Vector3.zero;
			demoCam.position = new Vector3(-90, 4, 0);
			demoCam.eulerAngles = new Vector3(demoCam.eulerAngles.x, 0, demoCam.eulerAngles.z);
			SetVolcanoParent(demoCam);
			// A fixed seed gives the same obstacle layout every time the attract mode runs.
			MakeObstacles(2);
			StartCoroutine("RotateDemoCam");
			StartCoroutine("ShowTitle");
			InvokeRepeating("BlinkGameOver", 0.5f, 0.5f);
			yield return null;
			UI.use.SetText(1, "Tap to start");
			UI.use.ShowLine(1, true);
			UI.use.SetText(0, "enemy in range");
			UI.use.ShowLine(0, false);
			UI.use.ShowLine(2, false);
			UI.use.PrintHighScore();
			bool canStart = false;
			while (!canStart) {
				Vector3 mousePos = Input.mousePosition;
				// Only a click strictly inside the window starts a game.
				if (Input.GetMouseButtonDown(0) && !(mousePos.x <= 0 || mousePos.y <= 0 || mousePos.x >= Screen.width || mousePos.y >= Screen.height)) {
					canStart = true;
				} else
				if(BBCanStart && fattaUnaPartita) Application.LoadLevel(0);
					
				yield return null;
			}
			
			fattaUnaPartita = true;
			
			// Seed 0 makes MakeObstacles pick a time-based seed, so each game gets a new layout.
			MakeObstacles(0);
			StopCoroutine("RotateDemoCam");
			StopCoroutine("ShowTitle");
			CancelInvoke("BlinkGameOver");
			gameOverLine.vectorObject.renderer.enabled = false;
			UI.use.SetText(1, "motion blocked by object");
			UI.use.ShowLine(1, false);
			title.Activate(false);
			// The demo scroll changed the mountain position, so it is put back to zero.
			mountainLine.vectorObject.transform.position = mountainLine.vectorObject.transform.eulerAngles = Vector3.zero;
			demoCam.gameObject.active = false;
			playerTransform = (Transform)Instantiate(playerTank, Vector3.up * 2.3f, Quaternion.identity);
			playerCam = (Camera)playerTransform.GetComponentInChildren(typeof(Camera));
			SetVolcanoParent(playerCam.transform);
			playerCollider = playerTransform.collider;
			playerScript = (PlayerMove)playerTransform.GetComponent(typeof(PlayerMove));
			playerCam.farClipPlane = playerViewDistance;
			
			PlacePlayer();
			playerHit = false;
			shortEnemyDelay = false;

			//start game
			StartCoroutine("MakeSaucer");
			// Runs every 0.2 s to refresh the enemy warnings.
			InvokeRepeating("CheckEnemies", 0.2f, 0.2f);
			
			UI.use.score = 0;
			UI.use.AddToScore(0);
			lives = playerLives;
			UI.use.SetLives(lives);
	
			// These statics carry over between games, so every game resets them here.
			enemyCount = 0;
			currentNumberOfEnemies = 0;
			minimumEnemies = 1;
			bonusCounter = 0;
			enemySpeedMod = 0;
			enemyRotationMod = 0;

			gameRunning = true;
			
			float makeEnemyTimer = 0;
			
			while (gameRunning) {
				// 1 - timeScale switches between 1 and 0, which pauses or resumes.
				if (Input.GetKeyDown(KeyCode.P)) Time.timeScale = 1 - Time.timeScale;
				// Mathf.Max clamps the timer to exactly 0, so the equality is reached. This starts
				// at most one MakeEnemy every 4 seconds. MakeEnemy raises currentNumberOfEnemies
				// at once, before its own delay.
				if (currentNumberOfEnemies < minimumEnemies && makeEnemyTimer == 0) {
					StartCoroutine(MakeEnemy());
					makeEnemyTimer = 4f;
				} 
				makeEnemyTimer = Mathf.Max(0, makeEnemyTimer - Time.deltaTime);
				yield return null;
			}
			
			StopCoroutine("MakeSaucer");
			CancelInvoke("CheckEnemies");
			playerScript.DestroySelf();
			
			// A copy is walked, because DestroySelf(true) clears its slot in objects at once.
			foreach (Transform o in objects.ToArray()) {
				// The Unity bool check also skips slots whose objects are already destroyed.
				if (o) {
					if (o.name == "Saucer" ||o.name == "Enemy" || o.name == "SuperEnemy") {
						o.SendMessage("DestroySelf", true);
					}
				}
			}
		}

	}
	
	/// <summary>
	/// The volcano becomes a child of the given camera at a fixed local offset, so it moves with
	/// that view.
	/// </summary>
	public virtual void SetVolcanoParent(Transform thisTransform) {
		volcano.transform.parent = thisTransform;
		volcano.transform.localPosition = new Vector3(0, 0.04f, 0.21f);
		volcano.transform.localEulerAngles = Vector3.zero;
	}
	
	public virtual void BlinkGameOver() {
		gameOverLine.vectorObject.renderer.enabled = !gameOverLine.vectorObject.renderer.enabled;
	}
	
	/// <summary>
	/// Compares squared distances, so no square roots are needed; with a view of 500, anything at
	/// 250000 or more is out of range. closest starts at that limit, so only enemies in range can
	/// be picked.
	/// </summary>
	public virtual void CheckEnemies() {
		float distViewSqr = playerViewDistance * playerViewDistance;
		bool closeEnemyFound = false;
		float closest = distViewSqr;
		int closestEnemyNumber = -1;
		for (int i = 0; i < enemies.Count; i++) {
			if (enemies[i] == null) continue;
			float testDist = (enemies[i].position - playerTransform.position).sqrMagnitude;
			if (testDist >= distViewSqr) continue;
			closeEnemyFound = true;
			if (testDist >= closest) continue;
			closest = testDist;
			closestEnemyNumber = i;
		}
		
		if (closeEnemyFound) {
			UI.use.ShowLine(0, true);
			Vector3 enemyPos = playerCam.WorldToScreenPoint(enemies[closestEnemyNumber].position);
			// The enemy counts as off-screen if it is behind the camera (z < 0) or past either
			// side edge.
			if (enemyPos.z < 0 || enemyPos.x < 0 || enemyPos.x > Screen.width) {
				UI.use.ShowLine(2, true);
				Vector3 relativeEnemyLocation = playerTransform.InverseTransformPoint(enemies[closestEnemyNumber].position);
				int newCheck;
				// Works in the player's local space. (-40,0,-30) gives 40 > 30, so left.
				// (-10,0,-30) gives 10 < 30, so rear. Anything ahead has -z < 0, so it is always
				// left or right.
				if (Mathf.Abs(relativeEnemyLocation.x) > -relativeEnemyLocation.z) {
					newCheck = relativeEnemyLocation.x < 0 ? 0 : 1;
				} else {
					newCheck = 2;
				}
				// The text is only replaced when the direction changes.
				if (newCheck != lastCheck) {
					lastCheck = newCheck;
					UI.use.SetText(2, locationStrings[newCheck]);
				}
			} else {
				UI.use.ShowLine(2, false);
			}
		} else {
			UI.use.ShowLine(0, false);
			UI.use.ShowLine(2, false);
		}
	}
	
	/// <summary>
	/// The title is hidden for 4 s and shown for 18.5 s, a 22.5-second cycle.
	/// </summary>
	public virtual IEnumerator ShowTitle() {
		yield return null;
		while (true) {
			title.Activate(false);
			title.transform.localPosition = new Vector3(-31, -30, 0);
			yield return new WaitForSeconds(4);
			title.Activate(true);
			yield return new WaitForSeconds(18.5f);
		}
	}

	/// <summary>
	/// Turns 8 degrees per second, one turn every 45 s. The mountain x and the volcano's local x
	/// are recomputed from the camera's yaw, so the backdrop scrolls with the turn.
	/// </summary>
	public virtual IEnumerator RotateDemoCam() {
		while (true) {
			demoCam.RotateAround(Vector3.zero, Vector3.up, Time.deltaTime * 8);
			float newX = MathS.SuperLerp(Screen.height * 0.85f, Screen.height * -4.26f, 0, 360, demoCam.eulerAngles.y);
			Vector3 pos = mountainLine.vectorObject.transform.position;
			mountainLine.vectorObject.transform.position = new Vector3(newX, pos.y, pos.z); 
			newX = MathS.SuperLerp(0.297f, -0.703f, 0, 360, demoCam.eulerAngles.y);
			Vector3 vPos = volcano.transform.localPosition;
			volcano.transform.localPosition = new Vector3(newX, vPos.y, vPos.z);
			yield return null;
		}
	}
	
	public virtual IEnumerator MakeEnemy() {
		// The counts rise before the delay, so the main loop sees this spawn as already pending.
		if (currentNumberOfEnemies == enemyLimit) yield break;
		currentNumberOfEnemies++;
		enemyCount++;
		if (!shortEnemyDelay) 
			yield return new WaitForSeconds(enemyCount != 1 ? 4 : 0.5f);
		else {
			yield return new WaitForSeconds(1);
			shortEnemyDelay = false;
		}
		// Stops if the player was destroyed during the wait; the counts stay raised.
		if (!playerTransform) yield break;
		bool placed = false;
		Quaternion enemyRotation = new Quaternion();
		// Retries until the spot is clear, with no limit on attempts. Layer mask 1 tests only the
		// Default layer.
		while(!placed) {
			enemyRotation = Quaternion.Euler(0, Random.Range(0, 360), 0);
			float rotateRange, minDist, maxDist;
			// Spawn spread widens as enemyCount grows. With view 500, the first two enemies come
			// within ±25° of the player's facing at 150–175 units, turned side-on. From the 15th
			// on, any bearing at 100–375 units is possible.
			if (enemyCount < 3) {
				enemyRotation = Quaternion.Euler(0, playerTransform.eulerAngles.y + (Random.value >= 0.5 ? -90 : 90), 0);
				rotateRange = 25;
				minDist = 0.3f; maxDist = 0.35f;
			} else if (enemyCount < 6) {
				rotateRange = 65;
				minDist = 0.3f; maxDist = 0.45f;				
			} else if (enemyCount < 15) {
				rotateRange = 100;
				minDist = 0.25f; maxDist = 0.6f;
			} else {
				rotateRange = 180;
				minDist = 0.2f; maxDist = 0.75f;
			}
			// The manager's own transform works as the placement tool; MakeSaucer and CrackScreen
			// move it too.
			myTransform.position = playerTransform.position;
			myTransform.eulerAngles = playerTransform.eulerAngles;
			myTransform.Rotate(Vector3.up * Random.Range(-rotateRange, rotateRange));
			myTransform.Translate(Vector3.forward * Random.Range(minDist * playerViewDistance, maxDist * playerViewDistance));
			Vector3 enemyPosition = myTransform.position;
			enemyPosition.y = 2;
			myTransform.position = enemyPosition;
			if (!Physics.CheckSphere(myTransform.position, 3.5f, 1)) {
				placed = true;
			}
										
		}
		Instantiate(enemyTank, myTransform.position, enemyRotation); 
		// Every 10th enemy raises the floor by one, up to enemyLimit.
		if (enemyCount % 10 == 0) minimumEnemies = Mathf.Min(minimumEnemies + 1, enemyLimit);
	}

	public virtual IEnumerator MakeSaucer() {
		while (true) {
			// The float overload of Range gives a wait of 15–30 seconds.
			yield return new WaitForSeconds(15 + Random.Range(0f, 15));
			if (!playerTransform) yield break;
			bool placed = false;
			while (!placed) {
				myTransform.position = playerTransform.position;
				myTransform.eulerAngles = playerTransform.eulerAngles;
				// Saucers appear 40–70° off the player's facing to either side, at 300–475 units
				// with view 500.
				myTransform.Rotate(Vector3.up * Random.Range(40f, 70) * (Random.value >= 0.5 ? 1 : -1));
				myTransform.Translate(Vector3.forward * Random.Range(0.6f * playerViewDistance, 0.95f * playerViewDistance));
				Vector3 saucerPosition = myTransform.position;
				saucerPosition.y = 0;
				myTransform.position = saucerPosition;
				if (!Physics.CheckSphere(myTransform.position, 5.5f, 1)) 
					placed = true;
			}
			Instantiate(saucer, myTransform.position, Quaternion.Euler(0, Random.Range(0, 360), 0));
		}
	}

	public virtual void MakeObstacles(int useSeed) {
		if (obstacles != null) {
			foreach (GameObject o in obstacles) {
				Destroy(o);
			}
		}
		obstacles = new List<GameObject>();
		
		// The seed is the fractional part of the clock in millionths: 12.345678 gives 345678.
		double newSeed = System.Math.Round(Time.realtimeSinceStartup,6);
		int seed = useSeed != 0 ? useSeed :(int)((newSeed - (int)newSeed) * 1000000);  
		// With the defaults, gridWidth is 4. xNum and zNum start at 2 and wrap modulo 4, so each
		// axis's 8 cells repeat a 4-cell pattern.
		int gridWidth = fieldSize / 2 / cellSize;
		
		int centerNum = gridWidth / 2;
		int zNum = centerNum;
		for (int z = -fieldSize / 2; z < fieldSize / 2; z += cellSize) {
			int xNum = gridWidth / 2;
			for (int x = -fieldSize / 2; x < fieldSize / 2; x += cellSize) {
				
				// Reseeding per cell makes each cell's contents depend only on the seed and its
				// indices. It also leaves the global Random state at the last cell's seed.
				Random.seed = (seed + xNum * gridWidth + zNum);
				// About 20% of cells stay empty.
				if (Random.value <= 0.2f) {
					xNum = (xNum+1) % gridWidth;
					continue;
				}
				// Kept at least 3 units inside the cell. The outer loop value becomes world x and
				// the inner one world z.
				Vector3 pos = new Vector3(Random.Range (3f, cellSize - 3f) + z, 0, Random.Range (3f, cellSize - 3f) + x);
				GameObject newObstacle = (GameObject)Instantiate(obstacle, pos, Quaternion.identity);
				((ObstacleControl)newObstacle.GetComponent(typeof(ObstacleControl))).shapeNumber = Random.Range (0, LineData.use.shapePoints.Length);
				obstacles.Add(newObstacle);
				xNum = (xNum+1) % gridWidth;
			}
			zNum = (zNum+1) % gridWidth;
		}

	}
	
	/// <summary>
	/// Parts are placed under a holder, pushed outward, rotated as a group by rot, then detached so
	/// the holder can be destroyed.
	/// </summary>
	public virtual void MakeTankExplosion(Vector3 pos, Quaternion rot) {
		PlayAudioClip(explosionSound, pos);
		Transform partHolder = new GameObject().transform;
		partHolder.position = pos;
		// A random offset moves the blast centre, so the parts do not scatter the same way each
		// time.
		Vector3 offset = new Vector3(Random.Range (-1.0f, 1.0f), Random.Range (-0.5f, 0.5f), Random.Range (-1.0f, 1.0f));
		for (int i = 0; i < LineData.use.partLocations.Length; i++) {
			Transform newPart = (Transform)Instantiate(tankPart);
			newPart.parent = partHolder;
			newPart.localPosition = LineData.use.partLocations[i];
			((TankPart)newPart.GetComponent(typeof(TankPart))).line = VectorLine.MakeLine("TankPart", LineData.use.partPoints[i]);
			// make turret fly higher
			float extraForce = i != 0 ? 1 : 1.4f;
			newPart.rigidbody.AddExplosionForce(explodeForce * extraForce + Random.Range (-4.0f, 4.0f), pos + offset, 10.0f, 5.0f, ForceMode.VelocityChange);
		}
		partHolder.rotation = rot;
		partHolder.DetachChildren();
		Destroy(partHolder.gameObject);
	}
	
	public virtual void MakeParticleExplosion(Transform thisTransform) {
		PlayAudioClip(explosionSound2, thisTransform.position);
		ParticleRenderer pRend = ((GameObject)Instantiate(explosionParticles, thisTransform.position + thisTransform.forward * 0.5f, Quaternion.identity)).GetComponent(typeof(ParticleRenderer)) as ParticleRenderer;
		pRend.maxParticleSize = 1f/Screen.width * lineWidth * 2;
		// The tint is scaled by the brightness at that point, so distant blasts look dimmer.
		// Reading material makes an instance, which is destroyed after 1.1 s.
		pRend.material.SetColor("_TintColor", normalColor * 0.5f * VectorManager.GetBrightnessValue(thisTransform.position));
		Destroy(pRend.material, 1.1f);
	}
	
	public virtual void PlayAudioClip(AudioClip clip, Vector3 position) {
		// Plays nothing when no player exists.
		if (!playerTransform) return;
		AudioSource newSource = new GameObject("audio", typeof(AudioSource)).audio;
		newSource.transform.position = position;
		newSource.clip = clip;
		// Volume falls with distance across playerViewDistance. minDistance 990 keeps Unity's own
		// rolloff flat inside that range.
		newSource.volume = MathS.SuperLerp(1, 0.1f, 0, playerViewDistance, Vector3.Distance(playerTransform.position, position));
		newSource.minDistance = 990;
		newSource.maxDistance = 1000;
		newSource.Play();
		Destroy(newSource.gameObject, clip.length);
	}
	
	/// <summary>
	/// Adds the same offset to every live slot; null slots are skipped.
	/// </summary>
	public virtual void MoveObjects(Vector3 movePosition) {
		for (int i = 0; i < objects.Count; i++) {
			if (objects[i] == null) {
				continue;
			}
			objects[i].position += (movePosition);
		}
	}

	public virtual IEnumerator PlayerHit(Vector3 pos) {
		// A hit during the sequence is ignored until playerHit clears.
		if (playerHit) yield break;
		playerHit = true;
		shortEnemyDelay = true;
		playerTransform.rigidbody.isKinematic = true;
		UI.use.SetLives(--lives);
		UI.use.SetReticlePositions(10000);
		StartCoroutine(CrackScreen());
		AudioSource.PlayClipAtPoint(explosionSound, pos, 2);
		yield return new WaitForSeconds(0.75f);
		AudioSource.PlayClipAtPoint(explosionSound, pos + new Vector3(Random.Range(-1f, 1f), 0, Random.Range(-1f, 1f)), 1.75f);
		// 3.75 s after the hit, the crack hides. Zero lives ends the loop in Start; otherwise
		// every enemy is cleared and the player is placed again.
		yield return new WaitForSeconds(3);
		crackLine.vectorObject.renderer.enabled = false;
		if (lives == 0) {
			gameRunning = false;
		} else { 
			foreach (Transform enemy in enemies) {
				if (enemy) {
					((EnemyTankControl)enemy.GetComponent(typeof(EnemyTankControl))).StartCoroutine(((EnemyTankControl)enemy.GetComponent(typeof(EnemyTankControl))).DestroySelf(false));
				}
			}
			PlacePlayer();
			UI.use.SetReticlePositions(0);
			// Lowers the floor by one, but never below 1; 3 becomes 2.
			minimumEnemies = Mathf.Max(1, minimumEnemies -1);
		}
		playerHit = false;
		playerTransform.rigidbody.isKinematic = false;
	}
	
	/// <summary>
	/// Draws 3–5 cracks from a random point near the screen centre. For up to 7 rounds, each branch
	/// grows one segment of 0.12h ± 0.04h, which is 129.6 ± 43.2 px at 1080 high.
	/// </summary>
	public virtual IEnumerator CrackScreen() {
		crackLine.vectorObject.renderer.enabled = true;
		crackLine.ZeroPoints();
		float moveDistance = Screen.height * 0.12f;
		float moveVariation = Screen.height * 0.04f;
		Vector3[] crackPos = new Vector3[10];
		Quaternion[] crackRot = new Quaternion[10];
		int crackNum = Random.Range(3, 6);
		float rotAmount = 360f/crackNum;
		
		// Pitching by -90 points forward along screen y, so turning about local up steers within
		// the screen plane.
		myTransform.eulerAngles = new Vector3(-90, 0, 0);
		myTransform.Rotate(Vector3.up * Random.Range(0, 360f));
		float offsetLimit = Screen.height * 0.15f;
		Vector3 startPos = new Vector3(Screen.width / 2 + Random.Range(-offsetLimit, offsetLimit), 
														Screen.height / 2 - Screen.height * 0.1f + Random.Range(-offsetLimit, offsetLimit), 0);
		
		for (int j = 0; j < crackNum; j++) {
			crackPos[j] = startPos;
			crackRot[j] = myTransform.rotation;
			myTransform.Rotate(Vector3.up * Random.Range(rotAmount - 35, rotAmount + 35));
		}

		int idx = 0;
		for (int i = 0; i < 7; i++) {
			for (int j = 0; j < crackNum; j++) {
				myTransform.position = crackPos[j];
				myTransform.rotation = crackRot[j];
				// The Vector3 turns into a Vector2 here, dropping z.
				crackPoints[idx++] = crackPos[j];
				myTransform.Rotate(Vector3.up * Random.Range(-25f, 25f));
				myTransform.Translate(Vector3.forward * (moveDistance + Random.Range(-moveVariation, moveVariation)));
				crackPoints[idx++] = crackPos[j] = myTransform.position;
				crackRot[j] = myTransform.rotation;
				if (idx == crackPoints.Length) {
					// Setting i past 7 also ends the outer loop.
					i = 8;
					break;
				}
				// After the first round, a tip may fork at 45–65°, up to 10 branches in all.
				if (Random.value < 0.33f && crackNum < crackPos.Length && i >0) {
					crackPos[crackNum] = myTransform.position;
					myTransform.Rotate(Vector3.up * Random.Range(45f, 65f) * (Random.value >= 0.5 ? 1 : -1));
					crackRot[crackNum++] = myTransform.rotation;
				}
			}
			yield return StartCoroutine(DrawCrack(0.1f));		
			if (idx == crackPoints.Length) break;
		}
	myTransform.eulerAngles = Vector3.zero;
	}
	
	/// <summary>
	/// Redraws every frame for delay seconds; any positive delay gives at least one draw.
	/// </summary>
	public virtual IEnumerator DrawCrack(float delay) {
		float timer = 0;
		while (timer < delay) {
			crackLine.Draw();
			timer += Time.deltaTime;
			yield return null;
		}
	}
	
	public virtual void PlacePlayer() {
		bool placed = false;
		Vector3 position;
		while (!placed) {
			// Picks a spot in a square of ±0.5 view distance, ±250 with view 500. It retries until
			// a radius-5 sphere on the Default layer is clear.
			position = new Vector3(Random.Range (-playerViewDistance * 0.5f, playerViewDistance * 0.5f), 2.3f, 
				Random.Range (-playerViewDistance * 0.5f, playerViewDistance * 0.5f));
			if (!Physics.CheckSphere(position, 5.0f, 1)) {
				playerTransform.position = position;
				placed = true;
			}
		}
		playerTransform.eulerAngles = new Vector3(0, Random.Range(0f, 360f), 0);
		playerScript.SetBackgroundPosition();
	}
	
	/// <summary>
	/// Reuses the first null slot, or appends one, and returns the index. [A, null, B] returns 1.
	/// Destroyed objects compare equal to null, so their slots get reused.
	/// </summary>
	public virtual int ArrayAdd(Transform thisTransform, List<Transform> list) {
		int openSlot;
		for (openSlot = 0; openSlot < list.Count; openSlot++) {
			if (list[openSlot] == null) {
				list[openSlot] = thisTransform;
				return openSlot;
			}
		}
		list.Add(thisTransform);
		return openSlot;
	}

	public virtual void ArrayRemove(int objectNumber, List<Transform> list) {
		// The slot is set to null, not removed, so the indices of other entries do not shift.
		list[objectNumber] = null;
	}
	
	public virtual void ScalePointsToScreen(Vector2[] points) {
		// The factors reduce to H/originalHeight, so both axes scale equally. Going from 64x48 to
		// 1024x768, a point at x=40, y=10 becomes (40-32)*16+512 = 640 and 160.
		float scaleX = (Screen.width + 0f)/originalWidth * ((originalWidth + 0f) / originalHeight) / ((Screen.width + 0f) / Screen.height);
		float scaleY = (Screen.height + 0f)/originalHeight;
		int originalCenterNum = originalWidth / 2;
		int newCenterNum = Screen.width / 2;
		for (int i = 0; i < points.Length; i++) {
			points[i].x = (points[i].x - originalCenterNum) * scaleX + newCenterNum;
			points[i].y = points[i].y * scaleY;
		}
	}

	public virtual void ShiftVanishingPoint(Camera cam, Vector2 perspectiveOffset) {
        Matrix4x4 mat = cam.projectionMatrix;

        // m00 is 2·near/width, so this gets back the near-plane width; m11 gives the height the
        // same way.
        float w = (2.0f * cam.nearClipPlane) / mat.m00;
        float h = (2.0f * cam.nearClipPlane) / mat.m11;

        float left = (-w / 2) - perspectiveOffset.x;
        float right = left + w;
        // An offset of (0, -0.015) raises the window by 0.015, so the scene, horizon included,
        // sits lower on screen.
        float bottom = (-h / 2) - perspectiveOffset.y;
        float top = bottom + h;

        cam.projectionMatrix = PerspectiveOffCenter(left, right, bottom, top, cam.nearClipPlane, cam.farClipPlane);
	}
	
	/// <summary>
	/// Builds the off-centre perspective frustum matrix. a and b are 0 for a symmetric frustum, and
	/// e moves -z into w for the perspective divide.
	/// </summary>
	public static Matrix4x4 PerspectiveOffCenter (float left, float right, float bottom, float top, float near, float far) {
        float x =  2.0f * near / (right - left);
        float y =  2.0f * near / (top - bottom);
        float a =  (right + left) / (right - left);
        float b =  (top + bottom) / (top - bottom);
        float c = -(far + near) / (far - near);
        float d = -(2.0f * far * near) / (far - near);
        float e = -1.0f;

        Matrix4x4 m = new Matrix4x4();
        m[0, 0] = x; m[0, 1] = 0; m[0, 2] = a; m[0, 3] = 0;
        m[1, 0] = 0; m[1, 1] = y; m[1, 2] = b; m[1, 3] = 0;
        m[2, 0] = 0; m[2, 1] = 0; m[2, 2] = c; m[2, 3] = d;
        m[3, 0] = 0; m[3, 1] = 0; m[3, 2] = e; m[3, 3] = 0;

        return m;
	}
}
