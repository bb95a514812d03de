// Stand-in for the Unity engine: Time, Debug, PlayerPrefs, Resources, Input, Screen, Application, SystemLanguage, attributes.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

namespace UnityEngine
{
	public static class Time
	{
		internal static double timeD;

		public static float time => (float)timeD;
		public static float deltaTime { get; private set; }
		/// <summary>
		/// Unity averages recent frame times here; this stub just returns the last frame's
		/// deltaTime.
		/// </summary>
		public static float smoothDeltaTime => deltaTime;

		internal static void Advance(float dt)
		{
			deltaTime = dt;
			timeD += dt;
		}

		internal static void Reset()
		{
			timeD = 0;
			deltaTime = 0f;
		}
	}

	public static class Debug
	{

		public static void Log(object message) { Console.WriteLine(message); }
		public static void LogWarning(object message) { Console.WriteLine("Warning: " + message); }
		public static void LogError(object message) { Console.WriteLine("Error: " + message); }
		public static void LogException(Exception exception) { Console.WriteLine("Exception: " + exception); }
	}

	public static class PlayerPrefs
	{
		/// <summary>
		/// Values live only in this dictionary while the process runs, whereas Unity's PlayerPrefs
		/// persist between runs.
		/// </summary>
		static readonly Dictionary<string, object> values = new Dictionary<string, object>();

		public static void SetInt(string key, int value) { values[key] = value; }
		public static void SetString(string key, string value) { values[key] = value ?? ""; }
		public static int GetInt(string key, int defaultValue = 0) => values.TryGetValue(key, out var v) && v is int i ? i : defaultValue;
		public static string GetString(string key, string defaultValue = "") => values.TryGetValue(key, out var v) && v is string s ? s : defaultValue;
		public static bool HasKey(string key) => values.ContainsKey(key);
		public static void DeleteKey(string key) { values.Remove(key); }
		public static void DeleteAll() { values.Clear(); }
	}

	public class TextAsset : Object
	{
		readonly byte[] data;

		public TextAsset(string text) { data = Encoding.UTF8.GetBytes(text ?? ""); }
		internal TextAsset(byte[] bytes) { data = bytes; }

		public string text => new UTF8Encoding(false).GetString(data).TrimStart('\uFEFF');
		public override string ToString() => text;
	}

	public static class Resources
	{
		static readonly Dictionary<string, Object> assets = new Dictionary<string, Object>();

		/// <summary>Host side: what Load(path) returns; GameObjects become prefabs (Engine.Prefab).</summary>
		public static void Register(string path, Object asset)
		{
			if (asset is GameObject go) Engine.Prefab(go);
			assets[path] = asset;
		}

		public static Object Load(string path) => Load(path, typeof(Object));
		public static T Load<T>(string path) where T : Object => (T)Load(path, typeof(T));
		public static Object Load(string path, Type systemTypeInstance)
		{
			// Unity loads from Resources folders built into the game; this stub returns what
			// Register stored, else, for a TextAsset, reads path plus .json, .txt or .bytes from a
			// Resources folder beside the executable and caches it.
			if (assets.TryGetValue(path, out var o) && o && systemTypeInstance.IsInstanceOfType(o)) return o;
			if (o != null || !systemTypeInstance.IsAssignableFrom(typeof(TextAsset))) return null;
			foreach (var ext in new[] { ".json", ".txt", ".bytes" })
			{
				var file = Path.Combine(AppContext.BaseDirectory, "Resources", path + ext);
				if (!File.Exists(file)) continue;
				var asset = new TextAsset(File.ReadAllBytes(file)) { name = Path.GetFileName(path) };
				assets[path] = asset;
				return asset;
			}
			return null;
		}

		internal static void Reset() { assets.Clear(); }
	}


	public static class Input
	{
		static Vector3 mouse;
		static readonly bool[] held = new bool[3];
		static readonly int[] downFrame = { -1, -1, -1 }, upFrame = { -1, -1, -1 };

		public static Vector3 mousePosition => mouse;
		public static bool GetMouseButton(int button) => held[button];
		/// <summary>True from SetMouseButton(b, true) until the end of the next frame.</summary>
		public static bool GetMouseButtonDown(int button) => Engine.Frame <= downFrame[button];

		/// <summary>Host side: moves the mouse.</summary>
		public static void SetMousePosition(Vector3 position) { mouse = position; }
		/// <summary>Host side: presses or releases a mouse button.</summary>
		public static void SetMouseButton(int button, bool down)
		{
			if (held[button] == down) return;
			held[button] = down;
			(down ? downFrame : upFrame)[button] = Engine.Frame + 1;
		}

		internal static void Reset()
		{
			mouse = Vector3.zero;
			for (int i = 0; i < 3; i++) { held[i] = false; downFrame[i] = upFrame[i] = -1; }
		}
	}

	public static class Screen
	{
		/// <summary>
		/// Unity reports the real display or window size; here it is 1280 x 720 until the host
		/// calls SetSize.
		/// </summary>
		public static int width { get; private set; } = 1280;
		public static int height { get; private set; } = 720;

		/// <summary>Host side: sets the screen size.</summary>
		public static void SetSize(int w, int h) { width = w; height = h; }
	}

	public enum RuntimePlatform { OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13, LinuxEditor = 16, WebGLPlayer = 17 }

	/// <summary>The languages the game maps to its texts' codes; Unity has many more.</summary>
	public enum SystemLanguage { English = 10, French = 14, German = 15, Italian = 21, Japanese = 22, Korean = 23, Portuguese = 28, Russian = 30, Spanish = 34, ChineseSimplified = 40, ChineseTraditional = 41 }

	public static class Application
	{
		/// <summary>Host side: every URL given to OpenURL.</summary>
		public static readonly List<string> openedUrls = new List<string>();

		/// <summary>
		/// Unity opens the URL in a browser; this stub only records it.
		/// </summary>
		public static void OpenURL(string url) { openedUrls.Add(url); }

		/// <summary>The machine's UI language (a language without a value here reads as English); the host may set another.</summary>
		public static SystemLanguage systemLanguage { get; set; } = MachineLanguage();

		internal static SystemLanguage MachineLanguage()
		{
			CultureInfo culture = CultureInfo.CurrentUICulture;
			switch (culture.TwoLetterISOLanguageName)
			{
				case "de": return SystemLanguage.German;
				case "es": return SystemLanguage.Spanish;
				case "fr": return SystemLanguage.French;
				case "it": return SystemLanguage.Italian;
				case "ja": return SystemLanguage.Japanese;
				case "ko": return SystemLanguage.Korean;
				case "pt": return SystemLanguage.Portuguese;
				case "ru": return SystemLanguage.Russian;
				case "zh": return culture.Name.Contains("Hant") || culture.Name is "zh-TW" or "zh-HK" or "zh-MO" ? SystemLanguage.ChineseTraditional : SystemLanguage.ChineseSimplified;
				default: return SystemLanguage.English;
			}
		}
		/// <summary>
		/// Unity reports the platform actually running; this stub always gives LinuxPlayer.
		/// </summary>
		public static RuntimePlatform platform => RuntimePlatform.LinuxPlayer;
	}

	public static class Physics2D
	{
		public static Vector2 gravity { get; set; } = new Vector2(0f, -9.81f);
	}

	#region Attributes
	[AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute { }
	[AttributeUsage(AttributeTargets.Field)] public sealed class HideInInspector : Attribute { }
	public abstract class PropertyAttribute : Attribute { }
	public sealed class RangeAttribute : PropertyAttribute { public readonly float min, max; public RangeAttribute(float min, float max) { this.min = min; this.max = max; } }
	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
	public sealed class RequireComponent : Attribute
	{
		public Type m_Type0, m_Type1, m_Type2;
		public RequireComponent(Type requiredComponent) { m_Type0 = requiredComponent; }
	}
	#endregion
}
