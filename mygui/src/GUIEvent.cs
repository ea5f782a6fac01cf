/*
 * A touch event as GameInput sends it through MyGUI.TriggerGUIEvent to the touched object's
 * TouchEvent: its type, the world point that was hit, the touched object and its GUIObject, and
 * the finger. The one-argument constructor makes the synthetic events the screens pass to their
 * own handlers (no object, finger 0).
 */
using UnityEngine;

namespace mygui {
	public class GUIEvent {
		public MyGUI.GUIEventType type;
		public Vector3 pos;
		public GameObject gameObject;
		public GUIObject guiObject;
		public int fingerID;

		public GUIEvent(MyGUI.GUIEventType type_) {
			type = type_;
		}

		public GUIEvent(MyGUI.GUIEventType type_, Vector3 pos_, GameObject gameObject_, GUIObject guiObject_, int fingerID_) {
			type = type_;
			pos = pos_;
			gameObject = gameObject_;
			guiObject = guiObject_;
			fingerID = fingerID_;
		}
	}
}
