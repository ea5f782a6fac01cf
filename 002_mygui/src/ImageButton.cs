/*
 * A touchable GUI image. Awake adds a unit box collider and tags the object for selection level 0.
 * Initialize then builds the image like Image does (a copy of the GUI's quad or nine-patch mesh, a
 * copy of the atlas material textureID, the uv rectangle, the size as scale) and stores the touch
 * handler and the sound index. Touch events go straight to the handler, which SetDelegate may
 * replace; Hide and Show switch the renderer and collider together so a hidden button takes no
 * hits. DefaultSize, the scale the press animations return to, is taken in Start.
 */
using UnityEngine;

namespace mygui {
	public class ImageButton : MonoBehaviour, GUIObject {
		
		private TouchDelegateInfo touchDelegateInfo;
		private BoxCollider myCollider;
		private MyGUI myGUI;
		private int sound;
		private Mesh mesh;
		private MyGUI.GUIImageType imageType;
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
			
			if (imageType == MyGUI.GUIImageType.NinePatch) {
				MyGUI.SetUVMappingNinePatch(mesh, new Vector2(uvMap.x, uvMap.y), new Vector2(uvMap.z, uvMap.w));
			} else {
				MyGUI.SetUVMapping(mesh, uvMap);
			}
			transform.localScale = size;
		}
		
		public void SetDelegate(TouchDelegateInfo touchDelegateInfo_) {
			touchDelegateInfo = touchDelegateInfo_;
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
	}
}
