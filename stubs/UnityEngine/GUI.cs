// Engine stand-in: IMGUI. Controls take the host's input events and record what they draw (kind,
// screen rect, text) for the runner's `show`; no pixels are drawn, styles only keep their values.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	/// <summary>
	/// Only these five event kinds exist, with Unity's numbers, so Unity's MouseMove, MouseDrag,
	/// ScrollWheel and Layout events never occur here.
	/// </summary>
	public enum EventType { MouseDown = 0, MouseUp = 1, KeyDown = 4, KeyUp = 5, Repaint = 7 }

	[System.Flags]
	public enum EventModifiers { None = 0, Shift = 1, Control = 2, Alt = 4 }

	/// <summary>
	/// Only these keys exist, unlike Unity's full KeyCode list, so the runner's key commands print
	/// a bad command for any other key name.
	/// </summary>
	public enum KeyCode { None = 0, Return = 13, BackQuote = 96, M = 109, LeftControl = 306, LeftAlt = 308 }

	public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter }

	public enum ScaleMode { StretchToFill, ScaleAndCrop, ScaleToFit }

	public class Event
	{
		public static Event current;
		public EventType type;
		public KeyCode keyCode;
		public EventModifiers modifiers;
		public int button;
		internal Event(EventType type, int button) { this.type = type; this.button = button; }
		internal Event(EventType type, KeyCode key, EventModifiers modifiers) { this.type = type; keyCode = key; this.modifiers = modifiers; }
		public bool isKey { get { return type == EventType.KeyDown || type == EventType.KeyUp; } }
		// Relative to the current window or scroll view.
		public Vector2 mousePosition { get { Vector2 o = GUI.Origin; return new Vector2(EngineHost.mouse.x - o.x, EngineHost.mouse.y - o.y); } }
	}

	public class GUIContent
	{
		public string text = "";
		public Texture image;
		public string tooltip = "";
		public GUIContent(string text) { this.text = text; }
		public GUIContent(Texture image) { this.image = image; }
		public GUIContent(Texture image, string tooltip) { this.image = image; this.tooltip = tooltip; }
		public GUIContent(string text, Texture image, string tooltip) { this.text = text; this.image = image; this.tooltip = tooltip; }
	}

	public class GUIStyle
	{
		public string name = "";
		public RectOffset padding = new RectOffset();
		public TextAnchor alignment;
		public static GUIStyle none { get { return new GUIStyle(); } }
		public GUIStyle() { }
		public GUIStyle(GUIStyle other) { name = other.name; padding = other.padding; alignment = other.alignment; }
		public static implicit operator GUIStyle(string styleName) { return new GUIStyle { name = styleName }; }
	}

	public class GUISkin : Object
	{
		public GUIStyle button = new GUIStyle { name = "button" };
		public GUIStyle label = new GUIStyle { name = "label" };
	}

	public static class GUI
	{
		public delegate void WindowFunction(int id);

		public static GUISkin skin;
		public static string tooltip = "";
		static readonly List<Vector2> origins = new List<Vector2>();
		static readonly List<Rect> clips = new List<Rect>();
		static string nextName, focusName;
		static readonly Dictionary<string, string> names = new Dictionary<string, string>();
		internal static string focused;
		static Vector2 pressedAt;

		internal static Vector2 Origin { get { return origins.Count == 0 ? Vector2.zero : origins[origins.Count - 1]; } }
		internal static void BeginScript()
		{
			origins.Clear();
			clips.Clear();
			tooltip = "";
			if (Event.current.type == EventType.MouseDown)
				pressedAt = EngineHost.mouse;
		}

		static Rect ToScreen(Rect r) { Vector2 o = Origin; return new Rect(r.x + o.x, r.y + o.y, r.width, r.height); }
		static bool Visible(Vector2 p) { return clips.All(c => c.Contains(p)); }
		static bool Over(Rect screen) { return screen.Contains(EngineHost.mouse) && Visible(EngineHost.mouse); }
		static bool Is(EventType t) { return Event.current.type == t && Event.current.button == 0; }
		static bool Clicked(Rect screen) { return Is(EventType.MouseUp) && Over(screen) && screen.Contains(pressedAt); }

		static void Draw(string kind, Rect screen, GUIContent content)
		{
			if (content.tooltip != "" && Over(screen))
				tooltip = content.tooltip;
			if (Event.current.type != EventType.Repaint)
				return;
			string text = content.text;
			if (content.image != null) text += "[" + content.image.name + "]";
			if (content.tooltip != "") text += " {" + content.tooltip + "}";
			EngineHost.Controls.Add(kind + " " + screen + " " + text);
		}

		public static bool Button(Rect position, string text) { return Button(position, new GUIContent(text)); }
		public static bool Button(Rect position, Texture image) { return Button(position, new GUIContent(image)); }
		public static bool Button(Rect position, Texture image, GUIStyle style) { return Button(position, new GUIContent(image)); }
		public static bool Button(Rect position, GUIContent content)
		{
			Rect s = ToScreen(position);
			Draw("Button", s, content);
			return Clicked(s);
		}

		// True while the left button, pressed inside it, is held there.
		public static bool RepeatButton(Rect position, Texture image, GUIStyle style)
		{
			Rect s = ToScreen(position);
			Draw("RepeatButton", s, new GUIContent(image));
			return EngineHost.buttons.Contains(0) && Over(s) && s.Contains(pressedAt);
		}

		public static bool Toggle(Rect position, bool value, string text)
		{
			Rect s = ToScreen(position);
			Draw("Toggle", s, new GUIContent((value ? "[x] " : "[ ] ") + text));
			return Clicked(s) ? !value : value;
		}

		public static void Label(Rect position, string text) { Label(position, new GUIContent(text)); }
		public static void Label(Rect position, string text, GUIStyle style) { Label(position, new GUIContent(text)); }
		public static void Label(Rect position, GUIContent content) { Draw("Label", ToScreen(position), content); }
		public static void Box(Rect position, string text) { Draw("Box", ToScreen(position), new GUIContent(text)); }
		public static void DrawTexture(Rect position, Texture image) { Draw("Texture", ToScreen(position), new GUIContent(image)); }
		public static void DrawTexture(Rect position, Texture image, ScaleMode scaleMode, bool alphaBlend, float imageAspect) { DrawTexture(position, image); }

		public static float HorizontalSlider(Rect position, float value, float leftValue, float rightValue)
		{
			Rect s = ToScreen(position);
			Draw("Slider", s, new GUIContent(value.ToString(System.Globalization.CultureInfo.InvariantCulture)));
			if (Is(EventType.MouseDown) && Over(s))
				value = leftValue + (EngineHost.mouse.x - s.x) / s.width * (rightValue - leftValue);
			return value;
		}

		public static int SelectionGrid(Rect position, int selected, string[] texts, int xCount, GUIStyle style)
		{
			return SelectionGrid(position, selected, texts.Select(t => new GUIContent(t)).ToArray(), xCount, style);
		}
		public static int SelectionGrid(Rect position, int selected, GUIContent[] contents, int xCount, GUIStyle style)
		{
			Rect s = ToScreen(position);
			int rows = (contents.Length + xCount - 1) / xCount;
			float w = s.width / xCount, h = rows == 0 ? 0 : s.height / rows;
			for (int i = 0; i < contents.Length; i++)
				Draw(i == selected ? "Selected" : "Cell", new Rect(s.x + i % xCount * w, s.y + i / xCount * h, w, h), contents[i]);
			if (Clicked(s) && rows > 0)
			{
				int i = (int)((EngineHost.mouse.y - s.y) / h) * xCount + (int)((EngineHost.mouse.x - s.x) / w);
				if (i < contents.Length)
					return i;
			}
			return selected;
		}

		// A click inside takes the keyboard focus; the focused field then gets the typed text.
		public static string TextField(Rect position, string text) { return TextField(position, text, int.MaxValue); }
		public static string TextArea(Rect position, string text) { return Field("TextArea", position, text, int.MaxValue); }
		public static string TextField(Rect position, string text, int maxLength) { return Field("TextField", position, text, maxLength); }
		static string Field(string kind, Rect position, string text, int maxLength)
		{
			Rect s = ToScreen(position);
			string key = s.ToString();
			if (nextName != null)
			{
				names[nextName] = key;
				if (focusName == nextName) { focused = key; focusName = null; }
				nextName = null;
			}
			if (Is(EventType.MouseDown) && Over(s))
				focused = key;
			if (focused == key && EngineHost.typed != null)
			{
				// Typed text replaces the whole field, cut to maxLength, rather than being
				// inserted at a cursor as in Unity. Fields are keyed by screen rect, so two fields
				// at the same rect share focus.
				text = EngineHost.typed.Length > maxLength ? EngineHost.typed.Substring(0, maxLength) : EngineHost.typed;
				EngineHost.typed = null;
			}
			Draw(focused == key ? kind + "*" : kind, s, new GUIContent(text));
			return text;
		}

		public static void SetNextControlName(string name) { nextName = name; }
		public static string GetNameOfFocusedControl() { return names.Where(n => n.Value == focused).Select(n => n.Key).FirstOrDefault() ?? ""; }
		public static void FocusControl(string name)
		{
			if (names.ContainsKey(name)) focused = names[name];
			else focusName = name;
		}

		public static Vector2 BeginScrollView(Rect position, Vector2 scrollPosition, Rect viewRect)
		{
			Rect s = ToScreen(position);
			clips.Add(s);
			origins.Add(new Vector2(s.x - scrollPosition.x, s.y - scrollPosition.y));
			// The scroll position comes back unchanged and viewRect is ignored, unlike Unity,
			// where the user can scroll.
			return scrollPosition;
		}
		public static void EndScrollView()
		{
			clips.RemoveAt(clips.Count - 1);
			origins.RemoveAt(origins.Count - 1);
		}

		// Calls its function with the window's origin.
		public static Rect Window(int id, Rect clientRect, WindowFunction func, string text) { return Window(id, clientRect, func, text, null); }
		public static Rect Window(int id, Rect clientRect, WindowFunction func, string text, GUIStyle style)
		{
			// The window is drawn and its function called in place, with the id and style unused;
			// DragWindow does nothing and ModalWindow blocks nothing, unlike Unity.
			Draw("Window", clientRect, new GUIContent(text));
			clips.Add(clientRect);
			origins.Add(new Vector2(clientRect.x, clientRect.y));
			func(id);
			origins.RemoveAt(origins.Count - 1);
			clips.RemoveAt(clips.Count - 1);
			return clientRect;
		}
		public static Rect ModalWindow(int id, Rect clientRect, WindowFunction func, string text) { return Window(id, clientRect, func, text); }
		public static void DragWindow() { }
		public static void DragWindow(Rect position) { }
	}
}
