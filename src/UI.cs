using UnityEngine;
using System.Collections;
using Vectrosity;
using System;

/// <summary>
/// Unity builds the lines in StartUp, not Awake, so StartUp must run once before any other method
/// here is called.
/// </summary>
[Serializable]
public class UI : MonoBehaviour
{
	public Camera		demoCam;

	[HideInInspector]
	public int		score;
	[HideInInspector]
	public int		highscore;
	
	private VectorLine	uiLine;
	private VectorLine[]	charLines;
	private VectorLine	livesLine;
	private Vector2[]	uiPoints;
	private Vector2[]	lifePoints;
	private Renderer	lineRenderer1;
	private Renderer	lineRenderer2;
	private Renderer	lineRenderer3;
	private Camera		myCam;
	private string		scoreString = "score    ";
	private string		scoreString2 = "high score    ";
	private string[]	currentStrings;
	private int		radarCircleResolution = 40;
	
	[NonSerialized]
	public static VectorLine targetReticleNormal;
	[NonSerialized]
	public static VectorLine targetReticleActive;

	/// <summary>
	/// Static access point. Each Awake overwrites it, so the last UI instance to wake is the one
	/// used.
	/// </summary>
	[NonSerialized]
	public static UI use;
	
	public virtual void Awake ()
	{
		use = this;
	}

	public virtual void StartUp ()
	{
		highscore = PlayerPrefs.GetInt ("HighScore", 0);	// Load the high score (as saved when beaten and in OnApplicationQuit)
		myCam = camera;							// Store this camera, as used for determining where to draw the lines
		// Layout for 60 points: rectangles at 0–7 and 8–15, radar gap segments at 16–19, circle
		// from 20. The circle uses 40 points because a discrete line needs two points per segment,
		// giving 20 segments.
		uiPoints = new Vector2[20 + radarCircleResolution];						// Two rectangles of 8 points each, 4 points for the radar gap, then the radar circle
		charLines = new VectorLine[5];							// Three info text lines, plus the score and highscore lines
		currentStrings = new string[5];							// Store the currently displayed strings, to be able to re-draw text if screen resized
		// This must come before the MakeLine calls below, because they take their colour, width
		// and depth from it.
		VectorLine.SetLineParameters (Manager.use.uiColor, Manager.use.lineMaterial, Manager.use.lineWidth, Manager.use.capLength, Manager.use.uiDepth, LineType.Discrete, Joins.None);
		uiLine = VectorLine.MakeLine ("UI", uiPoints);					// All the rectangles and the radar circle are drawn with one line
		charLines[0] = VectorLine.MakeLine ("Chars1", new Vector2[2]);			// Three lines to make up the info text
		lineRenderer1 = charLines[0].vectorObject.renderer;
		charLines[1] = VectorLine.MakeLine ("Chars2", new Vector2[2]);
		lineRenderer2 = charLines[1].vectorObject.renderer;
		charLines[2] = VectorLine.MakeLine ("Chars3", new Vector2[2]);
		lineRenderer3 = charLines[2].vectorObject.renderer;
		// SetLives never gets more lives than extraLifeLimit, because AddToScore caps lives there.
		// One more life would write past this array.
		lifePoints = new Vector2[(LineData.use.lifePoints.Length) * Manager.use.extraLifeLimit];	// This is for the lives made up of large capital letter A's
		livesLine = VectorLine.MakeLine ("Lives", lifePoints);				// Create the line for the lives display
		charLines[3] = VectorLine.MakeLine ("Score", new Vector2[2]);			// Line for the score display
		charLines[4] = VectorLine.MakeLine ("Highscore", new Vector2[2]);		// Line for the highscore display
		SetLines ();									// Draw the border rectangles and the radar circle

		StartCoroutine (FlashLines ());
		StartCoroutine (FlashLine2());
		ShowLine (0, false);
		ShowLine (2, false);
		
		VectorLine.SetLineParameters (Manager.use.normalColor, Manager.use.lineMaterial, Manager.use.lineWidth, Manager.use.capLength, 0, 
				LineType.Discrete, Joins.None);
		// This shifts the LineData arrays themselves, so running StartUp again would shift them a
		// second time.
		Vector2[] normalPoints = LineData.use.reticleNormalPoints;					// Shift the reticle points down
		for (int i = 0; i < normalPoints.Length; i++)
			normalPoints[i].y -= 3.8f;
		Vector2[] activePoints = LineData.use.reticleActivePoints;
		for (int i = 0; i < activePoints.Length; i++)
			activePoints[i].y -= 3.8f;	

		Color[] colors = new Color[10];									// Color the reticle vector
		for (int i = 0; i < colors.Length; i++)
			colors[i] = Manager.use.normalColor;
		// A discrete line takes one colour per segment. Setting indices 8 and 9 means the active
		// reticle needs at least 10 segments.
		colors[8] = colors[9] = Manager.use.normalColor * 0.7f;
		targetReticleNormal = VectorLine.MakeLine ("ReticleNormal", LineData.use.reticleNormalPoints, Manager.use.normalColor * 0.75f);	// Create the reticle line
		targetReticleActive = VectorLine.MakeLine ("ReticleActive", LineData.use.reticleActivePoints, colors);				// Create the active reticle line
		SetReticleLines ();										// Draw the lines for the first time
		targetReticleNormal.vectorObject.renderer.enabled = false;
		targetReticleActive.vectorObject.renderer.enabled = false;
		SetLines ();
	}

	public virtual void SetLines ()
	{
		int height = Screen.height;
		int width = Screen.width;
		Vector3 camPosition = demoCam.transform.position;				// Store these, because we will need to move the demoCam about a bit
		Quaternion camRotation = demoCam.transform.rotation;
		// At the origin with no rotation, ScreenToWorldPoint gives a direction from the origin.
		// That direction is scaled below into the radar radius.
		demoCam.transform.position = Vector3.zero;						// Move it, so that ViewportToWorldPoint returns what we want
		demoCam.transform.rotation = Quaternion.identity;
		
		PlayerRadar pRadar = (PlayerRadar) GetComponent (typeof (PlayerRadar));			// Get the player's radar
		uiPoints[16] = uiPoints[18] = pRadar.radarPosition;						// First two points of the circle, then 2 more to make a right angle for the rectangle
		Vector3 position = demoCam.ScreenToWorldPoint (new Vector3 (0, height / 2, Manager.use.playerViewDistance)).normalized * (height * pRadar.radarSize);
		// The view depth becomes the 2D y value, so the radius points lie along the screen axes.
		position.y = position.z;
		uiPoints[17] = pRadar.radarPosition + (Vector2) position;					// Move to a position just off the center, ie the radius of the circle.
		position.x = -position.x;
		uiPoints[19] = pRadar.radarPosition + (Vector2) position;					// Then again off the center, but on the other side we want to start the gap

		uiLine.MakeRect (new Vector2 (height * 0.02f, height - height * 0.02f), new Vector2 (height * 0.5f, height - height * 0.18f), 0);	// Scaling is height because width is larger	
		uiLine.MakeRect (new Vector2 (width - height * 0.02f, height - height * 0.02f), new Vector2 (width - height * 0.5f, height - height * 0.18f), 8);
		// Make a circle roughly the same size as the area taken up by the left radar
		uiLine.MakeCircle (pRadar.radarPosition, Vector3.Distance (uiPoints[16], uiPoints[17]), radarCircleResolution / 2, 20);	
		uiLine.Draw ();
		charLines[0].Draw ();
		charLines[1].Draw ();
		charLines[2].Draw ();
		// The camera transform is restored only after every world-point lookup above has run.
		demoCam.transform.position = camPosition;
		demoCam.transform.rotation = camRotation;
	}
	
	/// <summary>
	/// Shows the lives line.
	/// </summary>
	/// <param name='numberOfLives'>The number of lives to display</param>
	public virtual void SetLives (int numberOfLives)
	{
		int counter = 0;
		// With a screen height of 600, each A is 15 px high and they sit 42 px apart.
		Vector2 pos = new Vector2 (Screen.width - Screen.height * 0.485f, Screen.height - Screen.height * 0.065f);
		Vector2 size = new Vector2 (Screen.height * 0.025f, Screen.height * 0.025f);
		for (int j = 0; j < numberOfLives; j++) {					// Loop for each life
			for (int i = 0; i < LineData.use.lifePoints.Length; i++) {		// Loop for the points of each life's 'A'
				lifePoints[counter] = LineData.use.lifePoints[i];		// Copy point from the original array
				lifePoints[counter] = Vector2.Scale (lifePoints[counter], size);// Size the point
				lifePoints[counter++] += new Vector2 (pos.x + Screen.height * 0.07f * j, pos.y);// Shift so that the A is in the position in the loop
			}
		}
		// Unused slots are set to zero, which makes zero-length segments, so lost lives do not
		// show.
		for (int j = counter; j < lifePoints.Length; j++)				// Loop for the remaining unused points of the array
			lifePoints[j] = new Vector2 (0, 0);					// Clear all the remaining points so the lives not in use are not drawn on the screen
		livesLine.Draw ();								// Draw the line
	}
	public virtual void SetText (int lineNumber, string text)
	{
		currentStrings[lineNumber] = text;						// Store the text, as it might need to be re-drawn later
		// With a screen height of 600, the text lines sit at y 570, 546 and 522, and the text is
		// 9.6 px high.
		charLines[lineNumber].MakeText (text, new Vector2 (Screen.height * 0.05f, Screen.height - Screen.height * (0.05f + 0.04f * 
				lineNumber)), 	// Draw text lines where they should be
				Screen.height * 0.016f);				// Set height of text
		charLines[lineNumber].Draw ();
	}

	public virtual void SetAllText ()
	{
		for (int i = 0 ; i < 3 ; i++)							// Loop through info lines, if any have been drawn, re-draw them
			if (currentStrings[i] != null)
				SetText (i, currentStrings[i]);
		charLines[3].MakeText (currentStrings[3], new Vector2 (Screen.width - Screen.height * 0.485f, Screen.height - Screen.height * 0.08f),
				Screen.height * 0.034f);				// Draw Score
		charLines[4].MakeText (currentStrings[4], new Vector2 (Screen.width - Screen.height * 0.485f, Screen.height - Screen.height * 0.141f),
				Screen.height * 0.017f);				// Draw Highscore
		charLines[3].Draw ();
		charLines[4].Draw ();
		SetLives (Manager.lives);
	}
	
	public virtual void ShowLine (int lineNumber, bool active)
	{
		// Moving the line off screen hides it even while FlashLines or FlashLine2 toggles its
		// renderer.
		float y = (active) ? 0 : 10000f;
		Vector3 v = charLines[lineNumber].vectorObject.transform.position;
		v.y = y;
		charLines[lineNumber].vectorObject.transform.position = v;
	}

	/// <summary>
	/// Flashes the first and third text lines.
	/// </summary>
	/// <returns>WaitForSeconds</returns>
	public virtual IEnumerator FlashLines ()						// Make 1st and 3rd lines flash
	{
		// Off for 0.1 s, then on for 0.15 s, which makes 4 flashes per second.
		while (true) {
			lineRenderer1.enabled = false; lineRenderer3.enabled = false;
			yield return new WaitForSeconds (0.1f);
			lineRenderer1.enabled = true; lineRenderer3.enabled = true;
			yield return new WaitForSeconds (0.15f);
		}
	}
	public virtual IEnumerator FlashLine2 ()						// Make 2nd line flash
	{
		// Off for 0.15 s, then on for 0.35 s, which makes one flash every half second.
		while (true) {
			lineRenderer2.enabled = false;
			yield return new WaitForSeconds (0.15f);
			lineRenderer2.enabled = true;
			yield return new WaitForSeconds (0.35f);
		}
	}

	/// <summary>
	/// Adds to score.
	/// </summary>
	/// <param name='points'>Adds the number of points to the score</param>
	public virtual void AddToScore (int points)
	{
		score += points;								// Update score
		string scoreString = score.ToString ("0000");					// Convert score int to a string, with at least 4 digits
		// The text always has 13 characters. Score 1234 gives "score    1234", and 12345 gives
		// "score   12345".
		currentStrings[3] = this.scoreString.Substring (0, 13 - scoreString.Length) + scoreString;
										// Concatenate the two strings, so score will display a set number of characters
		charLines[3].MakeText (currentStrings[3], new Vector2 (Screen.width - Screen.height * 0.485f, Screen.height - Screen.height * 0.08f),
				Screen.height * 0.034f);				// Update text line with new score
		// Only one threshold can be crossed per call. The counter moves on even when lives are
		// already at the limit, so the same threshold does not trigger again.
		if (score >= Manager.bonusLifeScores[Manager.bonusCounter]) {		// Increment lives when score exceeds the conditions imposed
			if (Manager.lives < Manager.use.extraLifeLimit)
				Manager.lives++;
			Manager.bonusCounter++;		// Bonus counter increments to next bonus score
			SetLives (Manager.lives);	// Re-draw the lives now we have a new life
		}
		if (score > 9999999)		
			score = 0;			// If the score overflows, reset it back to 0.  Well played, sir
		if (score > highscore) {			// Write a high score line if it's beat
			highscore = score;
			PlayerPrefs.SetInt ("HighScore", highscore);	// Store it at once, so a level reload reads it
			// SendMessage requires a receiver by default, so some component on this object must
			// have setRanking.
			gameObject.SendMessage ("setRanking", highscore);
			PrintHighScore ();
		}
		charLines[3].Draw ();
	}
	
	public virtual void PrintHighScore ()
	{
		string hs = highscore.ToString ("0000");					// Convert highscore int to a string, with leading zeros
		// The text always has 18 characters. A high score of 1234 keeps all 14 characters of "high
		// score    ".
		currentStrings[4] = scoreString2.Substring (0, 18 - hs.Length) + hs; 
			// Concatenate the two strings, so score will display a set number of characters
		charLines[4].MakeText (currentStrings[4], 
			new Vector2 (Screen.width - Screen.height * 0.485f, 
			Screen.height - Screen.height * 0.141f), 
			Screen.height * 0.017f);	// Update text
		charLines[4].Draw ();
	}
	
	public virtual void SetReticleLines ()
	{
		// This scales the LineData arrays in place, so every call builds on the previous call.
		Manager.use.ScalePointsToScreen (LineData.use.reticleNormalPoints);				// Scale the points of the normal and active reticle using the exisitng function
		Manager.use.ScalePointsToScreen (LineData.use.reticleActivePoints);
		targetReticleNormal.Draw ();									// Draw lines
		targetReticleActive.Draw ();
	}

	/// <summary>
	/// Blinks the reticle until the player is hit.
	/// </summary>
	/// <returns>
	/// The reticle.
	/// </returns>
	public virtual IEnumerator BlinkReticle ()						// Coroutine to make reticle lines flash
	{
		while (true) {
			SetReticlePositions (10000);
			yield return new WaitForSeconds (0.15f);
			// The check comes after the hide step, so when the loop ends the reticles are left off
			// screen.
			if (Manager.playerHit)
				break;
			SetReticlePositions (0);
			yield return new WaitForSeconds (0.15f);
		}
	}

	public virtual void SetReticlePositions (float pos)
	{
		Vector3 v = targetReticleActive.vectorObject.transform.position;
		v.y = pos;
		targetReticleActive.vectorObject.transform.position = v;
		v = targetReticleNormal.vectorObject.transform.position;
		v.y = pos;
		targetReticleNormal.vectorObject.transform.position = v;
	}
	
	public virtual void OnApplicationQuit ()
	{
		// Saved under the same key that StartUp reads, so the high score carries over to the next
		// session.
		PlayerPrefs.SetInt ("HighScore", highscore);					// Store the high score for next time
	}
}
