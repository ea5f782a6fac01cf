/*
 * A GUI text. Initialize adds a MeshRenderer with the GUI's active font material and a TextMesh
 * in the GUI's active font and character font size, with the given alignment and anchor, and the
 * text broken into lines of at most textWidthInChars characters (MyGUI.LineBreakString). The
 * character size is size times the screen width in pixels times the GUI's height, so the text
 * keeps its proportion to the screen whatever the GUI's world scale. myText is the TextMesh, which
 * callers change directly; GetSize is the size of the rendered text, and Hide and Show switch the
 * renderer.
 */
using UnityEngine;

namespace mygui {
	public class Label : MonoBehaviour, GUIObject {
		
		public TextMesh myText;
		private Vector3 defaultSize; 
		public Vector3 DefaultSize {
			get {
				return defaultSize;
			} 
			set {
				defaultSize = value;
			} 
		} 
		
		public MyGUI.GUIObjectType Type {
			get {
				return MyGUI.GUIObjectType.Label;
			}
		}
		
		public void Initialize(MyGUI myGUI, string text, float size, TextAlignment textAlignment, TextAnchor textAnchor, string name, int textWidthInChars) {
			gameObject.name = name;
			gameObject.layer = myGUI.layer;
			
			MeshRenderer meshRenderer = gameObject.AddComponent<MeshRenderer>();
			meshRenderer.material = myGUI.activeFontMaterial;
			
			myText = gameObject.AddComponent<TextMesh>();
			myText.font = myGUI.activeFont;
			myText.fontSize = myGUI.characterFontSize;
			myText.characterSize = size * Screen.width * myGUI.GetSize().y;
			myText.alignment = textAlignment;
			myText.anchor = textAnchor;
			myText.text = MyGUI.LineBreakString(text, textWidthInChars);
		}
		
		public void TouchEvent(GUIEvent e) {
		}
		
		public void PlaySound() {
		}
	
		public Vector3 GetSize(){
			return new Vector3(renderer.bounds.size.x, renderer.bounds.size.y, 1f);
		}
		
		public void Hide() {
			renderer.enabled = false;
		}

		public void Show() {
			renderer.enabled = true;
		}
	}
}
