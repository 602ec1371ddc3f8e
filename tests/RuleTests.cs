/*
 * Checks, one at a time, the rules the game's jobs rest on. Each test calls Manager, UI, radar and
 * enemy members directly once Game.Load or Game.Play has set seed 7 and an 800 by 600 screen.
 * Tests change static lives, score, enemy count or screen width, then read results from those
 * statics or from the vector line listing.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

// The rules that the jobs rest on, related cases grouped.
public class RuleTests
{
	[Fact]
	public void AddToScoreKeeps13CharactersGivesBonusLivesUpToTheLimitAndRanksNewHighScores()
	{
		Game.Play();
		// The high score is set to 50000, so ranking logs only once the score passes it. 24000
		// keeps three lives, and 1000 more, making 25000, gives the fourth.
		UI.use.highscore = 50000;
		string log = Game.Log(() => UI.use.AddToScore(24000));
		Assert.Contains("\"score   24000\"", Game.Line("Score"));
		Assert.Equal(3, Manager.lives);
		Assert.DoesNotContain("setRanking", log);
		UI.use.AddToScore(1000);
		Assert.Equal(4, Manager.lives);
		// At the extra life limit, reaching 100000 must add no life, bonusCounter must read 2, and
		// the new high score must be ranked and stored.
		Manager.lives = Manager.use.extraLifeLimit;
		log = Game.Log(() => UI.use.AddToScore(75000));
		Assert.Equal(Manager.use.extraLifeLimit, Manager.lives);
		Assert.Equal(2, Manager.bonusCounter);
		Assert.Contains("setRanking 100000", log);
		Assert.Equal(100000, UI.use.highscore);
	}

	[Fact]
	public void ArrayAddReusesTheFirstFreedSlot()
	{
		Game.Load();
		var list = new List<Transform>();
		Transform t = new GameObject().transform;
		// Adds fill indexes 0, 1 and 2; removing 1 frees that slot, so the next add reuses 1 and
		// the one after appends at 3.
		Assert.Equal(0, Manager.use.ArrayAdd(t, list));
		Assert.Equal(1, Manager.use.ArrayAdd(t, list));
		Assert.Equal(2, Manager.use.ArrayAdd(t, list));
		Manager.use.ArrayRemove(1, list);
		Assert.Equal(1, Manager.use.ArrayAdd(t, list));
		Assert.Equal(3, Manager.use.ArrayAdd(t, list));
	}

	[Fact]
	public void ScalePointsToScreenScalesFromTheBaseThenFromTheOldScreen()
	{
		Game.Load();
		Game.Wait(0.1f);
		// At 800 by 600, (32, 48) scales by 12.5 on both axes to (400, 600). After widening to
		// 1000 the scaled point becomes (500, 600), so the second call scales by 1000 over the old
		// 800.
		Vector2[] points = { new Vector2(32, 48) };
		Manager.use.ScalePointsToScreen(points);
		Assert.Equal(new Vector2(400, 600), points[0]);
		Screen.width = 1000;
		Engine.Frame();
		Manager.use.ScalePointsToScreen(points);
		Assert.Equal(new Vector2(500, 600), points[0]);
	}

	[Fact]
	public void MakeObstaclesRepeatsTheLayoutOfAFixedSeed()
	{
		// Two loads with the fixed seed must list the same obstacles after three frames, and
		// another MakeObstacles(3) call must change the listing.
		Game.Load();
		Game.Wait(0.05f);
		string layout = Game.Listing();
		Game.Load();
		Game.Wait(0.05f);
		Assert.Equal(layout, Game.Listing());
		Manager.use.MakeObstacles(3);
		Game.Wait(0.05f);
		Assert.NotEqual(layout, Game.Listing());
	}

	[Fact]
	public void SupertanksComeOnlyInTheHarderTiers()
	{
		Game.Play();
		// For tiers 2 and 45, 30 tanks are spawned far ahead and removed after one frame each,
		// counting the ones named SuperEnemy, which must have speed 32; tier 2 must give none and
		// tier 45 at least one.
		foreach (int tier in new[] { 2, 45 })
		{
			Manager.enemyCount = tier;
			int super = 0;
			for (int i = 0; i < 30; i++)
			{
				var tank = (GameObject)Object.Instantiate(Manager.use.enemyTank, new Vector3(0, 2, 300), Quaternion.identity);
				Engine.Frame();
				var control = (EnemyTankControl)tank.GetComponent(typeof(EnemyTankControl));
				if (tank.name == "SuperEnemy") { super++; Assert.Equal(32, control.moveSpeed); }
				control.StartCoroutine(control.DestroySelf(true));
			}
			Assert.True(tier < 6 ? super == 0 : super > 0);
		}
	}

	[Fact]
	public void FarEnemyCallsFasterReinforcementsAfterTenSeconds()
	{
		Game.Play();
		// An enemy 600 units away for 11 seconds must bring exactly one more enemy and an
		// enemySpeedMod of 1.
		Game.Place(Game.Enemy.transform, new Vector3(0, 0, 600));
		int enemies = Manager.currentNumberOfEnemies;
		Game.Wait(11);
		Assert.Equal(enemies + 1, Manager.currentNumberOfEnemies);
		Assert.Equal(1, Manager.enemySpeedMod);
	}

	[Fact]
	public void EnemyTurnsAwayFromAnObstacleAhead()
	{
		Game.Play();
		Transform enemy = Game.Enemy.transform;
		// The enemy faces +z with an obstacle 15 ahead; after 1.5 s its heading must lie between
		// 60 and 300 degrees, well turned from straight ahead.
		enemy.position = new Vector3(100, 2, 0);
		enemy.eulerAngles = Vector3.zero;
		Object.Instantiate(Manager.use.obstacle, new Vector3(100, 0, 15), Quaternion.identity);
		Game.Wait(1.5f);
		float heading = enemy.eulerAngles.y;
		Assert.True(heading > 60 && heading < 300);
	}

	[Fact]
	public void FieldWrapMovesThePlayerAndEveryObjectBack()
	{
		Game.Play();
		// Driving along +x from x 245 for half a second must bring the player back between -250
		// and -240, and the enemy must shift by exactly -500 on x, to three decimal places.
		Game.Player.position = new Vector3(245, 2.3f, 0);
		Game.Player.eulerAngles = new Vector3(0, 90, 0);
		float enemyX = Game.Enemy.transform.position.x;
		Game.Touch(Game.StickUp);
		Game.Wait(0.5f);
		Game.Touch();
		Assert.InRange(Game.Player.position.x, -250, -240);
		Assert.Equal(enemyX - 500, Game.Enemy.transform.position.x, 3);
	}

	[Fact]
	public void CheckEnemiesTellsRearHidesSideOnScreenAndAllOutOfRange()
	{
		Game.Play();
		// An enemy 100 behind gives the rear alert. Straight ahead at 100 it is on screen, so the
		// side alert is hidden while the range alert stays; at 600 the range alert goes too.
		Game.Place(Game.Enemy.transform, new Vector3(10, 0, -100));
		Manager.use.CheckEnemies();
		Assert.Contains("\"enemy to rear\"", Game.Line("Chars3"));
		Game.Place(Game.Enemy.transform, new Vector3(0, 0, 100));
		Manager.use.CheckEnemies();
		Assert.Null(Game.Line("Chars3"));
		Assert.NotNull(Game.Line("Chars1"));
		Game.Place(Game.Enemy.transform, new Vector3(0, 0, 600));
		Manager.use.CheckEnemies();
		Assert.Null(Game.Line("Chars1"));
	}

	[Fact]
	public void RadarLightsABlipOnlyWhenTheSweepPassesItsBearingAndItHasFaded()
	{
		Game.Play();
		var radar = (PlayerRadar)Object.FindObjectOfType(typeof(PlayerRadar));
		// The radar's scheduled and per-frame checks are stopped so only explicit RadarCheck calls
		// act, and 200 calls let any earlier blip fade first. Angles are set as 360 minus the
		// sweep angle.
		radar.CancelInvoke("RadarCheck");
		radar.enabled = false;
		Game.Place(Game.Enemy.transform, new Vector3(100, 0, 0));
		for (int i = 0; i < 200; i++) radar.RadarCheck();
		radar.myTransform.eulerAngles = new Vector3(0, 0, 360 - 200);
		// With the enemy to the right, sweep 200 leaves the blip at 0.00, sweep 100 lights it to
		// 0.30, and one more check at that angle fades it to 0.29 instead of lighting it again.
		radar.RadarCheck();
		Assert.Contains("points RadarDots 0.00", Game.Listing());
		radar.myTransform.eulerAngles = new Vector3(0, 0, 360 - 100);
		radar.RadarCheck();
		Assert.Contains("points RadarDots 0.30", Game.Listing());
		radar.RadarCheck();
		Assert.Contains("points RadarDots 0.29", Game.Listing());
		Game.Place(Game.Enemy.transform, new Vector3(0, 0, 100));
		for (int i = 0; i < 200; i++) radar.RadarCheck();
		radar.myTransform.eulerAngles = new Vector3(0, 0, 360 - 20);
		radar.RadarCheck();
		Assert.Contains("points RadarDots 0.30", Game.Listing());
	}

	[Fact]
	public void ShellsFromEnemiesScoreNothingAndShellsHittingObstaclesJustGo()
	{
		Game.Play();
		Transform enemy = Game.Enemy.transform;
		Game.Place(enemy, new Vector3(0, 0, 40));
		// A player shell spawned 10 ahead but marked as fired by Enemy must still destroy the
		// enemy yet score nothing. Then a real shot at an obstacle 40 ahead must leave no shell
		// and still score 0.
		var shell = (GameObject)Object.Instantiate(((PlayerMove)Manager.use.playerTank.GetComponent(typeof(PlayerMove))).shell, new Vector3(0, 3.3f, 10), Quaternion.identity);
		((ShellControl)shell.GetComponent(typeof(ShellControl))).firedBy = "Enemy";
		Game.Wait(0.5f);
		Assert.False(enemy);
		Assert.Equal(0, UI.use.score);
		Object.Instantiate(Manager.use.obstacle, new Vector3(0, 0, 40), Quaternion.identity);
		Game.Press("Fire");
		Game.Wait(0.5f);
		Assert.Null(GameObject.Find("Shell(Clone)"));
		Assert.Equal(0, UI.use.score);
	}
}
