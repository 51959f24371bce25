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

	public enum FontStyle {
		Normal = 0,
		Bold = 1,
		Italic = 2,
		BoldAndItalic = 3
	}

	[Serializable]
	public class GUIStyleState {
		[SerializeField] Color m_TextColor = new Color(0f, 0f, 0f, 1f);
		[SerializeField] Texture2D m_Background;

		public GUIStyleState() {
		}

		public GUIStyleState(GUIStyleState other) {
			m_TextColor = other.m_TextColor;
			m_Background = other.m_Background;
		}

		public Color textColor {
			get { return m_TextColor; }
			set { m_TextColor = value; }
		}

		public Texture2D background {
			get { return m_Background; }
			set { m_Background = value; }
		}
	}

	[Serializable]
	public class GUIStyle {
		[SerializeField] string m_Name = "";
		[SerializeField] GUIStyleState m_Normal = new GUIStyleState();
		[SerializeField] GUIStyleState m_Hover = new GUIStyleState();
		[SerializeField] GUIStyleState m_Active = new GUIStyleState();
		[SerializeField] GUIStyleState m_Focused = new GUIStyleState();
		[SerializeField] Font m_Font;
		[SerializeField] int m_FontSize;
		[SerializeField] FontStyle m_FontStyle;
		[SerializeField] TextAnchor m_Alignment;
		[SerializeField] RectOffset m_Padding = new RectOffset(0, 0, 0, 0);
		[SerializeField] RectOffset m_Margin = new RectOffset(0, 0, 0, 0);
		[SerializeField] RectOffset m_Border = new RectOffset(0, 0, 0, 0);
		[SerializeField] bool m_WordWrap;
		[SerializeField] bool m_RichText = true;
		[SerializeField] float m_FixedWidth;
		[SerializeField] float m_FixedHeight;

		static GUIStyle s_None;

		public GUIStyle() {
		}

		/// <summary>A copy of other (its states and offsets copied too).</summary>
		public GUIStyle(GUIStyle other) {
			if (other == null)
				return;
			m_Name = other.m_Name;
			m_Normal = new GUIStyleState(other.m_Normal);
			m_Hover = new GUIStyleState(other.m_Hover);
			m_Active = new GUIStyleState(other.m_Active);
			m_Focused = new GUIStyleState(other.m_Focused);
			m_Font = other.m_Font;
			m_FontSize = other.m_FontSize;
			m_FontStyle = other.m_FontStyle;
			m_Alignment = other.m_Alignment;
			m_Padding = CopyOffset(other.m_Padding);
			m_Margin = CopyOffset(other.m_Margin);
			m_Border = CopyOffset(other.m_Border);
			m_WordWrap = other.m_WordWrap;
			m_RichText = other.m_RichText;
			m_FixedWidth = other.m_FixedWidth;
			m_FixedHeight = other.m_FixedHeight;
		}

		static RectOffset CopyOffset(RectOffset o) {
			return o == null ? null : new RectOffset(o.left, o.right, o.top, o.bottom);
		}

		/// <summary>The shared empty style (draws nothing around its content).</summary>
		public static GUIStyle none {
			get {
				if (s_None == null)
					s_None = new GUIStyle { name = "none" };
				return s_None;
			}
		}

		public string name {
			get { return m_Name; }
			set { m_Name = value; }
		}

		public GUIStyleState normal {
			get { return m_Normal; }
			set { m_Normal = value; }
		}

		public GUIStyleState hover {
			get { return m_Hover; }
			set { m_Hover = value; }
		}

		public GUIStyleState active {
			get { return m_Active; }
			set { m_Active = value; }
		}

		public GUIStyleState focused {
			get { return m_Focused; }
			set { m_Focused = value; }
		}

		public Font font {
			get { return m_Font; }
			set { m_Font = value; }
		}

		public int fontSize {
			get { return m_FontSize; }
			set { m_FontSize = value; }
		}

		public FontStyle fontStyle {
			get { return m_FontStyle; }
			set { m_FontStyle = value; }
		}

		public TextAnchor alignment {
			get { return m_Alignment; }
			set { m_Alignment = value; }
		}

		public RectOffset padding {
			get { return m_Padding; }
			set { m_Padding = value; }
		}

		public RectOffset margin {
			get { return m_Margin; }
			set { m_Margin = value; }
		}

		public RectOffset border {
			get { return m_Border; }
			set { m_Border = value; }
		}

		public bool wordWrap {
			get { return m_WordWrap; }
			set { m_WordWrap = value; }
		}

		public bool richText {
			get { return m_RichText; }
			set { m_RichText = value; }
		}

		public float fixedWidth {
			get { return m_FixedWidth; }
			set { m_FixedWidth = value; }
		}

		public float fixedHeight {
			get { return m_FixedHeight; }
			set { m_FixedHeight = value; }
		}

		public override string ToString() {
			return "GUIStyle '" + m_Name + "'";
		}
	}

	[Serializable]
	public class GUISettings {
		[SerializeField] bool m_DoubleClickSelectsWord = true;
		[SerializeField] bool m_TripleClickSelectsLine = true;
		[SerializeField] Color m_CursorColor = new Color(1f, 1f, 1f, 1f);
		[SerializeField] float m_CursorFlashSpeed = -1f;
		[SerializeField] Color m_SelectionColor = new Color(0.5f, 0.5f, 1f, 1f);

		public bool doubleClickSelectsWord {
			get { return m_DoubleClickSelectsWord; }
			set { m_DoubleClickSelectsWord = value; }
		}

		public bool tripleClickSelectsLine {
			get { return m_TripleClickSelectsLine; }
			set { m_TripleClickSelectsLine = value; }
		}

		public Color cursorColor {
			get { return m_CursorColor; }
			set { m_CursorColor = value; }
		}

		public float cursorFlashSpeed {
			get { return m_CursorFlashSpeed; }
			set { m_CursorFlashSpeed = value; }
		}

		public Color selectionColor {
			get { return m_SelectionColor; }
			set { m_SelectionColor = value; }
		}
	}

	/// <summary>A set of styles (an asset in Unity). Every style of a new skin exists.</summary>
	public class GUISkin : Object {
		[SerializeField] Font m_Font;
		[SerializeField] GUIStyle m_box = new GUIStyle { name = "box" };
		[SerializeField] GUIStyle m_button = new GUIStyle { name = "button" };
		[SerializeField] GUIStyle m_label = new GUIStyle { name = "label" };
		[SerializeField] GUIStyle m_textField = new GUIStyle { name = "textfield" };
		[SerializeField] GUIStyle m_textArea = new GUIStyle { name = "textarea" };
		[SerializeField] GUIStyle m_toggle = new GUIStyle { name = "toggle" };
		[SerializeField] GUIStyle m_window = new GUIStyle { name = "window" };
		[SerializeField] GUIStyle m_ScrollView = new GUIStyle { name = "scrollview" };
		[SerializeField] GUIStyle[] m_CustomStyles = new GUIStyle[0];
		[SerializeField] GUISettings m_Settings = new GUISettings();

		public Font font {
			get { return m_Font; }
			set { m_Font = value; }
		}

		public GUIStyle box {
			get { return m_box; }
			set { m_box = value; }
		}

		public GUIStyle button {
			get { return m_button; }
			set { m_button = value; }
		}

		public GUIStyle label {
			get { return m_label; }
			set { m_label = value; }
		}

		public GUIStyle textField {
			get { return m_textField; }
			set { m_textField = value; }
		}

		public GUIStyle textArea {
			get { return m_textArea; }
			set { m_textArea = value; }
		}

		public GUIStyle toggle {
			get { return m_toggle; }
			set { m_toggle = value; }
		}

		public GUIStyle window {
			get { return m_window; }
			set { m_window = value; }
		}

		public GUIStyle scrollView {
			get { return m_ScrollView; }
			set { m_ScrollView = value; }
		}

		public GUIStyle[] customStyles {
			get { return m_CustomStyles; }
			set { m_CustomStyles = value; }
		}

		public GUISettings settings {
			get { return m_Settings; }
		}

		/// <summary>The skin GUI.skin falls back to: Unity's usual alignments and white text.</summary>
		internal static GUISkin CreateDefault() {
			GUISkin skin = new GUISkin();
			skin.name = "DefaultSkin";
			Color text = new Color(1f, 1f, 1f, 1f);
			foreach (GUIStyle style in new GUIStyle[] { skin.m_box, skin.m_button, skin.m_label, skin.m_textField, skin.m_textArea, skin.m_toggle, skin.m_window }) {
				style.normal.textColor = text;
				style.hover.textColor = text;
				style.active.textColor = text;
				style.focused.textColor = text;
			}
			skin.m_box.alignment = TextAnchor.UpperCenter;
			skin.m_box.padding = new RectOffset(4, 4, 4, 4);
			skin.m_button.alignment = TextAnchor.MiddleCenter;
			skin.m_button.padding = new RectOffset(6, 6, 3, 3);
			skin.m_label.alignment = TextAnchor.UpperLeft;
			skin.m_label.wordWrap = true;
			skin.m_textField.padding = new RectOffset(3, 3, 3, 3);
			skin.m_textArea.padding = new RectOffset(3, 3, 3, 3);
			skin.m_textArea.wordWrap = true;
			skin.m_window.alignment = TextAnchor.UpperCenter;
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
			backgroundColor = new Color(1f, 1f, 1f, 1f);
			contentColor = new Color(1f, 1f, 1f, 1f);
			enabled = true;
			depth = 0;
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
		public static Color backgroundColor { get; set; }
		public static Color contentColor { get; set; }
		public static bool enabled { get; set; }
		public static int depth { get; set; }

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

		public static void Label(Rect position, Texture image) {
			IMGUIHost.Record("Label", ToScreen(position), NameOf(image));
		}

		public static void Box(Rect position, string text) {
			IMGUIHost.Record("Box", ToScreen(position), text);
		}

		public static void Box(Rect position, string text, GUIStyle style) {
			IMGUIHost.Record("Box", ToScreen(position), text);
		}

		public static void Box(Rect position, Texture image) {
			IMGUIHost.Record("Box", ToScreen(position), NameOf(image));
		}

		public static void DrawTexture(Rect position, Texture image) {
			IMGUIHost.Record("DrawTexture", ToScreen(position), NameOf(image));
		}

		public static bool Button(Rect position, string text) {
			return DoButton(position, text);
		}

		public static bool Button(Rect position, string text, GUIStyle style) {
			return DoButton(position, text);
		}

		public static bool Button(Rect position, Texture image) {
			return DoButton(position, NameOf(image));
		}

		public static bool Button(Rect position, Texture image, GUIStyle style) {
			return DoButton(position, NameOf(image));
		}

		public static string TextField(Rect position, string text) {
			IMGUIHost.Record("TextField", ToScreen(position), text);
			return text ?? "";
		}

		public static string TextField(Rect position, string text, GUIStyle style) {
			return TextField(position, text);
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

		public static void BeginGroup(Rect position) {
			PushClip(position.x, position.y);
		}

		public static void EndGroup() {
			PopClip();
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

		public static GUILayoutOption Width(float width) {
			return new GUILayoutOption(GUILayoutOption.Kind.Width, width);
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

		public static void BeginVertical(params GUILayoutOption[] options) {
			BeginGroup(false);
		}

		public static void EndVertical() {
			EndGroup();
		}

		public static void Space(float pixels) {
			if (Top.horizontal)
				Place(pixels - Spacing, 0f);
			else
				Place(0f, pixels - Spacing);
		}

		public static void FlexibleSpace() {
		}

		public static void Box(string text, params GUILayoutOption[] options) {
			IMGUIHost.Record("Box", GUI.ToScreen(PlaceContent(text, GUI.skin.box, options)), text);
		}

		public static void Label(string text, params GUILayoutOption[] options) {
			IMGUIHost.Record("Label", GUI.ToScreen(PlaceContent(text, GUI.skin.label, options)), text);
		}

		public static bool Button(string text, params GUILayoutOption[] options) {
			return GUI.DoButton(PlaceContent(text, GUI.skin.button, options), text);
		}

		public static string TextField(string text, params GUILayoutOption[] options) {
			return GUI.TextField(PlaceContent(text, GUI.skin.textField, options), text);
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

			public override string ToString() {
				return Kind + " \"" + Text + "\" (" + Rect.x + ", " + Rect.y + ", " + Rect.width + ", " + Rect.height + ")" + (Enabled ? "" : " disabled");
			}
		}

		/// <summary>What the last frame's Repaint pass drew, in drawing order.</summary>
		public static readonly List<Item> Drawn = new List<Item>();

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
			recording = false;
		}

		/// <summary>The next GUI.Button drawn with this text (a texture button: the texture's name)
		/// returns true once. Also queues an event pass so the click is handled before the Repaint.</summary>
		public static void Click(string label) {
			clicks.Add(label ?? "");
			queue.Add(new Event { type = EventType.Layout });
		}

		/// <summary>A KeyDown event for the next frame's OnGUI (Event.current.keyCode, modifiers).</summary>
		public static void QueueKey(KeyCode key, EventModifiers modifiers) {
			queue.Add(new Event { type = EventType.KeyDown, keyCode = key, modifiers = modifiers, character = CharacterOf(key, modifiers) });
		}

		public static void QueueKey(KeyCode key) {
			QueueKey(key, EventModifiers.None);
		}

		/// <summary>A MouseDown at this screen position (pixels, origin top left) for the next frame:
		/// a Button whose rect contains it returns true in that pass.</summary>
		public static void QueueMouseDown(Vector2 position) {
			queue.Add(new Event { type = EventType.MouseDown, screenMousePosition = position, clickCount = 1 });
		}

		/// <summary>One frame of OnGUI: one pass per queued event, then the recorded Repaint pass.</summary>
		public static void RunFrame(Action callAllOnGUI) {
			Drawn.Clear();
			List<Event> events = new List<Event>(queue);
			queue.Clear();
			foreach (Event e in events)
				RunPass(e, false, callAllOnGUI);
			RunPass(new Event { type = EventType.Repaint }, true, callAllOnGUI);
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
			Drawn.Add(new Item { Kind = kind, Rect = rect, Text = text ?? "", Enabled = GUI.enabled });
		}

		internal static bool TakeClick(string text) {
			int i = clicks.IndexOf(text ?? "");
			if (i < 0)
				return false;
			clicks.RemoveAt(i);
			return true;
		}

		static char CharacterOf(KeyCode key, EventModifiers modifiers) {
			bool shift = (modifiers & EventModifiers.Shift) != 0;
			if (key >= KeyCode.A && key <= KeyCode.Z) {
				char c = (char)('a' + (key - KeyCode.A));
				return shift ? char.ToUpperInvariant(c) : c;
			}
			if (key >= KeyCode.Alpha0 && key <= KeyCode.Alpha9)
				return (char)('0' + (key - KeyCode.Alpha0));
			if (key == KeyCode.Space)
				return ' ';
			return '\0';
		}
	}
}
