/*
 * A touchable GUI image with an on and an off look, used by RadioBox. Awake adds a unit box
 * collider and tags the object for selection level 0. Initialize builds the image like ImageButton
 * does and shows the off uv rectangle; SetState switches between the on and off rectangles. Touch
 * events go straight to the stored handler, and DefaultSize, the scale the press animations
 * return to, is taken in Start.
 */
using UnityEngine;

namespace mygui {
	public class RadioButton : MonoBehaviour, GUIObject {
		
		private TouchDelegateInfo touchDelegateInfo;
		private BoxCollider myCollider;
		private MyGUI myGUI;
		private int sound;
		private Mesh mesh;
		private MyGUI.GUIImageType imageType;
		private Vector4 uvMapOn, uvMapOff;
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
				return MyGUI.GUIObjectType.RadioButton;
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

		public void Initialize(MyGUI myGUI_, TouchDelegateInfo touchDelegateInfo_, int textureID, Vector4 uvMapOn_, Vector4 uvMapOff_, Vector3 size, MyGUI.GUIImageType type, int sound_, string name) {
			myGUI = myGUI_;
			touchDelegateInfo = touchDelegateInfo_;
			sound = sound_;
			uvMapOn = uvMapOn_;
			uvMapOff = uvMapOff_;
			gameObject.name = name;
			gameObject.layer = myGUI.layer;
			imageType = type;
			
			MeshFilter meshFilter = gameObject.AddComponent<MeshFilter>();
			if (type == MyGUI.GUIImageType.NinePatch) {
				mesh = Instantiate(myGUI.ninePatch) as Mesh;
			} else {
				mesh = Instantiate(myGUI.quad) as Mesh;
			}
			meshFilter.mesh = mesh;
			
			MeshRenderer meshRenderer = gameObject.AddComponent<MeshRenderer>();
			meshRenderer.material = new Material(myGUI.textureAtlas[textureID]);
			
			SetState(MyGUI.GUIState.Off);
			transform.localScale = size;
		}
		
		public void SetState(MyGUI.GUIState state) {
			Vector4 uvMap = (state == MyGUI.GUIState.On) ? uvMapOn : uvMapOff;
			if (imageType == MyGUI.GUIImageType.NinePatch) {
				MyGUI.SetUVMappingNinePatch(mesh, new Vector2(uvMap.x, uvMap.y), new Vector2(uvMap.z, uvMap.w));
			} else {
				MyGUI.SetUVMapping(mesh, uvMap);
			}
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
	}
}
