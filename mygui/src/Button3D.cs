/*
 * Shows an instantiated 3D model as a touchable button. Initialize parents the model under this
 * object and sizes the child named Mesh, whose collider takes the hits, from the model's skinned
 * mesh bounds plus a 10% margin. Select plays a fixed sound index and then runs the handler, and
 * LostFocus passes focus clearing back to MyGUI.
 */
using UnityEngine;

namespace mygui
{
	public class Button3D : MonoBehaviour, Focussable {
		
		public int id = -1;

		public TouchDelegate touchDelegate;
		private Transform mesh;
		private Transform mesh3D;
		private Renderer myRenderer;
		private SkinnedMeshRenderer mySkinnedMeshRenderer;
		private MyGUI myGUI;

		void Awake() {
			mesh = transform.FindChild("Mesh");
			id = gameObject.GetInstanceID();
		}

		public void Initialize(MyGUI mG, TouchDelegate tD, Vector3 scale, GameObject meshPrefab) {
			myGUI = mG;
			touchDelegate = tD;
			transform.localScale = scale;

			mesh3D = (Instantiate(meshPrefab) as GameObject).transform;
			mesh3D.parent = transform;
			mesh3D.localPosition = Vector3.zero;
			mesh3D.localScale = Vector3.one;


			mySkinnedMeshRenderer = mesh3D.GetComponentInChildren<SkinnedMeshRenderer>();
			mesh.localScale = transform.InverseTransformPoint(transform.position + mySkinnedMeshRenderer.bounds.size) * 1.1f;

			// This searches the object itself before its children, so it holds the first Renderer
			// found; GetSize, Hide and Show all rely on it.
			myRenderer = GetComponentInChildren<Renderer>();
			
		}

		public void Select() {
			myGUI.PlaySound(42);

			touchDelegate();	
		}
	
		public Vector3 GetSize(){
			return new Vector3(myRenderer.bounds.size.x, myRenderer.bounds.size.y, 1f);
		}

		public bool IsBlocking() {
			return true;
		}

		public bool IsSameAs(GameObject gO) {
			return gO == gameObject;
		}

		public void LostFocus() {
			myGUI.DeleteGUIInFocus();
		}


		
		public void Hide() {
			myRenderer.enabled = false;
			mySkinnedMeshRenderer.enabled = false;
			mesh.collider.enabled = false;
		}
		
		public void Show() {
			myRenderer.enabled = true;
			mySkinnedMeshRenderer.enabled = true;
			mesh.collider.enabled = true;
		}
	}
}
