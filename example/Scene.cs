// The host's part: builds the objects that the game's scene would hold, with the prefabs kept
// inactive out of play. The engine stand-in runs it again when the level is reloaded.
using System;
using System.IO;
using UnityEngine;

public static class Scene
{
	public static void Build()
	{
		// Layer 8 marks the ground; the 10-unit-high box centred at y -5 puts its top face at y 0,
		// where the tanks stand.
		GameObject ground = new GameObject("Ground", typeof(BoxCollider));
		ground.layer = 8;
		Box(ground, new Vector3(4000, 10, 4000), new Vector3(0, -5, 0));

		GameObject demoCam = new GameObject("DemoCam", typeof(Camera));
		// The player's camera below carries this tag too, but it sits inside an inactive prefab,
		// so this camera is the main one until a player tank is active.
		demoCam.tag = "MainCamera";
		GameObject blocker = new GameObject("Blocker");
		// AddComponent returns a Component, so each script is cast to reach its fields.
		TitleObject title = (TitleObject)new GameObject("Title").AddComponent(typeof(TitleObject));

		GameObject managerObject = new GameObject("Manager");
		// LineData, MoveObject and Manager all live on the Manager object, and the line files and
		// prefabs are handed to them here.
		LineData lineData = (LineData)managerObject.AddComponent(typeof(LineData));
		lineData.tank = Art("tank"); lineData.tankRadar = Art("tankRadar"); lineData.supertank = Art("supertank");
		lineData.shell = Art("shell"); lineData.saucer = Art("saucer"); lineData.title = Art("title");
		lineData.mountains = Art("mountains"); lineData.life = Art("life");
		lineData.obstacles = new TextAsset[4];
		// The file names follow a numbered pattern: obstacle0 to obstacle3, and tankPart0 to
		// tankPart6 below.
		for (int i = 0; i < 4; i++) lineData.obstacles[i] = Art("obstacle" + i);
		lineData.tankParts = new TextAsset[7];
		for (int i = 0; i < 7; i++) lineData.tankParts[i] = Art("tankPart" + i);
		managerObject.AddComponent(typeof(MoveObject));
		Manager manager = (Manager)managerObject.AddComponent(typeof(Manager));
		manager.lineMaterial = new Material();
		manager.dotMaterial = new Material();
		manager.blocker = blocker.transform;
		manager.demoCam = demoCam.transform;
		manager.title = title;
		manager.explosionSound = new AudioClip(1);
		manager.explosionSound2 = new AudioClip(1);

		// Ranking sits on the UI object beside UI itself, which is where the setRanking message is
		// received.
		GameObject ui = new GameObject("UI", typeof(AudioSource), typeof(Ranking));
		((UI)ui.AddComponent(typeof(UI))).demoCam = demoCam.camera;
		GameObject sweep = new GameObject("RadarSweep");
		// The sweep is a child of UI, and its transform is the one PlayerRadar turns.
		sweep.transform.parent = ui.transform;
		((PlayerRadar)ui.AddComponent(typeof(PlayerRadar))).myTransform = sweep.transform;

		// Pad centres are screen pixels: with the default 800 by 600 screen, one pad is near the
		// bottom left and one near the bottom right.
		Pad("LeftJoystick", new Vector2(100, 100));
		Pad("RightJoystick", new Vector2(700, 100));

		// Prefabs.
		GameObject shell = Prefab("Shell", typeof(ShellControl), typeof(Rigidbody), typeof(BoxCollider), typeof(AudioSource));
		// The shell's box is centred on its own origin.
		Box(shell, new Vector3(0.5f, 0.5f, 1), Vector3.zero);

		GameObject obstacle = Prefab("Obstacle", typeof(ObstacleControl), typeof(BoxCollider));
		// Centred at y 4 with a height of 8, the obstacle's box spans 0 to 8 above its origin.
		Box(obstacle, new Vector3(6, 8, 6), new Vector3(0, 4, 0));
		manager.obstacle = obstacle;

		GameObject player = Prefab("PlayerTank", typeof(PlayerMove), typeof(Rigidbody), typeof(BoxCollider), typeof(AudioSource));
		// At y 2.3 the box spans 0.35 to 4.25: clear of the ground, up to the enemy shells' height.
		Box(player, new Vector3(4, 3.9f, 6), Vector3.zero);
		// Prefab already added PlayerMove, so it is fetched here rather than added a second time.
		PlayerMove playerMove = (PlayerMove)player.GetComponent(typeof(PlayerMove));
		playerMove.shell = shell;
		// Each sound gets its own child object, so engine noise and other sounds play on separate
		// sources.
		playerMove.engineAudio = Child(player, "EngineAudio", typeof(AudioSource)).audio;
		playerMove.miscAudio = Child(player, "MiscAudio", typeof(AudioSource)).audio;
		playerMove.blockedSound = new AudioClip(1);
		playerMove.collideSound = new AudioClip(1);
		GameObject playerCam = Child(player, "PlayerCam", typeof(Camera));
		playerCam.tag = "MainCamera";
		// The camera sits 2 units above the tank's origin.
		playerCam.transform.localPosition = new Vector3(0, 2, 0);
		manager.playerTank = player.transform;

		GameObject enemy = Prefab("EnemyTank", typeof(EnemyTankControl), typeof(AvoidObstacle), typeof(Rigidbody), typeof(BoxCollider), typeof(AudioSource));
		// At y 2 the box spans 0 to 6, so the reticle ray (4.3) and the player's shells (3.3) meet it.
		Box(enemy, new Vector3(5, 6, 7), new Vector3(0, 1, 0));
		EnemyTankControl enemyControl = (EnemyTankControl)enemy.GetComponent(typeof(EnemyTankControl));
		enemyControl.shell = shell.transform;
		enemyControl.fireSound = new AudioClip(1);
		// The radar is a child of the enemy prefab, so every copy of the prefab carries one.
		Child(enemy, "EnemyRadar", typeof(ObjectRotate)).transform.localPosition = new Vector3(0, 3.2f, -1);
		manager.enemyTank = enemy;

		GameObject saucer = Prefab("Saucer", typeof(SaucerControl), typeof(AvoidObstacle), typeof(Rigidbody), typeof(BoxCollider), typeof(AudioSource));
		// Centred at y 3.5 with a height of 3, the saucer's box spans 2 to 5 above its origin.
		Box(saucer, new Vector3(6, 3, 6), new Vector3(0, 3.5f, 0));
		Child(saucer, "SaucerBody", typeof(ObjectRotate)).transform.localPosition = new Vector3(0, 3.5f, 0);
		manager.saucer = saucer;

		GameObject part = Prefab("TankPart", typeof(TankPart), typeof(Rigidbody));
		// Manager holds the transform of the debris prefab, not its GameObject.
		manager.tankPart = part.transform;

		GameObject explosion = Prefab("Explosion", typeof(ParticleRenderer));
		// Setting the renderer's material gives each particle prefab a material of its own.
		explosion.renderer.material = new Material();
		manager.explosionParticles = explosion;
		GameObject volcano = Prefab("Volcano", typeof(ParticleRenderer));
		volcano.renderer.material = new Material();
		manager.volcanoParticles = volcano;
	}

	static TextAsset Art(string name)
	{
		// Art reads Vectors/NAME.bytes from the program's own folder; a missing file makes
		// File.ReadAllBytes throw, and no caller here catches that.
		return new TextAsset(File.ReadAllBytes(Path.Combine(AppContext.BaseDirectory, "Vectors", name + ".bytes")));
	}

	static void Box(GameObject go, Vector3 size, Vector3 center)
	{
		// This needs a BoxCollider on the object: without one the cast gives null and the next
		// line throws.
		BoxCollider box = (BoxCollider)go.GetComponent(typeof(BoxCollider));
		box.size = size;
		box.center = center;
	}

	static void Pad(string name, Vector2 center)
	{
		((Joystick)new GameObject(name).AddComponent(typeof(Joystick))).center = center;
	}

	static GameObject Prefab(string name, params Type[] components)
	{
		GameObject go = new GameObject(name, components);
		// Being inactive keeps a prefab from being woken, started or updated by the engine's frame
		// loop.
		go.active = false;
		// Only the tank parts fall; the other bodies move themselves.
		if (go.rigidbody != null) go.rigidbody.useGravity = go.GetComponent(typeof(TankPart)) != null;
		return go;
	}

	static GameObject Child(GameObject parent, string name, params Type[] components)
	{
		GameObject go = new GameObject(name, components);
		// The child is parented after it has been created, so it takes on its parent's inactive
		// state in the hierarchy.
		go.transform.parent = parent.transform;
		return go;
	}
}
