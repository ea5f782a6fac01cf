/*
 * Reads the touches once a frame and turns them into GUI events. On desktop platforms the mouse is
 * finger 0; on Android and iPhone every touch is a finger, indexed by its finger id. For each
 * finger it keeps its screen position (touchPosition), whether it moved this frame while down
 * (isTouchMoved) and whether it was lifted this frame (isTouchUp); lastTouchTime is the time of the
 * last frame with a finger on the screen. When a finger goes down or is lifted, a ray from the
 * registered GUI's camera through that point looks for the nearest collider on the GUI's layer
 * within the raycast length (hit); an object tagged for selection level 0 gets a TouchDown or a
 * TouchUp through MyGUI.TriggerGUIEvent. After that the delegate given to Initialize is called.
 */
using UnityEngine;

namespace mygui {
	public class GameInput : MonoBehaviour {
		
		public static int MAX_FINGERS = 10;
		
		public bool isMobile;
		public float lastTouchTime;
		public bool[] isTouchUp;
		public bool[] isTouchMoved;
		public Vector2[] touchPosition;
		public RaycastHit hit;
		
		private MyGUI gui;
		private GameDelegate gameDelegate;
		private float guiRaycastLength;
		
		void Awake() {
			isMobile = Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer;
			isTouchUp = new bool[MAX_FINGERS];
			isTouchMoved = new bool[MAX_FINGERS];
			touchPosition = new Vector2[MAX_FINGERS];
		}
		
		public void Initialize(GameDelegate gameDelegate_) {
			gameDelegate = gameDelegate_;
		}
		
		public void RegisterGUI(MyGUI gui_) {
			gui = gui_;
		}
		
		public void SetGUIRaycastLength(float length) {
			guiRaycastLength = length;
		}
		
		void Update() {
			for (int i = 0; i < MAX_FINGERS; i++) {
				isTouchUp[i] = false;
				isTouchMoved[i] = false;
			}
			
			if (isMobile) {
				foreach (Touch touch in Input.touches) {
					int finger = touch.fingerId;
					touchPosition[finger] = touch.position;
					lastTouchTime = Time.time;
					
					if (touch.phase == TouchPhase.Began) {
						SendGUIEvent(MyGUI.GUIEventType.TouchDown, finger);
					} else if (touch.phase == TouchPhase.Moved) {
						isTouchMoved[finger] = true;
					} else if (touch.phase == TouchPhase.Ended) {
						isTouchUp[finger] = true;
						SendGUIEvent(MyGUI.GUIEventType.TouchUp, finger);
					}
				}
			} else {
				Vector2 mousePosition = Input.mousePosition;
				
				if (Input.GetMouseButtonDown(0)) {
					touchPosition[0] = mousePosition;
					lastTouchTime = Time.time;
					SendGUIEvent(MyGUI.GUIEventType.TouchDown, 0);
				} else if (Input.GetMouseButton(0)) {
					isTouchMoved[0] = mousePosition != touchPosition[0];
					touchPosition[0] = mousePosition;
					lastTouchTime = Time.time;
				}
				
				if (Input.GetMouseButtonUp(0)) {
					isTouchUp[0] = true;
					touchPosition[0] = mousePosition;
					lastTouchTime = Time.time;
					SendGUIEvent(MyGUI.GUIEventType.TouchUp, 0);
				}
			}
			
			gameDelegate();
		}
		
		private void SendGUIEvent(MyGUI.GUIEventType type, int finger) {
			Ray ray = gui.guiCamera.ScreenPointToRay(touchPosition[finger]);
			if (Physics.Raycast(ray, out hit, guiRaycastLength, 1 << gui.layer) && hit.collider.gameObject.tag == MyGUI.SELECT_LEVEL_0) {
				GameObject touched = hit.collider.gameObject;
				gui.TriggerGUIEvent(new GUIEvent(type, hit.point, touched, gui.GetObject(touched.GetInstanceID()), finger));
			}
		}
	}
}
