// Stand-in for the engine: pointer, touch and key input fed by the player (or tests) between frames, the on-screen keyboard, and GUI Events.
using System;
using System.Collections.Generic;

namespace UnityEngine {
	public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

	public struct Touch {
		public int fingerId { get; internal set; }
		public Vector2 position { get; internal set; }
		public Vector2 deltaPosition { get; internal set; }
		public float deltaTime { get; internal set; }
		public int tapCount { get; internal set; }
		public TouchPhase phase { get; internal set; }
	}

	public static class Input {
		class Finger { public bool down, wasDown; public Vector2 pos, lastPos; public TouchPhase phase; }
		class PointerEvent { public int finger; public Vector2 pos; public bool down; }

		static List<PointerEvent> queued = new List<PointerEvent>();
		static SortedDictionary<int, Finger> fingers = new SortedDictionary<int, Finger>();
		static List<Event> keyEvents = new List<Event>();
		static List<Event> frameEvents = new List<Event>();
		static Vector3 mouse;

		static bool Mobile { get { return Application.isMobilePlatform; } }

		// ---- fed by the player ----
		// A pointer (finger 0 = the mouse on desktop platforms) at a screen position, pressed or not.
		public static void SetPointer(int fingerId, Vector2 screenPos, bool down) {
			queued.Add(new PointerEvent { finger = fingerId, pos = screenPos, down = down });
		}
		// One KeyDown Event for OnGUI in the next frame.
		public static void QueueKey(KeyCode code, char character) {
			keyEvents.Add(new Event { type = EventType.KeyDown, keyCode = code, character = character });
		}

		// The last position given for a finger (queued or current).
		public static Vector2 PointerPosition(int fingerId) {
			for (int i = queued.Count - 1; i >= 0; i--) if (queued[i].finger == fingerId) return queued[i].pos;
			Finger f;
			if (fingers.TryGetValue(fingerId, out f)) return f.pos;
			return fingerId == 0 ? (Vector2)mouse : Vector2.zero;
		}

		internal static void Reset() { queued.Clear(); fingers.Clear(); keyEvents.Clear(); frameEvents.Clear(); mouse = Vector3.zero; }

		// Per frame: each finger takes its queued moves up to its next press or release, so a press and a
		// release given between two frames are seen in two frames (Began, then Ended).
		internal static void BeginFrame() {
			foreach (var id in new List<int>(fingers.Keys)) {
				var f = fingers[id];
				if (!f.down) fingers.Remove(id);
				else { f.lastPos = f.pos; f.wasDown = true; }
			}
			var rest = new List<PointerEvent>();
			var changed = new HashSet<int>();
			foreach (var e in queued) {
				if (changed.Contains(e.finger)) { rest.Add(e); continue; }
				if (e.finger == 0) mouse = e.pos;
				Finger f;
				if (!fingers.TryGetValue(e.finger, out f)) {
					if (!e.down) continue;
					f = fingers[e.finger] = new Finger { lastPos = e.pos };
				}
				if (f.down != e.down) { f.down = e.down; changed.Add(e.finger); }
				f.pos = e.pos;
			}
			queued = rest;
			foreach (var f in fingers.Values)
				f.phase = !f.down ? TouchPhase.Ended : !f.wasDown ? TouchPhase.Began : f.pos == f.lastPos ? TouchPhase.Stationary : TouchPhase.Moved;
			frameEvents = keyEvents;
			keyEvents = new List<Event>();
		}

		internal static List<Event> TakeEvents() { var l = frameEvents; frameEvents = new List<Event>(); return l; }

		// ---- read by scripts ----
		public static Vector3 mousePosition { get { return mouse; } }
		static Finger Mouse { get { Finger f; return !Mobile && fingers.TryGetValue(0, out f) ? f : null; } }
		public static bool GetMouseButton(int button) { var f = Mouse; return button == 0 && f != null && f.down; }
		public static bool GetMouseButtonDown(int button) { var f = Mouse; return button == 0 && f != null && f.phase == TouchPhase.Began; }
		public static bool GetMouseButtonUp(int button) { var f = Mouse; return button == 0 && f != null && f.phase == TouchPhase.Ended; }

		public static bool multiTouchEnabled = true;
		public static int touchCount { get { return Mobile ? fingers.Count : 0; } }
		public static Touch[] touches {
			get {
				var l = new List<Touch>();
				if (Mobile)
					foreach (var kv in fingers)
						l.Add(new Touch { fingerId = kv.Key, position = kv.Value.pos, deltaPosition = kv.Value.pos - kv.Value.lastPos, deltaTime = Time.deltaTime, tapCount = 1, phase = kv.Value.phase });
				return l.ToArray();
			}
		}
		public static Touch GetTouch(int index) { return touches[index]; }

		public static bool GetKeyDown(KeyCode key) { return frameEvents.Exists(e => e.keyCode == key); }
		public static bool GetKey(KeyCode key) { return GetKeyDown(key); }
		public static bool anyKeyDown { get { return frameEvents.Count > 0; } }
	}

	public enum TouchScreenKeyboardType { Default, ASCIICapable, NumbersAndPunctuation, URL, NumberPad, PhonePad, NamePhonePad, EmailAddress }

	// The on-screen keyboard of mobile platforms; the player types into the one open.
	public class TouchScreenKeyboard {
		internal static TouchScreenKeyboard current;
		public string text;
		public bool done { get; private set; }
		public bool active { get; set; }
		public bool wasCanceled { get; private set; }
		public static bool hideInput;
		public static bool visible { get { return current != null && current.active; } }

		public static TouchScreenKeyboard Open(string text) { return Open(text, TouchScreenKeyboardType.Default, true, false, false, false, ""); }
		public static TouchScreenKeyboard Open(string text, TouchScreenKeyboardType keyboardType) { return Open(text, keyboardType, true, false, false, false, ""); }
		public static TouchScreenKeyboard Open(string text, TouchScreenKeyboardType keyboardType, bool autocorrection, bool multiline, bool secure, bool alert, string textPlaceholder) {
			current = new TouchScreenKeyboard { text = text ?? "", active = true };
			return current;
		}

		// ---- fed by the player ----
		public static void Type(string s) { if (visible) current.text += s; }
		public static void Backspace() { if (visible && current.text.Length > 0) current.text = current.text.Substring(0, current.text.Length - 1); }
		public static void Submit() { if (visible) { current.done = true; current.active = false; } }
	}

	public enum EventType {
		MouseDown = 0, MouseUp = 1, MouseMove = 2, MouseDrag = 3, KeyDown = 4, KeyUp = 5, ScrollWheel = 6, Repaint = 7, Layout = 8,
		DragUpdated = 9, DragPerform = 10, DragExited = 15, Ignore = 11, Used = 12, ValidateCommand = 13, ExecuteCommand = 14, ContextClick = 16
	}

	public class Event {
		public static Event current;
		public EventType type;
		public KeyCode keyCode;
		public char character;
		public Vector2 mousePosition;
		public bool isKey { get { return type == EventType.KeyDown || type == EventType.KeyUp; } }
		public bool isMouse { get { return type == EventType.MouseDown || type == EventType.MouseUp || type == EventType.MouseMove || type == EventType.MouseDrag; } }
		public void Use() { type = EventType.Used; }
	}

	public enum KeyCode {
		None = 0, Backspace = 8, Tab = 9, Clear = 12, Return = 13, Pause = 19, Escape = 27, Space = 32,
		Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
		A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
		Delete = 127,
		Keypad0 = 256, Keypad1, Keypad2, Keypad3, Keypad4, Keypad5, Keypad6, Keypad7, Keypad8, Keypad9,
		KeypadPeriod = 266, KeypadEnter = 271,
		UpArrow = 273, DownArrow = 274, RightArrow = 275, LeftArrow = 276, Insert = 277, Home = 278, End = 279, PageUp = 280, PageDown = 281,
		F1 = 282, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12,
		Menu = 319, Mouse0 = 323, Mouse1 = 324, Mouse2 = 325
	}
}
