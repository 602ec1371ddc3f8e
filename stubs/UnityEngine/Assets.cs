// Plain stand-in for the Unity engine: audio, renderers, materials and text assets. Nothing is
// drawn and no sound is played (a source only notes that it was started); only the members that
// are called.
namespace UnityEngine
{
	public class AudioClip : Object
	{
		public float length;
		public AudioClip(float length) { this.length = length; }
	}

	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public float pitch = 1, volume = 1, minDistance = 1, maxDistance = 500;
		public bool loop;
		public bool isPlaying { get; private set; }
		public void Play() { isPlaying = true; }
		public void Stop() { isPlaying = false; }
		public static void PlayClipAtPoint(AudioClip clip, Vector3 position, float volume) { }
	}

	public class Material : Object
	{
		public Color color = Color.white;
		public Material() { }
		public Material(Material source) { color = source.color; }
		public void SetColor(string propertyName, Color color) { this.color = color; }
	}

	public class Renderer : Component
	{
		public bool enabled = true;
		Material sharedMaterial;
		bool ownMaterial;
		// As in Unity, reading material gives this renderer its own copy first.
		public Material material
		{
			get
			{
				if (!ownMaterial && sharedMaterial != null) { sharedMaterial = new Material(sharedMaterial); ownMaterial = true; }
				return sharedMaterial;
			}
			set { sharedMaterial = value; ownMaterial = true; }
		}
	}

	public class ParticleRenderer : Renderer
	{
		public float maxParticleSize = 0.25f;
	}

	public class TextAsset : Object
	{
		public byte[] bytes;
		public TextAsset(byte[] bytes) { this.bytes = bytes; }
	}
}
