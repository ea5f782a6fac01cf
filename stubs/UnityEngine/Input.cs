/*
 * Stand-in for the engine: pointer, touch and key input fed by the player (or tests) between
 * frames, the on-screen keyboard, and GUI Events.
 */
using System;
using System.Collections.Generic;

namespace UnityEngine {
	public enum TouchPhase {
		Began, Moved, Stationary, Ended
	}

	public struct Touch {
		public int fingerId { get; internal set; }
		public Vector2 position { get; internal set; }
		public TouchPhase phase { get; internal set; }
	}

	public static class Input {
		class Finger {
			public bool down, wasDown;
			public Vector2 pos, lastPos;
			public TouchPhase phase;
		}
		class PointerEvent {
			public int finger;
			public Vector2 pos;
			public bool down;
		}

		static List<PointerEvent> queued = new List<PointerEvent>();
		static SortedDictionary<int, Finger> fingers = new SortedDictionary<int, Finger>();
		static List<Event> keyEvents = new List<Event>();
		static List<Event> frameEvents = new List<Event>();
		static Vector3 mouse;

		static bool Mobile {
			get {
				return Application.isMobilePlatform;
			}
		}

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
			for (int i = queued.Count - 1; i >= 0; i--) {
				if (queued[i].finger == fingerId) {
					return queued[i].pos;
				}
			}
			Finger f;
			if (fingers.TryGetValue(fingerId, out f)) {
				return f.pos;
			}
			return fingerId == 0 ? (Vector2)mouse : Vector2.zero;
		}

		internal static void Reset() {
			queued.Clear();
			fingers.Clear();
			keyEvents.Clear();
			frameEvents.Clear();
			mouse = Vector3.zero;
		}

		// Per frame: each finger takes its queued moves up to its next press or release, so a press and a
		// release given between two frames are seen in two frames (Began, then Ended).
		internal static void BeginFrame() {
			foreach (var id in new List<int>(fingers.Keys)) {
				var f = fingers[id];
				if (!f.down) {
					fingers.Remove(id);
				} else {
					f.lastPos = f.pos;
					f.wasDown = true;
				}
			}
			var rest = new List<PointerEvent>();
			var changed = new HashSet<int>();
			foreach (var e in queued) {
				if (changed.Contains(e.finger)) {
					rest.Add(e);
					continue;
				}
				if (e.finger == 0) {
					mouse = e.pos;
				}
				Finger f;
				if (!fingers.TryGetValue(e.finger, out f)) {
					if (!e.down) {
						continue;
					}
					f = fingers[e.finger] = new Finger { lastPos = e.pos };
				}
				if (f.down != e.down) {
					f.down = e.down;
					changed.Add(e.finger);
				}
				f.pos = e.pos;
			}
			queued = rest;
			foreach (var f in fingers.Values) {
				f.phase = !f.down ? TouchPhase.Ended : !f.wasDown ? TouchPhase.Began : f.pos == f.lastPos ? TouchPhase.Stationary : TouchPhase.Moved;
			}
			frameEvents = keyEvents;
			keyEvents = new List<Event>();
		}

		internal static List<Event> TakeEvents() {
			var l = frameEvents;
			frameEvents = new List<Event>();
			return l;
		}

		// ---- read by scripts ----
		public static Vector3 mousePosition {
			get {
				return mouse;
			}
		}
		static Finger Mouse {
			get {
				Finger f;
				return !Mobile && fingers.TryGetValue(0, out f) ? f : null;
			}
		}
		public static bool GetMouseButton(int button) {
			var f = Mouse;
			return button == 0 && f != null && f.down;
		}
		public static bool GetMouseButtonDown(int button) {
			var f = Mouse;
			return button == 0 && f != null && f.phase == TouchPhase.Began;
		}
		public static bool GetMouseButtonUp(int button) {
			var f = Mouse;
			return button == 0 && f != null && f.phase == TouchPhase.Ended;
		}

		public static Touch[] touches {
			get {
				var l = new List<Touch>();
				if (Mobile) {
					foreach (var kv in fingers) {
						l.Add(new Touch { fingerId = kv.Key, position = kv.Value.pos, phase = kv.Value.phase });
					}
				}
				return l.ToArray();
			}
		}
	}

	public enum TouchScreenKeyboardType {
		NumberPad = 4
	}

	// The on-screen keyboard of mobile platforms; the player types into the one open.
	public class TouchScreenKeyboard {
		internal static TouchScreenKeyboard current;
		public string text;
		public bool done { get; private set; }
		public bool active { get; set; }
		public static bool visible {
			get {
				return current != null && current.active;
			}
		}

		public static TouchScreenKeyboard Open(string text, TouchScreenKeyboardType keyboardType, bool autocorrection, bool multiline, bool secure, bool alert, string textPlaceholder) {
			current = new TouchScreenKeyboard { text = text ?? "", active = true };
			return current;
		}

		// ---- fed by the player ----
		public static void Type(string s) {
			if (visible) {
				current.text += s;
			}
		}
		public static void Backspace() {
			if (visible && current.text.Length > 0) {
				current.text = current.text.Substring(0, current.text.Length - 1);
			}
		}
		public static void Submit() {
			if (visible) {
				current.done = true;
				current.active = false;
			}
		}
	}

	public enum EventType {
		KeyDown = 4, Used = 12
	}

	public class Event {
		public static Event current;
		public EventType type;
		public KeyCode keyCode;
		public char character;
		public bool isKey {
			get {
				return type == EventType.KeyDown;
			}
		}
		public void Use() {
			type = EventType.Used;
		}
	}

	public enum KeyCode {
		None = 0, Backspace = 8, Return = 13,
		Delete = 127,
		RightArrow = 275, LeftArrow = 276
	}
}
