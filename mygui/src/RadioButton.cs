/*
 * A touchable GUI image with an on and an off look, used by RadioBox: an ImageButton that starts
 * with the off uv rectangle; SetState switches between the on and off rectangles.
 */
using UnityEngine;

namespace mygui {
	public class RadioButton : ImageButton {
		
		private Vector4 uvMapOn, uvMapOff;
		
		public override MyGUI.GUIObjectType Type {
			get {
				return MyGUI.GUIObjectType.RadioButton;
			}
		}

		public void Initialize(MyGUI myGUI_, TouchDelegateInfo touchDelegateInfo_, int textureID, Vector4 uvMapOn_, Vector4 uvMapOff_, Vector3 size, MyGUI.GUIImageType type, int sound_, string name) {
			uvMapOn = uvMapOn_;
			uvMapOff = uvMapOff_;
			Initialize(myGUI_, touchDelegateInfo_, textureID, uvMapOff, size, type, sound_, name);
		}
		
		public void SetState(MyGUI.GUIState state) {
			SetUVMapping((state == MyGUI.GUIState.On) ? uvMapOn : uvMapOff);
		}
	}
}
