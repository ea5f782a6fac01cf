/*
 * What an AnimationDelegate receives when a GUI animation reaches its event: the animated object.
 */
using UnityEngine;

namespace mygui {
	public class GUIAnimationEvent {
		public GameObject gameObject;

		public GUIAnimationEvent(GameObject gameObject_) {
			gameObject = gameObject_;
		}
	}
}
