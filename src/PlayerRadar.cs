/*
 * Draws a rotating radar sweep and one dot per enemy slot at the top centre of the screen. Update
 * spins the sweep, LateUpdate draws line and dots, and RadarCheck, repeated every radarInterval,
 * fades all dots, places each enemy within view distance in the player's local frame, and relights
 * a dot with a ping just after the sweep passes it. Dot arrays share indices with
 * Manager.use.enemies and are sized by enemyLimit.
 */
using UnityEngine;
using System;

[Serializable]
public class PlayerRadar : MonoBehaviour
{
    public float radarSpeed = 225.0f;
    public float radarSize = 0.1f;
    public float radarInterval = 0.05f;
    public float dotFadeRate = 0.98f;
    public float refreshThreshold = 0.25f;
    Vectrosity.VectorLine line;
    private Vectrosity.VectorPoints dots;
    public Transform myTransform;
    private AudioSource myAudio;
    private Camera myCam;
    private Transform tank;
    private Vector2[] radarDotPoints;
    private Color[] radarDotColors;
    [HideInInspector]
    public Vector2 radarPosition;
    private float sqrViewDistance;
    private Vector2[] radarLinePoints;

    public virtual void Awake()
    {
        // Centred horizontally, with the centre radarSize + 0.015 screen heights below the top: a
        // 1000-pixel screen with radarSize 0.1 gives y = 885.
        radarPosition = new Vector2(Screen.width / 2, Screen.height - Screen.height * (radarSize + 0.015f));
    }

    public virtual void Start()
    {
        myAudio = audio;
        myCam = camera;
        // Squared so range tests use sqrMagnitude without a square root.
        sqrViewDistance = Manager.use.playerViewDistance * Manager.use.playerViewDistance;
        radarLinePoints = new Vector2[2];
        SetLine();
        line = Vectrosity.VectorLine.MakeLine("RadarLine", radarLinePoints, Manager.use.uiColor);
        line.depth = Manager.use.uiDepth;
        radarDotPoints = new Vector2[Manager.use.enemyLimit];
        radarDotColors = new Color[Manager.use.enemyLimit];
        dots = new Vectrosity.VectorPoints("RadarDots", radarDotPoints, radarDotColors, Manager.use.dotMaterial, Manager.use.lineWidth * 2);

        dots.depth = Manager.use.uiDepth;
        InvokeRepeating("RadarCheck", 0.01f, radarInterval);
    }

    public virtual void SetLine()
    {
        radarPosition = new Vector2(Screen.width / 2, Screen.height - Screen.height * (radarSize + 0.015f));
        radarLinePoints[0] = Vector2.zero;
        // The sweep runs radarSize screen heights up from the local origin, and the transform sits
        // at the radar centre, so the line pivots there.
        radarLinePoints[1] = new Vector2(0, Screen.height * radarSize);
        myTransform.position = radarPosition;
    }

    public virtual void Update()
    {
        myTransform.Rotate(-Vector3.forward * radarSpeed * Time.deltaTime);
    }

    public virtual void LateUpdate()
    {
        line.Draw(myTransform);
        dots.Draw();
    }

    public virtual void RadarCheck()
    {
        for (var i = 0; i < radarDotColors.Length; i++)
        {
            // Each tick multiplies the colour by dotFadeRate; with a white uiColor, 0.98 per 0.05
            // s falls below a 0.25 threshold after 69 ticks, about 3.45 s.
            radarDotColors[i] = radarDotColors[i] * dotFadeRate;
        }
        // Without a player, dots only fade.
        if (Manager.playerTransform == null) dots.SetColors(radarDotColors); else
        {
            for (var e = 0; e < Manager.use.enemies.Count; e++)
            {
                if (Manager.use.enemies[e] == null)
                {
                    continue;
                }
                Vector3 tpos;
                float angle, rangle;
                if ((Manager.use.enemies[e].position - Manager.playerTransform.position).sqrMagnitude < sqrViewDistance)
                {
                    tpos = Manager.playerTransform.InverseTransformPoint(Manager.use.enemies[e].position);
                    angle = Vector3.Angle(Manager.use.enemies[e].position - Manager.playerTransform.position, Manager.playerTransform.forward);
                    // Vector3.Angle gives 0–180; enemies to the left map to 180–360, giving a full
                    // clockwise bearing.
                    if (!(tpos.x >= 0)) angle = 360 - angle;
                    // The sweep turns negatively about z, so 360 minus its z angle is its
                    // clockwise bearing.
                    rangle = 360 - myTransform.eulerAngles.z;
                    if (rangle <= 45)
                    {
                        rangle += 360;
                        if (angle <= 45) angle += 360;
                    }
                    // A dot lights when its bearing is in the 45° wedge behind the sweep and has
                    // faded enough. Near 0 both bearings shift by 360: a sweep at 20 becomes 380,
                    // so an enemy at 10 (now 370) or 350 is still inside.
                    if (angle <= rangle && angle > rangle - 45 && radarDotColors[e].grayscale < refreshThreshold)
                    {
                        radarDotColors[e] = Manager.use.uiColor;
                        myAudio.Play();
                    }
                    // Local x and z are divided by the view distance and scaled to the radar
                    // radius in pixels; out-of-range enemies keep their last position while they
                    // fade.
                    radarDotPoints[e] = new Vector2(tpos.x / Manager.use.playerViewDistance * (Screen.height * radarSize), tpos.z / Manager.use.playerViewDistance * (Screen.height * radarSize)) + radarPosition;
                }
            }
            dots.SetColors(radarDotColors);
        }
    }
}
