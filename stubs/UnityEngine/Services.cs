// Stands in for the Unity engine: time, screen, application, logging, preferences, resources and input.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Text;

namespace UnityEngine
{
	public sealed class Time
	{
		static readonly Stopwatch clock = Stopwatch.StartNew();
		public static float deltaTime { get; internal set; }
		public static float time { get; private set; }
		public static int frameCount { get; private set; }
		public static float timeScale = 1f;
		public static float fixedDeltaTime = 0.02f;
		public static float realtimeSinceStartup { get { return (float)clock.Elapsed.TotalSeconds; } }
		internal static void Advance(float dt)
		{
			deltaTime = dt * timeScale;
			time += deltaTime;
			frameCount++;
		}
		internal static void Reset() { deltaTime = 0; time = 0; frameCount = 0; timeScale = 1f; fixedDeltaTime = 0.02f; }
	}

	public sealed class Screen
	{
		public static int width = 1024;
		public static int height = 768;
		public static bool fullScreen;
		public static bool showCursor = true;
	}

	public sealed class SystemInfo
	{
		/// <summary>
		/// Always 256 in this stub; Unity reports the device's actual video memory in megabytes.
		/// </summary>
		public static int graphicsMemorySize { get { return 256; } }
		public static string operatingSystem { get { return System.Runtime.InteropServices.RuntimeInformation.OSDescription; } }
	}

	public enum RuntimePlatform
	{
		WindowsPlayer = 2, WindowsEditor = 7, LinuxPlayer = 13
	}

	public enum LogType { Error = 0, Assert = 1, Warning = 2, Log = 3, Exception = 4 }

	public sealed class Application
	{
		public delegate void LogCallback(string condition, string stackTrace, LogType type);
		internal static LogCallback logCallback;
		internal static bool quitting;

		/// <summary>
		/// A fixed string here; Unity returns the version of the engine that is running.
		/// </summary>
		public static string unityVersion { get { return "4.6.0f1"; } }
		/// <summary>
		/// The working folder here; Unity returns the game's data folder.
		/// </summary>
		public static string dataPath { get { return Directory.GetCurrentDirectory(); } }
		public static RuntimePlatform platform { get { return OperatingSystem.IsWindows() ? RuntimePlatform.WindowsPlayer : RuntimePlatform.LinuxPlayer; } }
		public static void RegisterLogCallback(LogCallback handler) { logCallback = handler; }
		public static void Quit()
		{
			if (quitting) return;
			quitting = true;
			EngineHost.ApplicationQuit();
		}
		/// <summary>
		/// Only logs the call; Unity calls a JavaScript function in the web page that hosts the
		/// player.
		/// </summary>
		public static void ExternalCall(string functionName, params object[] args)
		{
			Debug.Log("Application.ExternalCall " + functionName + "(" + string.Join(", ", args) + ")");
		}
		// Writes the screen, blank here, as a PNG of superSize times its size.
		public static void CaptureScreenshot(string filename, int superSize)
		{
			System.IO.File.WriteAllBytes(filename, new Texture2D(Screen.width * Math.Max(1, superSize), Screen.height * Math.Max(1, superSize)).EncodeToPNG());
		}
	}

	public sealed class Debug
	{
		[ThreadStatic] static bool inCallback;

		static void Write(LogType type, string message, string stackTrace)
		{
			Console.WriteLine(type == LogType.Log ? message : type == LogType.Exception ? message + "\n" + stackTrace : type + ": " + message);
			Application.LogCallback callback = Application.logCallback;
			if (callback == null || inCallback) return;
			inCallback = true;
			try { callback(message, stackTrace, type); }
			catch (Exception e) { Console.WriteLine("Exception in log callback: " + e); }
			finally { inCallback = false; }
		}
		static string Trace() { return new StackTrace(2, true).ToString(); }

		public static void Log(object message) { Write(LogType.Log, "" + message, Trace()); }
		/// <summary>
		/// The context is ignored here; in Unity it marks the object that the message concerns.
		/// </summary>
		public static void Log(object message, Object context) { Write(LogType.Log, "" + message, Trace()); }
		public static void LogWarning(object message) { Write(LogType.Warning, "" + message, Trace()); }
		public static void LogWarning(object message, Object context) { Write(LogType.Warning, "" + message, Trace()); }
		public static void LogError(object message) { Write(LogType.Error, "" + message, Trace()); }
		public static void LogError(object message, Object context) { Write(LogType.Error, "" + message, Trace()); }
		public static void LogException(Exception exception) { Write(LogType.Exception, exception.GetType().Name + ": " + exception.Message, exception.StackTrace ?? ""); }
	}

	// Saved as key, type and value lines in PlayerPrefs.txt in the working folder.
	public sealed class PlayerPrefs
	{
		const string FileName = "PlayerPrefs.txt";
		internal static Dictionary<string, object> values;

		static Dictionary<string, object> Values
		{
			get
			{
				if (values != null) return values;
				values = new Dictionary<string, object>();
				if (!File.Exists(FileName)) return values;
				foreach (string line in File.ReadAllLines(FileName))
				{
					string[] f = line.Split('\t');
					if (f.Length != 3) continue;
					string key = Unescape(f[0]), v = Unescape(f[2]);
					values[key] = f[1] == "i" ? (object)int.Parse(v) : f[1] == "f" ? (object)float.Parse(v, System.Globalization.CultureInfo.InvariantCulture) : v;
				}
				return values;
			}
		}
		static string Escape(string s) { return s.Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\n", "\\n").Replace("\r", "\\r"); }
		static string Unescape(string s)
		{
			StringBuilder b = new StringBuilder();
			for (int i = 0; i < s.Length; i++)
			{
				if (s[i] != '\\' || i + 1 == s.Length) { b.Append(s[i]); continue; }
				char c = s[++i];
				b.Append(c == 't' ? '\t' : c == 'n' ? '\n' : c == 'r' ? '\r' : c);
			}
			return b.ToString();
		}
		/// <summary>
		/// Every set rewrites the whole file; Unity writes preferences only on Save or on quit.
		/// </summary>
		static void Set(string key, object value) { Values[key] = value; Save(); }
		static object Get(string key) { object v; return Values.TryGetValue(key, out v) ? v : null; }

		public static void SetString(string key, string value) { Set(key, value ?? ""); }
		public static void SetInt(string key, int value) { Set(key, value); }
		public static string GetString(string key) { return GetString(key, ""); }
		public static string GetString(string key, string defaultValue) { object v = Get(key); return v is string ? (string)v : defaultValue; }
		public static int GetInt(string key, int defaultValue) { object v = Get(key); return v is int ? (int)v : defaultValue; }
		public static void Save()
		{
			StringBuilder b = new StringBuilder();
			foreach (KeyValuePair<string, object> kv in Values)
			{
				string type = kv.Value is int ? "i" : kv.Value is float ? "f" : "s";
				string v = kv.Value is float ? ((float)kv.Value).ToString("R", System.Globalization.CultureInfo.InvariantCulture) : kv.Value.ToString();
				b.Append(Escape(kv.Key)).Append('\t').Append(type).Append('\t').Append(Escape(v)).Append('\n');
			}
			File.WriteAllText(FileName, b.ToString());
		}
	}

	// Text assets are read from a Resources folder under the working folder or beside the program; missing art gives a blank placeholder.
	public sealed class Resources
	{
		public static Object Load(string path) { return Load(path, null); }
		public static Object Load(string path, Type systemTypeInstance)
		{
			if (systemTypeInstance == null || systemTypeInstance == typeof(TextAsset) || systemTypeInstance == typeof(Object))
			{
				foreach (string dir in new[] { Directory.GetCurrentDirectory(), AppContext.BaseDirectory })
					foreach (string ext in new[] { ".txt", ".json", ".bytes" })
					{
						string file = Path.Combine(dir, "Resources", path + ext);
						if (File.Exists(file)) return new TextAsset(File.ReadAllBytes(file)) { name = Path.GetFileName(path) };
					}
				return null;
			}
			if (systemTypeInstance == typeof(Texture2D)) return new Texture2D(2, 2) { name = Path.GetFileName(path) };
			if (systemTypeInstance == typeof(GUISkin)) return new GUISkin { name = Path.GetFileName(path) };
			return null;
		}
	}

	public enum KeyCode
	{
		None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32,
		A = 97, B = 98, D = 100, E = 101, G = 103, O = 111, S = 115, U = 117, W = 119,
		Delete = 127, KeypadEnter = 271,
		UpArrow = 273, DownArrow = 274, RightArrow = 275, LeftArrow = 276, F5 = 286,
		RightShift = 303, LeftShift = 304, RightControl = 305, LeftControl = 306, RightAlt = 307, LeftAlt = 308,
		Mouse0 = 323, Mouse1 = 324, Mouse2 = 325
	}

	// Keys pressed through EngineHost.PressKey are down for one frame; a queued click presses mouse button 0.
	public sealed class Input
	{
		static HashSet<KeyCode> held = new HashSet<KeyCode>(), down = new HashSet<KeyCode>(), up = new HashSet<KeyCode>();
		static string typed = "";
		internal static Event keyEvent;

		internal static void Reset() { held.Clear(); down.Clear(); up.Clear(); typed = ""; keyEvent = null; }
		internal static void BeginFrame(bool click)
		{
			up = new HashSet<KeyCode>(held);
			down = new HashSet<KeyCode>(EngineHost.pressedKeys);
			if (click) down.Add(KeyCode.Mouse0);
			EngineHost.pressedKeys.Clear();
			held = new HashSet<KeyCode>(down);
			up.ExceptWith(held);
			StringBuilder b = new StringBuilder();
			keyEvent = null;
			foreach (KeyCode k in down)
			{
				if (k >= KeyCode.Mouse0) continue;
				char c = k == KeyCode.Return || k == KeyCode.KeypadEnter ? '\n' : k == KeyCode.Backspace ? '\b' : (int)k >= 32 && (int)k < 127 ? (char)k : '\0';
				if (c != '\0') b.Append(c);
				if (keyEvent == null) keyEvent = new Event(EventType.KeyDown) { keyCode = k, character = c };
			}
			typed = b.ToString();
		}

		static readonly Dictionary<string, KeyCode> names = new Dictionary<string, KeyCode>
		{
			{ "space", KeyCode.Space }, { "tab", KeyCode.Tab }, { "return", KeyCode.Return }, { "enter", KeyCode.KeypadEnter },
			{ "escape", KeyCode.Escape }, { "backspace", KeyCode.Backspace }, { "delete", KeyCode.Delete },
			{ "up", KeyCode.UpArrow }, { "down", KeyCode.DownArrow }, { "left", KeyCode.LeftArrow }, { "right", KeyCode.RightArrow },
			{ "left shift", KeyCode.LeftShift }, { "right shift", KeyCode.RightShift }, { "left ctrl", KeyCode.LeftControl },
			{ "right ctrl", KeyCode.RightControl }, { "left alt", KeyCode.LeftAlt }, { "right alt", KeyCode.RightAlt },
			{ "mouse 0", KeyCode.Mouse0 }, { "mouse 1", KeyCode.Mouse1 }, { "mouse 2", KeyCode.Mouse2 },
		};
		internal static KeyCode KeyFromName(string name)
		{
			name = name.ToLowerInvariant();
			KeyCode k;
			if (names.TryGetValue(name, out k)) return k;
			if (name.Length == 1 && name[0] >= 32 && name[0] < 127) return (KeyCode)name[0];
			return Enum.TryParse(name, true, out k) ? k : KeyCode.None;
		}

		public static Vector3 mousePosition { get { return EngineHost.MousePosition; } }
		public static bool anyKey { get { return held.Count > 0; } }
		public static bool anyKeyDown { get { return down.Count > 0; } }
		public static string inputString { get { return typed; } }
		public static bool GetKey(KeyCode key) { return held.Contains(key); }
		public static bool GetKeyDown(KeyCode key) { return down.Contains(key); }
		public static bool GetKeyUp(KeyCode key) { return up.Contains(key); }
		/// <summary>
		/// An unknown name gives KeyCode.None and so false here, unlike Unity, which throws an
		/// ArgumentException.
		/// </summary>
		public static bool GetKey(string name) { return GetKey(KeyFromName(name)); }
		public static bool GetKeyDown(string name) { return GetKeyDown(KeyFromName(name)); }
		public static bool GetMouseButton(int button) { return GetKey(KeyCode.Mouse0 + button); }
		public static bool GetMouseButtonDown(int button) { return GetKeyDown(KeyCode.Mouse0 + button); }
		public static bool GetMouseButtonUp(int button) { return GetKeyUp(KeyCode.Mouse0 + button); }

		static KeyCode ButtonKey(string buttonName)
		{
			switch (buttonName)
			{
				case "Fire1": return KeyCode.Mouse0;
				case "Fire2": return KeyCode.Mouse1;
				case "Fire3": return KeyCode.Mouse2;
				case "Jump": return KeyCode.Space;
				case "Submit": return KeyCode.Return;
				case "Cancel": return KeyCode.Escape;
				default: return KeyCode.None;
			}
		}
		/// <summary>
		/// Button names are fixed here and an unknown one gives false; Unity reads them from the
		/// Input Manager and throws for a name that is not set up.
		/// </summary>
		public static bool GetButton(string buttonName) { return GetKey(ButtonKey(buttonName)); }
		public static bool GetButtonDown(string buttonName) { return GetKeyDown(ButtonKey(buttonName)); }
		public static bool GetButtonUp(string buttonName) { return GetKeyUp(ButtonKey(buttonName)); }
		public static float GetAxisRaw(string axisName)
		{
			switch (axisName)
			{
				case "Horizontal": return (GetKey(KeyCode.RightArrow) || GetKey(KeyCode.D) ? 1 : 0) - (GetKey(KeyCode.LeftArrow) || GetKey(KeyCode.A) ? 1 : 0);
				case "Vertical": return (GetKey(KeyCode.UpArrow) || GetKey(KeyCode.W) ? 1 : 0) - (GetKey(KeyCode.DownArrow) || GetKey(KeyCode.S) ? 1 : 0);
				default: return 0;
			}
		}
		/// <summary>
		/// The raw value with no smoothing, unlike Unity, whose keyboard axes ease toward -1, 0 or
		/// 1.
		/// </summary>
		public static float GetAxis(string axisName) { return GetAxisRaw(axisName); }
		/// <summary>
		/// Always empty here; Unity lists the connected joysticks.
		/// </summary>
		public static string[] GetJoystickNames() { return new string[0]; }
		public static void ResetInputAxes() { held.Clear(); down.Clear(); up.Clear(); }
	}
}

namespace UnityEngine.SocialPlatforms
{
	public interface ILocalUser { }
}
