// Stand-in for the Unity engine's immediate-mode GUI (UnityEngine.GUI, GUILayout, GUISkin, GUIStyle):
// draws nothing; IMGUIHost runs the OnGUI passes, records what the Repaint pass draws (kind, rect,
// text) for the host to print, and makes buttons return true when the host clicks them.
using System;
using System.Collections.Generic;

namespace UnityEngine {
	public enum TextAnchor {
		UpperLeft = 0,
		UpperCenter = 1,
		UpperRight = 2,
		MiddleLeft = 3,
		MiddleCenter = 4,
		MiddleRight = 5,
		LowerLeft = 6,
		LowerCenter = 7,
		LowerRight = 8
	}

	[Serializable]
	public class GUIStyleState {
		public Color textColor { get; set; } = new Color(0f, 0f, 0f, 1f);
		public Texture2D background { get; set; }
	}

	[Serializable]
	public class GUIStyle {
		static GUIStyle s_None;

		/// <summary>The shared empty style (draws nothing around its content).</summary>
		public static GUIStyle none {
			get {
				if (s_None == null)
					s_None = new GUIStyle { name = "none" };
				return s_None;
			}
		}

		public string name { get; set; } = "";
		public GUIStyleState normal { get; set; } = new GUIStyleState();
		public int fontSize { get; set; }
		public TextAnchor alignment { get; set; }
		public RectOffset padding { get; set; } = new RectOffset(0, 0, 0, 0);
	}

	[Serializable]
	public class GUISettings {
		public bool doubleClickSelectsWord { get; set; } = true;
		public Color cursorColor { get; set; } = new Color(1f, 1f, 1f, 1f);
		public float cursorFlashSpeed { get; set; } = -1f;
		public Color selectionColor { get; set; } = new Color(0.5f, 0.5f, 1f, 1f);
	}

	/// <summary>A set of styles (an asset in Unity). Every style of a new skin exists.</summary>
	public class GUISkin : Object {
		public Font font { get; set; }
		public GUIStyle box { get; set; } = new GUIStyle { name = "box" };
		public GUIStyle label { get; set; } = new GUIStyle { name = "label" };
		public GUISettings settings { get; } = new GUISettings();

		/// <summary>The skin GUI.skin falls back to: Unity's usual alignments and white text.</summary>
		internal static GUISkin CreateDefault() {
			GUISkin skin = new GUISkin();
			skin.name = "DefaultSkin";
			Color text = new Color(1f, 1f, 1f, 1f);
			foreach (GUIStyle style in new GUIStyle[] { skin.box, skin.label })
				style.normal.textColor = text;
			skin.box.alignment = TextAnchor.UpperCenter;
			skin.box.padding = new RectOffset(4, 4, 4, 4);
			skin.label.alignment = TextAnchor.UpperLeft;
			return skin;
		}
	}

	public sealed class GUILayoutOption {
		internal enum Kind { Width, Height }

		internal readonly Kind kind;
		internal readonly float value;

		internal GUILayoutOption(Kind kind, float value) {
			this.kind = kind;
			this.value = value;
		}
	}

	/// <summary>Unity's IMGUI functions: nothing is drawn; IMGUIHost records what the Repaint pass draws.</summary>
	public static class GUI {
		static GUISkin defaultSkin;
		static GUISkin currentSkin;
		static readonly List<Vector2> clips = new List<Vector2>();

		static GUI() {
			EngineLoop.Resetting += ResetAll;
			ResetState();
		}

		static void ResetAll() {
			defaultSkin = null;
			ResetState();
		}

		/// <summary>The state each OnGUI pass starts with (default skin, white, enabled).</summary>
		internal static void ResetState() {
			currentSkin = null;
			color = new Color(1f, 1f, 1f, 1f);
			enabled = true;
			clips.Clear();
			GUILayout.ResetState();
		}

		/// <summary>The skin in use; setting null restores the default skin.</summary>
		public static GUISkin skin {
			get {
				if (!ReferenceEquals(currentSkin, null))
					return currentSkin;
				if (ReferenceEquals(defaultSkin, null))
					defaultSkin = GUISkin.CreateDefault();
				return defaultSkin;
			}
			set { currentSkin = value; }
		}

		public static Color color { get; set; }
		public static bool enabled { get; set; }

		// Where (0,0) of the current group or scroll view lies on the screen.
		internal static Vector2 ClipOffset {
			get { return clips.Count == 0 ? new Vector2(0f, 0f) : clips[clips.Count - 1]; }
		}

		internal static void PushClip(float x, float y) {
			Vector2 offset = ClipOffset;
			clips.Add(new Vector2(offset.x + x, offset.y + y));
		}

		internal static void PopClip() {
			if (clips.Count > 0)
				clips.RemoveAt(clips.Count - 1);
		}

		internal static Rect ToScreen(Rect position) {
			Vector2 offset = ClipOffset;
			return new Rect(position.x + offset.x, position.y + offset.y, position.width, position.height);
		}

		internal static string NameOf(Texture image) {
			if (ReferenceEquals(image, null))
				return "";
			return image.name ?? "";
		}

		// Records the control and says whether it was clicked in this pass (host click by label, or a
		// queued MouseDown inside its rect). Disabled buttons take the click and do nothing.
		internal static bool DoButton(Rect position, string text) {
			Rect screen = ToScreen(position);
			IMGUIHost.Record("Button", screen, text);
			Event e = Event.current;
			if (e == null)
				return false;
			if (IMGUIHost.TakeClick(text))
				return enabled;
			if (e.type == EventType.MouseDown && screen.Contains(e.screenMousePosition) && enabled) {
				e.Use();
				return true;
			}
			return false;
		}

		public static void Label(Rect position, string text) {
			IMGUIHost.Record("Label", ToScreen(position), text);
		}

		public static void Label(Rect position, string text, GUIStyle style) {
			IMGUIHost.Record("Label", ToScreen(position), text);
		}

		public static void Box(Rect position, string text) {
			IMGUIHost.Record("Box", ToScreen(position), text);
		}

		public static void Box(Rect position, Texture image) {
			IMGUIHost.Record("Box", ToScreen(position), NameOf(image));
		}

		public static void DrawTexture(Rect position, Texture image) {
			IMGUIHost.Record("DrawTexture", ToScreen(position), NameOf(image));
		}

		public static bool Button(Rect position, string text, GUIStyle style) {
			return DoButton(position, text);
		}

		public static bool Button(Rect position, Texture image, GUIStyle style) {
			return DoButton(position, NameOf(image));
		}

		public static string TextField(Rect position, string text) {
			IMGUIHost.Record("TextField", ToScreen(position), text);
			return text ?? "";
		}

		public static string PasswordField(Rect position, string password, char maskChar) {
			string shown = new string(maskChar, password == null ? 0 : password.Length);
			IMGUIHost.Record("PasswordField", ToScreen(position), shown);
			return password ?? "";
		}

		public static string TextArea(Rect position, string text) {
			IMGUIHost.Record("TextArea", ToScreen(position), text);
			return text ?? "";
		}

		public static string TextArea(Rect position, string text, GUIStyle style) {
			return TextArea(position, text);
		}

		public static Vector2 BeginScrollView(Rect position, Vector2 scrollPosition, Rect viewRect) {
			PushClip(position.x - scrollPosition.x, position.y - scrollPosition.y);
			return scrollPosition;
		}

		public static Vector2 BeginScrollView(Rect position, Vector2 scrollPosition, Rect viewRect, bool alwaysShowHorizontal, bool alwaysShowVertical) {
			return BeginScrollView(position, scrollPosition, viewRect);
		}

		public static void EndScrollView() {
			PopClip();
		}
	}

	/// <summary>Automatic layout: controls are placed one after another (left to right in a horizontal
	/// group, top to bottom otherwise), sized by Width/Height options or by their text.</summary>
	public static class GUILayout {
		const float Spacing = 4f;
		const float LineHeight = 21f;

		class Group {
			public float x;
			public float y;
			public float width;
			public bool horizontal;
			public bool area;
			public float cursor;
			public float extentWidth;
			public float extentHeight;
		}

		static readonly List<Group> groups = new List<Group>();

		internal static void ResetState() {
			groups.Clear();
		}

		static Group Top {
			get {
				if (groups.Count == 0)
					groups.Add(new Group());
				return groups[groups.Count - 1];
			}
		}

		static void Option(GUILayoutOption[] options, ref float width, ref float height) {
			if (options == null)
				return;
			foreach (GUILayoutOption option in options) {
				if (option == null)
					continue;
				if (option.kind == GUILayoutOption.Kind.Width)
					width = option.value;
				else
					height = option.value;
			}
		}

		// Takes the next place in the current group.
		static Rect Place(float width, float height) {
			Group group = Top;
			Rect r;
			if (group.horizontal) {
				r = new Rect(group.x + group.cursor, group.y, width, height);
				group.cursor += width + Spacing;
				group.extentWidth = group.cursor;
				group.extentHeight = Math.Max(group.extentHeight, height);
			} else {
				r = new Rect(group.x, group.y + group.cursor, width, height);
				group.cursor += height + Spacing;
				group.extentHeight = group.cursor;
				group.extentWidth = Math.Max(group.extentWidth, width);
			}
			return r;
		}

		static Rect PlaceContent(string text, GUIStyle style, GUILayoutOption[] options) {
			Group group = Top;
			int size = style != null && style.fontSize > 0 ? style.fontSize : 12;
			float width = (text == null ? 0 : text.Length) * size * 0.6f + 12f;
			if (!group.horizontal && group.width > 0f)
				width = group.width;
			float height = Math.Max(LineHeight, size + 9f);
			Option(options, ref width, ref height);
			return Place(width, height);
		}

		public static GUILayoutOption Height(float height) {
			return new GUILayoutOption(GUILayoutOption.Kind.Height, height);
		}

		public static void BeginArea(Rect screenRect) {
			GUI.PushClip(screenRect.x, screenRect.y);
			groups.Add(new Group { width = screenRect.width, area = true });
		}

		public static void EndArea() {
			if (groups.Count > 0 && groups[groups.Count - 1].area)
				groups.RemoveAt(groups.Count - 1);
			GUI.PopClip();
		}

		static void BeginGroup(bool horizontal) {
			Group parent = Top;
			Group group = new Group { horizontal = horizontal };
			if (parent.horizontal) {
				group.x = parent.x + parent.cursor;
				group.y = parent.y;
			} else {
				group.x = parent.x;
				group.y = parent.y + parent.cursor;
				group.width = horizontal ? 0f : parent.width;
			}
			groups.Add(group);
		}

		static void EndGroup() {
			if (groups.Count < 2 || groups[groups.Count - 1].area)
				return;
			Group group = groups[groups.Count - 1];
			groups.RemoveAt(groups.Count - 1);
			Place(Math.Max(0f, group.extentWidth - (group.horizontal ? Spacing : 0f)),
				Math.Max(0f, group.extentHeight - (group.horizontal ? 0f : Spacing)));
		}

		public static void BeginHorizontal(params GUILayoutOption[] options) {
			BeginGroup(true);
		}

		public static void EndHorizontal() {
			EndGroup();
		}

		public static void Box(string text, params GUILayoutOption[] options) {
			IMGUIHost.Record("Box", GUI.ToScreen(PlaceContent(text, GUI.skin.box, options)), text);
		}
	}

	/// <summary>Host side of IMGUI: runs the OnGUI passes of a frame, keeps what the last Repaint pass
	/// drew, and takes clicks, keys and mouse downs for the next frame.</summary>
	public static class IMGUIHost {
		public class Item {
			public string Kind;
			public Rect Rect;
			public string Text;
			public bool Enabled;
			public Color Color;

			public override string ToString() {
				return Kind + " \"" + Text + "\" (" + Rect.x + ", " + Rect.y + ", " + Rect.width + ", " + Rect.height + ")" + (Enabled ? "" : " disabled");
			}
		}

		/// <summary>What the last frame's Repaint pass drew, in drawing order.</summary>
		public static readonly List<Item> Drawn = new List<Item>();

		/// <summary>Labels clicked that no button took in the frame after the click: dropped, for the
		/// host to report (it clears the list).</summary>
		public static readonly List<string> Dropped = new List<string>();

		static readonly List<Event> queue = new List<Event>();
		static readonly List<string> clicks = new List<string>();
		static bool recording;

		static IMGUIHost() {
			EngineLoop.Resetting += Clear;
		}

		static void Clear() {
			Drawn.Clear();
			queue.Clear();
			clicks.Clear();
			Dropped.Clear();
			recording = false;
		}

		/// <summary>The next frame's GUI.Button drawn with this text (a texture button: the texture's
		/// name) returns true once. Also queues an event pass so the click is handled before the Repaint.</summary>
		public static void Click(string label) {
			clicks.Add(label ?? "");
			queue.Add(new Event { type = EventType.Layout });
		}

		/// <summary>A KeyDown event for the next frame's OnGUI (Event.current.keyCode, modifiers).</summary>
		public static void QueueKey(KeyCode key, EventModifiers modifiers) {
			queue.Add(new Event { type = EventType.KeyDown, keyCode = key, modifiers = modifiers });
		}

		public static void QueueMouseDown(Vector2 position) {
			queue.Add(new Event { type = EventType.MouseDown, screenMousePosition = position });
		}

		/// <summary>One frame of OnGUI: one pass per queued event, then the recorded Repaint pass; a
		/// click no button took is dropped.</summary>
		public static void RunFrame(Action callAllOnGUI) {
			Drawn.Clear();
			List<Event> events = new List<Event>(queue);
			queue.Clear();
			foreach (Event e in events)
				RunPass(e, false, callAllOnGUI);
			RunPass(new Event { type = EventType.Repaint }, true, callAllOnGUI);
			Dropped.AddRange(clicks);
			clicks.Clear();
		}

		static void RunPass(Event e, bool record, Action callAllOnGUI) {
			GUI.ResetState();
			Event.current = e;
			recording = record;
			try {
				if (callAllOnGUI != null)
					callAllOnGUI();
			} finally {
				recording = false;
				Event.current = null;
				GUI.ResetState();
			}
		}

		internal static void Record(string kind, Rect rect, string text) {
			if (!recording)
				return;
			Drawn.Add(new Item { Kind = kind, Rect = rect, Text = text ?? "", Enabled = GUI.enabled, Color = GUI.color });
		}

		internal static bool TakeClick(string text) {
			int i = clicks.IndexOf(text ?? "");
			if (i < 0)
				return false;
			clicks.RemoveAt(i);
			return true;
		}
	}
}
