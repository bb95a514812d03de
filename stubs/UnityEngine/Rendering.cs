// Stand-in for the Unity engine: rendering (Camera, Renderer and its kinds, ParticleSystem, Material, Shader, Texture,
// Texture2D, Sprite, TextMesh). Nothing is drawn: components keep the values that code sets.
// Camera converts points for an orthographic view centred on the camera's position (the camera's rotation and
// projection mode are ignored); the screen is Screen.width x Screen.height pixels, z is the distance along +z.
using System;
using System.Buffers.Binary;
using System.Collections.Generic;

namespace UnityEngine
{

	public class Camera : Behaviour
	{
		public bool orthographic { get; set; }
		public float orthographicSize { get; set; } = 5;
		public float aspect { get { return (float)Screen.width / Screen.height; } }
		public Color backgroundColor { get; set; }

		/// <summary>The first enabled camera on an active object tagged "MainCamera".</summary>
		public static Camera main
		{
			get
			{
				foreach (Camera camera in allCameras) if (camera.CompareTag("MainCamera")) return camera;
				return null;
			}
		}

		public static Camera[] allCameras { get { return Array.FindAll(FindObjectsOfType<Camera>(), c => c.enabled); } }

		public Vector3 ScreenToViewportPoint(Vector3 p) { return new Vector3(p.x / Screen.width, p.y / Screen.height, p.z); }
		public Vector3 ViewportToScreenPoint(Vector3 p) { return new Vector3(p.x * Screen.width, p.y * Screen.height, p.z); }

		public Vector3 ViewportToWorldPoint(Vector3 p)
		{
			Vector3 c = transform.position;
			return new Vector3(c.x + (p.x - 0.5f) * 2 * orthographicSize * aspect, c.y + (p.y - 0.5f) * 2 * orthographicSize, c.z + p.z);
		}

		public Vector3 WorldToViewportPoint(Vector3 p)
		{
			Vector3 c = transform.position;
			return new Vector3((p.x - c.x) / (2 * orthographicSize * aspect) + 0.5f, (p.y - c.y) / (2 * orthographicSize) + 0.5f, p.z - c.z);
		}

		public Vector3 ScreenToWorldPoint(Vector3 position) { return ViewportToWorldPoint(ScreenToViewportPoint(position)); }
		public Vector3 WorldToScreenPoint(Vector3 position) { return ViewportToScreenPoint(WorldToViewportPoint(position)); }
	}

	public class Renderer : Component
	{
		Material shared;

		public bool enabled { get; set; } = true;
		public int sortingOrder { get; set; }
		public Material sharedMaterial { get { return shared; } set { shared = value; } }

		/// <summary>Like Unity: unless this renderer owns its material, the get replaces it with an owned copy.</summary>
		public Material material
		{
			get
			{
				if (shared != null && shared.owner != this) shared = new Material(shared) { name = shared.name + " (Instance)", owner = this };
				return shared;
			}
			set
			{
				shared = value;
				if (value != null) value.owner = this;
			}
		}

	}

	public class SpriteRenderer : Renderer
	{
		public Sprite sprite { get; set; }
	}

	public class MeshRenderer : Renderer { }
	public class ParticleSystemRenderer : Renderer { }

	public class LineRenderer : Renderer
	{
		Vector3[] points = new Vector3[0];

		public int positionCount
		{
			get { return points.Length; }
			set { Array.Resize(ref points, value); }
		}
		public float startWidth { get; set; } = 1;
		public float endWidth { get; set; } = 1;

		public void SetPosition(int index, Vector3 position) { points[index] = position; }

	}

	public class ParticleSystem : Component
	{
		bool playing, paused;

		public bool isPlaying { get { return playing && !paused; } }

		public void Play(bool withChildren = true) { Set(withChildren, true, false); }
		public void Stop(bool withChildren = true) { Set(withChildren, false, false); }
		/// <summary>
		/// Unity removes the live particles; this stub does nothing and leaves the play state as it
		/// was.
		/// </summary>
		public void Clear(bool withChildren = true) { }

		void Set(bool withChildren, bool play, bool pause)
		{
			foreach (ParticleSystem system in withChildren ? GetComponentsInChildren<ParticleSystem>(true) : new[] { this })
			{
				system.playing = play;
				system.paused = pause;
			}
		}
	}

	public class Shader : Object
	{
		Shader() { }
		/// <summary>
		/// Unity returns null when no shader has that name and the same Shader on repeated calls;
		/// this stub makes a new Shader for any name.
		/// </summary>
		public static Shader Find(string name) { return new Shader { name = name }; }
	}

	public class Material : Object
	{
		readonly Dictionary<string, object> properties;
		internal Renderer owner;

		public Material(Shader shader)
		{
			this.shader = shader;
			properties = new Dictionary<string, object>();
		}

		public Material(Material source)
		{
			shader = source.shader;
			name = source.name;
			properties = new Dictionary<string, object>(source.properties);
		}

		public Shader shader { get; set; }
		public Texture mainTexture { get { return GetTexture("_MainTex"); } set { SetTexture("_MainTex", value); } }

		T Get<T>(string key, T fallback)
		{
			object value;
			return properties.TryGetValue(key, out value) ? (T)value : fallback;
		}

		public void SetTexture(string name, Texture value) { properties[name] = value; }
		public Texture GetTexture(string name) { return Get<Texture>(name, null); }
		public void SetTextureOffset(string name, Vector2 value) { properties[name + "_ST.offset"] = value; }
		public Vector2 GetTextureOffset(string name) { return Get(name + "_ST.offset", new Vector2(0, 0)); }
		public void SetTextureScale(string name, Vector2 value) { properties[name + "_ST.scale"] = value; }
		public Vector2 GetTextureScale(string name) { return Get(name + "_ST.scale", new Vector2(1, 1)); }
	}

	public class Texture : Object
	{
		public virtual int width { get; set; }
		public virtual int height { get; set; }
	}

	public class Texture2D : Texture
	{
		public Texture2D(int width, int height)
		{
			this.width = width;
			this.height = height;
		}

		/// <summary>Reads the size from a PNG's IHDR header (no pixels are decoded); false if the bytes are not a PNG.</summary>
		public bool LoadImage(byte[] data)
		{
			if (data == null || data.Length < 24 || data[1] != 'P' || data[2] != 'N' || data[3] != 'G') return false;
			width = BinaryPrimitives.ReadInt32BigEndian(data.AsSpan(16));
			height = BinaryPrimitives.ReadInt32BigEndian(data.AsSpan(20));
			return true;
		}
	}

	public class Sprite : Object
	{
		Sprite() { }

		public Texture2D texture { get; private set; }
		public Rect rect { get; private set; }
		public Vector2 pivot { get; private set; }

		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
		{
			return new Sprite { texture = texture, rect = rect, pivot = pivot };
		}

		/// <summary>Host-side: a blank 1x1 sprite with the given name (placeholder art).</summary>
		public static Sprite Create(string name)
		{
			Sprite sprite = Create(new Texture2D(1, 1), new Rect(0, 0, 1, 1), new Vector2(0.5f, 0.5f));
			sprite.name = name;
			return sprite;
		}
	}

	public class TextMesh : Component
	{
		public string text { get; set; } = "";
	}
}
