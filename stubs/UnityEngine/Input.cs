// Stand-in for the Unity engine's input (UnityEngine.Input, KeyCode) and the IMGUI event (Event,
// EventType, EventModifiers): no devices; the host presses, holds and releases keys and sets axes,
// and the key states are read lazily against Time.frameCount.
using System;
using System.Collections.Generic;

namespace UnityEngine {
	public enum KeyCode {
		None = 0,
		Backspace = 8,
		Tab = 9,
		Clear = 12,
		Return = 13,
		Pause = 19,
		Escape = 27,
		Space = 32,
		Exclaim = 33,
		DoubleQuote = 34,
		Hash = 35,
		Dollar = 36,
		Percent = 37,
		Ampersand = 38,
		Quote = 39,
		LeftParen = 40,
		RightParen = 41,
		Asterisk = 42,
		Plus = 43,
		Comma = 44,
		Minus = 45,
		Period = 46,
		Slash = 47,
		Alpha0 = 48,
		Alpha1 = 49,
		Alpha2 = 50,
		Alpha3 = 51,
		Alpha4 = 52,
		Alpha5 = 53,
		Alpha6 = 54,
		Alpha7 = 55,
		Alpha8 = 56,
		Alpha9 = 57,
		Colon = 58,
		Semicolon = 59,
		Less = 60,
		Equals = 61,
		Greater = 62,
		Question = 63,
		At = 64,
		LeftBracket = 91,
		Backslash = 92,
		RightBracket = 93,
		Caret = 94,
		Underscore = 95,
		BackQuote = 96,
		A = 97,
		B = 98,
		C = 99,
		D = 100,
		E = 101,
		F = 102,
		G = 103,
		H = 104,
		I = 105,
		J = 106,
		K = 107,
		L = 108,
		M = 109,
		N = 110,
		O = 111,
		P = 112,
		Q = 113,
		R = 114,
		S = 115,
		T = 116,
		U = 117,
		V = 118,
		W = 119,
		X = 120,
		Y = 121,
		Z = 122,
		LeftCurlyBracket = 123,
		Pipe = 124,
		RightCurlyBracket = 125,
		Tilde = 126,
		Delete = 127,
		Keypad0 = 256,
		Keypad1 = 257,
		Keypad2 = 258,
		Keypad3 = 259,
		Keypad4 = 260,
		Keypad5 = 261,
		Keypad6 = 262,
		Keypad7 = 263,
		Keypad8 = 264,
		Keypad9 = 265,
		KeypadPeriod = 266,
		KeypadDivide = 267,
		KeypadMultiply = 268,
		KeypadMinus = 269,
		KeypadPlus = 270,
		KeypadEnter = 271,
		KeypadEquals = 272,
		UpArrow = 273,
		DownArrow = 274,
		RightArrow = 275,
		LeftArrow = 276,
		Insert = 277,
		Home = 278,
		End = 279,
		PageUp = 280,
		PageDown = 281,
		F1 = 282,
		F2 = 283,
		F3 = 284,
		F4 = 285,
		F5 = 286,
		F6 = 287,
		F7 = 288,
		F8 = 289,
		F9 = 290,
		F10 = 291,
		F11 = 292,
		F12 = 293,
		F13 = 294,
		F14 = 295,
		F15 = 296,
		Numlock = 300,
		CapsLock = 301,
		ScrollLock = 302,
		RightShift = 303,
		LeftShift = 304,
		RightControl = 305,
		LeftControl = 306,
		RightAlt = 307,
		LeftAlt = 308,
		RightCommand = 309,
		RightApple = 309,
		LeftCommand = 310,
		LeftApple = 310,
		LeftWindows = 311,
		RightWindows = 312,
		AltGr = 313,
		Help = 315,
		Print = 316,
		SysReq = 317,
		Break = 318,
		Menu = 319,
		Mouse0 = 323,
		Mouse1 = 324,
		Mouse2 = 325,
		Mouse3 = 326,
		Mouse4 = 327,
		Mouse5 = 328,
		Mouse6 = 329
	}

	public static class Input {
		// A key is held during the frames downFrame <= frameCount < upFrame.
		class KeyState {
			public int downFrame;
			public int upFrame;
		}

		static readonly Dictionary<KeyCode, KeyState> keys = new Dictionary<KeyCode, KeyState>();
		static readonly Dictionary<string, float> axes = new Dictionary<string, float>();

		static Input() {
			EngineLoop.Resetting += Clear;
		}

		static void Clear() {
			keys.Clear();
			axes.Clear();
		}

		static int Frame {
			get { return Time.frameCount; }
		}

		// Host side.

		/// <summary>Down (and held) during the next frame only, up on the frame after.</summary>
		public static void Press(KeyCode key) {
			int next = Frame + 1;
			keys[key] = new KeyState { downFrame = next, upFrame = next + 1 };
		}

		/// <summary>Down on the next frame, held until Release.</summary>
		public static void Hold(KeyCode key) {
			int next = Frame + 1;
			KeyState state;
			if (keys.TryGetValue(key, out state) && state.downFrame <= next && state.upFrame == int.MaxValue)
				return;
			keys[key] = new KeyState { downFrame = next, upFrame = int.MaxValue };
		}

		/// <summary>No longer held from the next frame on.</summary>
		public static void Release(KeyCode key) {
			int next = Frame + 1;
			KeyState state;
			if (keys.TryGetValue(key, out state) && state.upFrame > next)
				state.upFrame = Math.Max(next, state.downFrame);
		}

		/// <summary>GetAxis returns this value until it is changed.</summary>
		public static void SetAxis(string axisName, float value) {
			axes[axisName] = value;
		}

		// Game side.

		public static bool GetKey(KeyCode key) {
			KeyState state;
			int f = Frame;
			return keys.TryGetValue(key, out state) && state.downFrame <= f && f < state.upFrame;
		}

		public static bool GetKeyDown(KeyCode key) {
			KeyState state;
			return keys.TryGetValue(key, out state) && state.downFrame == Frame;
		}

		public static float GetAxis(string axisName) {
			float value;
			return axes.TryGetValue(axisName, out value) ? value : 0f;
		}
	}

	public enum EventType {
		MouseDown = 0,
		MouseUp = 1,
		MouseMove = 2,
		MouseDrag = 3,
		KeyDown = 4,
		KeyUp = 5,
		ScrollWheel = 6,
		Repaint = 7,
		Layout = 8,
		Ignore = 11,
		Used = 12
	}

	[Flags]
	public enum EventModifiers {
		None = 0,
		Shift = 1,
		Control = 2,
		Alt = 4,
		Command = 8,
		Numeric = 16,
		CapsLock = 32,
		FunctionKey = 64
	}

	/// <summary>An IMGUI event: set as Event.current while IMGUIHost runs an OnGUI pass, null otherwise.</summary>
	public class Event {
		public static Event current { get; set; }

		public EventType type { get; set; }
		public KeyCode keyCode { get; set; }
		public EventModifiers modifiers { get; set; }

		// Screen position (IMGUI: pixels, origin top left); mousePosition is relative to the
		// current group or scroll view, as in Unity.
		internal Vector2 screenMousePosition;

		public Vector2 mousePosition {
			get {
				Vector2 offset = GUI.ClipOffset;
				return new Vector2(screenMousePosition.x - offset.x, screenMousePosition.y - offset.y);
			}
		}

		public bool shift {
			get { return (modifiers & EventModifiers.Shift) != 0; }
		}

		public bool control {
			get { return (modifiers & EventModifiers.Control) != 0; }
		}

		public bool alt {
			get { return (modifiers & EventModifiers.Alt) != 0; }
		}

		public bool command {
			get { return (modifiers & EventModifiers.Command) != 0; }
		}

		/// <summary>Marks the event as handled: later controls in the pass see EventType.Used.</summary>
		public void Use() {
			type = EventType.Used;
		}
	}
}
