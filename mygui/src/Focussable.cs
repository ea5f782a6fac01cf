/*
 * The interface of a GUI element that MyGUI can keep in focus (SetGUIInFocus): whether it blocks
 * the rest of the GUI, whether a touched object is the element itself, and what it does when it
 * loses the focus. Button3D implements it.
 */
using UnityEngine;

namespace mygui {
	public interface Focussable {
		bool IsBlocking();
		bool IsSameAs(GameObject gO);
		void LostFocus();
	}
}
