/*
 * Builds and runs the preferences screen. Initialize reads the camera and microphone lists and the
 * stored choices from the shared state. It then lays out a title bar, a bottom bar with help and
 * menu buttons, and a scrolling list of rows, each with a caption, the current value and a small
 * button. Touching a row button plays its press animation; when that ends, a modal dialog opens,
 * either a radio list whose choice is written to state and to the row's value label, or a numeric
 * text field for a port. The mode field gates the touch handlers so one action runs at a time, and
 * the single dialogContainer handle allows only one open dialog. Initialize must run before
 * Activate, because Activate shows the container that Initialize creates.
 */
using UnityEngine;
using mygui;

using System.Threading;

/// <summary>
/// Game passes itself to Initialize; after that, Activate and Deactivate show and hide the screen
/// without rebuilding it.
/// </summary>
public class Preferences : MonoBehaviour {

	/// <summary>
	/// Set once in Initialize. state holds the stored preferences and the strings read through
	/// GetDialog, and gui creates every widget and looks it up by integer handle.
	/// </summary>
	private Game game;
	private State state;
	private MyGUI gui;

	/// <summary>
	/// Off while hidden and Ready when touches are accepted; the other values mark an animation,
	/// drag or dialog in progress. Each button handler does nothing unless mode is Ready.
	/// </summary>
	public enum Mode :int { Off, Ready, OpenHelp, Help, OpenMenu, ScrollableContainer, OpenDropdown, Warning };
	public Mode mode = Mode.Off;

	/// <summary>
	/// Handle of the screen's root container. Activate and Deactivate toggle it, and every dialog
	/// is created beneath it.
	/// </summary>
	int container;
	/// <summary>
	/// Handle of the open dialog. Each OpenDialogBase call overwrites it, so CloseDialog always
	/// closes the most recently opened dialog.
	/// </summary>
	int dialogContainer;

	/// <summary>
	/// Handles of the value labels in the two port rows; the text is replaced only when a new port
	/// is accepted.
	/// </summary>
	int textInputLabelServerPort;
	int textInputLabelBroadcastPort;

	/// <summary>
	/// Radio list of the open dropdown dialog, replaced by a new one each time
	/// BuildDropdownRadioBox runs.
	/// </summary>
	RadioBox activeRadioBox;
	/// <summary>
	/// Value-label handles of the seven dropdown rows, indexed by the radioBoxIndex passed to
	/// CreateDropdownGUI: 0 microphone, 1 camera, 2 transmit time, 3 images per second, 4 alert
	/// sound, 5 screen saver, 6 mirror camera. Each SetPreference method writes to its own fixed
	/// slot.
	/// </summary>
	int[] radioBoxResultLabels;

	/// <summary>
	/// Device names captured once in Initialize; a stored device preference is an index into these
	/// arrays, so a device added or removed later shifts what an index means.
	/// </summary>
	string[] microphoneDevices;
	string[] cameraDevices;

	/// <summary>
	/// Option captions filled in Initialize. The stored preference for each setting is the index of
	/// its caption, so reordering entries changes which caption a stored index shows.
	/// </summary>
	string[] imagesPerSecond;
	string[] transmitTimes;
	string[] screenSaverTimes;
	string[] startStopSound;
	string[] cameraMirrored;

	/// <summary>
	/// Makes the root container visible and reopens touch handling. It also sets Ready after
	/// ToMenuAnimationEvent has left mode at OpenMenu.
	/// </summary>
	public void Activate(){
		gui.Container(container).gameObject.SetActive(true);
		mode = Mode.Ready;
	}

	/// <summary>
	/// Hides the screen and sets Off, so the button handlers ignore touches until Activate runs
	/// again.
	/// </summary>
	public void Deactivate(){
		gui.Container(container).gameObject.SetActive(false);
		mode = Mode.Off;
	}

	/// <summary>
	/// Builds the whole screen once. The device and option arrays are filled first, because each
	/// row reads its current caption through a GetDefault method. That method can also reset an
	/// out-of-range stored index to 0 in state.
	/// </summary>
	public void Initialize(Game game_){

		game = game_;
		state = game.state;
		gui = game.gui;

		// Copies camera names so the dropdown can list them and a stored index can be turned into
		// a name.
		WebCamDevice[] webCamDevices = WebCamTexture.devices;
		cameraDevices = new string[webCamDevices.Length];

		for(int i = 0; i < webCamDevices.Length; i++){
			cameraDevices[i] = webCamDevices[i].name;
		}
		
		// Microphone names are copied the same way; the result has the same length and order as
		// Microphone.devices.
		microphoneDevices = new string[Microphone.devices.Length];
		
		for(int i = 0; i < Microphone.devices.Length; i++){
			microphoneDevices[i] = Microphone.devices[i];
		}

		imagesPerSecond = new string[]{state.GetDialog(23), state.GetDialog(24), state.GetDialog(25), state.GetDialog(55)};
		transmitTimes = new string[]{state.GetDialog(26), state.GetDialog(27), state.GetDialog(28), state.GetDialog(29), state.GetDialog(59)};
		// startStopSound and cameraMirrored use the same two captions. screenSaverTimes shares its
		// first four captions with transmitTimes and differs only in the last entry.
		startStopSound = new string[]{state.GetDialog(44), state.GetDialog(45)};
		cameraMirrored = new string[]{state.GetDialog(44), state.GetDialog(45)};
		screenSaverTimes = new string[]{state.GetDialog(26), state.GetDialog(27), state.GetDialog(28), state.GetDialog(29), state.GetDialog(54)};

		// Root container; the background, bars, list and every later dialog are children of it.
		container = gui.AddContainer("Preferences Container");

		Vector3 refSize = gui.GetSize();
		Vector3 refCenter = gui.Container(container).GetCenter();

		gui.AddImage("Background Image", container, refSize, MyGUI.GUIImageType.Quad, MyGUI.GUIAlignment.Center, 0.0f, MyGUI.GUIAlignment.Center, 0.0f, gui.GetUVPixel1(Game.GUI_FULL), 0);

		// The bars and list created next take the container's current z level as their z position,
		// so raising it here separates them from the background image added just before.
		gui.Container(container).AddZLevel(3.0f);

		// The title bar is one eighth of the screen tall. Its centre lies 3.5 bar heights above
		// the screen centre, which puts its top edge at the screen top: with refSize.y 8, the bar
		// is 1 tall, centred at +3.5, and spans +3 to +4.
		Vector3 topSize = new Vector3(refSize.x, refSize.y / 8.0f, 1.0f);
		int topContainer = gui.AddContainer("Top Container", container, topSize, new Vector3(refCenter.x, refCenter.y + topSize.y * 3.5f, gui.Container(container).GetZLevel()), true);

		gui.AddImage("Title Background", topContainer, new Vector3(topSize.x, topSize.y, 1.0f), MyGUI.GUIImageType.NinePatch, new Vector3(refCenter.x, refCenter.y + topSize.y * 3.5f, gui.Container(topContainer).GetZLevel()), gui.GetUVPixel1(Game.GUI_UV_HEADLINE), 4);

		gui.Container(topContainer).AddZLevel();
		gui.AddLabel("Title", game.state.GetDialog(16), Game.FontSizer(0.0003f), TextAlignment.Center, TextAnchor.MiddleCenter, topContainer, new Vector3(refCenter.x, refCenter.y + topSize.y * 3.5f, gui.Container(topContainer).GetZLevel()), MyGUI.NO_LINE_BREAK);

		// The bar graphic is one sixth of the screen tall, centred 2.5 bar heights below the
		// centre so it touches the bottom edge: with refSize.y 12, the bar is 2 tall, centred at
		// -5, and spans -6 to -4. The bottom container itself is given the full screen size, not
		// bottomSize.
		Vector3 bottomSize = new Vector3(refSize.x, refSize.y / 6.0f, 1f);
		int bottomContainer = gui.AddContainer("Bottom Container", container, refSize, new Vector3(refCenter.x, refCenter.y, gui.Container(container).GetZLevel()), true);
		
		gui.AddImage("Title Background", bottomContainer, new Vector3(bottomSize.x, bottomSize.y, 1.0f), MyGUI.GUIImageType.NinePatch, new Vector3(refCenter.x, refCenter.y - bottomSize.y * 2.5f, gui.Container(bottomContainer).GetZLevel()), gui.GetUVPixel1(Game.GUI_UV_BOTTOMLINE), 4);

		gui.Container(bottomContainer).AddZLevel();

		// Help and menu presses go through PlayButtonInOutAnimation first; the real action runs in
		// the animation callback.
		TouchDelegateInfo helpButton = new TouchDelegateInfo(this.ToHelp);
		gui.AddImageButton("Help Button", bottomContainer, helpButton, new Vector3(gui.refSize * 0.2f, gui.refSize * 0.2f, 1.0f), MyGUI.GUIImageType.Quad, MyGUI.GUIAlignment.Right, 0.025f, MyGUI.GUIAlignment.Top, 0.025f, gui.GetUVPixel1(Game.GUI_UV_HELP_BUTTON), 1, Game.SOUND_GROUP_ALL);

		TouchDelegateInfo menuButton = new TouchDelegateInfo(this.ToMenu);
		gui.AddImageButton("Menu Button", bottomContainer, menuButton, new Vector3(gui.refSize * 0.2f, gui.refSize * 0.2f, 1.0f), MyGUI.GUIImageType.Quad, MyGUI.GUIAlignment.Left, 0.025f, MyGUI.GUIAlignment.Top, 0.025f, gui.GetUVPixel1(Game.GUI_UV_HOME_BUTTON), 1, Game.SOUND_GROUP_ALL);

		// The list fills the gap between the two bars: its height is 1 - 1/8 - 1/6 = 17/24 of the
		// screen, and its centre sits 1/48 of the screen above the screen centre. With refSize.y
		// 48, the top bar ends at +18, the bottom bar starts at -16, the list is 34 tall, and it
		// is centred at +1.
		float scrollableHeight = refSize.y - refSize.y / 8.0f - refSize.y / 6.0f;
		float scrollableYPos = refCenter.y - refSize.y / 16.0f + refSize.y / 12.0f;
		TouchDelegateInfo scrollableContainerDelegate = new TouchDelegateInfo(this.ScrollableContainerDelegate);
		int scrollableContainer = gui.AddContainerScrollable("Scrollable Container", container, scrollableContainerDelegate, new Vector3(refSize.x, scrollableHeight, 1.0f), new Vector3(refCenter.x, scrollableYPos, gui.Container(container).GetZLevel()));

		// Gap of one forty-eighth of gui.refSize between list entries. The row backgrounds also
		// use |spacing.y| as padding above and below their labels.
		Vector4 spacing = new Vector4(+(gui.refSize / 48.0f), -(gui.refSize / 48.0f), 0.0f, 0.0f);
		gui.Container(scrollableContainer).SetSpacing(spacing);

		gui.Container(scrollableContainer).gameObject.layer = Game.LAYER_GUI;

		// Seven slots, one per dropdown row; the two port rows keep their handles in separate
		// fields.
		radioBoxResultLabels = new int[7];

		// Row order here is the order of entries in the scrolling list. Each GetDefault call runs
		// before its row exists, so a reset to 0 is already stored when the row shows its caption.
		// The microphone row is built only when there is a microphone to choose.
		if(microphoneDevices.Length > 0){
			CreateDropdownGUI("Microphone", game.state.GetDialog(17), microphoneDevices[GetDefaultMicrophoneDevice()], scrollableContainer, refSize, spacing, refCenter, 0);
		}
		// The camera row is built only when the stored camera preference is not -1.
		// GetDefaultCameraDevice returns -1 unchanged, because it resets only values above the
		// last index.
		if(state.GetPreferenceCameraDevice() != -1){
			CreateDropdownGUI("Camera", game.state.GetDialog(18), cameraDevices[GetDefaultCameraDevice()], scrollableContainer, refSize, spacing, refCenter, 1);
		}

		// Port rows get their label handles back so UpdateServerPort and UpdateBroadcastPort can
		// rewrite the text later.
		textInputLabelServerPort = CreateTextInputGUI("Monitor Port", game.state.GetDialog(19), state.GetPreferenceServerPort().ToString(), scrollableContainer, refSize, spacing, refCenter);
		textInputLabelBroadcastPort = CreateTextInputGUI("Broadcast Port", game.state.GetDialog(20), state.GetPreferenceBroadcastPort().ToString(), scrollableContainer, refSize, spacing, refCenter);

		// The remaining dropdown rows each read a clamped stored index and show the matching
		// caption from their option array.
		CreateDropdownGUI("Transmit Time", game.state.GetDialog(21), transmitTimes[GetDefaultTransmitTime()], scrollableContainer, refSize, spacing, refCenter, 2);
		CreateDropdownGUI("Images Second", game.state.GetDialog(22), imagesPerSecond[GetDefaultImagesPerSecond()], scrollableContainer, refSize, spacing, refCenter, 3);
		CreateDropdownGUI("Alert Sound", game.state.GetDialog(43), startStopSound[GetDefaultStartStopSound()], scrollableContainer, refSize, spacing, refCenter, 4);
		CreateDropdownGUI("Screen Saver", game.state.GetDialog(53), screenSaverTimes[GetDefaultScreenSaverTime()], scrollableContainer, refSize, spacing, refCenter, 5);
		CreateDropdownGUI("Mirror Camera", game.state.GetDialog(52), cameraMirrored[GetDefaultCameraMirrored()], scrollableContainer, refSize, spacing, refCenter, 6);
	}

	/// <summary>
	/// Adds one list row. Labels are added without a position, so the scrollable container places
	/// them; each background is then sized to, and moved onto, its label. The button is named
	/// "Button Dropdown " plus label, and ToDropDownBoxAnimationEvent matches on that name, so
	/// label must equal one of the names tested there.
	/// </summary>
	private void CreateDropdownGUI(string label, string boxTitle, string selectedItemName, int scrollableContainer, Vector3 fullSize, Vector4 spacing, Vector3 screenCenter, int radioBoxIndex){

		int maxSize = 18;

		//LABEL
		int labelItem = gui.AddLabel("Label "+label, boxTitle, Game.FontSizer(0.00017f), TextAlignment.Left, TextAnchor.UpperLeft, scrollableContainer, MyGUI.NO_LINE_BREAK);
		// Labels are anchored upper left, so a label's position is its top and its middle is y
		// minus half its height. Example: a label 0.4 tall with spacing.y of -0.1 gets a
		// background 0.6 tall, centred 0.2 below the label's position. The background's z is the
		// container level plus 1.
		gui.AddImage("Background Label "+label, scrollableContainer, new Vector3(fullSize.x, gui.Label(labelItem).GetSize().y + Mathf.Abs(spacing.y) * 2.0f, 1.0f), MyGUI.GUIImageType.NinePatch, new Vector3(screenCenter.x, gui.Label(labelItem).transform.position.y - gui.Label(labelItem).GetSize().y / 2.0f, gui.Container(scrollableContainer).GetZLevel() + 1.0f), gui.GetUVPixel1(Game.GUI_UV_LABEL), 4);


		//ITEM
		int resultItem = gui.AddLabel("Item "+label, MyGUI.ShortenString(selectedItemName, maxSize), Game.FontSizer(0.0002f), TextAlignment.Left, TextAnchor.UpperLeft, scrollableContainer, MyGUI.NO_LINE_BREAK);
		// The value row uses the same sizing as the caption, with a field graphic, and the caption
		// is cut to maxSize characters by ShortenString.
		int resultItem_bg = gui.AddImage("Background Item "+label, scrollableContainer, new Vector3(fullSize.x, gui.Label(resultItem).GetSize().y + Mathf.Abs(spacing.y) * 2.0f, 1.0f), MyGUI.GUIImageType.NinePatch, new Vector3(screenCenter.x, gui.Label(resultItem).transform.position.y - gui.Label(resultItem).GetSize().y / 2.0f, gui.Container(scrollableContainer).GetZLevel() + 1.0f), gui.GetUVPixel1(Game.GUI_UV_FIELD), 4);


		//TOUCH IMAGE BUTTON
		TouchDelegateInfo dropdownButton = new TouchDelegateInfo(this.ToDropDownBox);
		// The button's x is the centre plus half the width minus an eighth, that is 3/8 of the
		// width right of centre: with a width of 8, it sits 3 units right. Its y follows the value
		// background, and its z is half a unit below the container level.
		gui.AddImageButton("Button Dropdown "+label, scrollableContainer, dropdownButton, new Vector3(gui.refSize * 0.1f, gui.refSize * 0.1f, 1.0f), MyGUI.GUIImageType.Quad, new Vector3(screenCenter.x + fullSize.x / 2.0f - (fullSize.x / 8.0f), gui.Image(resultItem_bg).transform.position.y, gui.Container(scrollableContainer).GetZLevel() - 0.5f), gui.GetUVPixel1(Game.GUI_UV_DROPDOWN_OPEN), 1, Game.SOUND_GROUP_ALL);
		// Stores the value label so the matching SetPreference method can rewrite its text.
		radioBoxResultLabels[radioBoxIndex] = resultItem;
	}

	/// <summary>
	/// Builds the same row layout as CreateDropdownGUI but returns the value label handle. The
	/// button, named "Button TextInput " plus label, uses the same ToDropDownBox handler, so port
	/// rows open through the same animation path.
	/// </summary>
	private int CreateTextInputGUI(string label, string boxTitle, string selectedItemName, int scrollableContainer, Vector3 fullSize, Vector4 spacing, Vector3 screenCenter){

		int maxSize = 18;

		//LABEL
		int labelItem = gui.AddLabel("Label "+label, boxTitle, Game.FontSizer(0.00017f), TextAlignment.Left, TextAnchor.UpperLeft, scrollableContainer, MyGUI.NO_LINE_BREAK);
		gui.AddImage("Background Label "+label, scrollableContainer, new Vector3(fullSize.x, gui.Label(labelItem).GetSize().y + Mathf.Abs(spacing.y) * 2.0f, 1.0f), MyGUI.GUIImageType.NinePatch, new Vector3(screenCenter.x, gui.Label(labelItem).transform.position.y - gui.Label(labelItem).GetSize().y / 2.0f, gui.Container(scrollableContainer).GetZLevel() + 1.0f), gui.GetUVPixel1(Game.GUI_UV_LABEL), 4);
		

		//ITEM
		int resultItem = gui.AddLabel("Item "+label, MyGUI.ShortenString(selectedItemName, maxSize), Game.FontSizer(0.0002f), TextAlignment.Left, TextAnchor.UpperLeft, scrollableContainer, MyGUI.NO_LINE_BREAK);
		int resultItem_bg = gui.AddImage("Background Item "+label, scrollableContainer, new Vector3(fullSize.x, gui.Label(resultItem).GetSize().y + Mathf.Abs(spacing.y) * 2.0f, 1.0f), MyGUI.GUIImageType.NinePatch, new Vector3(screenCenter.x, gui.Label(resultItem).transform.position.y - gui.Label(resultItem).GetSize().y / 2.0f, gui.Container(scrollableContainer).GetZLevel() + 1.0f), gui.GetUVPixel1(Game.GUI_UV_FIELD), 4);
		
		
		//TOUCH IMAGE BUTTON
		TouchDelegateInfo textInputButton = new TouchDelegateInfo(this.ToDropDownBox);
		gui.AddImageButton("Button TextInput "+label, scrollableContainer, textInputButton, new Vector3(gui.refSize * 0.1f, gui.refSize * 0.1f, 1.0f), MyGUI.GUIImageType.Quad, new Vector3(screenCenter.x + fullSize.x / 2.0f - (fullSize.x / 8.0f), gui.Image(resultItem_bg).transform.position.y, gui.Container(scrollableContainer).GetZLevel() - 0.5f), gui.GetUVPixel1(Game.GUI_UV_TEXT_OPEN), 1, Game.SOUND_GROUP_ALL);

		return resultItem;
	}

	/// <summary>
	/// Mode switches to OpenDropdown immediately, so further touches are ignored while the press
	/// animation plays. The dialog itself opens in ToDropDownBoxAnimationEvent.
	/// </summary>
	public void ToDropDownBox(GUIEvent e){
		if(mode == Mode.Ready && e.type == MyGUI.GUIEventType.TouchDown){
			mode = Mode.OpenDropdown;
			e.guiObject.PlaySound();
			MyGUI.PlayButtonInOutAnimation(e, new AnimationDelegate(ToDropDownBoxAnimationEvent)); 
		}
	}

	/// <summary>
	/// Chooses the dialog by the name of the animated button, matching the names built by
	/// CreateDropdownGUI and CreateTextInputGUI. A name that matches nothing opens no dialog and
	/// leaves mode at OpenDropdown.
	/// </summary>
	void ToDropDownBoxAnimationEvent(GUIAnimationEvent e){

		if(e.gameObject.name == "Button Dropdown Microphone"){

			OpenDialogBase("Microphone Radio Box");
			// Every branch first creates the dialog base, then fills it with the stored index
			// preselected and the setter that receives the chosen index.
			BuildDropdownRadioBox(state.GetDialog(17), microphoneDevices, GetDefaultMicrophoneDevice(), SetPreferenceMicrophoneDevice);

		} else if(e.gameObject.name == "Button Dropdown Camera"){

			OpenDialogBase("Camera Radio Box");
			BuildDropdownRadioBox(state.GetDialog(18), cameraDevices, GetDefaultCameraDevice(), SetPreferenceCameraDevice);

		} else if(e.gameObject.name == "Button Dropdown Transmit Time"){

			OpenDialogBase("Transmit Times Radio Box");
			BuildDropdownRadioBox(state.GetDialog(21), transmitTimes, GetDefaultTransmitTime(), SetPreferenceTransmitTime);

		} else if(e.gameObject.name == "Button Dropdown Images Second"){

			OpenDialogBase("Images Second Radio Box");
			BuildDropdownRadioBox(state.GetDialog(22), imagesPerSecond, GetDefaultImagesPerSecond(), SetPreferenceImagesPerSecond);

		} else if(e.gameObject.name == "Button Dropdown Alert Sound"){
			
			OpenDialogBase("Alert Sound Radio Box");
			BuildDropdownRadioBox(state.GetDialog(43), startStopSound, GetDefaultStartStopSound(), SetPreferenceStartStopSound);
			
		} else if(e.gameObject.name == "Button Dropdown Screen Saver"){
			
			OpenDialogBase("Screen Saver Radio Box");
			BuildDropdownRadioBox(state.GetDialog(53), screenSaverTimes, GetDefaultScreenSaverTime(), SetPreferenceScreenSaverTime);
			
		} else if(e.gameObject.name == "Button Dropdown Mirror Camera"){
			
			OpenDialogBase("Mirror Camera Radio Box");
			BuildDropdownRadioBox(state.GetDialog(52), cameraMirrored, GetDefaultCameraMirrored(), SetPreferenceCameraMirrored);
			
		} else if(e.gameObject.name == "Button TextInput Monitor Port"){
			
			OpenDialogBase("Monitor Port TextInput Box");
			// The port dialogs start from the stored port and hand the typed text to the Update
			// method for that port.
			BuildTextInputBox(state.GetDialog(19), state.GetPreferenceServerPort(), UpdateServerPort);
			
		} else if(e.gameObject.name == "Button TextInput Broadcast Port"){
			
			OpenDialogBase("Broadcast Port TextInput Box");
			BuildTextInputBox(state.GetDialog(20), state.GetPreferenceBroadcastPort(), UpdateBroadcastPort);
			
		}
	}

	/// <summary>
	/// Stores the index and shows the device name cut to 15 characters, shorter than the 18 used
	/// when the row was built. It then closes the dialog with a synthetic TouchDown event, because
	/// CloseDialog ignores every other event type.
	/// </summary>
	private void SetPreferenceMicrophoneDevice(int i){
		state.SetPreferenceMicrophoneDevice(i);
		gui.Label(radioBoxResultLabels[0]).myText.text = MyGUI.ShortenString(microphoneDevices[i], 15);
		CloseDialog(new GUIEvent(MyGUI.GUIEventType.TouchDown));
	}

	/// <summary>
	/// Same steps as the microphone setter, using slot 1 and the camera names.
	/// </summary>
	private void SetPreferenceCameraDevice(int i){
		state.SetPreferenceCameraDevice(i);
		gui.Label(radioBoxResultLabels[1]).myText.text = MyGUI.ShortenString(cameraDevices[i], 15);
		CloseDialog(new GUIEvent(MyGUI.GUIEventType.TouchDown));
	}

	/// <summary>
	/// Option captions are shown in full, without ShortenString, from here on.
	/// </summary>
	private void SetPreferenceTransmitTime(int i){
		state.SetPreferenceTransmitTime(i);
		gui.Label(radioBoxResultLabels[2]).myText.text = transmitTimes[i];
		CloseDialog(new GUIEvent(MyGUI.GUIEventType.TouchDown));
	}

	private void SetPreferenceImagesPerSecond(int i){
		state.SetPreferenceImagesPerSecond(i);
		gui.Label(radioBoxResultLabels[3]).myText.text = imagesPerSecond[i];
		CloseDialog(new GUIEvent(MyGUI.GUIEventType.TouchDown));
	}

	private void SetPreferenceStartStopSound(int i){
		state.SetPreferenceStartStopSound(i);
		gui.Label(radioBoxResultLabels[4]).myText.text = startStopSound[i];
		CloseDialog(new GUIEvent(MyGUI.GUIEventType.TouchDown));
	}

	private void SetPreferenceScreenSaverTime(int i){
		state.SetPreferenceScreenSaverTime(i);
		gui.Label(radioBoxResultLabels[5]).myText.text = screenSaverTimes[i];
		CloseDialog(new GUIEvent(MyGUI.GUIEventType.TouchDown));
	}

	private void SetPreferenceCameraMirrored(int i){
		state.SetPreferenceCameraMirrored(i);
		gui.Label(radioBoxResultLabels[6]).myText.text = cameraMirrored[i];
		CloseDialog(new GUIEvent(MyGUI.GUIEventType.TouchDown));
	}

	/// <summary>
	/// Opens a full-screen dialog container placed 10 units lower in z than the root container,
	/// with a dim image and a full-screen button wired to CloseDialog. A touch that reaches that
	/// button dismisses the dialog without changing any preference. The z level is raised
	/// afterwards so the box built next gets its own level.
	/// </summary>
	private void OpenDialogBase(string name){
		gui.OpenDialog();

		Vector3 fullSize = gui.GetSize();

		dialogContainer = gui.AddContainer(name, container, fullSize, new Vector3(gui.GetCenter().x, gui.GetCenter().y, gui.Container(container).transform.position.z - 10.0f), true);

		gui.AddImage("Dim Background", dialogContainer, gui.GetSize(), MyGUI.GUIImageType.Quad, MyGUI.GUIAlignment.Center, 0.0f, MyGUI.GUIAlignment.Center, 0.0f, gui.GetUVPixel1(Game.GUI_UV_DIM), 4);

		TouchDelegateInfo closeDialogDelegate = new TouchDelegateInfo(this.CloseDialog);
		gui.AddButton("Close Dialog Button", dialogContainer, closeDialogDelegate, fullSize, MyGUI.GUIAlignment.Center, 0.0f, MyGUI.GUIAlignment.Center, 0.0f, Game.SOUND_GROUP_NONE);

		gui.Container(dialogContainer).AddZLevel();
	}

	/// <summary>
	/// Builds the radio list inside the open dialog. The title is created centred and then moved to
	/// the header's y once the header image has been placed. Each option gets a label, a background
	/// 1.4 times the label height, a divider and a radio button named by its index.
	/// </summary>
	private void BuildDropdownRadioBox(string title, string[] itemList, int selectedRadioItem, TouchDelegateInt radioBoxValueDelegate){

		Vector3 refSize = gui.GetSize();

		// The box is 85% by 75% of the screen, raised by a fixed 0.3 units that does not scale
		// with screen size.
		int radioBox = gui.AddContainer("Radio Box", dialogContainer, new Vector3(refSize.x * 0.85f, refSize.y * 0.75f, 1.0f), new Vector3(gui.GetCenter().x, gui.GetCenter().y + 0.3f, gui.Container(dialogContainer).GetZLevel()), false);
		int radioBoxTitle = gui.AddLabel("Title", title, Game.FontSizer(0.0001f), TextAlignment.Center, TextAnchor.MiddleCenter, radioBox, MyGUI.GUIAlignment.Center, 0.0f, MyGUI.GUIAlignment.Center, 0.0f, MyGUI.NO_LINE_BREAK);
		int boxHeader = gui.AddImage("Box Header", radioBox, new Vector3(gui.Container(radioBox).GetSize().x, gui.Label(radioBoxTitle).GetSize().y * 1.4f, 1.0f), MyGUI.GUIImageType.NinePatch, gui.GetUVPixel1(Game.GUI_UV_RADIO_BOX_HEADER), 4);
		gui.Label(radioBoxTitle).transform.position = new Vector3(gui.GetCenter().x, gui.Image(boxHeader).transform.position.y, gui.Label(radioBoxTitle).transform.position.z);

		gui.AddImage("Divider Line", radioBox, new Vector3(gui.Container(radioBox).GetSize().x, gui.pixel1Dimension.y * 2.0f, 1.0f), MyGUI.GUIImageType.Quad, gui.GetUVPixel1(Game.GUI_UV_GREY_LINE), 4);

		// The delegate passed here is one of the SetPreference methods. It receives the index
		// registered through AddRadioButton, which equals the position in itemList.
		activeRadioBox = new RadioBox(gui, radioBoxValueDelegate);
		TouchDelegateInfo touchDelegateInfo = new TouchDelegateInfo(activeRadioBox.TouchRadioButton);

		for(int i = 0; i < itemList.Length; i++){

			int radioItem = gui.AddLabel("Radio "+i, MyGUI.ShortenString(itemList[i], 15), Game.FontSizer(0.0002f), TextAlignment.Left, TextAnchor.MiddleCenter, radioBox, MyGUI.GUIAlignment.Left, refSize.x / 10, MyGUI.GUIAlignment.Center, 0.0f, MyGUI.NO_LINE_BREAK);
			int radioBack = gui.AddImage("Radio Back", radioBox, new Vector3(gui.Container(radioBox).GetSize().x, gui.Label(radioItem).GetSize().y * 1.4f, 1.0f), MyGUI.GUIImageType.NinePatch, gui.GetUVPixel1(Game.GUI_UV_FIELD), 4);
			// The label keeps its x from the alignment inset of a tenth of the screen width and
			// takes the y of its background.
			gui.Label(radioItem).transform.position = new Vector3(gui.Label(radioItem).transform.position.x, gui.Image(radioBack).transform.position.y, gui.Label(radioItem).transform.position.z);

			gui.AddImage("Divider Line", radioBox, new Vector3(gui.Container(radioBox).GetSize().x, gui.pixel1Dimension.y * 2.0f, 1.0f), MyGUI.GUIImageType.Quad, gui.GetUVPixel1(Game.GUI_UV_GREY_LINE), 4);

			// The radio button's x is the centre plus half the width minus a sixth, that is a
			// third of the width right of centre: with refSize.x 6, it sits 2 units right. Its z
			// matches the label's.
			int radioBtn = gui.AddRadioButton(""+i, radioBox, touchDelegateInfo, new Vector3(refSize.x * 0.1f, refSize.x * 0.1f, 1.0f), MyGUI.GUIImageType.Quad, new Vector3(gui.GetCenter().x + refSize.x / 2.0f - (refSize.x / 6.0f), gui.Image(radioBack).transform.position.y, gui.Label(radioItem).transform.position.z), gui.GetUVPixel1(Game.GUI_UV_RADIO_BUTTON_ON), gui.GetUVPixel1(Game.GUI_UV_RADIO_BUTTON_OFF), 1, Game.SOUND_GROUP_ALL);

			activeRadioBox.AddRadioButton(i, radioBtn);
		}

		gui.AddImage("Divider Line", radioBox, new Vector3(gui.Container(radioBox).GetSize().x, gui.pixel1Dimension.y * 2.0f, 1.0f), MyGUI.GUIImageType.Quad, gui.GetUVPixel1(Game.GUI_UV_GREY_LINE), 4);

		gui.AddImage("Box Footer", radioBox, new Vector3(gui.Container(radioBox).GetSize().x, gui.Label(radioBoxTitle).GetSize().y * 1.4f, 1.0f), MyGUI.GUIImageType.NinePatch, gui.GetUVPixel1(Game.GUI_UV_RADIO_BOX_FOOTER), 4);

		// The preselection runs after the loop, because every index must already be registered
		// with the radio box.
		activeRadioBox.SetRadioButton(selectedRadioItem);
	}

	/// <summary>
	/// Uses the same frame as the radio box. The value label starts with the current port, and a
	/// cursor image a tenth of the box wide sits one unit lower in z than the label.
	/// AttachTextInput links label, cursor and delegate, and the delegate later receives the typed
	/// text.
	/// </summary>
	private void BuildTextInputBox(string title, int value, TextInputDelegate textInputValueDelegate){
		
		Vector3 refSize = gui.GetSize();
		
		int textInputBox = gui.AddContainer("TextInput Box", dialogContainer, new Vector3(refSize.x * 0.85f, refSize.y * 0.75f, 1.0f), new Vector3(gui.GetCenter().x, gui.GetCenter().y + 0.3f, gui.Container(dialogContainer).GetZLevel()), false);
		int textInputBoxTitle = gui.AddLabel("Title", title, Game.FontSizer(0.0001f), TextAlignment.Center, TextAnchor.MiddleCenter, textInputBox, MyGUI.GUIAlignment.Center, 0.0f, MyGUI.GUIAlignment.Center, 0.0f, MyGUI.NO_LINE_BREAK);
		int boxHeader = gui.AddImage("Box Header", textInputBox, new Vector3(gui.Container(textInputBox).GetSize().x, gui.Label(textInputBoxTitle).GetSize().y * 1.4f, 1.0f), MyGUI.GUIImageType.NinePatch, gui.GetUVPixel1(Game.GUI_UV_RADIO_BOX_HEADER), 4);
		gui.Label(textInputBoxTitle).transform.position = new Vector3(gui.GetCenter().x, gui.Image(boxHeader).transform.position.y, gui.Label(textInputBoxTitle).transform.position.z);

		gui.AddImage("Divider Line", textInputBox, new Vector3(gui.Container(textInputBox).GetSize().x, gui.pixel1Dimension.y * 2.0f, 1.0f), MyGUI.GUIImageType.Quad, gui.GetUVPixel1(Game.GUI_UV_GREY_LINE), 4);

		int textInputValue = gui.AddLabel("Value", value.ToString(), Game.FontSizer(0.0002f), TextAlignment.Left, TextAnchor.MiddleCenter, textInputBox, MyGUI.GUIAlignment.Left, refSize.x / 10, MyGUI.GUIAlignment.Center, 0.0f, MyGUI.NO_LINE_BREAK);
		int textInputBack = gui.AddImage("Value Back", textInputBox, new Vector3(gui.Container(textInputBox).GetSize().x, gui.Label(textInputValue).GetSize().y * 1.4f, 1.0f), MyGUI.GUIImageType.NinePatch, gui.GetUVPixel1(Game.GUI_UV_TEXT_INPUT), 4);
		gui.Label(textInputValue).transform.position = new Vector3(gui.Label(textInputValue).transform.position.x, gui.Image(textInputBack).transform.position.y, gui.Label(textInputValue).transform.position.z);
		
		int textInputCursor = gui.AddImage("Cursor", textInputBox, new Vector3(gui.Container(textInputBox).GetSize().x / 10.0f, gui.Label(textInputValue).GetSize().y, 1), MyGUI.GUIImageType.Quad, new Vector3(gui.Label(textInputValue).transform.position.x, gui.Label(textInputValue).transform.position.y, gui.Label(textInputValue).transform.position.z - 1), gui.GetUVPixel1(Game.GUI_UV_TEXT_INPUT_CURSOR), 3);
		
		gui.AttachTextInput(textInputValue, textInputCursor, textInputValueDelegate, 5);

		gui.AddImage("Divider Line", textInputBox, new Vector3(gui.Container(textInputBox).GetSize().x, gui.pixel1Dimension.y * 2.0f, 1.0f), MyGUI.GUIImageType.Quad, gui.GetUVPixel1(Game.GUI_UV_GREY_LINE), 4);

		gui.AddImage("Box Footer", textInputBox, new Vector3(gui.Container(textInputBox).GetSize().x, gui.Label(textInputBoxTitle).GetSize().y * 1.4f, 1.0f), MyGUI.GUIImageType.NinePatch, gui.GetUVPixel1(Game.GUI_UV_RADIO_BOX_FOOTER), 4);

	}
	
	/// <summary>
	/// Only TouchDown events act. It closes whatever dialogContainer points to and returns mode to
	/// Ready only from OpenDropdown, Warning or Help; any other mode is left unchanged.
	/// </summary>
	private void CloseDialog(GUIEvent e){
		if(e.type == MyGUI.GUIEventType.TouchDown){
			gui.CloseDialog(dialogContainer);
			if(mode == Mode.OpenDropdown || mode == Mode.Warning || mode == Mode.Help){
				mode = Mode.Ready;
			}
		}
	}

	/// <summary>
	/// Text that is not a port from 1 to 65535, such as an empty field or 99999, is not taken and
	/// the dialog stays open. A port equal to the stored broadcast port is refused. Example: with
	/// broadcast 8081, entering 8081 opens the warning, while entering 9000 is stored and shown.
	/// </summary>
	public void UpdateServerPort(string t){

		int serverPort;
		if(!int.TryParse(t, out serverPort) || serverPort < 1 || serverPort > 65535)
			return;

		if(serverPort != state.GetPreferenceBroadcastPort()){

			state.SetPreferenceServerPort(serverPort);
			gui.Label(textInputLabelServerPort).myText.text = t;
			CloseDialog(new GUIEvent(MyGUI.GUIEventType.TouchDown));


		} else if(serverPort == state.GetPreferenceBroadcastPort()) {
			
			//PORT CONFLICT WARNING

			CloseDialog(new GUIEvent(MyGUI.GUIEventType.TouchDown));
			// The input dialog closes first, which sets Ready, and then the warning opens and sets
			// Warning. In the other order, CloseDialog would close the warning, because
			// dialogContainer would already point to it.
			ToWarningDialog(state.GetDialog(13), state.GetDialog(31));

		}
	}

	/// <summary>
	/// Mirror of UpdateServerPort: the broadcast port must differ from the stored monitor port, and
	/// each case shows its own warning text.
	/// </summary>
	public void UpdateBroadcastPort(string t){

		int broadcastPort;
		if(!int.TryParse(t, out broadcastPort) || broadcastPort < 1 || broadcastPort > 65535)
			return;

		if(broadcastPort != state.GetPreferenceServerPort()){

			state.SetPreferenceBroadcastPort(broadcastPort);
			gui.Label(textInputLabelBroadcastPort).myText.text = t;
			CloseDialog(new GUIEvent(MyGUI.GUIEventType.TouchDown));


		} else if(broadcastPort == state.GetPreferenceServerPort()) {
			
			//PORT CONFLICT WARNING
			
			CloseDialog(new GUIEvent(MyGUI.GUIEventType.TouchDown));
			ToWarningDialog(state.GetDialog(13), state.GetDialog(30));
			
		}
	}

	/// <summary>
	/// Returns the stored microphone index and resets it to 0 in state when it is past the last
	/// device. Example: with 2 devices, a stored 3 exceeds 1, so 0 is saved and returned. With no
	/// devices, the limit is -1, so any stored value from 0 up becomes 0. Negative values are
	/// returned unchanged.
	/// </summary>
	private int GetDefaultMicrophoneDevice(){
		
		int retPref = state.GetPreferenceMicrophoneDevice();
		
		if(retPref > microphoneDevices.Length - 1){
			
			retPref = 0;
			state.SetPreferenceMicrophoneDevice(retPref);
		}
		return retPref;
	}

	/// <summary>
	/// Same rule for cameras; the -1 that Initialize tests for passes through here untouched.
	/// </summary>
	private int GetDefaultCameraDevice(){
		
		int retPref = state.GetPreferenceCameraDevice();
		
		if(retPref > cameraDevices.Length - 1){
			
			retPref = 0;
			state.SetPreferenceCameraDevice(retPref);
		}
		return retPref;
	}

	/// <summary>
	/// Same clamp against the four image-rate captions.
	/// </summary>
	private int GetDefaultImagesPerSecond(){
		
		int retPref = state.GetPreferenceImagesPerSecond();
		
		if(retPref > imagesPerSecond.Length - 1){
			
			retPref = 0;
			state.SetPreferenceImagesPerSecond(retPref);
		}
		return retPref;
	}

	/// <summary>
	/// Same clamp against the five transmit-time captions.
	/// </summary>
	private int GetDefaultTransmitTime(){
		
		int retPref = state.GetPreferenceTransmitTime();
		
		if(retPref > transmitTimes.Length - 1){
			
			retPref = 0;
			state.SetPreferenceTransmitTime(retPref);
		}
		return retPref;
	}
	
	/// <summary>
	/// Same clamp against the two alert-sound captions.
	/// </summary>
	private int GetDefaultStartStopSound(){
		
		int retPref = state.GetPreferenceStartStopSound();
		
		if(retPref > startStopSound.Length - 1){
			
			retPref = 0;
			state.SetPreferenceStartStopSound(retPref);
		}
		return retPref;
	}

	/// <summary>
	/// Same clamp against the two mirror captions.
	/// </summary>
	private int GetDefaultCameraMirrored(){
		
		int retPref = state.GetPreferenceCameraMirrored();
		
		if(retPref > cameraMirrored.Length - 1){
			
			retPref = 0;
			state.SetPreferenceCameraMirrored(retPref);
		}
		return retPref;
	}

	/// <summary>
	/// Same clamp against the five screen-saver captions.
	/// </summary>
	private int GetDefaultScreenSaverTime(){
		
		int retPref = state.GetPreferenceScreenSaverTime();
		
		if(retPref > screenSaverTimes.Length - 1){
			
			retPref = 0;
			state.SetPreferenceScreenSaverTime(retPref);
		}
		return retPref;
	}
	
	/// <summary>
	/// While the press animation plays, mode holds OpenHelp, the same value the help button uses,
	/// so both buttons and the rows ignore touches.
	/// </summary>
	public void ToMenu(GUIEvent e){
		if(mode == Mode.Ready && e.type == MyGUI.GUIEventType.TouchDown){
			mode = Mode.OpenHelp;
			e.guiObject.PlaySound();
			MyGUI.PlayButtonInOutAnimation(e, new AnimationDelegate(ToMenuAnimationEvent));
		}
	}

	/// <summary>
	/// Mode stays OpenMenu rather than Ready, so this screen ignores touches until Activate sets
	/// Ready again. Hiding the screen is left to whatever Game.SetGameMode does.
	/// </summary>
	void ToMenuAnimationEvent(GUIAnimationEvent e){
		mode = Mode.OpenMenu;
		game.SetGameMode(Game.Mode.Menu);
	}

	public void ToHelp(GUIEvent e){
		if(mode == Mode.Ready && e.type == MyGUI.GUIEventType.TouchDown){
			mode = Mode.OpenHelp;
			e.guiObject.PlaySound();
			MyGUI.PlayButtonInOutAnimation(e, new AnimationDelegate(ToHelpAnimationEvent)); 
		}
	}

	/// <summary>
	/// Builds a two-column help table. The right column holds wrapped explanation paragraphs, and
	/// the left column holds the matching row captions. Labels are created first, then the header,
	/// field and divider images stack below each other, and finally each label is moved to the y of
	/// its field.
	/// </summary>
	void ToHelpAnimationEvent(GUIAnimationEvent e){
		mode = Mode.Help;
		OpenDialogBase("Dialog Help");
		
		Vector3 refSize = gui.GetSize();
		
		// The box is 95% by 75% of the screen, centred 3/8 of the screen height above centre: with
		// refSize.y 8, that is +3.
		int dialogBox = gui.AddContainer("Dialog Box", dialogContainer, new Vector3(refSize.x * 0.95f, refSize.y * 0.75f, 1.0f), new Vector3(gui.GetCenter().x, gui.GetCenter().y + (refSize.y / 2.0f - refSize.y / 8.0f), gui.Container(dialogContainer).GetZLevel()), false);
		int dialogBoxTitle = gui.AddLabel("Title", game.state.GetDialog(0), Game.FontSizer(0.00015f), TextAlignment.Center, TextAnchor.MiddleCenter, dialogBox, MyGUI.GUIAlignment.Center, 0.0f, MyGUI.GUIAlignment.Center, 0.0f, MyGUI.NO_LINE_BREAK);

		// Explanations wrap at GetDialogLBWidth, and the captions below wrap at the separate
		// GetDialogLBWidthLeft.
		int paragraph4 = gui.AddLabel("Content Microphone Camera", game.state.GetDialog(66), Game.FontSizer(0.0001f), TextAlignment.Left, TextAnchor.MiddleLeft, dialogBox, MyGUI.GUIAlignment.Center, 0.0f, MyGUI.GUIAlignment.Center, 0.0f, game.GetDialogLBWidth());
		int paragraph5 = gui.AddLabel("Content Ports", game.state.GetDialog(67), Game.FontSizer(0.0001f), TextAlignment.Left, TextAnchor.MiddleLeft, dialogBox, MyGUI.GUIAlignment.Center, 0.0f, MyGUI.GUIAlignment.Center, 0.0f, game.GetDialogLBWidth());
		int paragraph6 = gui.AddLabel("Content Timeout", game.state.GetDialog(68), Game.FontSizer(0.0001f), TextAlignment.Left, TextAnchor.MiddleLeft, dialogBox, MyGUI.GUIAlignment.Center, 0.0f, MyGUI.GUIAlignment.Center, 0.0f, game.GetDialogLBWidth());
		int paragraph7 = gui.AddLabel("Content Images Second", game.state.GetDialog(69), Game.FontSizer(0.0001f), TextAlignment.Left, TextAnchor.MiddleLeft, dialogBox, MyGUI.GUIAlignment.Center, 0.0f, MyGUI.GUIAlignment.Center, 0.0f, game.GetDialogLBWidth());
		int paragraph8 = gui.AddLabel("Content Alert Sound", game.state.GetDialog(70), Game.FontSizer(0.0001f), TextAlignment.Left, TextAnchor.MiddleLeft, dialogBox, MyGUI.GUIAlignment.Center, 0.0f, MyGUI.GUIAlignment.Center, 0.0f, game.GetDialogLBWidth());
		int paragraph9 = gui.AddLabel("Content Screen Saver", game.state.GetDialog(71), Game.FontSizer(0.0001f), TextAlignment.Left, TextAnchor.MiddleLeft, dialogBox, MyGUI.GUIAlignment.Center, 0.0f, MyGUI.GUIAlignment.Center, 0.0f, game.GetDialogLBWidth());
		int paragraph10 = gui.AddLabel("Content Mirror Camera", game.state.GetDialog(72), Game.FontSizer(0.0001f), TextAlignment.Left, TextAnchor.MiddleLeft, dialogBox, MyGUI.GUIAlignment.Center, 0.0f, MyGUI.GUIAlignment.Center, 0.0f, game.GetDialogLBWidth());

		// The first two captions join two settings each with a line break, matching paragraphs
		// that cover the device pair and the port pair.
		int paragraph11 = gui.AddLabel("Paragraph Microphone Camera", state.GetDialog(17)+",\n"+state.GetDialog(18), Game.FontSizer(0.0001f), TextAlignment.Left, TextAnchor.MiddleLeft, dialogBox, MyGUI.GUIAlignment.Center, 0.0f, MyGUI.GUIAlignment.Center, 0.0f, game.GetDialogLBWidthLeft());
		int paragraph12 = gui.AddLabel("Paragraph Ports", state.GetDialog(19)+",\n"+state.GetDialog(20), Game.FontSizer(0.0001f), TextAlignment.Left, TextAnchor.MiddleLeft, dialogBox, MyGUI.GUIAlignment.Center, 0.0f, MyGUI.GUIAlignment.Center, 0.0f, game.GetDialogLBWidthLeft());
		int paragraph13 = gui.AddLabel("Paragraph Timeout", state.GetDialog(21), Game.FontSizer(0.0001f), TextAlignment.Left, TextAnchor.MiddleLeft, dialogBox, MyGUI.GUIAlignment.Center, 0.0f, MyGUI.GUIAlignment.Center, 0.0f, game.GetDialogLBWidthLeft());
		int paragraph14 = gui.AddLabel("Paragraph Images Second", state.GetDialog(22), Game.FontSizer(0.0001f), TextAlignment.Left, TextAnchor.MiddleLeft, dialogBox, MyGUI.GUIAlignment.Center, 0.0f, MyGUI.GUIAlignment.Center, 0.0f, game.GetDialogLBWidthLeft());
		int paragraph15 = gui.AddLabel("Paragraph Alert Sound", state.GetDialog(43), Game.FontSizer(0.0001f), TextAlignment.Left, TextAnchor.MiddleLeft, dialogBox, MyGUI.GUIAlignment.Center, 0.0f, MyGUI.GUIAlignment.Center, 0.0f, game.GetDialogLBWidthLeft());
		int paragraph16 = gui.AddLabel("Paragraph Screen Saver", state.GetDialog(53), Game.FontSizer(0.0001f), TextAlignment.Left, TextAnchor.MiddleLeft, dialogBox, MyGUI.GUIAlignment.Center, 0.0f, MyGUI.GUIAlignment.Center, 0.0f, game.GetDialogLBWidthLeft());
		int paragraph17 = gui.AddLabel("Paragraph Mirror Camera", state.GetDialog(52), Game.FontSizer(0.0001f), TextAlignment.Left, TextAnchor.MiddleLeft, dialogBox, MyGUI.GUIAlignment.Center, 0.0f, MyGUI.GUIAlignment.Center, 0.0f, game.GetDialogLBWidthLeft());

		// Each field is 1.1 times the height of its right-column paragraph, so a row grows with
		// the longer explanation text. A left caption taller than its paragraph is not accounted
		// for.
		int boxHeader = gui.AddImage("Box Header", dialogBox, new Vector3(gui.Container(dialogBox).GetSize().x, gui.Label(dialogBoxTitle).GetSize().y * 1.4f, 1.0f), MyGUI.GUIImageType.NinePatch, gui.GetUVPixel1(Game.GUI_UV_RADIO_BOX_HEADER), 4);
		gui.AddImage("Divider Line", dialogBox, new Vector3(gui.Container(dialogBox).GetSize().x, gui.pixel1Dimension.y * 2.0f, 1.0f), MyGUI.GUIImageType.Quad, gui.GetUVPixel1(Game.GUI_UV_GREY_LINE), 4);
		int paragraphFieldPixels0 = gui.AddImage("Box Back 0", dialogBox, new Vector3(gui.Container(dialogBox).GetSize().x, gui.Label(paragraph4).GetSize().y*1.1f, 1.0f), MyGUI.GUIImageType.NinePatch, gui.GetUVPixel1(Game.GUI_UV_FIELD), 4);
		gui.AddImage("Divider Line", dialogBox, new Vector3(gui.Container(dialogBox).GetSize().x, gui.pixel1Dimension.y * 2.0f, 1.0f), MyGUI.GUIImageType.Quad, gui.GetUVPixel1(Game.GUI_UV_GREY_LINE), 4);
		int paragraphFieldPixels1 = gui.AddImage("Box Back 1", dialogBox, new Vector3(gui.Container(dialogBox).GetSize().x, gui.Label(paragraph5).GetSize().y*1.1f, 1.0f), MyGUI.GUIImageType.NinePatch, gui.GetUVPixel1(Game.GUI_UV_FIELD), 4);
		gui.AddImage("Divider Line", dialogBox, new Vector3(gui.Container(dialogBox).GetSize().x, gui.pixel1Dimension.y * 2.0f, 1.0f), MyGUI.GUIImageType.Quad, gui.GetUVPixel1(Game.GUI_UV_GREY_LINE), 4);
		int paragraphFieldPixels2 = gui.AddImage("Box Back 2", dialogBox, new Vector3(gui.Container(dialogBox).GetSize().x, gui.Label(paragraph6).GetSize().y*1.1f, 1.0f), MyGUI.GUIImageType.NinePatch, gui.GetUVPixel1(Game.GUI_UV_FIELD), 4);
		gui.AddImage("Divider Line", dialogBox, new Vector3(gui.Container(dialogBox).GetSize().x, gui.pixel1Dimension.y * 2.0f, 1.0f), MyGUI.GUIImageType.Quad, gui.GetUVPixel1(Game.GUI_UV_GREY_LINE), 4);
		int paragraphFieldPixels3 = gui.AddImage("Box Back 3", dialogBox, new Vector3(gui.Container(dialogBox).GetSize().x, gui.Label(paragraph7).GetSize().y*1.1f, 1.0f), MyGUI.GUIImageType.NinePatch, gui.GetUVPixel1(Game.GUI_UV_FIELD), 4);
		gui.AddImage("Divider Line", dialogBox, new Vector3(gui.Container(dialogBox).GetSize().x, gui.pixel1Dimension.y * 2.0f, 1.0f), MyGUI.GUIImageType.Quad, gui.GetUVPixel1(Game.GUI_UV_GREY_LINE), 4);
		int paragraphFieldPixels4 = gui.AddImage("Box Back 4", dialogBox, new Vector3(gui.Container(dialogBox).GetSize().x, gui.Label(paragraph8).GetSize().y*1.1f, 1.0f), MyGUI.GUIImageType.NinePatch, gui.GetUVPixel1(Game.GUI_UV_FIELD), 4);
		gui.AddImage("Divider Line", dialogBox, new Vector3(gui.Container(dialogBox).GetSize().x, gui.pixel1Dimension.y * 2.0f, 1.0f), MyGUI.GUIImageType.Quad, gui.GetUVPixel1(Game.GUI_UV_GREY_LINE), 4);
		int paragraphFieldPixels5 = gui.AddImage("Box Back 5", dialogBox, new Vector3(gui.Container(dialogBox).GetSize().x, gui.Label(paragraph9).GetSize().y*1.1f, 1.0f), MyGUI.GUIImageType.NinePatch, gui.GetUVPixel1(Game.GUI_UV_FIELD), 4);
		gui.AddImage("Divider Line", dialogBox, new Vector3(gui.Container(dialogBox).GetSize().x, gui.pixel1Dimension.y * 2.0f, 1.0f), MyGUI.GUIImageType.Quad, gui.GetUVPixel1(Game.GUI_UV_GREY_LINE), 4);
		int paragraphFieldPixels6 = gui.AddImage("Box Back 6", dialogBox, new Vector3(gui.Container(dialogBox).GetSize().x, gui.Label(paragraph10).GetSize().y*1.1f, 1.0f), MyGUI.GUIImageType.NinePatch, gui.GetUVPixel1(Game.GUI_UV_FIELD), 4);
		gui.AddImage("Divider Line", dialogBox, new Vector3(gui.Container(dialogBox).GetSize().x, gui.pixel1Dimension.y * 2.0f, 1.0f), MyGUI.GUIImageType.Quad, gui.GetUVPixel1(Game.GUI_UV_GREY_LINE), 4);
		gui.AddImage("Box Footer", dialogBox, new Vector3(gui.Container(dialogBox).GetSize().x, gui.Label(dialogBoxTitle).GetSize().y * 1.4f, 1.0f), MyGUI.GUIImageType.NinePatch, gui.GetUVPixel1(Game.GUI_UV_RADIO_BOX_FOOTER), 4);
		
		// The z level is raised after the images, so nothing created afterwards in this box shares
		// their level.
		gui.Container(dialogBox).AddZLevel();
		
		Vector3 pos = gui.GetCenter();
		
		// Captions are anchored middle left, so this x is their left edge: with a box 4.2 wide,
		// they start 2 units left of centre, just inside the edge at -2.1.
		float paragraphPosition = pos.x - gui.Container(dialogBox).GetSize().x / 2.1f;
		
		gui.Label(paragraph11).transform.position = new Vector3(paragraphPosition, gui.Image(paragraphFieldPixels0).transform.position.y, gui.Label(paragraph11).transform.position.z);
		gui.Label(paragraph12).transform.position = new Vector3(paragraphPosition, gui.Image(paragraphFieldPixels1).transform.position.y, gui.Label(paragraph12).transform.position.z);
		gui.Label(paragraph13).transform.position = new Vector3(paragraphPosition, gui.Image(paragraphFieldPixels2).transform.position.y, gui.Label(paragraph13).transform.position.z);
		gui.Label(paragraph14).transform.position = new Vector3(paragraphPosition, gui.Image(paragraphFieldPixels3).transform.position.y, gui.Label(paragraph14).transform.position.z);
		gui.Label(paragraph15).transform.position = new Vector3(paragraphPosition, gui.Image(paragraphFieldPixels4).transform.position.y, gui.Label(paragraph15).transform.position.z);
		gui.Label(paragraph16).transform.position = new Vector3(paragraphPosition, gui.Image(paragraphFieldPixels5).transform.position.y, gui.Label(paragraph16).transform.position.z);
		gui.Label(paragraph17).transform.position = new Vector3(paragraphPosition, gui.Image(paragraphFieldPixels6).transform.position.y, gui.Label(paragraph17).transform.position.z);

		// Explanations start a twelfth of the box width left of centre: with a width of 4.2, that
		// is -0.35.
		paragraphPosition = pos.x - gui.Container(dialogBox).GetSize().x / 12.0f;

		gui.Label(dialogBoxTitle).transform.position = new Vector3(gui.GetCenter().x, gui.Image(boxHeader).transform.position.y, gui.Label(dialogBoxTitle).transform.position.z);
		gui.Label(paragraph4).transform.position = new Vector3(paragraphPosition, gui.Image(paragraphFieldPixels0).transform.position.y, gui.Label(paragraph4).transform.position.z);
		gui.Label(paragraph5).transform.position = new Vector3(paragraphPosition, gui.Image(paragraphFieldPixels1).transform.position.y, gui.Label(paragraph5).transform.position.z);
		gui.Label(paragraph6).transform.position = new Vector3(paragraphPosition, gui.Image(paragraphFieldPixels2).transform.position.y, gui.Label(paragraph6).transform.position.z);
		gui.Label(paragraph7).transform.position = new Vector3(paragraphPosition, gui.Image(paragraphFieldPixels3).transform.position.y, gui.Label(paragraph7).transform.position.z);
		gui.Label(paragraph8).transform.position = new Vector3(paragraphPosition, gui.Image(paragraphFieldPixels4).transform.position.y, gui.Label(paragraph8).transform.position.z);
		gui.Label(paragraph9).transform.position = new Vector3(paragraphPosition, gui.Image(paragraphFieldPixels5).transform.position.y, gui.Label(paragraph9).transform.position.z);
		gui.Label(paragraph10).transform.position = new Vector3(paragraphPosition, gui.Image(paragraphFieldPixels6).transform.position.y, gui.Label(paragraph10).transform.position.z);
	}

	/// <summary>
	/// Sets Warning itself, so callers need not change mode. It reuses the help box frame with one
	/// content field and a warning icon beside the text.
	/// </summary>
	public void ToWarningDialog(string headline, string message){
		mode = Mode.Warning;
		OpenDialogBase("Dialog Warning");
		
		Vector3 refSize = gui.GetSize();
		
		// Same size and position as the help box, centred 3/8 of the screen height above centre.
		int dialogBox = gui.AddContainer("Dialog Box", dialogContainer, new Vector3(refSize.x * 0.95f, refSize.y * 0.75f, 1.0f), new Vector3(gui.GetCenter().x, gui.GetCenter().y + (refSize.y / 2.0f - refSize.y / 8.0f), gui.Container(dialogContainer).GetZLevel()), false);
		int dialogBoxTitle = gui.AddLabel("Title", headline, Game.FontSizer(0.00015f), TextAlignment.Center, TextAnchor.MiddleCenter, dialogBox, MyGUI.GUIAlignment.Center, 0.0f, MyGUI.GUIAlignment.Center, 0.0f, MyGUI.NO_LINE_BREAK);


		int first = gui.AddLabel("Content", message, Game.FontSizer(0.0001f), TextAlignment.Left, TextAnchor.MiddleLeft, dialogBox, MyGUI.GUIAlignment.Center, 0.0f, MyGUI.GUIAlignment.Center, 0.0f, game.GetDialogLBWidth());

		int boxHeader = gui.AddImage("Box Header", dialogBox, new Vector3(gui.Container(dialogBox).GetSize().x, gui.Label(dialogBoxTitle).GetSize().y * 1.4f, 1.0f), MyGUI.GUIImageType.NinePatch, gui.GetUVPixel1(Game.GUI_UV_RADIO_BOX_HEADER), 4);
		gui.AddImage("Divider Line", dialogBox, new Vector3(gui.Container(dialogBox).GetSize().x, gui.pixel1Dimension.y * 2.0f, 1.0f), MyGUI.GUIImageType.Quad, gui.GetUVPixel1(Game.GUI_UV_GREY_LINE), 4);
		// The content field is 1.1 times the message height, so longer messages produce a taller
		// field.
		int firstFieldPixels = gui.AddImage("Box Field Content", dialogBox, new Vector3(gui.Container(dialogBox).GetSize().x, gui.Label(first).GetSize().y*1.1f, 1.0f), MyGUI.GUIImageType.NinePatch, gui.GetUVPixel1(Game.GUI_UV_FIELD), 4);
		gui.AddImage("Divider Line", dialogBox, new Vector3(gui.Container(dialogBox).GetSize().x, gui.pixel1Dimension.y * 2.0f, 1.0f), MyGUI.GUIImageType.Quad, gui.GetUVPixel1(Game.GUI_UV_GREY_LINE), 4);
		gui.AddImage("Box Footer", dialogBox, new Vector3(gui.Container(dialogBox).GetSize().x, gui.Label(dialogBoxTitle).GetSize().y * 1.4f, 1.0f), MyGUI.GUIImageType.NinePatch, gui.GetUVPixel1(Game.GUI_UV_RADIO_BOX_FOOTER), 4);
		
		gui.Container(dialogBox).AddZLevel();
		
		Vector3 pos = gui.GetCenter();
		// The icon is centred a third of the box width left of centre, and its size is a quarter
		// of the screen width: with a box 5.7 wide, it sits at -1.9.
		float paragraphPosition = pos.x - gui.Container(dialogBox).GetSize().x / 3.0f;
		gui.AddImage("Icon", dialogBox, new Vector3(refSize.x / 4.0f, refSize.x / 4.0f, 1.0f), MyGUI.GUIImageType.Quad, new Vector3(paragraphPosition, gui.Image(firstFieldPixels).transform.position.y, gui.Container(dialogBox).GetZLevel()), gui.GetUVPixel1(Game.GUI_UV_WARNING_SIGN), 3);
		
		// The message starts a sixth of the box width left of centre, which is -0.95 for the same
		// 5.7-wide box, to the right of the icon.
		paragraphPosition = pos.x - gui.Container(dialogBox).GetSize().x / 6.0f;

		gui.Label(dialogBoxTitle).transform.position = new Vector3(gui.GetCenter().x, gui.Image(boxHeader).transform.position.y, gui.Label(dialogBoxTitle).transform.position.z);
		gui.Label(first).transform.position = new Vector3(paragraphPosition, gui.Image(firstFieldPixels).transform.position.y, gui.Label(first).transform.position.z);
	}

	/// <summary>
	/// A touch on the list while Ready switches to ScrollableContainer, so row buttons ignore
	/// touches during a drag. The matching TouchUp restores Ready, and a TouchUp in any other mode
	/// changes nothing.
	/// </summary>
	public void ScrollableContainerDelegate(GUIEvent e){
		if(mode == Mode.Ready && e.type == MyGUI.GUIEventType.TouchDown){
			mode = Mode.ScrollableContainer;
		}
		if(mode == Mode.ScrollableContainer && e.type == MyGUI.GUIEventType.TouchUp){
			mode = Mode.Ready;
		}
	}
}
