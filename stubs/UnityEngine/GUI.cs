// Stands in for the Unity engine: the immediate-mode GUI, which records what each pass draws and takes queued clicks and typing.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum EventType { KeyDown = 4, KeyUp = 5, Repaint = 7, Used = 12 }
	public enum ScaleMode { StretchToFill = 0 }
	public enum TextAnchor { LowerCenter = 7 }
	public enum TextAlignment { Center = 1 }

	public sealed class Event
	{
		public static Event current { get; internal set; }
		public EventType type;
		public KeyCode keyCode;
		public char character;
		public Event() { }
		public Event(EventType type) { this.type = type; }
		public bool isKey { get { return type == EventType.KeyDown || type == EventType.KeyUp; } }
		public void Use() { type = EventType.Used; }
	}

	public sealed class GUIUtility
	{
		public static int keyboardControl { get; set; }
	}

	public class GUIContent
	{
		/// <summary>
		/// Unity keeps one shared GUIContent.none, while this stub builds a new empty instance on
		/// each read.
		/// </summary>
		public static GUIContent none { get { return new GUIContent(""); } }
		public string text = "";
		public Texture image;
		public string tooltip = "";
		public GUIContent() { }
		public GUIContent(string text) { this.text = text ?? ""; }
		public GUIContent(string text, string tooltip) { this.text = text ?? ""; this.tooltip = tooltip ?? ""; }
		public GUIContent(Texture image) { this.image = image; }
		public GUIContent(Texture image, string tooltip) { this.image = image; this.tooltip = tooltip ?? ""; }
	}

	public class GUIStyleState
	{
		public Texture2D background;
	}

	public class GUIStyle
	{
		public static GUIStyle none { get { return new GUIStyle { name = "none" }; } }
		public string name = "";
		public GUIStyleState normal = new GUIStyleState(), hover = new GUIStyleState(), active = new GUIStyleState();
		public GUIStyleState onNormal = new GUIStyleState(), onHover = new GUIStyleState(), onActive = new GUIStyleState();
		public int fontSize;
		public float fixedWidth, fixedHeight;

		public GUIStyle() { }
		public static implicit operator GUIStyle(string str) { return GUI.skin.FindStyle(str); }

		float Size { get { return fontSize > 0 ? fontSize : 12; } }
		public float lineHeight { get { return (float)Math.Ceiling(Size * 1.25f); } }
		// A plausible size: half the font size per character, one line per text line.
		public Vector2 CalcSize(GUIContent content)
		{
			float w = 0;
			string[] lines = (content.text ?? "").Split('\n');
			foreach (string l in lines) w = Math.Max(w, l.Length * Size * 0.5f);
			float h = lines.Length * lineHeight;
			if (content.image != null) { w += content.image.width; h = Math.Max(h, content.image.height); }
			return new Vector2(fixedWidth > 0 ? fixedWidth : w + 4, fixedHeight > 0 ? fixedHeight : h + 4);
		}
	}

	// A skin answers a blank style of the asked name when it has none.
	public sealed class GUISkin : ScriptableObject
	{
		Dictionary<string, GUIStyle> styles = new Dictionary<string, GUIStyle>();
		/// <summary>
		/// Unlike Unity, whose FindStyle gives null for a name the skin lacks, this stub creates
		/// and keeps a blank style of that name. A later lookup of the same name then returns that
		/// same instance, and an unknown style name never fails.
		/// </summary>
		public GUIStyle FindStyle(string styleName)
		{
			styleName = styleName ?? "";
			GUIStyle s;
			if (!styles.TryGetValue(styleName, out s)) styles[styleName] = s = new GUIStyle { name = styleName };
			return s;
		}
		public GUIStyle label { get { return FindStyle("label"); } set { styles["label"] = value; } }
		public GUIStyle button { get { return FindStyle("button"); } set { styles["button"] = value; } }
		public GUIStyle textField { get { return FindStyle("textfield"); } set { styles["textfield"] = value; } }
	}

	public class GUI
	{
		public delegate void WindowFunction(int id);

		static GUISkin defaultSkin = new GUISkin { name = "Default" };
		static GUISkin currentSkin;
		static List<Vector2> groups = new List<Vector2>();
		static List<GuiItem> record = new List<GuiItem>();
		static bool recording;
		static string click;
		static List<KeyValuePair<string, string>> typing = new List<KeyValuePair<string, string>>();
		static HashSet<string> fieldNames = new HashSet<string>(), lastFieldNames = new HashSet<string>();
		static int fieldCount;
		static string nextControlName, focusedControl;

		public static Color color = Color.white;
		public static Color backgroundColor = Color.white;
		public static Color contentColor = Color.white;
		public static bool enabled = true;
		public static bool changed;
		public static int depth;
		public static string tooltip = "";
		public static GUISkin skin { get { return currentSkin ?? defaultSkin; } set { currentSkin = value; } }

		internal static void ResetState()
		{
			defaultSkin = new GUISkin { name = "Default" };
			currentSkin = null;
			color = backgroundColor = contentColor = Color.white;
			enabled = true;
			depth = 0;
			tooltip = "";
			focusedControl = nextControlName = null;
			lastFieldNames.Clear();
			Event.current = null;
		}

		internal static void BeginPass(bool record_, Event e)
		{
			recording = record_;
			Event.current = e;
			record = new List<GuiItem>();
			tooltip = "";
			if (!recording) return;
			click = EngineHost.clicks.Count > 0 ? EngineHost.clicks.Dequeue() : null;
			typing = new List<KeyValuePair<string, string>>(EngineHost.typing);
			EngineHost.typing.Clear();
			fieldNames = new HashSet<string>();
			fieldCount = 0;
		}
		internal static void BeginBehaviour()
		{
			currentSkin = null;
			color = backgroundColor = contentColor = Color.white;
			enabled = true;
			changed = false;
			groups.Clear();
			nextControlName = null;
		}
		internal static List<GuiItem> EndPass()
		{
			if (click != null) Console.WriteLine("No control matched the click on \"" + click + "\"");
			lastFieldNames = fieldNames;
			Event.current = null;
			recording = false;
			return record;
		}

		static Rect ToScreen(Rect r)
		{
			foreach (Vector2 g in groups) { r.x += g.x; r.y += g.y; }
			return r;
		}
		static string TextureName(Texture t) { return t == null ? null : t.name; }
		static void Record(string kind, Rect position, string text, GUIStyle style, Texture image)
		{
			if (recording) record.Add(new GuiItem { kind = kind, rect = ToScreen(position), text = text ?? "", style = style != null ? style.name : "", texture = TextureName(image) });
		}
		static bool Same(string a, string b) { return !string.IsNullOrEmpty(a) && string.Equals(a, b, StringComparison.OrdinalIgnoreCase); }
		// Records a clickable control; true when the click queued for this pass names it.
		static bool Clickable(string kind, Rect position, GUIContent content, GUIStyle style)
		{
			Record(kind, position, content.text, style, content.image);
			nextControlName = null;
			if (!recording) return false;
			record[record.Count - 1].tooltip = content.tooltip;
			Rect screen = ToScreen(position);
			Vector3 m = EngineHost.MousePosition;
			if (!string.IsNullOrEmpty(content.tooltip) && screen.Contains(new Vector2(m.x, Screen.height - m.y))) tooltip = content.tooltip;
			if (click == null || !enabled) return false;
			// Unity decides a click from the mouse position against the rect. Here the queued
			// click matches the control's text, tooltip, style name or texture name, ignoring
			// case. The rect only matters for the tooltip, so a control outside the screen or
			// under another can still be clicked. Only the first matching control in the pass
			// takes the click, because it is cleared just below.
			if (!Same(click, content.text) && !Same(click, content.tooltip) && !Same(click, style != null ? style.name : null) && !Same(click, TextureName(content.image))) return false;
			click = null;
			if (!string.IsNullOrEmpty(content.tooltip)) tooltip = content.tooltip;
			changed = true;
			return true;
		}
		static string Field(string kind, Rect position, string text, int maxLength, GUIStyle style, char mask)
		{
			string controlName = nextControlName;
			nextControlName = null;
			if (recording)
			{
				bool first = fieldCount++ == 0;
				if (controlName != null) fieldNames.Add(controlName);
				bool focusedHere = focusedControl != null && lastFieldNames.Contains(focusedControl) ? controlName == focusedControl : first;
				// Typed text goes to the field of that control name, to the Nth field of the pass ("#N"), or to the focused one.
				int i = typing.FindIndex(t => t.Key != null ? t.Key == controlName || t.Key == "#" + fieldCount : focusedHere);
				if (i >= 0 && enabled)
				{
					text = typing[i].Value ?? "";
					typing.RemoveAt(i);
					if (maxLength > 0 && text.Length > maxLength) text = text.Substring(0, maxLength);
					if (controlName != null) focusedControl = controlName;
					changed = true;
				}
			}
			Record(kind, position, mask != '\0' ? new string(mask, (text ?? "").Length) : text, style, null);
			return text;
		}

		public static void Label(Rect position, string text) { Label(position, new GUIContent(text), skin.label); }
		public static void Label(Rect position, string text, GUIStyle style) { Label(position, new GUIContent(text), style); }
		public static void Label(Rect position, Texture image) { Label(position, new GUIContent(image), skin.label); }
		public static void Label(Rect position, Texture image, GUIStyle style) { Label(position, new GUIContent(image), style); }
		public static void Label(Rect position, GUIContent content) { Label(position, content, skin.label); }
		public static void Label(Rect position, GUIContent content, GUIStyle style)
		{
			Record("Label", position, content.text, style, content.image);
			if (recording && !string.IsNullOrEmpty(content.tooltip))
			{
				Vector3 m = EngineHost.MousePosition;
				if (ToScreen(position).Contains(new Vector2(m.x, Screen.height - m.y))) tooltip = content.tooltip;
			}
		}
		public static void DrawTexture(Rect position, Texture image) { Record("Texture", position, "", null, image); }
		/// <summary>
		/// The scale mode is ignored: the texture is only recorded with its rect, whereas Unity
		/// fits the image into the rect by that mode.
		/// </summary>
		public static void DrawTexture(Rect position, Texture image, ScaleMode scaleMode) { Record("Texture", position, "", null, image); }

		public static bool Button(Rect position, string text) { return Button(position, new GUIContent(text), skin.button); }
		public static bool Button(Rect position, string text, GUIStyle style) { return Button(position, new GUIContent(text), style); }
		public static bool Button(Rect position, Texture image, GUIStyle style) { return Button(position, new GUIContent(image), style); }
		public static bool Button(Rect position, GUIContent content) { return Button(position, content, skin.button); }
		public static bool Button(Rect position, GUIContent content, GUIStyle style) { return Clickable("Button", position, content, style); }
		public static bool Toggle(Rect position, bool value, string text, GUIStyle style) { return Toggle(position, value, new GUIContent(text), style); }
		public static bool Toggle(Rect position, bool value, GUIContent content, GUIStyle style)
		{
			return Clickable(value ? "Toggle(on)" : "Toggle(off)", position, content, style) ? !value : value;
		}

		public static string TextField(Rect position, string text, int maxLength) { return Field("TextField", position, text, maxLength, skin.textField, '\0'); }
		public static string TextField(Rect position, string text, int maxLength, GUIStyle style) { return Field("TextField", position, text, maxLength, style, '\0'); }
		public static string TextArea(Rect position, string text, int maxLength, GUIStyle style) { return Field("TextArea", position, text, maxLength, style, '\0'); }
		public static string PasswordField(Rect position, string password, char maskChar, int maxLength, GUIStyle style) { return Field("PasswordField", position, password, maxLength, style, maskChar); }

		public static void SetNextControlName(string name) { nextControlName = name; }
		public static void FocusControl(string name)
		{
			focusedControl = string.IsNullOrEmpty(name) ? null : name;
			GUIUtility.keyboardControl = focusedControl == null ? 0 : focusedControl.GetHashCode() | 1;
		}

		public static void BeginGroup(Rect position) { BeginGroup(position, GUIContent.none, GUIStyle.none); }
		public static void BeginGroup(Rect position, GUIContent content, GUIStyle style)
		{
			if (content.image != null || !string.IsNullOrEmpty(content.text)) Record("Group", position, content.text, style, content.image);
			groups.Add(new Vector2(position.x, position.y));
		}
		public static void EndGroup() { if (groups.Count > 0) groups.RemoveAt(groups.Count - 1); }

		public static Rect Window(int id, Rect clientRect, WindowFunction func, string text, GUIStyle style)
		{
			Record("Window", clientRect, text, style, null);
			groups.Add(new Vector2(clientRect.x, clientRect.y));
			try { func(id); }
			finally { groups.RemoveAt(groups.Count - 1); }
			return clientRect;
		}
	}
}
