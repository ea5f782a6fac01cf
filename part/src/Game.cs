/*
 * Holds the app-wide Game object, which survives scene loads and ties the shared state, input, GUI
 * and the Net, Monitor, Menu and Preferences parts together. Initialize must run before any other
 * call: it builds State, GameInput and the GUI once, finds each part by its root object name,
 * gives each part a reference back to Game, picks dialog line-break widths by language and then
 * enters the requested mode. SetGameMode activates one of Menu, Monitor or Preferences and
 * deactivates the other two, so those three parts must have been found first. The remaining
 * methods are entry points for the parts and the platform bridge, which they forward to the
 * monitor, menu, state or network.
 */
using System;
using UnityEngine;
using mygui;

/// <summary>
/// The main game. Collects reference to all other game parts and allows to switch between the game modes. 
/// </summary>
public class Game : MonoBehaviour{
	/// <summary>
	/// An object that holds the GUI in a prefab. 
	/// </summary>
	public GameObject guiPrefab;
	
	/// <summary>
	/// Model GUI elements. 
	/// </summary>
	public static Vector4 GUI_UV_EXIT_BUTTON = new Vector4(0.50f, 0.250f, 0.750f, 0.50f);
	/// <summary>
	/// Like the vector above, each of these holds four fractions between 0 and 1 that the GUI uses
	/// to pick a region of a texture, in most cases through GetUVPixel1. Some entries share the
	/// same numbers, such as the radio box header and the radio button off state, but they are
	/// separate fields, so editing one leaves the other unchanged.
	/// </summary>
	public static Vector4 GUI_UV_PREFERENCES_BUTTON = new Vector4(0.75f, 0.250f, 1.0f, 0.50f);
	public static Vector4 GUI_UV_HELP_BUTTON = new Vector4(0.75f, 0.0f, 1.0f, 0.250f);
	public static Vector4 GUI_UV_RATEIT_BUTTON = new Vector4(0.5f, 0.0f, 0.75f, 0.25f);
	public static Vector4 GUI_UV_CREDITS_BUTTON = new Vector4(0.25f, 0.0f, 0.50f, 0.25f);
	public static Vector4 GUI_UV_HEADLINE = new Vector4(0.125f, 0.875f, 0.25f, 1.0f);
	public static Vector4 GUI_UV_BOTTOMLINE = new Vector4(0.375f, 0.875f, 0.50f, 1.0f);
	public static Vector4 GUI_UV_LABEL = new Vector4(0.25f, 0.875f, 0.375f, 1.0f);
	public static Vector4 GUI_UV_FIELD = new Vector4(0.0f, 0.9394531f, 0.0625f, 1.0f);
	public static Vector4 GUI_UV_GREY_LINE = new Vector4(0.0f, 0.8769531f, 0.0625f, 0.9375f);
	public static Vector4 GUI_UV_DROPDOWN_OPEN = new Vector4(0.75f, 0.75f, 1.0f, 1.0f);
	public static Vector4 GUI_UV_RADIO_BOX_HEADER = new Vector4(0.0f, 0.25f, 0.25f, 0.50f);
	public static Vector4 GUI_UV_RADIO_BOX_VALUE = new Vector4(0.25f, 0.25f, 0.50f, 0.50f);
	public static Vector4 GUI_UV_RADIO_BUTTON_OFF = new Vector4(0.0f, 0.25f, 0.25f, 0.50f);
	public static Vector4 GUI_UV_RADIO_BUTTON_ON = new Vector4(0.25f, 0.25f, 0.50f, 0.50f);
	public static Vector4 GUI_UV_RADIO_BOX_FOOTER = new Vector4(0.25f, 0.0f, 0.50f, 0.25f);
	public static Vector4 GUI_UV_TEXT_INPUT = new Vector4(0.00f, 0.0f, 0.25f, 0.25f);
	public static Vector4 GUI_UV_TEXT_INPUT_CURSOR = new Vector4(0.375f, 0.125f, 0.625f, 0.375f);
	public static Vector4 GUI_UV_TEXT_OPEN = new Vector4(0.25f, 0.75f, 0.50f, 1.0f);
	public static Vector4 GUI_UV_HOME_BUTTON = new Vector4(0.0f, 0.75f, 0.25f, 1.0f);
	public static Vector4 GUI_UV_CLIENT_BUTTON = new Vector4(0.5f, 0.0f, 1.0f, 0.5f);
	public static Vector4 GUI_UV_SERVER_BUTTON = new Vector4(0.5f, 0.5f, 1.0f, 1.0f);
	public static Vector4 GUI_UV_ACTIVITY_BUTTON = new Vector4(0.0f, 0.375f, 0.5f, 0.875f);
	public static Vector4 GUI_UV_ACTIVITY_ZZZSLEEP = new Vector4(0, 0.0f, 0.5f, 0.5f);
	public static Vector4 GUI_UV_PREFERENCES_BOTTOM = new Vector4(0.375f, 0.875f, 0.50f, 1f);
	public static Vector4 GUI_UV_BLANK = new Vector4(0.5f, 0.75f, 0.5625f, 0.8125f);
	public static Vector4 GUI_UV_SCROLL_BLEND_TOP = new Vector4(0.625f, 0.875f, 0.75f, 1.0f);
	public static Vector4 GUI_UV_SCROLL_BLEND_BOTTOM = new Vector4(0.5f, 0.875f, 0.625f, 1.0f);
	public static Vector4 GUI_UV_MICROPHONE = new Vector4(0.0f, 0.5f, 0.25f, 0.75f);
	public static Vector4 GUI_UV_BATTERY = new Vector4(0.25f, 0.5f, 0.5f, 0.75f);
	public static Vector4 GUI_UV_CONNECTION = new Vector4(0.5f, 0.5f, 0.75f, 0.75f);
	public static Vector4 GUI_UV_VOLUME = new Vector4(0.75f, 0.5f, 1.0f, 0.75f);
	public static Vector4 GUI_UV_WARNING_SIGN = new Vector4(0.505f, 0.38f, 0.995f, 0.87f);
	public static Vector4 GUI_UV_WAITING_CIRCLE = new Vector4(0.0f, 0.0f, 0.375f, 0.375f);
	public static Vector4 GUI_UV_UPGRADE = new Vector4(0.63f, 0.005f, 0.995f, 0.37f);
	public static Vector4 GUI_UV_UPGRADE_BUTTON = new Vector4(0.005f, 0.38f, 0.495f, 0.87f);
	public static Vector4 GUI_UV_FINGER_TURN = new Vector4(0.25f, 0.75f, 0.5f, 1f);
	public static Vector4 GUI_UV_FINGER_ZOOM = new Vector4(0f, 0.75f, 0.25f, 1f);
	public static Vector4 GUI_UV_NO_CAMERA = new Vector4(0.5f, 0.75f, 0.75f, 1f);
	public static Vector4 GUI_UV_TALK_TO_BABY = new Vector4(0f, 0.5f, 0.5f, 0.75f);
	public static Vector4 GUI_UV_DESKTOP_ZOOM = new Vector4(0f, 0f, 0.25f, 0.25f);
	public static Vector4 GUI_UV_TITLE = new Vector4(0f, 0.5f, 0.5f, 1f);
	public static Vector4 GUI_UV_BLACK = new Vector4(0.875f, 0.875f, 1f, 1f);
	public static Vector4 GUI_UV_DIM = new Vector4(0.875f, 0.75f, 1f, 0.875f);
	/// <summary>
	/// Spans the whole texture from 0,0 to 1,1; IntroScene passes it directly for the promo button,
	/// whose texture is then swapped for a promo image.
	/// </summary>
	public static Vector4 GUI_FULL = new Vector4(0f, 0f, 1f, 1f);

	/// <summary>
	/// Has the same numbers as GUI_UV_EXIT_BUTTON; IntroScene uses this one for its cancel button.
	/// </summary>
	public static Vector4 GUI_EXIT = new Vector4(0.5f, 0.25f, 0.75f, 0.50f);

	/// <summary>
	/// A zero-sized region.
	/// </summary>
	public static Vector4 GUI_DUMMY = new Vector4(0f, 0f, 0f, 0f);

	
	/// <summary>
	/// Constant down sizing factor for texts not derived from something relative to the screen size. E.g. 
	/// the dialog field is caluclated from the screen size, not from its given extends, thus will derive 
	/// the correct font size. 
	/// </summary>
	private const float FONT_SIZE = 0.92f;

	/// <summary>
	/// The maximal width of a line break in a dialog, when the standard width of 50% on the right side is 
	/// used. 
	/// </summary>
	private const int DIALOG_LINE_BREAK_WIDTH = 28;
	/// <summary>
	/// The maximal width of a line break in a dialog, when the standard width of 40% on the left side is 
	/// used. 
	/// </summary>
	private const int DIALOG_LINE_BREAK_WIDTH_LEFT = 20;
	/// <summary>
	/// The maximal width of a line break in a dialog, when the full width (90%) is used. 
	/// </summary>
	private const int DIALOG_LINE_BREAK_WIDTH_FULL = 40;
	/// <summary>
	/// The maximal width of a line break in a dialog, when the standard width of 50% on the right side 
	/// in combination with a asian language is used. 
	/// </summary>
	private const int DIALOG_LINE_BREAK_WIDTH_ASIAN = 16;
	/// <summary>
	/// The maximal width of a line break in a dialog, when the standard width of 40% on the left side 
	/// in combination with a asian language is used. 
	/// </summary>
	private const int DIALOG_LINE_BREAK_WIDTH_LEFT_ASIAN = 14;
	/// <summary>
	/// The maximal width of a line break in a dialog, when the full width (90%) in combination with 
	/// a asian language is used. 
	/// </summary>
	private const int DIALOG_LINE_BREAK_WIDTH_FULL_ASIAN = 28;
	
	/// <summary>
	/// Maximal width is determined by texture size. 
	/// </summary>
	public static int MAX_WIDTH = 1536;
	
	/// <summary>
	/// Size of font used to render GUI characters. 
	/// </summary>
	public static int CHARACTER_FONT_SIZE = 48; 
	
	/// <summary>
	/// Layer number passed to MyGUI by both this class and IntroScene.
	/// </summary>
	public static int LAYER_GUI = 12;
	
	/// <summary>
	/// The current game version number. Will be compared with versions on other monitoring phones. If not equal, message 
	/// is given and client cannot connect to a server. Network protocol version depends on this game version. 
	/// </summary>
	public static int VERSION = 2;
	
	/// <summary>
	/// The product id that SwitchToProductAcquired unlocks, bought through the JNI bridge.
	/// </summary>
	public static int PRODUCT_PLUS = 0;
	
	/// <summary>
	/// Sound index of the button click, an index into audioClips, which the screens give their buttons.
	/// </summary>
	public static int SOUND_GROUP_ALL = 7;
	
	/// <summary>
	/// Sound index for buttons that play no sound of their own, such as the invisible close button.
	/// </summary>
	public static int SOUND_GROUP_NONE = 0;
	
	/// <summary>
	/// Switch to let debug messages appear in the Xcode console.
	/// </summary>
	public static bool IS_DEBUG_ON = false;
	
	
	/// <summary>
	/// SetGameMode acts only on Menu, Monitor and Preferences; any other value is stored in mode
	/// but activates nothing. NotInitialized is the guard that lets Initialize build the GUI only
	/// once.
	/// </summary>
	public enum Mode{NotInitialized, Initialized, DialogXXXDELETE, Menu, Monitor, Preferences}
	/// <summary>
	/// An array of texture atlaces that to be used by all gui elements. 
	/// </summary>
	public Material[] textureAtlas;
	/// <summary>
	/// Buttons, e.g. ESC sound to be played by all GUI elements. 
	/// </summary>
	public AudioClip[] audioClips;
	
	public MyGUI gui;

	public State state;
	public GameInput gameInput;
	public Game.Mode mode;
	
	/// <summary>
	/// These stay null if the matching root object is missing when Initialize runs.
	/// </summary>
	private Net net;
	private Monitor monitor;
	private Menu menu;
	private Preferences preferences;

	/// <summary>
	/// Listener volume captured in Awake and again in StartServer, and restored whenever Menu or
	/// Preferences is entered.
	/// </summary>
	private float volume;
	/// <summary>
	/// Seconds the promo in IntroScene must stay pressed before its store link opens.
	/// </summary>
	public static float PARENTAL_GATE_DURATION = 2f;
	
	public bool showTrialDialog;
	public bool showVersionDialog;

	/// <summary>
	/// Set in Initialize from the language and returned by the GetDialogLBWidth methods.
	/// </summary>
	private int lineBreakWidth;
	private int lineBreakWidthFull;
	private int lineBreakWidthLeft;
	
	/// <summary>
	/// Should initialize the game. Keep things minimal here, since this is called even when DontLoadScenes is checked. 
	/// </summary>
	private void Awake (){
		// Keeps this object alive across scene loads, so Initialize may run again on the same
		// instance.
		DontDestroyOnLoad(this);
		mode = Game.Mode.NotInitialized;
		// Records the starting volume so entering Menu or Preferences can restore it.
		volume = AudioListener.volume;
		
		showTrialDialog = false;
		showVersionDialog = false;
	}
	
	/// <summary>
	/// Needs to be called by the scene root as soon as this class constructor was called and before it is actually used. This
	/// method cannot be called in Awake, because it depends e.g. on the availability of state which is called in Awake too. 
	/// </summary>
	public void Initialize(Game.Mode m){
		// The state, input and GUI setup runs only on the first call. The part lookups below run
		// on every call.
		if(mode == Mode.NotInitialized){
			state = GetComponent<State>();
			// State must be ready before the GUI, which takes its language and its PlaySound
			// callback.
			state.Initialize(this);
			
			// GUI Part.
			gameInput = GetComponent<GameInput>();
			gameInput.Initialize(DispatchGameInput);
			
			// Instantiate returns an Object, so it is cast to GameObject before the MyGUI
			// component is fetched.
			gui = ((GameObject)Instantiate(guiPrefab)).GetComponent<MyGUI>();
			gui.Initialize(state.GetLanguage(), LAYER_GUI, state.PlaySound, gameInput, textureAtlas, CHARACTER_FONT_SIZE);
			gui.CenterOnScreen(gui.transform);
			gui.ResizeToScreenSize(gui.transform);
			gui.activeFontMaterial.color = Color.black;
			mode = Mode.Initialized;
		}
		
		// The other game parts, these can only be activated after the GUI was installed.
		GameObject partObject = GameObject.Find("/Net");
		// A leading slash makes Find match only root objects with that exact name.
		if(partObject != null){
			net = partObject.GetComponent<Net>();
			net.Initialize(this);
		}
		
		partObject = GameObject.Find("/Monitor");
		if(partObject != null){
			monitor = partObject.GetComponent<Monitor>();
			// Monitor receives net, so Net has to be looked up first; if /Net is missing, monitor
			// gets null.
			monitor.Initialize(this, net);
		}
		
		partObject = GameObject.Find("/Menu");
		if(partObject != null){
			menu = partObject.GetComponent<Menu>();
			menu.Initialize(this);
		}
		
		partObject = GameObject.Find("/Preferences");
		if(partObject != null){
			preferences = partObject.GetComponent<Preferences>();
			preferences.Initialize(this);
		}

		// Language codes 2, 8 and 9 get the narrower ASIAN widths, for example 16 instead of 28
		// characters for the right-side dialog. All other codes use the standard widths.
		if(state.GetLanguage() == 2 || 
		   state.GetLanguage() == 8 ||
		   state.GetLanguage() == 9 ){
			lineBreakWidth = DIALOG_LINE_BREAK_WIDTH_ASIAN;
			lineBreakWidthFull = DIALOG_LINE_BREAK_WIDTH_FULL_ASIAN;
			lineBreakWidthLeft = DIALOG_LINE_BREAK_WIDTH_LEFT_ASIAN;
			
		}else{
			lineBreakWidth = DIALOG_LINE_BREAK_WIDTH;
			lineBreakWidthFull = DIALOG_LINE_BREAK_WIDTH_FULL;
			lineBreakWidthLeft = DIALOG_LINE_BREAK_WIDTH_LEFT;
		}
		
		// Runs last, after all parts and line widths are set.
		SetGameMode(m);
	}
	
	/// <summary>
	/// Should only be used for operations depending on other game objects. Will not be called when "Don't Laod Scenes" is checked. Use Initialize to 
	/// prepare common game objects instead. 
	/// </summary>
	private void Start (){
	}
	
	/// <summary>
	/// Switches between the different game modes. First, it calls all deactivate functions to prepare a newly showing up. Afterwards the 
	/// active mode will be activated. Switches the screen sleep timeout on and off. 
	/// </summary>
	public void SetGameMode(Game.Mode mode_){
		// Stored before the branches, so a mode outside the three below is still recorded.
		mode = mode_;
		
		if(mode == Game.Mode.Menu){
			// Undoes any volume change made while monitoring, by going back to the last captured
			// value.
			AudioListener.volume = volume;
			Screen.sleepTimeout = SleepTimeout.SystemSetting;
			menu.Activate();
			monitor.Deactivate();
			preferences.Deactivate();
				
		}else if(mode == Game.Mode.Monitor){
			// Keeps the screen from locking while the phone is monitoring. The other modes give
			// control back to the system setting.
			Screen.sleepTimeout = SleepTimeout.NeverSleep;
			monitor.Activate();
			menu.Deactivate();
			preferences.Deactivate();
				
		}else if(mode == Game.Mode.Preferences){
			AudioListener.volume = volume;
			Screen.sleepTimeout = SleepTimeout.SystemSetting;
			preferences.Activate();
			menu.Deactivate();
			monitor.Deactivate();
		}
	}
	
	/// <summary>
	/// Called when an input event is played. 
	/// </summary>
	public void DispatchGameInput(){
	}
	
	/// <summary>
	/// Is called from different game events that are again triggered by user input. 
	/// </summary>
	public void ResetAudioActivityTimer(){
		monitor.ResetAudioActivityTimer();
	}
	

	
	/// <summary>
	/// Implements the criteria to set the connection battery, in particular the microphone hardware signal to be red (interrupt) and the network connection to be red. 
	/// </summary>
	public void SetConnectionStatus(int connectedClients){
		// Every status change clears the flag, so a later battery warning can be shown again.
		monitor.hasBatteryWarningBeenShown = false;
		
		// One or more clients turns the lamp green and refreshes the battery lamps. Zero or a
		// negative count turns it yellow and leaves the battery lamps unchanged.
		if(connectedClients > 0){
			monitor.SetConnectionLamp(Lamp.State.Green);
			monitor.UpdateBatteryLamps();
		}else{
			monitor.SetConnectionLamp(Lamp.State.Yellow);
		}
	}
	
	/// <summary>
	/// Called by the JNI bridge when the product was successfully buyed by use. 
	/// </summary>
	public void PlayPayed(){
		// Passes product 0 to BuyProduct. The ad and paygate changes come only from
		// SwitchToProductAcquired.
		BuyProduct(0);
	}
	
	/// <summary>
	/// Called when user pressed the rate it button. 
	/// </summary>
	public void RateIt(){
		state.jniBridge.ShowMarketDialog();
	}
	
	/// <summary>
	/// Switches the appliaction state to the purchased product. Id can be a constant PRODUCT0, PRODUCT1, etc. or UNKNWON_PRODUCT. 
	/// </summary>
	public void SwitchToProductAcquired(int id){
		// Only id 0 unlocks. Any other id, unknown ones included, shows the ad again and restores
		// the paygate.
		if(id == 0){
			state.HideAd();
			state.jniBridge.isProduct0Acquired = true;

			// The paygate is changed only while the menu is the active mode. In other modes the
			// menu is left as it is.
			if(mode == Mode.Menu){
				menu.RemovePaygate();
			}
		}else{
			state.ShowAd();
			if(mode == Mode.Menu){
				menu.ShowPaygate();
			}
		}
	}
	
	/// <summary>
	/// Buys a product that is identified by its id, a constant like PRODUCT0, PRODUCT1, etc. 
	/// </summary>
	public void BuyProduct(int id){
		state.jniBridge.BuyProduct(id);
	}
	
	/// <summary>
	/// Starts the server mode, switches from menu to monitor mode and allows phone to have a network connection. 
	/// </summary>
	public void StartServer(){
		Game.MyDebug("starting server");
		// Switches mode first so the monitor is active before its server mode is set and the
		// network starts.
		SetGameMode(Game.Mode.Monitor);
		monitor.SetMode(Monitor.Mode.Server);
		// Monitor mode leaves the listener volume unchanged, so this captures the current volume
		// for the next Menu or Preferences switch to restore.
		volume = AudioListener.volume;
		net.StartServer();
	}
	
	/// <summary>
	/// Starts the client mode, switches from menu to monitor mode and allows phone to have a network connection. 
	/// </summary>
	public void StartClient(){
		// Unlike StartServer, this does not capture the volume, so a later return to the menu
		// restores the value from Awake or from the last server start.
		SetGameMode(Game.Mode.Monitor);
		monitor.SetMode(Monitor.Mode.Client);
		net.StartClient();
	}
	
	/// <summary>
	/// Called by the Monitor when the server and client have different versions. Deactivates monitor, sets version dialog flag 
	/// to show on reactivating the menu and goes back to menu. There the dialog is shown. 
	/// </summary>
	public void AbortDueToVersion(){
		// Set before the switch to Menu, so the menu can see the flag when it activates.
		showVersionDialog = true;
		monitor.StopMonitor();
		SetGameMode(Game.Mode.Menu);
	}
	
	/// <summary>
	/// Some critical incident occured. Warn user by showing a dialog with the wrong version fault. Primarily, the dialog received by the client. 
	/// </summary>
	public void WarningDueToVersion(){
		// Closes any open dialog by sending a synthetic TouchDown event, then opens the warning
		// built from dialog texts 32 and 46.
		monitor.CloseDialog(new GUIEvent(MyGUI.GUIEventType.TouchDown));
		monitor.ToDialog(Monitor.DialogType.Warning, state.GetDialog(32), state.GetDialog(46));
	}
	
	/// <summary>
	/// Activates loop that vibrates and sends out warning sound. Triggered by hardware battery warning. 
	/// </summary>
	public void ActivateWarningSoundLoop(){
		monitor.ActivateWarningSoundLoop();
	}
	
	/// <summary>
	/// Tells the monitor to check the arguments whether they are linked to the talk to baby feature. Uri only has an 
	/// ipAddress so far, don't know about other arguments that maybe get delivered. 
	/// </summary>
	public void CheckForOpenTalkToBabyConnection(string ipAddress){
		monitor.CheckForOpenTalkToBabyConnection(ipAddress);
	}
	
	/*************************************************************************************************************************************************
	 * Static Methods. 
	 ************************************************************************************************************************************************/
	/// <summary>
	/// Text size is adapted to screen size, size is not constant. 
	/// </summary>
	public static float FontSizer(float fontScale){
		// For example, a scale of 0.5 gives 0.92 × 0.5 = 0.46.
		return FONT_SIZE * fontScale;
	}
	
	/// <summary>
	/// Use this method instead of Debug.Log to allow quick toggling of messages. 
	/// </summary>
	public static void MyDebug(string t){
		if(IS_DEBUG_ON) Debug.Log(t);
	}
	
	/// <summary>
	/// Returns the maximal TEXT line break width for a standard size dialog window on the right side, that is 50%
	/// of the screen with a 20% clearance to the border. 
	/// </summary>
	public int GetDialogLBWidth(){
		return lineBreakWidth;
	}

	/// <summary>
	/// Returns the maximal TEXT line break width for a standard size dialog window on the left side, that is 40%
	/// of the screen with a 45% clearance to the border. 
	/// </summary>
	public int GetDialogLBWidthLeft(){
		return lineBreakWidthLeft;
	}
	
	/// <summary>
	/// Returns the maximal TEXT line break width width for a full size dialog window, that is 90% of the screen with
	/// a 5% clearance to the border. 
	/// </summary>
	public int GetDialogLBWidthFull(){
		return lineBreakWidthFull;
	}
}
