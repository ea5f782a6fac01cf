/*
 * Awake adds a unit box collider, tags the object for selection level 0 and stores its instance
 * ID. Initialize must then supply the MyGUI owner, handler, scale and sound index before touches
 * or sounds work. Touch events go straight to the stored TouchDelegateInfo, and Hide and Show
 * switch the renderer and collider together so a hidden button takes no hits.
 */
using UnityEngine;

namespace mygui
{
	public class Button : MonoBehaviour, GUIObject {
		
		public int id = -1;
		public TouchDelegateInfo touchDelegateInfo;
		private BoxCollider myCollider;
		private MyGUI myGUI;
		private int sound;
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
				return MyGUI.GUIObjectType.Button;
			}
		}
		
		void Awake() {
			myCollider = gameObject.AddComponent<BoxCollider>();
			// Collider size is in local space, so a unit box always covers the button at whatever
			// scale it has.
			myCollider.size = new Vector3( 1f, 1f, 1f);
			gameObject.tag = MyGUI.SELECT_LEVEL_0;
			
			id = gameObject.GetInstanceID();
		}
		
		void Start() {
			DefaultSize = transform.localScale;
		}

		public void Initialize(MyGUI myGUI_, TouchDelegateInfo touchDelegateInfo_, Vector3 scale, int sound_, string name) {
			myGUI = myGUI_;
			touchDelegateInfo = touchDelegateInfo_;
			sound = sound_;
			gameObject.name = name;
			gameObject.layer = myGUI.layer;
			transform.localScale = scale;
		}
		
		public void TouchEvent(GUIEvent e) {
			touchDelegateInfo.Invoke(e);
		}

		public void PlaySound() {
			myGUI.PlaySound(sound);
		}
	
		public Vector3 GetSize(){
			return transform.lossyScale;
		}
		
		public void SetAlpha(float a) {
			var color = renderer.material.color;
			renderer.material.color = new Color(color.r, color.g, color.b, a);
		}
		
		public void Hide() {
			renderer.enabled = false;
			myCollider.enabled = false;
		}

		public void Show() {
			renderer.enabled = true;
			myCollider.enabled = true;
		}

		void OnDisable(){
		}
	}
}
