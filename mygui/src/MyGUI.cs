/*
 * Builds and manages a Unity GUI made of containers, buttons, image buttons, radio buttons, images
 * and labels, each on its own GameObject and keyed by that GameObject's instance ID. Awake must
 * run first: it finds the child camera, measures one screen pixel in world units and creates the
 * registry. Initialize then links the game input and sound callback and picks the font and font
 * material for the language. The Add methods create a component, initialize it, register its ID
 * and place it inside a parent container through that container's AddElement, or by parenting and
 * z depth. While dialog mode is on, new IDs are also recorded so that CloseDialog can drop them.
 * Static helpers handle alignment, UV layouts for quad and patch meshes, line breaking and
 * scale-pulse button animations.
 */
using UnityEngine;
using System;
using System.Collections.Generic;


namespace mygui {
	public class MyGUI : MonoBehaviour {
		
		#region GUI TYPE ENUMS
		
		public enum GUIAlignment {
			Left,
			Right,
			Center,
			Top,
			Bottom
		}
		
		public enum GUIImageType {
			Quad,
			NinePatch,
			FourPatch,
			TwoPatch
		}
		
		public enum GUIEventType {
			Hover,
			TouchDown,
			TouchUp
		}
		
		public enum GUIObjectType {
			Container,
			Button,
			ImageButton,
			RadioButton,
			Image,
			Label
		}
		
		public enum GUIState {
			Off,
			On
		}
		
		public enum GUIAnimationEventType {
			Event0,
			Event1,
			Event2,
			Event3
		}
		
		#endregion
		
		#region DEFINES
		/// <summary>
		/// Meshes stored for the GUI elements; the UV helpers below write into meshes that have
		/// this vertex layout.
		/// </summary>
		public Mesh quad, ninePatch;
		/// <summary>
		/// Indexed through GetFont and GetFontMaterial, which read indices 0 to 3, so each array
		/// needs at least four entries.
		/// </summary>
		public Font[] fonts;
		public Material[] fontMaterials;
		public Material[] textureAtlas;
		public Font activeFont;
		public Material activeFontMaterial;
		
		//the layer, this gui is in
		public int layer;
		/// <summary>
		/// Language index; it chooses the font and font material in Initialize.
		/// </summary>
		public int language;
		
		public GameInput gameInput;
		public Camera guiCamera;
		/// <summary>
		/// Called by PlaySound with a sound ID; it is set only in Initialize, so PlaySound must not
		/// run before that.
		/// </summary>
		private PlaySoundDelegate playSoundDelegate;
		
		//1 Pixel Dimensions. m * to calculate the size of something in pixel
		public Vector3 pixel1Dimension;
		
		//Every Game object inside will be rescaled according to the GUIs current size
		public float refSize;
	
		/// <summary>
		/// Registry of every created element, keyed by its GameObject's instance ID; the Add
		/// methods return that same key.
		/// </summary>
		private Dictionary<int, GUIObject> guiObjects;
		/// <summary>
		/// IDs registered while isInDialogMode is true; CloseDialog removes them from guiObjects
		/// and then clears this list.
		/// </summary>
		private List<int> disposableGUIObjects;
		
		public static string SELECT_LEVEL_0 = "Select";
		public static string SELECT_LEVEL_1 = "Select1Up";
		
		//Lize Break
		public static int NO_LINE_BREAK = -1;
		/// <summary>
		/// Word separators and line separators used by LineBreakString.
		/// </summary>
		public static char[] LINE_BREAK_SPACES = {' '};
		public static char[] LINE_BREAK_CHARS = {'\n'};

		
		//GUI In Focus: e.g. if one of the currently open dialogues has several possibilites
		private Focussable guiElementInFocus;
		/// <summary>
		/// Only tells whether guiElementInFocus still counts; DeleteGUIInFocus clears this flag and
		/// leaves the reference in place.
		/// </summary>
		private bool isGUIElementInFocus;
		
		/// <summary>
		/// Is set to true if a dialog box is open
		/// Indicates that the game logic is paused while a dialog is open
		/// </summary>
		public bool isInDialogMode;
		
		public int characterFontSize;
		
		/// <summary>
		/// Depth used when placing containers: it starts at the far clip plane, the root
		/// AddContainer lowers it by 2, and the Vector2 AddContainer resets it to the parent's z
		/// minus 2.
		/// </summary>
		private float zLevel;
		
		#endregion
		
		#region PUBLIC GUI SETUP

		/// <summary>
		/// The camera has to be found before pixel1Dimension and zLevel are computed, because both
		/// read it.
		/// </summary>
		void Awake(){
			
			guiCamera = this.GetComponentInChildren<Camera>(); 
			// World-space size of one screen pixel at the near clip plane, found by mapping (1,1)
			// and (0,0) through the camera and subtracting.
			pixel1Dimension = GetScreenToWorldDimension(new Vector2(1,1));
			disposableGUIObjects = new List<int>();
			guiObjects = new Dictionary<int, GUIObject>();
			
			//the z level of the gui. Aligned with the cameras far clip plane
			zLevel = transform.position.z + guiCamera.farClipPlane;
			isGUIElementInFocus = false;
		}
		
		/// <summary>
		/// Needs Awake to have run, and gameInput_ must not be null, because the input object is
		/// registered and its raycast length is set right away.
		/// </summary>
		public void Initialize(int language_, int layer_, PlaySoundDelegate playSoundDelegate_, GameInput gameInput_, Material[] textureAtlas_, int characterFontSize_){
			
			this.language = language_;
			this.layer = layer_;
			this.gameInput = gameInput_;
			this.textureAtlas = textureAtlas_;
			this.playSoundDelegate = playSoundDelegate_;
			this.characterFontSize = characterFontSize_;
			
			this.gameInput.RegisterGUI(this);
			// Sets the input raycast length to the camera's far clip plane, so the whole GUI depth
			// can be hit.
			this.ResetGameInputZLevel();
			
			//Set the material according to the language
			activeFontMaterial = this.GetFontMaterial(this.language);
			activeFont = this.GetFont(this.language);
			
			this.isInDialogMode = false;
		}
		
		/// <summary>
		/// Returns null for an unknown ID. The typed accessors below cast this result, so a missing
		/// ID gives null, while an ID of another element type throws InvalidCastException.
		/// </summary>
		public GUIObject GetObject(int id) {
			try {
				return guiObjects[id];	
			} catch(KeyNotFoundException) {
				return null;
			}
		}
		
		public Container Container(int id) {
			return (Container)GetObject(id);
		}
		
		public Image Image(int id) {
			return (Image)GetObject(id);	
		}
		
		public Button Button(int id) {
			return (Button)GetObject(id);	
		}
		
		public ImageButton ImageButton(int id) {
			return (ImageButton)GetObject(id);
		}
		
		public RadioButton RadioButton(int id) {
			return (RadioButton)GetObject(id);
		}
		
		public Label Label(int id) {
			return (Label)GetObject(id);	
		}
		
		public void PlaySound(int id){
			this.playSoundDelegate(id);
		}
		
		/// <summary>
		/// Dictionary.Add throws on a duplicate key. Instance IDs are unique among live objects, so
		/// each new GameObject gets its own entry.
		/// </summary>
		private void AddGUIObject(int id, GUIObject o) {
			guiObjects.Add(id, o);
			if(isInDialogMode) {
				disposableGUIObjects.Add (id);	
			}
		}
		
		#region SETUP GUI OBJECTS
		/// <summary>
		/// Root container: it takes this GUI's local scale as a fixed size and is parented straight
		/// to this transform. Its position is not set here, and the zLevel decrement only affects
		/// later placements.
		/// </summary>
		public int AddContainer(string name) {
			//Decrease the z level for every container that is added
			zLevel -= 2;
			GameObject go = new GameObject();
			Container c = go.AddComponent<Container>();
			c.Initialize(this,this.transform.localScale, true, name);
			AddGUIObject(c.gameObject.GetInstanceID(), c);
			c.transform.parent = this.transform;
			
			return c.gameObject.GetInstanceID();
		}
		
		/// <summary>
		/// World position is set before parenting. Assigning transform.parent keeps the world
		/// position, so pos stays absolute and is not taken as an offset from the parent.
		/// </summary>
		public int AddContainer(string name, int containerID, Vector3 size, Vector3 pos, bool isFixedSize) {
			GameObject go = new GameObject();
			Container c = go.AddComponent<Container>();
			c.transform.position = pos;
			c.Initialize(this, size, isFixedSize, name);
			AddGUIObject(c.gameObject.GetInstanceID(), c);
			c.transform.parent = Container (containerID).transform;
			
			return c.gameObject.GetInstanceID();
		}
		
		/// <summary>
		/// Puts the new container 2 units lower in z than its parent. For example, a parent at z 10
		/// gives a child at (pos.x, pos.y, 8).
		/// </summary>
		public int AddContainer(string name, int containerID, Vector3 size, Vector2 pos, bool isFixedSize) {
			this.zLevel = Container(containerID ).transform.position.z - 2;
			return AddContainer(name, containerID, size, new Vector3(pos.x,pos.y,this.zLevel), isFixedSize);
		}
		
		/// <summary>
		/// Places the container with its parent's AddElement alignment rules instead of an explicit
		/// position.
		/// </summary>
		public int AddContainer(int containerID, Vector3 size, bool isFixedSize, GUIAlignment alignLeftRightCenter, float borderLeftRight, GUIAlignment alignTopBottomCenter, float borderTopBottom, string name) {
			GameObject go = new GameObject();
			Container c = go.AddComponent<Container>();
			c.Initialize(this, size, isFixedSize, name);
			AddGUIObject(c.gameObject.GetInstanceID(), c);
			Container(containerID).AddElement(c.transform, c.GetSize(), alignLeftRightCenter, borderLeftRight, alignTopBottomCenter, borderTopBottom);
			
			return c.gameObject.GetInstanceID();
		}
		
		public int AddContainerScrollable(string name, int containerID, TouchDelegateInfo tD, Vector3 visibleSize,
			Vector3 center) {
			
			GameObject go = new GameObject();
			Container c = go.AddComponent<Container>();
			// Scrollable containers get the parent ID and the touch delegate, and their Initialize
			// sets their size and position from visibleSize and center.
			c.InitializeAsScrollable(this, containerID, tD, visibleSize, center, name);
			AddGUIObject(c.gameObject.GetInstanceID(), c);
			c.transform.parent = Container(containerID).transform;
			
			return c.gameObject.GetInstanceID();
		}
		
		/// <summary>
		/// Each Add method follows the same order: create the GameObject, add and initialize the
		/// component, register its ID, then let the parent container place it. The returned int is
		/// the handle for later lookups.
		/// </summary>
		public int AddButton(string name, int containerID, TouchDelegateInfo tD, Vector3 size, GUIAlignment alignLeftRightCenter, float borderLeftRight, GUIAlignment alignTopBottomCenter, float borderTopBottom, int sound) {
			GameObject go = new GameObject();
			Button b = go.AddComponent<Button>();
			b.Initialize(this, tD, size,sound, name);
			AddGUIObject(b.gameObject.GetInstanceID(), b);
			Container(containerID).AddElement(b.transform, b.GetSize(), alignLeftRightCenter, borderLeftRight, alignTopBottomCenter, borderTopBottom);
			
			return b.gameObject.GetInstanceID();
		}
		
		public int AddImageButton(string name, int containerID, TouchDelegateInfo tD, Vector3 size, GUIImageType type,
			GUIAlignment alignLeftRightCenter, float borderLeftRight, GUIAlignment alignTopBottomCenter, 
			float borderTopBottom, Vector4 uvMap, int textureID, int sound) {
			
			GameObject go = new GameObject();
			ImageButton i = go.AddComponent<ImageButton>();
			i.Initialize(this, tD, textureID, uvMap, size, type, sound, name);
			AddGUIObject(i.gameObject.GetInstanceID(), i);
			Container(containerID).AddElement(i.transform, i.GetSize(), alignLeftRightCenter, borderLeftRight, alignTopBottomCenter, borderTopBottom);

			return i.gameObject.GetInstanceID();
		}
		
		/// <summary>
		/// Same as the aligned overload, but the parent places the element at an explicit position.
		/// </summary>
		public int AddImageButton(string name, int containerID, TouchDelegateInfo tD, Vector3 size,
			GUIImageType type, Vector3 position, Vector4 uvMap, int textureID, int sound) {
			
			GameObject go = new GameObject();
			ImageButton i = go.AddComponent<ImageButton>();
			i.Initialize(this, tD, textureID, uvMap, size, type, sound, name);
			AddGUIObject(i.gameObject.GetInstanceID(), i);
			Container(containerID).AddElement(i.transform, i.GetSize(), position);
			
			return i.gameObject.GetInstanceID();
		}
		
		/// <summary>
		/// Puts a TextInput on the label's own GameObject and does not register it in guiObjects;
		/// it is reached only through the label and cursor IDs passed in.
		/// </summary>
		public void AttachTextInput(int labelID, int cursorID, TextInputDelegate tD, int maxLength) {
			Label l = Label(labelID);
			
			TextInput ti = l.gameObject.AddComponent<TextInput>();
			ti.Initialize(this, labelID, cursorID, tD, maxLength);
		}
		
		/// <summary>
		/// Takes two UV rectangles, one for the on state and one for the off state, that share one
		/// texture.
		/// </summary>
		public int AddRadioButton(string name, int containerID, TouchDelegateInfo tD, Vector3 size, GUIImageType type, Vector3 position,
			Vector4 uvMapOn, Vector4 uvMapOff, int textureID, int sound) {
			
			GameObject go = new GameObject();
			RadioButton r = go.AddComponent<RadioButton>();
			r.Initialize(this, tD, textureID, uvMapOn, uvMapOff, size, type, sound, name);
			AddGUIObject(r.gameObject.GetInstanceID(), r);
			Container(containerID).AddElement(r.transform, r.GetSize(), position);			
			
			return r.gameObject.GetInstanceID();
		}
		
		/// <summary>
		/// An eight patch image that supports borders, e.g. for borders or 3d objects
		/// Height and Width must not be smaller than borderHeight * 2 and borderWidth * 2
		/// </summary>
		public int AddImage(string name, int containerID, GUIImageType type, GUIAlignment alignLeftRightCenter, float borderLeftRight,
			GUIAlignment alignTopBottomCenter,float borderTopBottom, Vector4 uvMap, int textureID) {
			
			GameObject go = new GameObject();
			Image i = go.AddComponent<Image>();
			Container c = Container(containerID);
			// No size parameter: the image is initialized with the container's size and aligned as
			// if it were that size, so it fills its parent.
			i.Initialize(this, textureID, uvMap, c.GetSize(),type, name);
			AddGUIObject(i.gameObject.GetInstanceID(), i);
			c.AddElement(i.transform, c.GetSize(), alignLeftRightCenter, borderLeftRight, alignTopBottomCenter, borderTopBottom);
			
			return i.gameObject.GetInstanceID();
		}
		
		public int AddImage(string name, int containerID, Vector3 size, GUIImageType type, GUIAlignment alignLeftRightCenter, float borderLeftRight,
			GUIAlignment alignTopBottomCenter,float borderTopBottom, Vector4 uvMap, int textureID) {
			
			GameObject go = new GameObject();
			Image i = go.AddComponent<Image>();
			i.Initialize(this, textureID, uvMap,size, type, name);
			AddGUIObject(i.gameObject.GetInstanceID(), i);
			Container(containerID).AddElement(i.transform, i.GetSize(), alignLeftRightCenter, borderLeftRight, alignTopBottomCenter, borderTopBottom);
			
			return i.gameObject.GetInstanceID();
		}
		
		public int AddImage(string name, int containerID, Vector3 size, GUIImageType type,
			Vector3 position, Vector4 uvMap, int textureID) {
			
			GameObject go = new GameObject();
			Image i = go.AddComponent<Image>();
			i.Initialize(this, textureID, uvMap, size, type, name);
			AddGUIObject(i.gameObject.GetInstanceID(), i);
			Container(containerID).AddElement(i.transform, i.GetSize(), position);
			
			return i.gameObject.GetInstanceID();
		}
		
		/// <summary>
		/// No position or alignment: placement is left to the container's AddElement default.
		/// </summary>
		public int AddImage(string name, int containerID, Vector3 size, GUIImageType type,
			Vector4 uvMap, int textureID) {
			
			GameObject go = new GameObject();
			Image i = go.AddComponent<Image>();
			i.Initialize(this, textureID, uvMap, size, type, name);
			AddGUIObject(i.gameObject.GetInstanceID(), i);
			Container(containerID).AddElement(i.transform, i.GetSize());
			
			return i.gameObject.GetInstanceID();
		}
		
		public int AddLabel(string name, string text, float size, TextAlignment textAlignment, 
			TextAnchor textAnchor, int containerID, Vector3 position, int textWidthInChars) {
			
			GameObject go = new GameObject();
			Label l = go.AddComponent<Label>();
			l.Initialize(this, text, size, textAlignment, textAnchor, name, textWidthInChars);
			AddGUIObject(l.gameObject.GetInstanceID(), l);
			Container(containerID).AddElement(l.transform, l.GetSize(), position);
			
			return l.gameObject.GetInstanceID();
		}		
		
		public int AddLabel(string name, string text, float size, TextAlignment textAlignment, 
			TextAnchor textAnchor, int containerID, GUIAlignment alignLeftRightCenter, float borderLeftRight,
			GUIAlignment alignTopBottomCenter, float borderTopBottom, int textWidthInChars) {
			
			GameObject go = new GameObject();
			Label l = go.AddComponent<Label>();
			l.Initialize(this, text, size, textAlignment, textAnchor, name, textWidthInChars);
			AddGUIObject(l.gameObject.GetInstanceID(), l);
			Container(containerID).AddElement(l.transform, l.GetSize(), alignLeftRightCenter, borderLeftRight, alignTopBottomCenter, borderTopBottom);
			
			return l.gameObject.GetInstanceID();
		}
		
		public int AddLabel (string name, string text, float size, TextAlignment textAlignment, 
			TextAnchor textAnchor, int containerID, int textWidthInChars) {
			
			GameObject go = new GameObject();
			Label l = go.AddComponent<Label>();
			l.Initialize(this, text, size, textAlignment, textAnchor, name, textWidthInChars);
			AddGUIObject(l.gameObject.GetInstanceID(), l);
			Container(containerID).AddElement(l.transform, l.GetSize());
			
			return l.gameObject.GetInstanceID();
		}
		#endregion
		
		#endregion
			
		#region UTIL METHODS
		
		/// <summary>
		/// Moves only x and y under the camera; z keeps its depth.
		/// </summary>
		public void CenterOnScreen(Transform t) {
			var pos = t.position;
			pos.x = guiCamera.transform.position.x;
			pos.y = guiCamera.transform.position.y;
			t.position = pos;
		}
		
		/// <summary>
		/// Widens x by the camera aspect ratio. refSize is then x * 0.54 / aspect, which equals the
		/// old x times 0.54; for example x 2 at aspect 1.5 becomes 3, and refSize is 1.08.
		/// </summary>
		public void ResizeToScreenSize(Transform t) {
			var tempSize = t.localScale;
			tempSize.x *= guiCamera.aspect;
			t.localScale = tempSize;
			refSize = tempSize.x * 0.54f / guiCamera.aspect;
		}
		
		public Vector3 GetSize() {
			return transform.lossyScale;
		}
		
		public Vector3 GetCenter() {
			return transform.position;
		}
		
		/// <summary>
		/// Midpoint of the left edge in world space, from lossyScale; a center x of 0 and a width
		/// of 4 give x -2. GetRight mirrors this to +2.
		/// </summary>
		public Vector3 GetLeft() {
			return new Vector3(transform.position.x - (transform.lossyScale.x / 2), transform.position.y, transform.position.z);
		}
		
		public Vector3 GetRight() {
			return new Vector3(transform.position.x + (transform.lossyScale.x / 2), transform.position.y, transform.position.z);
		}
		
		/// <summary>
		/// Shortens or lengthens the input raycast, for example to limit hits to a dialog's depth.
		/// ResetGameInputZLevel goes back to the full far clip plane.
		/// </summary>
		public void SetGameInputZLevel(float maxZ) {
			gameInput.SetGUIRaycastLength(maxZ);
		}
		
		public void ResetGameInputZLevel() {
			gameInput.SetGUIRaycastLength(this.guiCamera.farClipPlane);
		}
		
		/// <summary>
		/// Only one element is held; a later call replaces the earlier one.
		/// </summary>
		public void SetGUIInFocus(Focussable f) {
			//only one element can be in focus. The latest one
			this.guiElementInFocus = f; 
			this.isGUIElementInFocus = true;
		}
		
		public void SetGUIInFocus(Focussable f, Vector3 pos, Vector3 scale) {
			//only one element can be in focus. The latest one
			guiElementInFocus = f; 
			isGUIElementInFocus = true;
		}
		
		public void DeleteGUIInFocus() {
			isGUIElementInFocus = false;
		}
		
		public void TriggerGUIEvent(GUIEvent e) {
			// Uses Unity's SendMessage, so every component on the target GameObject that has a
			// TouchEvent method receives the event. With the default options, Unity logs an error
			// if none does.
			e.gameObject.SendMessage("TouchEvent",e);
		}
		
		public static void Align(Transform t, Transform parentT, GUIAlignment alignLeftRightCenter, float borderLeftRight,
			GUIAlignment alignTopBottomCenter, float borderTopBottom) {
			
			Align(parentT.position, t.lossyScale, parentT.lossyScale, t, parentT, alignLeftRightCenter, borderLeftRight, alignTopBottomCenter, borderTopBottom);
		}
		
		/// <summary>
		/// Borders are fractions of the parent's half-size, except with Center, where the border is
		/// used directly as an offset. For example, parent width 10, child width 2, Left, border
		/// 0.1 gives -5 + 1 + 0.5 = -3.5. The result is a world position relative to center, and
		/// pos.z stays 0, so the element takes center's depth.
		/// </summary>
		public static void Align(Vector3 center, Vector3 sizeT, Vector3 sizeParentT, Transform t, Transform parentT, GUIAlignment alignLeftRightCenter, float borderLeftRight,
			GUIAlignment alignTopBottomCenter, float borderTopBottom) {
				
			// Parenting happens first; setting t.position afterwards places the element in world
			// space, whatever the parent's transform.
			t.parent = parentT;
			Vector3 pos = Vector3.zero;
			
			if(alignLeftRightCenter == GUIAlignment.Left) {
				pos.x = -sizeParentT.x / 2 + (sizeT.x / 2)
					+ (sizeParentT.x / 2) * borderLeftRight;
			} else if (alignLeftRightCenter == GUIAlignment.Right) {
				pos.x = sizeParentT.x / 2 - (sizeT.x / 2)
					- (sizeParentT.x / 2) * borderLeftRight;
				} else if (alignLeftRightCenter == GUIAlignment.Center){
					// Border is being used to manage the x coordinate
					pos.x = borderLeftRight;
				}

			if (alignTopBottomCenter == GUIAlignment.Top) {
				pos.y = sizeParentT.y / 2 - (sizeT.y / 2)
					- (sizeParentT.y / 2) * borderTopBottom;
			} else if (alignTopBottomCenter == GUIAlignment.Bottom) {
					pos.y = -sizeParentT.y / 2 + (sizeT.y / 2)
						+ (sizeParentT.y / 2) * borderTopBottom;
				} else if (alignTopBottomCenter == GUIAlignment.Center) {
					pos.y = borderTopBottom;
				}
			
			t.position = center + pos;
		}
		
		/// <summary>
		/// Adds the same offset to both coordinates, for example (0.5,0.5) with 0.01 gives
		/// (0.51,0.51). Vector2 is a value type, so the caller's copy is unchanged.
		/// </summary>
		public static Vector2 RectifyUV(Vector2 uv, float rectify) {
			uv.x += rectify;
			uv.y += rectify; 
			return uv;
		}
		
		public void SetActiveTextMaterial(int materialID) {
		}
		
		/// <summary>
		/// Destroying the container's GameObject also removes its children in Unity. Then every ID
		/// recorded during dialog mode is dropped from the registry, the input depth and focus are
		/// reset, and dialog mode ends.
		/// </summary>
		public void CloseDialog(int containerID) {
			Destroy(Container(containerID).gameObject);
			foreach (int id in disposableGUIObjects) {
				guiObjects.Remove(id);
			}
			
			disposableGUIObjects.Clear();
			ResetGameInputZLevel();
			DeleteGUIInFocus();
			this.isInDialogMode=false;
		}
		
		/// <summary>
		/// Frees the mouse cursor. From now on, each element added is recorded as disposable until
		/// CloseDialog.
		/// </summary>
		public void OpenDialog() {
			Screen.showCursor = true;
			Screen.lockCursor = false;
			isInDialogMode = true;
		}
		
		/// <summary>
		/// Language 2 uses material 0, 9 uses 1, 8 uses 2, and every other value, including unknown
		/// ones, falls back to 3. GetFont uses the same mapping for fonts.
		/// </summary>
		private Material GetFontMaterial(int lang) {
			Material m;
			switch (lang) {
				case 0 :
					m = this.fontMaterials[3];
					break;
				case 1 :
					m = this.fontMaterials[3];
					break;
				case 3 :
					m = this.fontMaterials[3];
					break;
				case 4 :
					m = this.fontMaterials[3];
					break;
				case 5 :
					m = this.fontMaterials[3];
					break;
				case 6 :
					m = this.fontMaterials[3];
					break;
				case 7 :
					m = this.fontMaterials[3];
					break;
				case 2 :
					m = this.fontMaterials[0];
					break;
				case 8 :
					m = this.fontMaterials[2];
					break;
				case 9 :
					m = this.fontMaterials[1];
					break;
				default:
					m = this.fontMaterials[3];
					break;
			}
				
			return m;
		}
		
		private Font GetFont(int lang) {
			Font f;
			switch (lang) {
				case 0 :
					f = this.fonts[3];
					break;
				case 1 :
					f = this.fonts[3];
					break;
				case 3 :
					f = this.fonts[3];
					break;
				case 4 :
					f = this.fonts[3];
					break;
				case 5 :
					f = this.fonts[3];
					break;
				case 6 :
					f = this.fonts[3];
					break;
				case 7 :
					f = this.fonts[3];
					break;
				case 2 :
					f = this.fonts[0];
					break;
				case 8 :
					f = this.fonts[2];
					break;
				case 9 :
					f = this.fonts[1];
					break;
				default:
					f = this.fonts[3];
					break;
			}
			
			return f;
		}
		
		public Vector4 GetUVPixel1(Vector4 uv) {
			return uv;
		}
		
		/// <summary>
		/// Difference between two world points at the near plane, so it gives the world size of p
		/// pixels and not a position; GetScreenToWorldPoint below gives the absolute point.
		/// </summary>
		public Vector3 GetScreenToWorldDimension(Vector2 p) {
			return guiCamera.ScreenToWorldPoint(new Vector3 (p.x, p.y, guiCamera.nearClipPlane)) - guiCamera.ScreenToWorldPoint(new Vector3 (0,0, guiCamera.nearClipPlane));
		}
		
		public Vector3 GetScreenToWorldPoint(Vector2 p) {
			return guiCamera.ScreenToWorldPoint(new Vector3 (p.x, p.y, guiCamera.nearClipPlane));
		}
		
		#endregion
		
		#region UTIL Functions
		/// <summary>
		/// Gets the digit of a number at a particular position. e.g. digit = 2 and 123 => 1, digit = 0 and 123 => 3
		/// </summary>
		public static int GetDigitOfNumber (int digit, int number) {
			// Takes the remainder modulo 10^(digit+1) and then divides by 10^digit. For digit 1
			// and 123: 123 % 100 = 23, 23 / 10 = 2.3, floor gives 2. A digit past the number's
			// length gives 0.
			return (int)Mathf.Floor((number % Mathf.Pow(10, digit+1)) / Mathf.Pow(10,digit));
		}
		
		/// <summary>
		/// Sets the UV mapping to one rect defined by uv0 and uv1 ( e.g (0,0) and (1,1)
		/// </summary>
		public static void SetUVMapping(Mesh m, Vector2 uv0, Vector2 uv1) {
			// Writes four UVs, so the mesh needs at least four vertices: 0 gets uv0, 1 gets uv1, 2
			// is (uv1.x, uv0.y) and 3 is (uv0.x, uv1.y).
			Vector2[] // Size: 4*2
			coords = new Vector2[m.vertices.Length];
			coords[0] = uv0;
			coords[1] = uv1;
			coords[2] = new Vector2(uv1.x, uv0.y);
			coords[3] = new Vector2(uv0.x, uv1.y);
			m.uv = coords;
		}
		
		/// <summary>
		/// Needs a mesh with at least 16 vertices. Each border column and row takes a quarter of
		/// the UV range. Vertices in rows from top to bottom are 0,3,8,10 / 2,1,9,11 / 4,5,12,13 /
		/// 6,7,14,15. With uv0 (0,0) and uv1 (1,1), vertex 3 gets (0.25,1) and vertex 12 gets
		/// (0.75,0.25).
		/// </summary>
		public static void SetUVMappingNinePatch(Mesh m, Vector2 uv0, Vector2 uv1) {
			Vector2[] // Size: 16*2
			coords = new Vector2[m.vertices.Length];
			float w = (uv1.x - uv0.x) / 4;
			float h = (uv1.y - uv0.y) / 4;
			coords[0] = new Vector2(uv0.x, uv1.y);
			coords[3] = new Vector2(uv0.x + w, uv1.y);
			coords[8] = new Vector2(uv1.x - w, uv1.y);
			coords[10] = uv1;
			coords[2] = new Vector2(uv0.x, uv1.y - h);
			coords[1] = new Vector2(uv0.x + w, uv1.y - h);
			coords[9] = new Vector2(uv1.x - w, uv1.y - h);
			coords[11] = new Vector2(uv1.x, uv1.y-h);
			coords[4] = new Vector2(uv0.x, uv0.y + h);
			coords[5] = new Vector2(uv0.x + w, uv0.y + h);
			coords[12] = new Vector2(uv1.x - w, uv0.y + h);
			coords[13] = new Vector2(uv1.x, uv0.y + h);
			coords[6] = uv0;
			coords[7] = new Vector2(uv0.x + w, uv0.y);
			coords[14] = new Vector2(uv1.x - w, uv0.y);
			coords[15] = new Vector2(uv1.x, uv0.y);
			m.uv = coords;
		}
		
		/// <summary>
		/// Same vertex layout as the nine-patch version, but with half widths. The inner columns
		/// and rows meet, so uv0.x + w equals uv1.x - w; for (0,0)-(1,1) both are 0.5, and the
		/// texture splits into four quadrants.
		/// </summary>
		public static void SetUVMappingFourPatch(Mesh m, Vector2 uv0, Vector2 uv1) {
			Vector2[] // Size: 16*2
			coords = new Vector2[m.vertices.Length];
			float w = (uv1.x - uv0.x) / 2;
			float h = (uv1.y - uv0.y) / 2;
			coords[0] = new Vector2(uv0.x, uv1.y);
			coords[3] = new Vector2(uv0.x + w, uv1.y);
			coords[8] = new Vector2(uv1.x - w, uv1.y);
			coords[10] = uv1;
			coords[2] = new Vector2(uv0.x, uv1.y - h);
			coords[1] = new Vector2(uv0.x + w, uv1.y - h);
			coords[9] = new Vector2(uv1.x - w, uv1.y - h);
			coords[11] = new Vector2(uv1.x, uv1.y-h);
			coords[4] = new Vector2(uv0.x, uv0.y + h);
			coords[5] = new Vector2(uv0.x + w, uv0.y + h);
			coords[12] = new Vector2(uv1.x - w, uv0.y + h);
			coords[13] = new Vector2(uv1.x, uv0.y + h);
			coords[6] = uv0;
			coords[7] = new Vector2(uv0.x + w, uv0.y);
			coords[14] = new Vector2(uv1.x - w, uv0.y);
			coords[15] = new Vector2(uv1.x, uv0.y);
			m.uv = coords;
		}
		
		public static void DebugVertices(Mesh m) {
			foreach(Vector3 v in m.vertices) {
				Debug.Log(v);	
			}
		}
		
		/// <summary>
		/// Reads x,y as the first corner and z,w as the opposite corner.
		/// </summary>
		public static void SetUVMapping(Mesh m, Vector4 uv0) {
			MyGUI.SetUVMapping(m, new Vector2(uv0.x, uv0.y), new Vector2(uv0.z, uv0.w));	
		}
		
		
		#endregion
		
		#region String Helper functions
		/**
		 * Shortens a string to length Character and adda a " ..." to it
		 **/
		public static string ShortenString(string s, int length) {
			// Cuts to length characters and adds " ..."; "abcdef" with length 3 gives "abc ...".
			// Strings that are not longer than length come back unchanged.
			if (s.Length > length) {
				return s.Substring(0, Mathf.Min(length, s.Length)) + " ...";
			} else {
				return s;
			}
		}
		
		/// <summary>
		/// Splits on newlines, then on spaces, and starts a new line when the running length plus
		/// the next word reaches textWidth. With width 10, "aaa bbbb cc" gives "aaa bbbb \ncc ".
		/// Each word keeps a trailing space, and a first word that already fails the test is put
		/// after an added "\n". NO_LINE_BREAK returns s unchanged.
		/// </summary>
		public static string LineBreakString(string s, int textWidth) {
			string newS = "";
			if(textWidth != NO_LINE_BREAK) {
				string[] text = s.Split(LINE_BREAK_CHARS);
				foreach(string line in text) {
				int currentLength = 0;
				string[] words = line.Split(LINE_BREAK_SPACES);
				
				foreach (string word in words) {
					if (currentLength + word.Length < textWidth) {
						newS = newS + word + " ";
						currentLength += word.Length+1;
					}else {
						newS = newS+ "\n"+ word + " ";
						currentLength = word.Length+1;
					}
				}
				
				newS += "\n";
				}
				//remove last \n
				newS = newS.Remove(newS.Length-1,1);
				} else {
					newS = s;
				}
				
			return newS;
		}
		#endregion
		
	#region GUI ANIMATION HELPER FUNCTIONS
		/// <summary>
		/// Adds an Animation and a GUIAnimation on first use. The clip is built once per object: it
		/// scales x and y from the default size to 1.15 times at 0.12 s and back at 0.24 s, then
		/// fires EVENT0. The delegate is registered only when the clip is created, so delegates
		/// passed on later calls are not added.
		/// </summary>
		public static void PlayButtonInOutAnimation(GUIEvent e, AnimationDelegate d) {
			
			Animation a = e.gameObject.animation;
			GUIAnimation gA;
			
			//If there is no animation component attached to this gui object, create and attach it
			if(a == null) {
				gA = e.gameObject.AddComponent<GUIAnimation>();
				a = e.gameObject.AddComponent<Animation>();
				a.playAutomatically = false;
				a.cullingType = AnimationCullingType.BasedOnRenderers;
			}
			else gA = e.gameObject.GetComponent<GUIAnimation>();
				
			//if the animation does not yet exist, create the bloody thing!
			if (a.GetClip("ButtonInOut") == null) {
				var curveX = new AnimationCurve();
				curveX.AddKey(0f, e.guiObject.DefaultSize.x);
				curveX.AddKey(0.12F, e.guiObject.DefaultSize.x * 1.15f);
				curveX.AddKey(0.24F, e.guiObject.DefaultSize.x);
				var curveY = new AnimationCurve();
				curveY.AddKey(0f, e.guiObject.DefaultSize.y);
				curveY.AddKey(0.12F, e.guiObject.DefaultSize.y * 1.15f);
				curveY.AddKey(0.24F, e.guiObject.DefaultSize.y);
	
				// Create a clip
				var clip = new AnimationClip();
				clip.SetCurve("", typeof(Transform), "localScale.x", curveX);
				clip.SetCurve("", typeof(Transform), "localScale.y", curveY);
				var evt = new AnimationEvent();
				evt.time = 0.24f;
				evt.functionName = GUIAnimation.EVENT0;
				clip.AddEvent(evt);
				
				// Add the animation clip to the game object's animation component
				a.AddClip(clip, "ButtonInOut");
	
				gA.AddEvent(GUIAnimationEventType.Event0, d);
			}
			
			e.gameObject.animation.Play ("ButtonInOut");
		}
		
		/// <summary>
		/// Grow-only half of the pulse: it reaches 1.15 times the default size at 0.12 s and fires
		/// EVENT0 there. It is built and registered once, like the in-out clip.
		/// </summary>
		public static void PlayButtonInAnimation(GUIEvent e, AnimationDelegate d) {
			
			Animation a = e.gameObject.animation;
			GUIAnimation gA;
			
			//If there is no animation component attached to this gui object, create and attach it
			if(a == null) {
				gA = e.gameObject.AddComponent<GUIAnimation>();
				a = e.gameObject.AddComponent<Animation>();
				a.playAutomatically = false;
				a.cullingType = AnimationCullingType.BasedOnRenderers;
			}
			else gA = e.gameObject.GetComponent<GUIAnimation>();
				
			//if the animation does not yet exist, create the bloody thing!
			if (a.GetClip("ButtonIn") == null) {
				var curveX = new AnimationCurve();
				curveX.AddKey(0f, e.guiObject.DefaultSize.x);
				curveX.AddKey(0.12F, e.guiObject.DefaultSize.x * 1.15f);
				var curveY = new AnimationCurve();
				curveY.AddKey(0f, e.guiObject.DefaultSize.y);
				curveY.AddKey(0.12F, e.guiObject.DefaultSize.y * 1.15f);
	
				// Create a clip
				var clip = new AnimationClip();
				clip.SetCurve("", typeof(Transform), "localScale.x", curveX);
				clip.SetCurve("", typeof(Transform), "localScale.y", curveY);
				var evt = new AnimationEvent();
				evt.time = 0.12f;
				evt.functionName = GUIAnimation.EVENT0;
				clip.AddEvent(evt);
				
				// Add the animation clip to the game object's animation component
				a.AddClip(clip, "ButtonIn");
	
				gA.AddEvent(GUIAnimationEventType.Event0, d);
			}
			
			e.gameObject.animation.Play ("ButtonIn");
		}
		
		/// <summary>
		/// Shrinks back from 1.15 times to the default size in 0.12 s and fires EVENT1. Its
		/// delegate is kept under Event1, so it does not clash with the Event0 delegate of the grow
		/// clip on the same object.
		/// </summary>
		public static void PlayButtonOutAnimation(GUIEvent e, AnimationDelegate d) {
			
			Animation a = e.gameObject.animation;
			GUIAnimation gA;
			
			//If there is no animation component attached to this gui object, create and attach it
			if(a == null) {
				gA = e.gameObject.AddComponent<GUIAnimation>();
				a = e.gameObject.AddComponent<Animation>();
				a.playAutomatically = false;
				a.cullingType = AnimationCullingType.BasedOnRenderers;
			}
			else gA = e.gameObject.GetComponent<GUIAnimation>();
				
			//if the animation does not yet exist, create the bloody thing!
			if (a.GetClip("ButtonOut") == null) {
				var curveX = new AnimationCurve();
				curveX.AddKey(0f, e.guiObject.DefaultSize.x* 1.15f);
				curveX.AddKey(0.12F, e.guiObject.DefaultSize.x);
				var curveY = new AnimationCurve();
				curveY.AddKey(0f, e.guiObject.DefaultSize.y * 1.15f);
				curveY.AddKey(0.12F, e.guiObject.DefaultSize.y);
	
				// Create a clip
				var clip = new AnimationClip();
				clip.SetCurve("", typeof(Transform), "localScale.x", curveX);
				clip.SetCurve("", typeof(Transform), "localScale.y", curveY);
				var evt = new AnimationEvent();
				evt.time = 0.12f;
				evt.functionName = GUIAnimation.EVENT1;
				clip.AddEvent(evt);
				
				// Add the animation clip to the game object's animation component
				a.AddClip(clip, "ButtonOut");
	
				gA.AddEvent(GUIAnimationEventType.Event1, d);
			}
			
			e.gameObject.animation.Play ("ButtonOut");
		}
		#endregion
	}
	
}
