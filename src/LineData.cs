/// <summary>
/// Decodes line-drawing shapes stored as byte TextAssets into point arrays once, in Awake, and
/// publishes the instance through the static use field so other code can read the points from one
/// place. Single assets go through Vectrosity's BytesToVector3Array, or BytesToVector2Array for the
/// mountains and life shapes, while obstacle and tank-part assets are decoded by index into jagged
/// arrays. The part offsets and the two reticle outlines are written as literal coordinates. Before
/// Awake runs, the point fields hold only what the constructor or the inspector left there.
/// </summary>
[System.Serializable]
public class LineData : UnityEngine.MonoBehaviour
{
	/// <summary>
	/// Assigned in Awake; if several instances exist, the one that wakes last is the one held here.
	/// </summary>
	[System.NonSerializedAttribute]
	public static LineData use;
	public UnityEngine.TextAsset tank;
	public UnityEngine.TextAsset tankRadar;
	public UnityEngine.TextAsset supertank;
	public UnityEngine.TextAsset shell;
	public UnityEngine.TextAsset saucer;
	/// <summary>
	/// Needs at least four entries, since Awake reads indices 0 to 3; any extra entries are never
	/// read.
	/// </summary>
	public UnityEngine.TextAsset[] obstacles;
	/// <summary>
	/// Needs at least seven entries, since Awake reads indices 0 to 6.
	/// </summary>
	public UnityEngine.TextAsset[] tankParts;
	public UnityEngine.TextAsset title;
	public UnityEngine.TextAsset mountains;
	public UnityEngine.TextAsset life;
	public UnityEngine.Vector3[][] shapePoints;
	public UnityEngine.Vector3[] radarPoints;
	public UnityEngine.Vector3[] tankPoints;
	public UnityEngine.Vector3[] supertankPoints;
	public UnityEngine.Vector3[] saucerPoints;
	public UnityEngine.Vector2[] mountainPoints;
	public UnityEngine.Vector3[][] partPoints;
	public UnityEngine.Vector3[] shellPoints;
	public UnityEngine.Vector3[] titlePoints;
	public UnityEngine.Vector2[] lifePoints;
	public UnityEngine.Vector2[] reticleNormalPoints;
	public UnityEngine.Vector2[] reticleActivePoints;
	public UnityEngine.Vector3[] partLocations;
	/// <summary>
	/// Filled in Awake with four values, the same count as the obstacle shapes.
	/// </summary>
	public float[] shapeSizeY;
	public LineData()
	{
		shapePoints = MultiDim.JaggedVector3(0);
		partPoints = MultiDim.JaggedVector3(0);
	}

	public virtual void Awake()
	{
		use = this;
		// Every single TextAsset field must be assigned in the inspector, because each one's bytes
		// are read here.
		radarPoints = Vectrosity.VectorLine.BytesToVector3Array(tankRadar.bytes);
		tankPoints = Vectrosity.VectorLine.BytesToVector3Array(tank.bytes);
		supertankPoints = Vectrosity.VectorLine.BytesToVector3Array(supertank.bytes);
		shellPoints = Vectrosity.VectorLine.BytesToVector3Array(shell.bytes);
		saucerPoints = Vectrosity.VectorLine.BytesToVector3Array(saucer.bytes);
		titlePoints = Vectrosity.VectorLine.BytesToVector3Array(title.bytes);
		mountainPoints = Vectrosity.VectorLine.BytesToVector2Array(mountains.bytes);
		lifePoints = Vectrosity.VectorLine.BytesToVector2Array(life.bytes);
		shapeSizeY = new float[]{
			1f,
			0.5f,
			1f,
			1f
		};
		// The loop bound comes from this fixed size of 4, not from obstacles.Length, so a shorter
		// obstacles array throws IndexOutOfRangeException.
		shapePoints = MultiDim.JaggedVector3(4);
		var i = 0;
		while (i < shapePoints.Length)
		{
			shapePoints[i] = Vectrosity.VectorLine.BytesToVector3Array(obstacles[i].bytes);
			i++;
		}
		partLocations = new UnityEngine.Vector3[]{
			new UnityEngine.Vector3(-0.02f, 3.17f, -1.52f),
			new UnityEngine.Vector3(0, 1.91f, -0.12f),
			new UnityEngine.Vector3(0, 1.8f, -2.29f),
			new UnityEngine.Vector3(-0.6f, -0.36f, 0.13f),
			new UnityEngine.Vector3(0.84f, -0.75f, 3),
			new UnityEngine.Vector3(-1.3f, -0.79f, -2.35f),
			new UnityEngine.Vector3(1.12f, 0, -1.89f)
		};
		// The fixed size of 7 matches the seven partLocations entries and bounds the loop over
		// tankParts.
		partPoints = MultiDim.JaggedVector3(7);
		i = 0;
		while (i < partPoints.Length)
		{
			partPoints[i] = Vectrosity.VectorLine.BytesToVector3Array(tankParts[i].bytes);
			i++;
		}
		reticleNormalPoints = new UnityEngine.Vector2[]{
			new UnityEngine.Vector2(25.8f, 17.8f),
			new UnityEngine.Vector2(38f, 17.8f),
			new UnityEngine.Vector2(25.8f, 17.8f),
			new UnityEngine.Vector2(25.8f, 20.5f),
			new UnityEngine.Vector2(38f, 17.8f),
			new UnityEngine.Vector2(38f, 20.5f),
			new UnityEngine.Vector2(32f, 11.8f),
			new UnityEngine.Vector2(32f, 17.8f),
			new UnityEngine.Vector2(25.8f, 30.2f),
			new UnityEngine.Vector2(38f, 30.2f),
			new UnityEngine.Vector2(25.8f, 27.6f),
			new UnityEngine.Vector2(25.8f, 30.2f),
			new UnityEngine.Vector2(38f, 27.6f),
			new UnityEngine.Vector2(38f, 30.2f),
			new UnityEngine.Vector2(32f, 30.2f),
			new UnityEngine.Vector2(32f, 36.2f)
		};
		// The active outline keeps the normal one's first 16 entries except four, at indices 3, 5,
		// 10 and 12. For example, index 3 moves from (25.8, 20.5) to (28.3, 22.8). Four more
		// points at x = 32 are appended, giving 20 entries.
		reticleActivePoints = new UnityEngine.Vector2[]{
			new UnityEngine.Vector2(25.8f, 17.8f),
			new UnityEngine.Vector2(38f, 17.8f),
			new UnityEngine.Vector2(25.8f, 17.8f),
			new UnityEngine.Vector2(28.3f, 22.8f),
			new UnityEngine.Vector2(38f, 17.8f),
			new UnityEngine.Vector2(35.5f, 22.8f),
			new UnityEngine.Vector2(32f, 11.8f),
			new UnityEngine.Vector2(32f, 17.8f),
			new UnityEngine.Vector2(25.8f, 30.2f),
			new UnityEngine.Vector2(38f, 30.2f),
			new UnityEngine.Vector2(28.3f, 25.2f),
			new UnityEngine.Vector2(25.8f, 30.2f),
			new UnityEngine.Vector2(35.5f, 25.2f),
			new UnityEngine.Vector2(38f, 30.2f),
			new UnityEngine.Vector2(32f, 30.2f),
			new UnityEngine.Vector2(32f, 36.2f),
			new UnityEngine.Vector2(32f, 17.8f),
			new UnityEngine.Vector2(32f, 20.8f),
			new UnityEngine.Vector2(32f, 30.2f),
			new UnityEngine.Vector2(32f, 27.2f)
		};
	}
}
