/*
 * A touchable GUI image. Awake adds a unit box collider and tags the object for selection level 0.
 * Initialize then builds the image as Image does and stores the touch handler and the sound index.
 * Touch events go straight to the handler, which SetDelegate may replace; Hide and Show switch the
 * renderer and collider together so a hidden button takes no hits. DefaultSize, the scale the
 * press animations return to, is taken in Start.
 */
using UnityEngine;

namespace mygui {
	public class ImageButton : Image {
		
		private TouchDelegateInfo touchDelegateInfo;
		private BoxCollider myCollider;
		private MyGUI myGUI;
		private int sound;
		
		public override MyGUI.GUIObjectType Type {
			get {
				return MyGUI.GUIObjectType.ImageButton;
			}
		}
		
		void Awake() {
			myCollider = gameObject.AddComponent<BoxCollider>();
			myCollider.size = new Vector3(1f, 1f, 1f);
			gameObject.tag = MyGUI.SELECT_LEVEL_0;
		}
		
		void Start() {
			DefaultSize = transform.localScale;
		}

		public void Initialize(MyGUI myGUI_, TouchDelegateInfo touchDelegateInfo_, int textureID, Vector4 uvMap, Vector3 size, MyGUI.GUIImageType type, int sound_, string name) {
			myGUI = myGUI_;
			touchDelegateInfo = touchDelegateInfo_;
			sound = sound_;
			Initialize(myGUI, textureID, uvMap, size, type, name);
		}
		
		public void SetDelegate(TouchDelegateInfo touchDelegateInfo_) {
			touchDelegateInfo = touchDelegateInfo_;
		}
		
		public override void TouchEvent(GUIEvent e) {
			touchDelegateInfo.Invoke(e);
		}

		public override void PlaySound() {
			myGUI.PlaySound(sound);
		}
		
		public void SetAlpha(float a) {
			var color = renderer.material.color;
			renderer.material.color = new Color(color.r, color.g, color.b, a);
		}
		
		public override void Hide() {
			renderer.enabled = false;
			myCollider.enabled = false;
		}

		public override void Show() {
			renderer.enabled = true;
			myCollider.enabled = true;
		}
	}
}
