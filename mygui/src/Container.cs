/*
 * Holds and lays out GUI elements. Its scale is its size, which MyGUI.Align reads. Elements are
 * parented to it and placed in one of three ways: aligned to its edges or centre (MyGUI.Align), at
 * a given world position, or stacked: each stacked element's box goes below the previous one, its
 * left edge spacing.x in from the container's left edge, with spacing.y (negative is downward)
 * above and below it; the stack starts at the container's position. Aligned and stacked elements
 * take the container's z level, which starts at its own z and moves toward the camera (smaller z)
 * with AddZLevel.
 * A scrollable container is a touchable list of the visible size: a unit collider tagged for
 * selection level 0 passes its touches to the handler, and its elements hang on a content object
 * whose stack starts at the top edge of the visible area. While the finger that went down on the
 * list drags, the content follows it up and down, no further than the stack reaches; when that
 * finger lifts anywhere else, the handler still gets a TouchUp.
 */
using UnityEngine;

namespace mygui {
	public class Container : MonoBehaviour, GUIObject {
		
		private MyGUI myGUI;
		private TouchDelegateInfo touchDelegateInfo;
		//the transform that elements are attached to: the container itself, or the content of a scrollable container
		private Transform content;
		//how far the z level has been raised toward the camera from the container's own z
		private float zLevel;
		private Vector4 spacing;
		//the height the stacked elements take below the start of the stack
		private float stackHeight;
		private bool isScrolling;
		private int scrollFinger;
		private Vector3 lastScrollPosition;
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
				return MyGUI.GUIObjectType.Container;
			}
		}
		
		public void Initialize(MyGUI myGUI_, Vector3 size, bool isFixedSize, string name) {
			myGUI = myGUI_;
			gameObject.name = name;
			gameObject.layer = myGUI.layer;
			transform.localScale = size;
			content = transform;
		}
		
		public void InitializeAsScrollable(MyGUI myGUI_, int containerID, TouchDelegateInfo touchDelegateInfo_, Vector3 visibleSize, Vector3 center, string name) {
			myGUI = myGUI_;
			touchDelegateInfo = touchDelegateInfo_;
			gameObject.name = name;
			gameObject.layer = myGUI.layer;
			gameObject.tag = MyGUI.SELECT_LEVEL_0;
			transform.position = center;
			transform.localScale = visibleSize;
			
			BoxCollider myCollider = gameObject.AddComponent<BoxCollider>();
			myCollider.size = new Vector3(1f, 1f, 1f);
			
			GameObject go = new GameObject();
			go.name = name + " Content";
			content = go.transform;
			content.position = new Vector3(center.x, center.y + visibleSize.y / 2, center.z);
			content.parent = transform;
		}
		
		public void AddElement(Transform t, Vector3 size, MyGUI.GUIAlignment alignLeftRightCenter, float borderLeftRight, MyGUI.GUIAlignment alignTopBottomCenter, float borderTopBottom) {
			MyGUI.Align(transform.position, size, GetSize(), t, content, alignLeftRightCenter, borderLeftRight, alignTopBottomCenter, borderTopBottom);
			t.position = new Vector3(t.position.x, t.position.y, GetZLevel());
		}
		
		public void AddElement(Transform t, Vector3 size, Vector3 position) {
			t.parent = content;
			t.position = position;
		}
		
		public void AddElement(Transform t, Vector3 size) {
			// The element's box is placed, not its pivot: a text anchored at its upper left has its
			// pivot away from the centre of its box.
			Vector3 pivotOffset = t.position - t.renderer.bounds.center;
			float left = transform.position.x - GetSize().x / 2 + spacing.x;
			float top = content.position.y - stackHeight + spacing.y;
			
			t.parent = content;
			t.position = new Vector3(left + size.x / 2 + pivotOffset.x, top - size.y / 2 + pivotOffset.y, GetZLevel());
			stackHeight += size.y - 2 * spacing.y;
		}
		
		public void SetSpacing(Vector4 spacing_) {
			spacing = spacing_;
		}
		
		public float GetZLevel() {
			return transform.position.z - zLevel;
		}
		
		public void AddZLevel() {
			zLevel += 1f;
		}
		
		public void AddZLevel(float z) {
			zLevel += z;
		}
		
		public Vector3 GetSize() {
			return transform.lossyScale;
		}
		
		public Vector3 GetCenter() {
			return transform.position;
		}
		
		public void TouchEvent(GUIEvent e) {
			if (e.type == MyGUI.GUIEventType.TouchDown) {
				isScrolling = true;
				scrollFinger = e.fingerID;
				lastScrollPosition = myGUI.GetScreenToWorldPoint(myGUI.gameInput.touchPosition[scrollFinger]);
			} else if (e.type == MyGUI.GUIEventType.TouchUp) {
				isScrolling = false;
			}
			touchDelegateInfo.Invoke(e);
		}
		
		public void PlaySound() {
		}
		
		void Update() {
			if (isScrolling) {
				if (myGUI.gameInput.isTouchUp[scrollFinger]) {
					// the finger was lifted somewhere else than on the list
					isScrolling = false;
					touchDelegateInfo.Invoke(new GUIEvent(MyGUI.GUIEventType.TouchUp, lastScrollPosition, gameObject, this, scrollFinger));
				} else if (myGUI.gameInput.isTouchMoved[scrollFinger]) {
					Vector3 p = myGUI.GetScreenToWorldPoint(myGUI.gameInput.touchPosition[scrollFinger]);
					Scroll(p.y - lastScrollPosition.y);
					lastScrollPosition = p;
				}
			}
		}
		
		private void Scroll(float deltaY) {
			// The offset of the content from the top edge stays between 0 (the first element at the
			// top) and the part of the stack that does not fit into the visible area.
			float top = transform.position.y + GetSize().y / 2;
			float offset = Mathf.Clamp(content.position.y + deltaY - top, 0f, Mathf.Max(0f, stackHeight - GetSize().y));
			content.position = new Vector3(content.position.x, top + offset, content.position.z);
		}
	}
}
