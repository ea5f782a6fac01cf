/*
 * Sits beside the Animation of an animated GUI object. The clips' AnimationEvents call the methods
 * named EVENT0 and EVENT1, which run the delegate registered with AddEvent for Event0 and Event1,
 * passing the animated object. One delegate per event type: registering again replaces it.
 */
using UnityEngine;
using System.Collections.Generic;

namespace mygui {
	public class GUIAnimation : MonoBehaviour {
		
		public static string EVENT0 = "Event0";
		public static string EVENT1 = "Event1";
		
		private Dictionary<MyGUI.GUIAnimationEventType, AnimationDelegate> animationDelegates = new Dictionary<MyGUI.GUIAnimationEventType, AnimationDelegate>();
		
		public void AddEvent(MyGUI.GUIAnimationEventType type, AnimationDelegate d) {
			animationDelegates[type] = d;
		}
		
		void Event0() {
			animationDelegates[MyGUI.GUIAnimationEventType.Event0](new GUIAnimationEvent(gameObject));
		}
		
		void Event1() {
			animationDelegates[MyGUI.GUIAnimationEventType.Event1](new GUIAnimationEvent(gameObject));
		}
	}
}
