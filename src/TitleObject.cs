using UnityEngine;
using Vectrosity;

public class TitleObject : MonoBehaviour 
{
	public float speed;						// The speed the title runs over
	VectorLine line;						// This model
	float timer;							// Faded count

	public TitleObject() 					// Constructor for class variables
	{
		speed = 10.0f;
	}
	
	public void Start ()
	{
		line = VectorLine.MakeLine("Title", LineData.use.titlePoints);		// Create a line using the model in LineData
	}
	
	public void Update ()
	{
		// The negative speed moves the title along its local -Z axis, 10 units a second by
		// default.
		transform.Translate(Vector3.forward * Time.deltaTime * -speed);		// Move the model forward
	}
	
	public void LateUpdate ()
	{
		line.Draw(transform);												// Draw the model according to its transformation
	}
	
	public void Activate(bool isActive)
	{
		// Enable or disable the object
		enabled = isActive;
		line.vectorObject.renderer.enabled = isActive;
		
		if (isActive)														// Start fading out the title display
		{
			// Resetting the timer makes every activation start the fade again from the normal
			// colour.
			timer = 0;														// Set the initial fade state
			line.SetColor(Manager.use.normalColor);							// Set the colour to normal
			InvokeRepeating("FadeOut", 6.0f, 0.2f);							// Run the fade function every 0.2 seconds after a delay of 6 seconds
		}
		else
			CancelInvoke("FadeOut");										// On deactivation, kill the fader in case it was running - although it stops enabled objects even if they have been disabled, it continues to run on an unenabled script, so this function ensures that eventuality doesn't come to pass
	}
	
	public void FadeOut()													// Coloured fading
	{
		// The timer rises by 0.015 every 0.2 s, so it reaches 1 after about 67 calls. That is
		// about 13.3 s, on top of the 6 s delay.
		timer += 0.015f;													// Increment the timer
		line.SetColor(MathS.ColorLerp(Manager.use.normalColor, Color.black, timer));	// Lerp the line towards colour black
	}
}
