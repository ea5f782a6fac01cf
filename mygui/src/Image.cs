/*
 * A textured GUI image. Initialize gives it a copy of the GUI's quad mesh (or nine-patch mesh) and
 * a MeshRenderer with a copy of the atlas material textureID, maps the uv rectangle onto the mesh
 * and sizes it by its scale, so GetSize is its world scale. SetUVMapping shows another part of the
 * atlas; Hide and Show switch the renderer.
 */
using UnityEngine;

namespace mygui {
	public class Image : MonoBehaviour, GUIObject {
		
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
		
		public virtual MyGUI.GUIObjectType Type {
			get {
				return MyGUI.GUIObjectType.Image;
			}
		}
		
		public void Initialize(MyGUI myGUI, int textureID, Vector4 uvMap, Vector3 size, MyGUI.GUIImageType type, string name) {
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
			
			SetUVMapping(uvMap);
			transform.localScale = size;
		}
		
		public void SetUVMapping(Vector4 uvMap) {
			if (imageType == MyGUI.GUIImageType.NinePatch) {
				MyGUI.SetUVMappingNinePatch(mesh, new Vector2(uvMap.x, uvMap.y), new Vector2(uvMap.z, uvMap.w));
			} else {
				MyGUI.SetUVMapping(mesh, uvMap);
			}
		}
		
		public virtual void TouchEvent(GUIEvent e) {
		}
		
		public virtual void PlaySound() {
		}
	
		public Vector3 GetSize(){
			return transform.lossyScale;
		}
		
		public virtual void Hide() {
			renderer.enabled = false;
		}

		public virtual void Show() {
			renderer.enabled = true;
		}
	}
}
