// Stands in for the Unity engine: textures, cameras, materials, lights, physics, audio and animation; these keep the values set on them.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;

namespace UnityEngine
{
	public class Texture : Object
	{
		public virtual int width { get; set; }
		public virtual int height { get; set; }
	}

	public enum TextureFormat { RGB24 = 3, ARGB32 = 5 }

	public sealed class Texture2D : Texture
	{
		Color[] pixels;
		public TextureFormat format = TextureFormat.ARGB32;

		public Texture2D(int width, int height) { this.width = width; this.height = height; }
		public Texture2D(int width, int height, TextureFormat format, bool mipmap) : this(width, height) { this.format = format; }

		Color[] Pixels
		{
			get
			{
				if (pixels == null || pixels.Length != width * height) pixels = new Color[Math.Max(0, width * height)];
				return pixels;
			}
		}
		public Color GetPixel(int x, int y) { return Pixels[Mathf.Clamp(y, 0, height - 1) * width + Mathf.Clamp(x, 0, width - 1)]; }
		public void SetPixel(int x, int y, Color color) { if (x >= 0 && y >= 0 && x < width && y < height) Pixels[y * width + x] = color; }
		/// <summary>
		/// ReadPixels and Apply do nothing here, while in Unity ReadPixels copies screen pixels
		/// into the texture and Apply uploads the changes.
		/// </summary>
		public void ReadPixels(Rect source, int destX, int destY) { }
		public void Apply() { }

		// Reads the size from a PNG or JPEG header; the pixels stay blank.
		public bool LoadImage(byte[] data)
		{
			if (data == null || data.Length < 24) return false;
			if (data[0] == 0x89 && data[1] == 'P' && data[2] == 'N' && data[3] == 'G')
			{
				width = BigEndian(data, 16, 4);
				height = BigEndian(data, 20, 4);
				pixels = null;
				return true;
			}
			if (data[0] == 0xFF && data[1] == 0xD8)
			{
				int i = 2;
				while (i + 9 < data.Length && data[i] == 0xFF)
				{
					int marker = data[i + 1];
					if (marker >= 0xC0 && marker <= 0xCF && marker != 0xC4 && marker != 0xC8 && marker != 0xCC)
					{
						height = BigEndian(data, i + 5, 2);
						width = BigEndian(data, i + 7, 2);
						pixels = null;
						return true;
					}
					i += 2 + BigEndian(data, i + 2, 2);
				}
			}
			return false;
		}
		static int BigEndian(byte[] d, int at, int n)
		{
			int v = 0;
			for (int k = 0; k < n; k++) v = (v << 8) | d[at + k];
			return v;
		}

		// Writes an 8-bit RGBA PNG of the texture's pixels (rows top first, as PNG wants).
		public byte[] EncodeToPNG()
		{
			MemoryStream raw = new MemoryStream();
			using (ZLibStream z = new ZLibStream(raw, CompressionLevel.Optimal, true))
			{
				Color[] p = Pixels;
				byte[] row = new byte[1 + width * 4];
				for (int y = height - 1; y >= 0; y--)
				{
					for (int x = 0; x < width; x++)
					{
						Color c = p[y * width + x];
						row[1 + x * 4] = Byte(c.r); row[2 + x * 4] = Byte(c.g); row[3 + x * 4] = Byte(c.b); row[4 + x * 4] = Byte(c.a);
					}
					z.Write(row, 0, row.Length);
				}
			}
			MemoryStream png = new MemoryStream();
			png.Write(new byte[] { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A }, 0, 8);
			byte[] header = new byte[13];
			PutBigEndian(header, 0, width);
			PutBigEndian(header, 4, height);
			header[8] = 8;
			header[9] = 6;
			Chunk(png, "IHDR", header);
			Chunk(png, "IDAT", raw.ToArray());
			Chunk(png, "IEND", new byte[0]);
			return png.ToArray();
		}
		static byte Byte(float f) { return (byte)Math.Round(Mathf.Clamp01(f) * 255); }
		static void PutBigEndian(byte[] d, int at, int v) { d[at] = (byte)(v >> 24); d[at + 1] = (byte)(v >> 16); d[at + 2] = (byte)(v >> 8); d[at + 3] = (byte)v; }
		static uint[] crcTable;
		static void Chunk(Stream s, string type, byte[] data)
		{
			if (crcTable == null)
			{
				crcTable = new uint[256];
				for (uint n = 0; n < 256; n++)
				{
					uint c = n;
					for (int k = 0; k < 8; k++) c = (c & 1) != 0 ? 0xEDB88320u ^ (c >> 1) : c >> 1;
					crcTable[n] = c;
				}
			}
			byte[] buf = new byte[12 + data.Length];
			PutBigEndian(buf, 0, data.Length);
			for (int i = 0; i < 4; i++) buf[4 + i] = (byte)type[i];
			Array.Copy(data, 0, buf, 8, data.Length);
			uint crc = 0xFFFFFFFFu;
			for (int i = 4; i < 8 + data.Length; i++) crc = crcTable[(crc ^ buf[i]) & 0xFF] ^ (crc >> 8);
			PutBigEndian(buf, 8 + data.Length, (int)(crc ^ 0xFFFFFFFFu));
			s.Write(buf, 0, buf.Length);
		}
	}

	public class TextAsset : Object
	{
		byte[] data;
		public TextAsset() { data = new byte[0]; }
		internal TextAsset(byte[] data) { this.data = data; }
		public string text { get { return System.Text.Encoding.UTF8.GetString(data); } }
	}

	public sealed class AssetBundle : Object
	{
		public Object mainAsset { get; set; }
		public AssetBundle() { mainAsset = new Object { name = "mainAsset" }; }
		public void Unload(bool unloadAllLoadedObjects) { }
	}

	public sealed class Font : Object
	{
		public Material material { get; set; }
	}

	public sealed class Shader : Object
	{
		/// <summary>
		/// The values are dropped here, while Unity stores them for every shader to read.
		/// </summary>
		public static void SetGlobalColor(string propertyName, Color color) { }
		public static void SetGlobalFloat(string propertyName, float value) { }
		public static void SetGlobalMatrix(string propertyName, Matrix4x4 mat) { }
		public static void SetGlobalVector(string propertyName, Vector4 vec) { }
	}

	public class Material : Object
	{
		Dictionary<string, object> properties = new Dictionary<string, object>();
		public Shader shader { get; set; }
		public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
		public Texture mainTexture { get; set; }
		public Vector2 mainTextureOffset { get; set; }
		public Vector2 mainTextureScale { get; set; }

		public Material(Shader shader) { this.shader = shader; color = Color.white; }
		public Material(Material source) { CopyPropertiesFromMaterial(source); shader = source.shader; name = source.name; }
		public void CopyPropertiesFromMaterial(Material mat)
		{
			properties = new Dictionary<string, object>(mat.properties);
			mainTexture = mat.mainTexture;
			mainTextureOffset = mat.mainTextureOffset;
			mainTextureScale = mat.mainTextureScale;
		}
		public void SetColor(string propertyName, Color color) { properties[propertyName] = color; }
		public Color GetColor(string propertyName) { object v; return properties.TryGetValue(propertyName, out v) && v is Color ? (Color)v : Color.white; }
	}

	public class Renderer : Component
	{
		Material mat;
		public bool enabled { get; set; } = true;
		public Material sharedMaterial { get; set; }
		public Material material
		{
			get { if (mat == null) mat = sharedMaterial != null ? new Material(sharedMaterial) : new Material((Shader)null); return mat; }
			set { mat = value; }
		}
	}

	public sealed class MeshRenderer : Renderer { }

	public sealed class Mesh : Object
	{
		public Color[] colors { get; set; } = new Color[0];
	}

	public class Camera : Behaviour
	{
		public float fieldOfView = 60f;
		public float nearClipPlane = 0.3f;
		public float farClipPlane = 1000f;

		// The enabled camera tagged MainCamera; one is created on first use when the scene has none.
		public static Camera main
		{
			get
			{
				foreach (GameObject go in GameObject.FindGameObjectsWithTag("MainCamera"))
				{
					Camera c = go.GetComponent<Camera>();
					if (c != null && c.enabled) return c;
				}
				// Unity returns null here instead of creating a camera.
				GameObject created = new GameObject("Main Camera");
				created.tag = "MainCamera";
				return created.AddComponent<Camera>();
			}
		}
		public float aspect { get { return Screen.height > 0 ? (float)Screen.width / Screen.height : 1f; } }
		public Vector3 WorldToViewportPoint(Vector3 position)
		{
			Vector3 v = Quaternion.Inverse(transform.rotation) * (position - transform.position);
			float half = (float)Math.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad) * Math.Max(Math.Abs(v.z), 1e-5f);
			return new Vector3(0.5f + v.x / (2 * half * aspect), 0.5f + v.y / (2 * half), v.z);
		}
		public Vector3 WorldToScreenPoint(Vector3 position)
		{
			Vector3 v = WorldToViewportPoint(position);
			return new Vector3(v.x * Screen.width, v.y * Screen.height, v.z);
		}
		public Ray ScreenPointToRay(Vector3 position)
		{
			float half = (float)Math.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
			Vector3 local = new Vector3((position.x / Screen.width * 2 - 1) * half * aspect, (position.y / Screen.height * 2 - 1) * half, 1);
			return new Ray(transform.position, transform.rotation * local);
		}
	}

	public sealed class Light : Behaviour
	{
		public Color color = Color.white;
	}

	public enum FogMode { Linear = 1, ExponentialSquared = 3 }
	public enum LightmapsMode { }

	public sealed class RenderSettings : Object
	{
		public static bool fog;
		public static FogMode fogMode = FogMode.ExponentialSquared;
		public static Color fogColor;
		public static float fogStartDistance;
		public static float fogEndDistance = 300f;
		public static Color ambientLight;
	}

	public sealed class Physics
	{
		// The nearest enabled box collider of an active object that the ray enters within distance.
		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float distance)
		{
			hitInfo = new RaycastHit();
			bool hit = false;
			// Only box colliders are tested here, while Unity's raycast hits colliders of every
			// kind.
			foreach (GameObject go in EngineHost.objects)
			{
				if (!go.activeInHierarchy) continue;
				foreach (BoxCollider box in go.GetComponents<BoxCollider>())
				{
					float t;
					if (box.enabled && HitBox(box, ray, out t) && t <= distance && (!hit || t < hitInfo.distance))
					{
						hit = true;
						hitInfo = new RaycastHit { distance = t, point = ray.GetPoint(t), collider = box };
					}
				}
			}
			return hit;
		}

		// Slab test in the box's own space, where a step along the ray keeps its world length.
		static bool HitBox(BoxCollider box, Ray ray, out float enter)
		{
			Vector3 origin = box.transform.InverseTransformPoint(ray.origin) - box.center;
			Vector3 dir = box.transform.InverseTransformPoint(ray.origin + ray.direction) - box.transform.InverseTransformPoint(ray.origin);
			float near = 0, far = float.MaxValue;
			for (int i = 0; i < 3; i++)
			{
				float half = box.size[i] / 2, o = origin[i], d = dir[i];
				if (Math.Abs(d) < 1e-9f)
				{
					if (o < -half || o > half) { enter = 0; return false; }
					continue;
				}
				float t1 = (-half - o) / d, t2 = (half - o) / d;
				near = Math.Max(near, Math.Min(t1, t2));
				far = Math.Min(far, Math.Max(t1, t2));
			}
			enter = near;
			return near <= far;
		}
		/// <summary>
		/// This always reports no hit, and so does SphereCast below, while Unity casts both against
		/// the scene's colliders.
		/// </summary>
		public static bool Raycast(Vector3 origin, Vector3 direction, float distance) { return false; }
		public static bool SphereCast(Ray ray, float radius, out RaycastHit hitInfo, float distance, int layerMask) { hitInfo = new RaycastHit(); return false; }
	}

	public sealed class Rigidbody : Component
	{
		public void MovePosition(Vector3 position) { transform.position = position; }
		public void MoveRotation(Quaternion rot) { transform.rotation = rot; }
	}

	public class Collider : Component
	{
		public bool enabled { get; set; } = true;
	}

	public sealed class BoxCollider : Collider
	{
		public Vector3 size { get; set; } = Vector3.one;
		public Vector3 center { get; set; }
	}

	public sealed class CharacterController : Collider
	{
		public bool isGrounded { get; private set; }
		/// <summary>
		/// No collision or gravity is applied here and isGrounded stays false, while Unity's
		/// SimpleMove ignores the y speed and adds gravity, and both of Unity's moves collide with
		/// the scene.
		/// </summary>
		public bool SimpleMove(Vector3 speed) { transform.position += speed * Time.deltaTime; return isGrounded; }
		public void Move(Vector3 motion) { transform.position += motion; }
	}

	public sealed class AudioClip : Object
	{
		public float length { get; set; }
	}

	public sealed class AudioSource : Behaviour
	{
		public AudioClip clip { get; set; }
		public float volume { get; set; } = 1f;
		public bool isPlaying { get; private set; }
		/// <summary>
		/// Here isPlaying never turns false again and PlayOneShot does nothing, while Unity plays
		/// the sound and clears isPlaying when it ends.
		/// </summary>
		public void Play() { isPlaying = clip != null; }
		public void PlayOneShot(AudioClip clip) { }
	}

	public sealed class AudioListener : Behaviour
	{
		public static float volume = 1f;
	}

	public sealed class ParticleEmitter : Component
	{
		public bool enabled { get; set; } = true;
	}

	public sealed class AnimationClip : Object { }

	public sealed class Animation : Behaviour { }

	public class GUIElement : Behaviour { }

	public sealed class GUIText : GUIElement
	{
		Material mat;
		public string text { get; set; } = "";
		public Font font { get; set; }
		public Material material { get { if (mat == null) mat = new Material((Shader)null); return mat; } set { mat = value; } }
		public TextAlignment alignment { get; set; }
		public TextAnchor anchor { get; set; }
	}

	public sealed class GUITexture : GUIElement
	{
		public Color color { get; set; } = new Color(0.5f, 0.5f, 0.5f, 0.5f);
		public Rect pixelInset { get; set; }
		public Texture texture { get; set; }
	}
}
