/*
 * Each test drives one visible job of the game end to end through the Game helpers. Load or Play
 * first sets seed 7, an 800 by 600 screen and a fresh prefs file. Frames then advance with Wait
 * (60 frames a second), Touch, Tap and Press, and results are read back from the vector line
 * listing, the Manager and UI statics and the console. Tests share this static state, so they run
 * one at a time and each begins by loading the scene again.
 */
using UnityEngine;
using Xunit;

// One test a job of the game, through the host's scene and frames.
public class JobTests
{
	[Fact]
	public void TitleScreenShowsTextsMountainsObstaclesAndAFadingTitle()
	{
		Game.Load();
		Game.Wait(1);
		// After one second the title texts are drawn; Line finds a line by its name prefix, so
		// each assertion checks the quoted text in that line's listing entry.
		Assert.Contains("\"Tap to start\"", Game.Line("Chars2"));
		Assert.Contains("\"game over\"", Game.Line("GameOver"));
		Assert.Contains("\"high score    0000\"", Game.Line("Highscore"));
		Assert.Contains("218 set", Game.Line("Mountains"));
		Assert.Contains("object Obstacle", Game.Listing());
		// The GameOver entry is captured and compared half a second (30 frames) later, and any
		// change in it counts as the blink.
		string blink = Game.Line("GameOver");
		Game.Wait(0.5f);
		Assert.NotEqual(blink, Game.Line("GameOver"));
		// The demo camera's heading must already lie between 10 and 14 degrees one second after
		// load.
		Assert.InRange(GameObject.Find("DemoCam").transform.eulerAngles.y, 10, 14);
		Game.Wait(4);
		// At five seconds the title still carries the colour prefix 0.59, and by thirteen seconds
		// it must not, which is how the fade is checked.
		Assert.Contains("line Title color 0.59", Game.Line("Title"));
		Game.Wait(8);
		Assert.DoesNotContain("color 0.59", Game.Line("Title"));
	}

	[Fact]
	public void TapInsideTheWindowStartsAGameButNotOnTheBorder()
	{
		Game.Load();
		Game.Wait(1);
		// x 0 is the left edge of the 800 wide screen, so this tap must not start a game, while
		// the centre tap below must.
		Game.Tap(0, 300);
		Game.Wait(0.5f);
		Assert.False(Manager.gameRunning);
		Game.Tap(400, 300);
		Game.Wait(0.5f);
		Assert.True(Manager.gameRunning);
		// A new game starts at score 0 with 3 lives; Assert.True on the Transform relies on
		// Unity's bool conversion for a live object.
		Assert.Equal(0, UI.use.score);
		Assert.Equal(3, Manager.lives);
		Assert.True(Game.Player);
		Assert.Contains("\"score    0000\"", Game.Line("Score"));
	}

	[Fact]
	public void LeftStickDrivesAlongTheHeadingAndRightStickTurnsTheMountains()
	{
		Game.Play();
		// The same stick push is tried at headings 0 and 90, so motion is measured along forward
		// rather than a fixed axis, and one second must give more than 10 units.
		foreach (float heading in new[] { 0f, 90f })
		{
			Game.Player.position = new Vector3(0, 2.3f, 0);
			Game.Player.eulerAngles = new Vector3(0, heading, 0);
			Game.Touch(Game.StickUp);
			Game.Wait(1);
			Game.Touch();
			Assert.True(Vector3.Dot(Game.Player.position - new Vector3(0, 2.3f, 0), Game.Player.forward) > 10);
		}
		// A touch at (760, 100) is on the right of the screen; holding it half a second must turn
		// the heading past 90 and shift the mountain line left.
		Game.Touch(new Vector2(760, 100));
		float mountains = Manager.mountainLine.vectorObject.transform.position.x;
		Game.Wait(0.5f);
		Game.Touch();
		Assert.True(Game.Player.eulerAngles.y > 90);
		Assert.True(Manager.mountainLine.vectorObject.transform.position.x < mountains);
	}

	[Fact]
	public void DrivingIntoAnObstacleShowsMotionBlockedUntilLeavingIt()
	{
		Game.Play();
		// The obstacle at z 12 lies in the player's path, so the player must stop between z 5 and
		// 8 with the blocked message. Backing off for two seconds must then remove Chars2, because
		// Line returns null when no line has that name.
		Object.Instantiate(Manager.use.obstacle, new Vector3(0, 0, 12), Quaternion.identity);
		Game.Touch(Game.StickUp);
		Game.Wait(1);
		Assert.Contains("\"motion blocked by object\"", Game.Line("Chars2"));
		Assert.InRange(Game.Player.position.z, 5, 8);
		Game.Touch(Game.StickDown);
		Game.Wait(2);
		Game.Touch();
		Assert.Null(Game.Line("Chars2"));
	}

	[Fact]
	public void FireSendsAShellAheadBlinksTheReticleWhichTurnsActiveOnAnEnemy()
	{
		Game.Play();
		// With the enemy 60 units straight ahead, the active reticle must be listed and not be
		// off.
		Game.Place(Game.Enemy.transform, new Vector3(0, 0, 60));
		Game.Wait(0.3f);
		Assert.DoesNotContain(" off", Game.Line("ReticleActive"));
		// The enemy is moved 300 behind so the shell cannot hit it; right after the Fire frame
		// both reticle lines are gone from the listing.
		Game.Place(Game.Enemy.transform, new Vector3(0, 0, -300));
		Game.Press("Fire");
		Assert.Null(Game.Line("ReticleActive"));
		Assert.Null(Game.Line("ReticleNormal"));
		Game.Wait(0.2f);
		// After 0.2 s (12 frames) the shell must lie between z 25 and 40, and the normal reticle
		// must be back.
		Assert.InRange(GameObject.Find("Shell(Clone)").transform.position.z, 25, 40);
		Assert.Contains("line ReticleNormal color", Game.Line("ReticleNormal"));
		Game.Press("Fire");
		Game.Wait(0.1f);
		// A second press 0.1 s after the first must leave one shell; the o check skips destroyed
		// entries in objects. Three seconds later a third press must make the count 2.
		Assert.Single(Manager.use.objects.FindAll(o => o && o.name == "Shell(Clone)"));
		Game.Wait(3);
		Game.Press("Fire");
		Game.Wait(0.1f);
		Assert.Equal(2, Manager.use.objects.FindAll(o => o && o.name == "Shell(Clone)").Count);
	}

	[Fact]
	public void EnemiesSpawnAroundThePlayerAndWander()
	{
		Game.Load();
		Game.Wait(1);
		Game.Tap(400, 300);
		Game.Wait(0.6f);
		// Just after the start the first enemy must be 150 to 175 units from the player, and eight
		// seconds later more than 5 units from its spawn.
		Transform enemy = Manager.use.enemies[0];
		Vector3 start = enemy.position;
		Assert.InRange((start - Game.Player.position).magnitude, 150, 175);
		Game.Wait(8);
		Assert.True((enemy.position - start).magnitude > 5);
	}

	[Fact]
	public void HitEnemyExplodesIntoDebrisAndScoresByEnemiesAlive()
	{
		Game.Play();
		Game.Place(Game.Enemy.transform, new Vector3(0, 0, 40));
		// The hit must score 1000 times the enemy count read before the shot, so 2 enemies alive
		// would give 2000.
		int alive = Manager.currentNumberOfEnemies;
		Game.Press("Fire");
		Game.Wait(0.5f);
		Assert.Equal(1000 * alive, UI.use.score);
		Assert.True(GameObject.Find("audio").audio.isPlaying);
		// Seven TankPart objects must be listed after the hit, and none after five more seconds.
		Assert.Equal(7, System.Text.RegularExpressions.Regex.Matches(Game.Listing(), "object TankPart").Count);
		Game.Wait(5);
		Assert.DoesNotContain("TankPart", Game.Listing());
	}

	[Fact]
	public void SaucerAppearsWithinThirtySecondsAndFadesOutWhenHitFor5000()
	{
		Game.Play();
		GameObject saucer = null;
		// Frames are stepped one at a time for at most 1800 frames (30 s) until a Saucer exists,
		// and it must first appear 290 to 480 units away.
		for (int i = 0; i < 30 * 60 && saucer == null; i++) { Engine.Frame(); saucer = GameObject.Find("Saucer"); }
		Assert.InRange((saucer.transform.position - Game.Player.position).magnitude, 290, 480);
		((SaucerControl)saucer.GetComponent(typeof(SaucerControl))).enabled = false;
		// With its control disabled, the saucer is put 40 units ahead at height 0 so the shot
		// lands; the hit must add exactly 5000 and rename it Destroyed.
		Game.Place(saucer.transform, new Vector3(0, 0, 40), 0);
		int score = UI.use.score;
		Game.Press("Fire");
		Game.Wait(0.5f);
		Assert.Equal(score + 5000, UI.use.score);
		Assert.Equal("Destroyed", saucer.name);
		Game.Wait(1);
		// One second later its colour must begin with 0.0 to 0.4, and 1.5 s after that the object
		// must be destroyed.
		Assert.Matches("object SaucerBody line Saucer color 0.[0-4]", Game.Listing());
		Game.Wait(1.5f);
		Assert.False(saucer);
	}

	[Fact]
	public void EnemyShellCracksTheScreenTakesALifeAndPlacesThePlayerAgain()
	{
		Game.Play();
		Transform enemy = Game.Enemy.transform;
		// The enemy 30 ahead is turned to heading 180 to face the player and fires at once, which
		// must take the player from 3 lives to 2.
		Game.Place(enemy, new Vector3(0, 0, 30));
		enemy.eulerAngles = new Vector3(0, 180, 0);
		Game.Enemy.Fire();
		Game.Wait(0.5f);
		Assert.Equal(2, Manager.lives);
		Assert.Contains("4 set", Game.Line("Lives"));
		Assert.DoesNotContain(" 0 set", Game.Line("Crack"));
		// Four seconds later the firing enemy is gone, the hit state is cleared and the player
		// stands away from the origin where it was hit.
		Game.Wait(4);
		Assert.False(enemy);
		Assert.False(Manager.playerHit);
		Assert.NotEqual(new Vector3(0, 2.3f, 0), Game.Player.position);
		Assert.Contains("ReticleNormal", Game.Listing());
	}

	[Fact]
	public void NewHighScoreGoesToRankingIsKeptAfterTheGameAndReadAtStart()
	{
		Game.Play();
		// Log captures console output during the call, so the ranking is checked by its printed
		// text; 30000 also passes the 25000 bonus, giving 4 lives.
		string log = Game.Log(() => UI.use.AddToScore(30000));
		Assert.Contains("setRanking 30000", log);
		Assert.Contains("\"score   30000\"", Game.Line("Score"));
		Assert.Contains("\"high score   30000\"", Game.Line("Highscore"));
		Assert.Equal(4, Manager.lives);
		Manager.lives = 1;
		// With one life left, PlayerHit ends the game, and the title must come back still showing
		// the high score.
		Manager.use.StartCoroutine(Manager.use.PlayerHit(Game.Player.position));
		Game.Wait(5);
		Assert.Contains("\"Tap to start\"", Game.Line("Chars2"));
		Assert.Contains("\"high score   30000\"", Game.Line("Highscore"));
		Engine.Quit();
		// Load(false) keeps the same prefs path, so the title loaded again must read 30000 back.
		Game.Load(false);
		Game.Wait(0.1f);
		Assert.Contains("\"high score   30000\"", Game.Line("Highscore"));
	}

	[Fact]
	public void RadarSweepsAndLightsTheEnemyBlip()
	{
		Game.Play();
		// The enemy 100 units to the player's right should get a blip; up to 120 frames are
		// stepped until the dots listing shows 0.30, and the sweep line must have moved.
		Game.Place(Game.Enemy.transform, new Vector3(100, 0, 0));
		string sweep = Game.Line("RadarLine");
		bool lit = false;
		for (int i = 0; i < 120 && !lit; i++) { Engine.Frame(); lit = Game.Listing().Contains("points RadarDots 0.30"); }
		Assert.True(lit);
		Assert.NotEqual(sweep, Game.Line("RadarLine"));
		Game.Wait(0.5f);
		// Half a second later the blip value must begin with 0.2.
		Assert.Matches("points RadarDots 0.2", Game.Listing());
	}

	[Fact]
	public void AlertsTellEnemyInRangeAndItsSideWhenOffScreen()
	{
		Game.Play();
		// At 100 to the left and 10 ahead the enemy is in range but off screen, so Chars1 shows
		// the range and Chars3 the side, which then changes when the enemy moves to +100.
		Game.Place(Game.Enemy.transform, new Vector3(-100, 0, 10));
		Game.Wait(0.3f);
		Assert.Contains("\"enemy in range\"", Game.Line("Chars1"));
		Assert.Contains("\"enemy to left\"", Game.Line("Chars3"));
		Game.Place(Game.Enemy.transform, new Vector3(100, 0, 10));
		Game.Wait(0.3f);
		Assert.Contains("\"enemy to right\"", Game.Line("Chars3"));
	}

	[Fact]
	public void PStopsAndRestartsTime()
	{
		Game.Play();
		// The enemy is re-enabled so that its unchanged position proves time stopped; with
		// timeScale 0, one second of frames must leave Time.time still.
		Game.Enemy.enabled = true;
		Game.Press("P");
		Assert.Equal(0, Time.timeScale);
		Vector3 enemy = Game.Enemy.transform.position;
		float time = Time.time;
		Game.Wait(1);
		Assert.Equal(time, Time.time);
		Assert.Equal(enemy, Game.Enemy.transform.position);
		Game.Press("P");
		Assert.Equal(1, Time.timeScale);
	}

	[Fact]
	public void WidthOnlyResizeLaysOutTheHudAgain()
	{
		Game.Play();
		// At 800 wide the score sits at x 509. Widening to 1000 with the height unchanged must
		// move it to 709, shifted by the 200 added pixels, and put the radar at x 500.
		Assert.Contains("at (509.0, 552.0)", Game.Line("Score"));
		Screen.width = 1000;
		Engine.Frame();
		Assert.Contains("at (709.0, 552.0)", Game.Line("Score"));
		Assert.Contains("at (709.0, 561.0)", Game.Line("Lives"));
		Assert.Equal(500, ((PlayerRadar)Object.FindObjectOfType(typeof(PlayerRadar))).radarPosition.x);
	}

	[Fact]
	public void TitleScreenReloadsTheLevelOnceAGameWasPlayed()
	{
		Game.Play();
		// The Manager is kept so that losing the last life can be shown to reload the level: four
		// seconds later Manager.use is a new object with fattaUnaPartita false.
		Manager first = Manager.use;
		Manager.lives = 1;
		Manager.use.StartCoroutine(Manager.use.PlayerHit(Game.Player.position));
		Game.Wait(4);
		Assert.False(Manager.gameRunning);
		Assert.NotSame(first, Manager.use);
		Assert.False(Manager.use.fattaUnaPartita);
		Game.Wait(1);
		Assert.Contains("\"Tap to start\"", Game.Line("Chars2"));
	}
}
