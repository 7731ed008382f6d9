// Stand-in for the Unity engine: values, assets and the components src/ uses. It renders and plays
// nothing; components keep the state the code sets, so the host can show it.
namespace UnityEngine {
	public enum RuntimePlatform { OSXEditor, OSXPlayer, WindowsPlayer, WindowsEditor, IPhonePlayer, Android, LinuxPlayer }
	public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }
	public enum ScaleMode { StretchToFill, ScaleAndCrop, ScaleToFit }
	public enum SystemLanguage {
		Afrikaans, Arabic, Basque, Belarusian, Bulgarian, Catalan, Chinese, Czech, Danish, Dutch, English, Estonian,
		Faroese, Finnish, French, German, Greek, Hebrew, Icelandic, Indonesian, Italian, Japanese, Korean, Latvian,
		Lithuanian, Norwegian, Polish, Portuguese, Romanian, Russian, SerboCroatian, Slovak, Slovenian, Spanish,
		Swedish, Thai, Turkish, Ukrainian, Vietnamese, Hungarian, Unknown
	}

	public record struct Vector2(float x, float y) {
		public static Vector2 zero { get { return new Vector2(0f, 0f); } }
		public float sqrMagnitude { get { return x * x + y * y; } }
		public float magnitude { get { return Mathf.Sqrt(sqrMagnitude); } }
		public Vector2 normalized { get { float m = magnitude; return m > 0f ? new Vector2(x / m, y / m) : zero; } }
		public static Vector2 operator -(Vector2 a, Vector2 b) { return new Vector2(a.x - b.x, a.y - b.y); }
		public static implicit operator Vector2(Vector3 v) { return new Vector2(v.x, v.y); }
		public static implicit operator Vector3(Vector2 v) { return new Vector3(v.x, v.y, 0f); }
	}

	public record struct Vector3(float x, float y, float z) {
		public Vector3(float x, float y) : this(x, y, 0f) {}
		public static Vector3 zero { get { return new Vector3(0f, 0f, 0f); } }
		public static Vector3 one { get { return new Vector3(1f, 1f, 1f); } }
		public float sqrMagnitude { get { return x * x + y * y + z * z; } }
		public float magnitude { get { return Mathf.Sqrt(sqrMagnitude); } }
		public static Vector3 operator +(Vector3 a, Vector3 b) { return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z); }
		public static Vector3 operator -(Vector3 a, Vector3 b) { return new Vector3(a.x - b.x, a.y - b.y, a.z - b.z); }
		public static Vector3 operator *(Vector3 a, float d) { return new Vector3(a.x * d, a.y * d, a.z * d); }
		public static Vector3 Lerp(Vector3 a, Vector3 b, float t) { return a + (b - a) * Mathf.Clamp01(t); }
	}

	// Keeps its Euler angles, each in 0-360.
	public struct Quaternion {
		public Vector3 eulerAngles;
		public static Quaternion identity { get { return new Quaternion(); } }
		public static Quaternion Euler(Vector3 euler) {
			return new Quaternion { eulerAngles = new Vector3(Wrap(euler.x), Wrap(euler.y), Wrap(euler.z)) };
		}
		static float Wrap(float angle) { return ((angle % 360f) + 360f) % 360f; }
	}

	public record struct Color(float r, float g, float b, float a) {
		public Color(float r, float g, float b) : this(r, g, b, 1f) {}
		public static Color white { get { return new Color(1f, 1f, 1f); } }
	}

	public record struct Rect(float x, float y, float width, float height);
	public record struct Bounds(Vector3 center, Vector3 size);
	public record struct Touch(Vector2 position, TouchPhase phase);

	public static class Mathf {
		public const float Rad2Deg = 57.29578f;
		public static float Abs(float f) { return Math.Abs(f); }
		public static float Sqrt(float f) { return MathF.Sqrt(f); }
		public static float Sin(float f) { return MathF.Sin(f); }
		public static float Cos(float f) { return MathF.Cos(f); }
		public static float Atan2(float y, float x) { return MathF.Atan2(y, x); }
		public static int FloorToInt(float f) { return (int)MathF.Floor(f); }
		public static float Clamp01(float f) { return Math.Clamp(f, 0f, 1f); }
		public static float MoveTowards(float current, float target, float maxDelta) {
			return Math.Abs(target - current) <= maxDelta ? target : current + Math.Sign(target - current) * maxDelta;
		}
	}

	public class Texture : Object {}
	public class Texture2D : Texture {}
	public class Sprite : Object {}
	public class AudioClip : Object {}
	public class TextAsset : Object { public string text; }

	public class Mesh : Object {
		public Vector3[] vertices;
		public int[] triangles;
	}

	public class Material : Object {
		readonly Dictionary<string, float> _floats = new Dictionary<string, float>();
		public Texture mainTexture;
		public Vector2 mainTextureScale = new Vector2(1f, 1f);
		public void SetFloat(string name, float value) { _floats[name] = value; }
		public float GetFloat(string name) { return _floats.ContainsKey(name) ? _floats[name] : 0f; }
	}

	public class Renderer : Component {
		public Material sharedMaterial;
		public int sortingOrder;
		/// <summary>
		/// A fixed unit box at the origin in this stub; Unity derives a renderer's bounds from its
		/// geometry and transform.
		/// </summary>
		public Bounds bounds = new Bounds(Vector3.zero, Vector3.one);
		/// <summary>
		/// Returns the shared material itself, creating a blank one only when none is set; Unity
		/// instead gives the renderer its own copy of the shared material the first time this is
		/// read.
		/// </summary>
		public Material material {
			get { return sharedMaterial ?? (sharedMaterial = new Material()); }
			set { sharedMaterial = value; }
		}
	}

	public class SpriteRenderer : Renderer { public Sprite sprite; }
	public class MeshRenderer : Renderer {}
	public class MeshFilter : Component { public Mesh mesh; }
	public class Collider2D : Behaviour {}
	public class Camera : Behaviour { public float orthographicSize = 5f; }
	public class Skybox : Behaviour { public Material material; }

	public class AudioSource : Behaviour {
		public AudioClip clip;
		public bool loop;
		public bool isPlaying { get; private set; }
		// The clip last started, by Play or PlayOneShot.
		public AudioClip lastPlayed { get; private set; }
		/// <summary>
		/// isPlaying stays true here until Stop, even for a clip that does not loop; in Unity it
		/// turns false once such a clip ends.
		/// </summary>
		public void Play() { isPlaying = true; lastPlayed = clip; }
		public void Stop() { isPlaying = false; }
		public void PlayOneShot(AudioClip clip) { lastPlayed = clip; }
	}
}
