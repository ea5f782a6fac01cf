/*
 * Runs the monitoring screen of a linked pair of devices, one acting as server and one as client,
 * and ties a GUI to an AudioManager, a VideoManager and a VideoPreview. Initialize builds the
 * widgets into one GUI container and binds their touch delegates to this class and to those
 * helpers. Activate shows the screen and starts a repeating battery check. SetMode then picks the
 * role, and the next Update starts video and audio once and marks the status Running. Network
 * callbacks arrive through the public Receive, Set and Compare methods, which forward data to the
 * helpers or update lamps and dialogs. Update also drives the screen-saver fade, the trial
 * countdown, the repeating warning sound and the waiting spinner, and the dialogContainer field,
 * which is -1 while no dialog is open, gates both dialogs and the screen saver.
 */
using UnityEngine;
using System;
using System.Threading;

public class Monitor : MonoBehaviour {

	public static int NUMBER_OF_SENSITIVITY_LAMPS = 15;
	public static float SENSITIVITY_LAMPS_RASTER_STEPS = 16f;
	/// <summary>
	/// Each step is 1/16 = 0.0625. The sensitivity lamps are laid out on this raster at local x =
	/// -0.5 + (i+1)/16, so lamp 0 sits at -0.4375 and lamp 14 at 0.4375, leaving an equal margin on
	/// both ends.
	/// </summary>
	public static float SENSITIVITY_RASTER = 1f / SENSITIVITY_LAMPS_RASTER_STEPS;

	/// <summary>
	/// Battery levels are fractions from 0 to 1, as SetBatteryPercentage multiplies them by 100.
	/// GetBatteryState maps 0.8 or more to green, 0.2 or less to red and anything between to
	/// yellow.
	/// </summary>
	private static float BATTERY_FULL = 0.8f;
	private static float BATTERY_EMPTY = 0.2f;
	/// <summary>
	/// This is the period for the InvokeRepeating of UpdateBatteryLamps that Activate starts and
	/// StopMonitor cancels.
	/// </summary>
	private static float BATTERY_CHECK_INTERVAL = 60f; // 1 minute

	/// <summary>
	/// The black overlay's alpha rises linearly from 0 to 1 over this many seconds after the screen
	/// saver starts.
	/// </summary>
	private static float SCREEN_SAVER_BLEND_IN_TIME = 5f;
	/// <summary>
	/// The big and small ZZZ images swap every this many seconds once the fade-in has finished.
	/// </summary>
	private static float SCREEN_SAVER_ZZZ_INTERVAL = 6f;
	/// <summary>
	/// The trial countdown starts in Update when a server starts without product 0, and expires
	/// after 600 seconds.
	/// </summary>
	private static float TRIAL_TIME = 600f; // 10 Minutes

	private static float WARNING_SOUND_LOOP_INTERVAL = 5f;
	/// <summary>
	/// The spinner turns by this angle every 0.2 seconds. That gives 12 steps and 2.4 seconds per
	/// full turn.
	/// </summary>
	private static float WAITING_CIRCLE_TURN_ANGLE = -30f;

	/// <summary>
	/// Off is set by Deactivate and Initialize, and Ready by Activate. Client and Server come from
	/// SetMode, and only those two let Update start media.
	/// </summary>
	public enum Mode { Off, Ready, Client, Server };
	/// <summary>
	/// Update moves this from Stopped to Running when it starts media, and StopMonitor sets it back
	/// so a later mode change restarts the media.
	/// </summary>
	public enum Status { Stopped, Running };
	public enum DialogType { Warning, Waiting, Trial }

	public GameObject guiPrefab;
	public Mode mode;
	public Status status;

	public Game game;
	public State state;

	private AudioManager audioManager;
	private VideoManager videoManager;
	private VideoPreview videoPreview;

	private mygui.Label videoTimestamp;
	private mygui.Label batteryPercentage;

	private mygui.Image audioSensitivityBackground;

	private mygui.MyGUI gui;
	private Net net;
	private int container;
	/// <summary>
	/// Holds the GUI id of the open dialog's container, or -1 when no dialog is shown. Dialogs, the
	/// screen saver and the battery warning all check for -1.
	/// </summary>
	private int dialogContainer;

	public mygui.ImageButton activateTransmissionButton;
	public mygui.ImageButton talkToBabyButton;
	public mygui.Image audioSensitivityKnobBackground;
	public mygui.Image audioVolumeKnobBackground;
	public mygui.ImageButton videoPreviewZoom;
	public mygui.ImageButton videoZoomDim;

	/// <summary>
	/// These ints are GUI ids, resolved through gui.Image or gui.ImageButton at each use.
	/// </summary>
	private int screenDimButton;
	private int screenDimZZZ;
	private int screenDimZZZSmall;
	private int upgradeButton;
	private mygui.Label cameraHintLabel;

	public Lamp[] sensitivityLamps;
	public Lamp[] talkToBabyLamps;
	private Lamp lampConnection;
	private Lamp lampBatteryRecording;
	private Lamp lampBatterySelf;

	public RasteredLever audioSensitivityKnob;
	public RasteredLever audioVolumeKnob;

	private mygui.Image waitingCircle;
	/// <summary>
	/// The spinner's original scale and position are captured in Initialize so that
	/// EnlargeWaitingCircle can restore them after ShrinkWaitingCircle halves and moves it.
	/// </summary>
	private Vector3 waitingCircleFullSize;
	private Vector3 waitingCircleEnlargedPos;

	/// <summary>
	/// Initialize sets this to false, and it becomes true after the first low-battery dialog on a
	/// client, so that dialog appears at most once per session.
	/// </summary>
	public bool hasBatteryWarningBeenShown;
	private bool isScreenDimZZZVisible;
	private float screenDimZZZLast;
	private float screenSaverBlendInStart;
	/// <summary>
	/// Stamps the Time.time of the last incoming audio packet. A client shows the screen saver only
	/// after both touch and audio have been idle.
	/// </summary>
	private float lastAudioDataReceived;
	/// <summary>
	/// Holds the Time.time at which the trial started, or -1 when no trial countdown is running.
	/// </summary>
	private float trialTimer;
	private float warningSoundLoopTimer;
	private bool isWarningSoundLoopActive;

	private bool isScreenSaverActive;

	private mygui.Image symbolFingerGesture;
	private mygui.Image symbolPinchGesture;
	private mygui.Image symbolNoCamera;

	/// <summary>
	/// Accumulates frame time so the spinner rotates in fixed 0.2-second steps regardless of frame
	/// rate.
	/// </summary>
	private float waitingCircleTimeDeltaSum;

	public void Initialize (Game game_, Net net_) {

		game = game_;
		state = game.state;
		net = net_;
		gui = game.gui;
		mode = Mode.Off;

		// The AudioManager is looked up and initialized first because the talk, sensitivity and
		// volume delegates and the knob callbacks below are bound to its methods.
		audioManager = transform.Find ("AudioManager").GetComponent<AudioManager> ();
		audioManager.Initialize (this, net, state);
		videoManager = transform.Find ("VideoManager").GetComponent<VideoManager> ();

		// Marks that no dialog is open before any ToDialog, Update or battery check reads this
		// field.
		dialogContainer = -1;
		// Starting the audio timestamp now makes a client's screen-saver idle time count from
		// initialization rather than from time zero.
		lastAudioDataReceived = Time.time;

		Vector3 size = gui.GetSize ();

		container = gui.AddContainer ("Monitor Container");

		gui.AddImage ("Background Image", container, size, mygui.MyGUI.GUIImageType.Quad, mygui.MyGUI.GUIAlignment.Center, 0f, mygui.MyGUI.GUIAlignment.Center, 0f, gui.GetUVPixel1 (Game.GUI_FULL), 0);
		// Widgets added after this call sit on a new Z level above the full-screen background.
		gui.Container (container).AddZLevel ();

		gui.AddImage ("Title Image", container, new Vector3 (gui.refSize / 3, gui.refSize / 3, 1f), mygui.MyGUI.GUIImageType.Quad, mygui.MyGUI.GUIAlignment.Center, 0, mygui.MyGUI.GUIAlignment.Top, 0.03f, gui.GetUVPixel1 (Game.GUI_FULL), 5);

		mygui.TouchDelegateInfo helpDelegate = new mygui.TouchDelegateInfo (ToHelp);
		gui.AddImageButton ("Help Button", container, helpDelegate, new Vector3 (gui.refSize * 0.2f, gui.refSize * 0.2f, 1f), mygui.MyGUI.GUIImageType.Quad, mygui.MyGUI.GUIAlignment.Right, 0.025f, mygui.MyGUI.GUIAlignment.Bottom, 0.025f, gui.GetUVPixel1 (Game.GUI_UV_HELP_BUTTON), 1, Game.SOUND_GROUP_ALL);

		mygui.TouchDelegateInfo monitorDelegate = new mygui.TouchDelegateInfo (ToMenu);
		gui.AddImageButton ("Back Button", container, monitorDelegate, new Vector3 (gui.refSize * 0.2f, gui.refSize * 0.2f, 1f), mygui.MyGUI.GUIImageType.Quad, mygui.MyGUI.GUIAlignment.Left, 0.025f, mygui.MyGUI.GUIAlignment.Bottom, 0.025f, gui.GetUVPixel1 (Game.GUI_UV_HOME_BUTTON), 1, Game.SOUND_GROUP_ALL);

		int id;

		mygui.TouchDelegateInfo talkToBabyDelegate = new mygui.TouchDelegateInfo (audioManager.StartClientTalkToBaby);
		int talkToBabyButtonId = gui.AddImageButton ("TalkToBaby Button", container, talkToBabyDelegate, new Vector3 (gui.refSize * 0.4f, gui.refSize * 0.2f, 1f), mygui.MyGUI.GUIImageType.Quad, mygui.MyGUI.GUIAlignment.Center, 0, mygui.MyGUI.GUIAlignment.Bottom, 0.025f, gui.GetUVPixel1 (Game.GUI_UV_TALK_TO_BABY), 2, Game.SOUND_GROUP_ALL);
		talkToBabyButton = gui.ImageButton (talkToBabyButtonId);

		// The two talk lamps sit 0.24 refSize to the left and right of the screen centre, at the
		// talk button's height and depth.
		talkToBabyLamps = new Lamp[2];
		float[] talkToBabyLampsPos = new float[2];
		talkToBabyLampsPos [0] = - gui.refSize * 0.24f;
		talkToBabyLampsPos [1] = gui.refSize * 0.24f;
		for (int i = 0; i < 2; i++) {
			id = gui.AddImage ("Talk To Baby Lamp " + i, container, new Vector3 (gui.refSize * 0.06f, gui.refSize * 0.06f, 1f), mygui.MyGUI.GUIImageType.Quad, new Vector3 (gui.GetCenter ().x + talkToBabyLampsPos [i], talkToBabyButton.transform.position.y, talkToBabyButton.transform.position.z), gui.GetUVPixel1 (Game.GUI_FULL), 6);
			talkToBabyLamps [i] = new Lamp (gui.Image (id));
			talkToBabyLamps [i].SetState (Lamp.State.Off);
		}

		id = gui.AddImage ("Connection Lamp Image", container, new Vector3 (gui.refSize * 0.12f, gui.refSize * 0.12f, 1f), mygui.MyGUI.GUIImageType.Quad, mygui.MyGUI.GUIAlignment.Left, 0.08f, mygui.MyGUI.GUIAlignment.Top, 0.075f, gui.GetUVPixel1 (Game.GUI_FULL), 6);
		lampConnection = new Lamp(gui.Image(id));

		gui.AddImage ("Connection Lamp Symbol", container, new Vector3 (gui.refSize * 0.1f, gui.refSize * 0.1f, 1f), mygui.MyGUI.GUIImageType.Quad, mygui.MyGUI.GUIAlignment.Left, 0.1f, mygui.MyGUI.GUIAlignment.Top, 0.24f, gui.GetUVPixel1 (Game.GUI_UV_CONNECTION), 1);

		int batteryRecordingLampId = gui.AddImage ("Battery Recording Lamp Image", container, new Vector3 (gui.refSize * 0.12f, gui.refSize * 0.12f, 1f), mygui.MyGUI.GUIImageType.Quad, mygui.MyGUI.GUIAlignment.Right, 0.08f, mygui.MyGUI.GUIAlignment.Top, 0.075f, gui.GetUVPixel1 (Game.GUI_FULL), 6);
		lampBatteryRecording = new Lamp(gui.Image(batteryRecordingLampId));

		gui.AddImage ("Battery Recording Lamp Symbol", container, new Vector3 (gui.refSize * 0.1f, gui.refSize * 0.1f, 1f), mygui.MyGUI.GUIImageType.Quad, mygui.MyGUI.GUIAlignment.Right, 0.1f, mygui.MyGUI.GUIAlignment.Top, 0.24f, gui.GetUVPixel1 (Game.GUI_UV_BATTERY), 1);

		id = gui.AddImage ("Battery Self Lamp Image", container, new Vector3 (gui.refSize * 0.06f, gui.refSize * 0.06f, 1f), mygui.MyGUI.GUIImageType.Quad, mygui.MyGUI.GUIAlignment.Right, 0.03f, mygui.MyGUI.GUIAlignment.Top, 0.03f, gui.GetUVPixel1 (Game.GUI_FULL), 6);
		lampBatterySelf = new Lamp(gui.Image(id));

		// The battery text starts as blanks and is filled by SetBatteryPercentage. It sits 0.225
		// refSize in from the right edge, level with the battery recording lamp.
		id = gui.AddLabel ("Battery Percentage", "     ", Game.FontSizer (0.0001f), TextAlignment.Center, TextAnchor.MiddleCenter, container, new Vector3 (gui.GetRight ().x - gui.refSize * 0.225f, gui.Image (batteryRecordingLampId).transform.position.y, gui.Image (batteryRecordingLampId).transform.position.z), mygui.MyGUI.NO_LINE_BREAK);
		batteryPercentage = gui.Label (id);

		// The sensitivity track sits 10% of the screen height above centre and one unit in front
		// of the container's current Z level.
		int audioSensitivityBackgroundId = gui.AddImage ("Audio Sensitivity Background", container, new Vector3 (gui.refSize * 0.8f, gui.refSize * 0.25f * 0.8f, 1f), mygui.MyGUI.GUIImageType.Quad, new Vector3 (gui.GetCenter ().x, gui.GetCenter ().y + size.y * 0.1f, gui.Container (container).GetZLevel () - 1f), gui.GetUVPixel1 (Game.GUI_FULL), 7);
		audioSensitivityKnobBackground = gui.Image (audioSensitivityBackgroundId);

		mygui.TouchDelegateInfo selectSensitivity = new mygui.TouchDelegateInfo(audioManager.ToSelectSensitivity);
		id = gui.AddImageButton ("Sensitivity Knob", container, selectSensitivity, new Vector3 (gui.refSize * 0.2f, gui.refSize * 0.2f, 1f), mygui.MyGUI.GUIImageType.Quad, new Vector3(gui.GetCenter().x, gui.Image(audioSensitivityBackgroundId).transform.position.y, gui.Image(audioSensitivityBackgroundId).transform.position.z - 1), gui.GetUVPixel1 (Game.GUI_FULL), 12, Game.SOUND_GROUP_ALL);
		mygui.ImageButton sensitivityKnob = gui.ImageButton (id);
		// Parenting the knob to its track lets it move in the track's local space. The
		// RasteredLever reports positions to audioManager.SetSensitivity.
		sensitivityKnob.transform.parent = gui.Image (audioSensitivityBackgroundId).transform;
		audioSensitivityKnob = new RasteredLever (sensitivityKnob, audioManager.SetSensitivity);

		gui.AddImage ("Microphone High Sensitivity Symbol", container, new Vector3 (gui.refSize * 0.1f, gui.refSize * 0.1f, 1f), mygui.MyGUI.GUIImageType.Quad, new Vector3 (gui.GetLeft ().x + gui.refSize * 0.06f, gui.Image (audioSensitivityBackgroundId).transform.position.y, gui.Image (audioSensitivityBackgroundId).transform.position.z), gui.GetUVPixel1 (Game.GUI_UV_MICROPHONE), 1);
		gui.AddImage ("Microphone Low Sensitivity Symbol", container, new Vector3 (gui.refSize * 0.06f, gui.refSize * 0.06f, 1f), mygui.MyGUI.GUIImageType.Quad, new Vector3 (gui.GetRight ().x - gui.refSize * 0.06f, gui.Image (audioSensitivityBackgroundId).transform.position.y, gui.Image (audioSensitivityBackgroundId).transform.position.z), gui.GetUVPixel1 (Game.GUI_UV_MICROPHONE), 1);

		// A second track 21% of the screen height above centre holds the fifteen sensitivity
		// lamps.
		int audioSensitivityLampsBackgroundId = gui.AddImage ("Audio Sensitivity Lamps Background", container, new Vector3 (gui.refSize * 0.8f, gui.refSize * 0.25f * 0.8f, 1f), mygui.MyGUI.GUIImageType.Quad, new Vector3 (gui.GetCenter ().x, gui.GetCenter ().y + size.y * 0.21f, gui.Container (container).GetZLevel () - 1f), gui.GetUVPixel1 (Game.GUI_FULL), 8);
		sensitivityLamps = new Lamp[NUMBER_OF_SENSITIVITY_LAMPS];
		for (int i = 0; i < NUMBER_OF_SENSITIVITY_LAMPS; i++) {
			id = gui.AddImage ("Sensitivity Lamp " + i, container, new Vector3 (gui.refSize * 0.18f, gui.refSize * 0.18f, 1f), mygui.MyGUI.GUIImageType.Quad, new Vector3 (gui.GetCenter ().x, gui.Image (audioSensitivityLampsBackgroundId).transform.position.y, gui.Image (audioSensitivityLampsBackgroundId).transform.position.z - 1), gui.GetUVPixel1 (Game.GUI_FULL), 9);
			mygui.Image sensitivityLamp = gui.Image (id);
			sensitivityLamps [i] = new Lamp (sensitivityLamp);
			// The lamp is parented before its local x is set, so that x is measured in the lamp
			// background's local space along the 1/16 raster.
			sensitivityLamp.transform.parent = gui.Image (audioSensitivityLampsBackgroundId).transform;
			sensitivityLamp.transform.localPosition = new Vector3 ((-0.5f + (i+1) / SENSITIVITY_LAMPS_RASTER_STEPS), sensitivityLamp.transform.localPosition.y, sensitivityLamp.transform.localPosition.z);
			sensitivityLamps [i].SetState (Lamp.State.Off);
		}
		// The knob is restored from the stored preference after the lamps exist.
		audioSensitivityKnob.SetPositionRemotely (state.GetPreferenceSensitivityKnobPos ());

		// The volume track sits 30% of the screen height below centre and is built the same way as
		// the sensitivity track.
		int audioVolumeBackgroundId = gui.AddImage ("Audio Volume Background", container, new Vector3 (gui.refSize * 0.8f, gui.refSize * 0.25f * 0.8f, 1f), mygui.MyGUI.GUIImageType.Quad, new Vector3 (gui.GetCenter ().x, gui.GetCenter ().y - size.y * 0.3f, gui.Container (container).GetZLevel () - 1f), gui.GetUVPixel1 (Game.GUI_FULL), 10);
		audioVolumeKnobBackground = gui.Image (audioVolumeBackgroundId);

		mygui.TouchDelegateInfo selectVolume = new mygui.TouchDelegateInfo(audioManager.ToSelectVolume);
		id = gui.AddImageButton ("Volume Knob", container, selectVolume, new Vector3 (gui.refSize * 0.2f, gui.refSize * 0.2f, 1f), mygui.MyGUI.GUIImageType.Quad, new Vector3(gui.GetCenter().x, gui.Image(audioVolumeBackgroundId).transform.position.y, gui.Image(audioVolumeBackgroundId).transform.position.z - 1), gui.GetUVPixel1 (Game.GUI_FULL), 12, Game.SOUND_GROUP_ALL);
		mygui.ImageButton volumeKnob = gui.ImageButton (id);
		volumeKnob.transform.parent = gui.Image (audioVolumeBackgroundId).transform;
		audioVolumeKnob = new RasteredLever (volumeKnob, audioManager.SetVolume);

		gui.AddImage ("Speaker Low Sensitivity Symbol", container, new Vector3 (gui.refSize * 0.06f, gui.refSize * 0.06f, 1f), mygui.MyGUI.GUIImageType.Quad, new Vector3 (gui.GetLeft ().x + gui.refSize * 0.06f, gui.Image (audioVolumeBackgroundId).transform.position.y, gui.Image (audioVolumeBackgroundId).transform.position.z), gui.GetUVPixel1 (Game.GUI_UV_VOLUME), 1);
		gui.AddImage ("Speaker High Sensitivity Symbol", container, new Vector3 (gui.refSize * 0.1f, gui.refSize * 0.1f, 1f), mygui.MyGUI.GUIImageType.Quad, new Vector3 (gui.GetRight ().x - gui.refSize * 0.06f, gui.Image (audioVolumeBackgroundId).transform.position.y, gui.Image (audioVolumeBackgroundId).transform.position.z), gui.GetUVPixel1 (Game.GUI_UV_VOLUME), 1);

		audioVolumeKnob.SetPositionRemotely (state.GetPreferenceVolumeKnobPos ());

		mygui.TouchDelegateInfo activateTransmission = new mygui.TouchDelegateInfo(ActivateTransmission);
		// The y offset works out to -0.15 + 0.05, which places the button 10% of the screen height
		// below centre.
		id = gui.AddImageButton ("Activate Transmission Button", container, activateTransmission, new Vector3 (gui.refSize * 0.3f, gui.refSize * 0.3f, 1f), mygui.MyGUI.GUIImageType.Quad, new Vector3 (gui.GetCenter ().x, gui.GetCenter ().y - size.y * 0.15f + size.y * 0.05f, gui.Container (container).GetZLevel () - 1f), gui.GetUVPixel1 (Game.GUI_UV_ACTIVITY_ZZZSLEEP), 2, Game.SOUND_GROUP_ALL);
		activateTransmissionButton = gui.ImageButton (id);

		// At this point id still refers to the transmission button. The gesture and no-camera
		// symbols use symbolId so that id stays valid for positioning them and the label at 208.
		int symbolId = gui.AddImage ("Finger Turn Symbol", container, new Vector3 (gui.refSize * 0.1f, gui.refSize * 0.1f, 1f), mygui.MyGUI.GUIImageType.Quad, new Vector3 (gui.GetLeft ().x + gui.refSize * 0.06f, gui.ImageButton (id).transform.position.y, gui.ImageButton (id).transform.position.z), gui.GetUVPixel1 (Game.GUI_UV_FINGER_TURN), 2);
		symbolFingerGesture = gui.Image (symbolId);

		symbolId = gui.AddImage ("Finger Zoom Symbol", container, new Vector3 (gui.refSize * 0.1f, gui.refSize * 0.1f, 1f), mygui.MyGUI.GUIImageType.Quad, new Vector3 (gui.GetRight ().x - gui.refSize * 0.06f, gui.ImageButton (id).transform.position.y, gui.ImageButton (id).transform.position.z), gui.GetUVPixel1 (Game.GUI_UV_FINGER_ZOOM), 2);

		// The pinch symbol starts hidden; EnableVideoPreviewSymbols shows it only on mobile input.
		symbolPinchGesture = gui.Image (symbolId);
		symbolPinchGesture.Hide ();

		symbolId = gui.AddImage ("No Camera Symbol", container, new Vector3 (gui.refSize * 0.1f, gui.refSize * 0.1f, 1f), mygui.MyGUI.GUIImageType.Quad, new Vector3 (gui.GetCenter ().x, gui.ImageButton (id).transform.position.y + size.y * 0.1f, gui.ImageButton (id).transform.position.z), gui.GetUVPixel1 (Game.GUI_UV_NO_CAMERA), 1);

		symbolNoCamera = gui.Image (symbolId);
		symbolNoCamera.Hide ();

		id = gui.AddLabel ("Camera Not Available Label", "", Game.FontSizer (0.0001f), TextAlignment.Center, TextAnchor.MiddleCenter, container, new Vector3 ( game.gui.GetCenter ().x, gui.ImageButton (id).transform.position.y, gui.ImageButton (id).transform.position.z), mygui.MyGUI.NO_LINE_BREAK);
		cameraHintLabel = gui.Label (id);


		gui.Container (container).AddZLevel ();

		// The preview button is created with no delegate because its handler, VideoPreview.Select,
		// exists only after the component is added below. It sits at the transmission button's
		// position, 0.5 units further back in Z.
		id = gui.AddImageButton ("Video Preview", container, null, new Vector3 (gui.refSize * 0.75f, gui.refSize * 0.5f, 1f), mygui.MyGUI.GUIImageType.Quad, new Vector3 (gui.GetCenter ().x, activateTransmissionButton.transform.position.y, activateTransmissionButton.transform.position.z + 0.5f), gui.GetUVPixel1 (Game.GUI_FULL), 13, Game.SOUND_GROUP_ALL);
		mygui.ImageButton videoPreviewButton = gui.ImageButton (id);
		videoPreview = videoPreviewButton.gameObject.AddComponent<VideoPreview>();

		mygui.TouchDelegateInfo selectPreview = new mygui.TouchDelegateInfo (videoPreview.Select);
		videoPreviewButton.SetDelegate (selectPreview);

		mygui.TouchDelegateInfo zoomDelegate = new mygui.TouchDelegateInfo (videoPreview.DesktopZoom);
		id = gui.AddImageButton ("Video Zoom", container, zoomDelegate, new Vector3 (gui.refSize * 0.1f, gui.refSize * 0.1f, 1f), mygui.MyGUI.GUIImageType.Quad, videoPreviewButton.transform.position, gui.GetUVPixel1 (Game.GUI_UV_DESKTOP_ZOOM), 1, Game.SOUND_GROUP_ALL);
		videoPreviewZoom = gui.ImageButton (id);

		videoPreview.Initialize (this, game);

		id = gui.AddLabel ("Video Timestamp Label", "", Game.FontSizer (0.0001f), TextAlignment.Center, TextAnchor.UpperLeft, container, mygui.MyGUI.GUIAlignment.Center, 0, mygui.MyGUI.GUIAlignment.Center, 0, mygui.MyGUI.NO_LINE_BREAK);
		videoTimestamp = gui.Label (id);
		videoTimestamp.Hide ();

		mygui.TouchDelegateInfo endZoomDelegate = new mygui.TouchDelegateInfo (videoPreview.EndZoom);
		// The full-screen dim layer starts hidden, and tapping it ends the preview zoom.
		id = gui.AddImageButton ("Video Zoom Dim Background", container, endZoomDelegate, size, mygui.MyGUI.GUIImageType.Quad, mygui.MyGUI.GUIAlignment.Center, 0, mygui.MyGUI.GUIAlignment.Center, 0, gui.GetUVPixel1 (Game.GUI_UV_DIM), 4, Game.SOUND_GROUP_ALL);
		videoZoomDim = gui.ImageButton (id);
		videoZoomDim.Hide ();

		// The extra Z levels place the spinner, then the screen-saver overlay, then the ZZZ images
		// successively further in front.
		gui.Container (container).AddZLevel (2f);

		id = gui.AddImage ("Waiting Circle Image", container, new Vector3 (gui.refSize * 0.25f, gui.refSize * 0.25f, 1f), mygui.MyGUI.GUIImageType.Quad, new Vector3 (gui.GetCenter ().x, gui.GetCenter ().y + size.y * 0.1f, gui.Container (container).transform.position.z - 8f), gui.GetUVPixel1 (Game.GUI_UV_WAITING_CIRCLE), 3);
		waitingCircle = gui.Image (id);
		// The size and position captured here are what EnlargeWaitingCircle restores.
		waitingCircleFullSize = waitingCircle.transform.localScale;
		waitingCircleEnlargedPos = waitingCircle.transform.position;

		gui.Container (container).AddZLevel (2f);

		mygui.TouchDelegateInfo hideScreenSaverDelegate = new mygui.TouchDelegateInfo (HideScreenSaver);

		// A full-screen black button acts as the screen-saver overlay, so any tap on it hides the
		// saver.
		screenDimButton = gui.AddImageButton ("Screen Saver Image Button", container, hideScreenSaverDelegate, size, mygui.MyGUI.GUIImageType.Quad, mygui.MyGUI.GUIAlignment.Center, 0, mygui.MyGUI.GUIAlignment.Center, 0, gui.GetUVPixel1 (Game.GUI_UV_BLACK), 4, Game.SOUND_GROUP_ALL);

		gui.Container (container).AddZLevel (1f);

		screenDimZZZ = gui.AddImage ("Screen Saver ZZZ Big", container, new Vector3 (gui.refSize * 0.3f, gui.refSize * 0.3f, 1f), mygui.MyGUI.GUIImageType.Quad, mygui.MyGUI.GUIAlignment.Center, 0, mygui.MyGUI.GUIAlignment.Center, 0, gui.GetUVPixel1 (Game.GUI_FULL), 11);
		screenDimZZZSmall = gui.AddImage ("Screen Saver ZZZ Small", container, new Vector3 (gui.refSize * 0.1f, gui.refSize * 0.1f, 1f), mygui.MyGUI.GUIImageType.Quad, mygui.MyGUI.GUIAlignment.Left, 0.1f, mygui.MyGUI.GUIAlignment.Top, 0.1f, gui.GetUVPixel1 (Game.GUI_FULL), 11);

		// Handlers that take a GUIEvent act only on TouchDown, so internal calls pass a synthetic
		// TouchDown event. Here the call starts the screen saver hidden.
		HideScreenSaver (new mygui.GUIEvent (mygui.MyGUI.GUIEventType.TouchDown));

		// Starting as Stopped makes the first Update after SetMode(Client or Server) start the
		// media.
		status = Status.Stopped;

		videoManager.Initialize (this, net, state, videoPreview);

		hasBatteryWarningBeenShown = false;
		isWarningSoundLoopActive = false;
	}

	public void Activate () {

		gui.Container (container).gameObject.SetActive (true);

		HideScreenSaver (new mygui.GUIEvent (mygui.MyGUI.GUIEventType.TouchDown));

		videoPreviewZoom.Hide ();

		// With a zero delay, UpdateBatteryLamps runs immediately and then every 60 seconds.
		// Deactivate leaves this repeat running; StopMonitor cancels it.
		InvokeRepeating ("UpdateBatteryLamps", 0, BATTERY_CHECK_INTERVAL);
		mode = Mode.Ready;
	}

	public void Deactivate () {
		
		gui.Container (container).gameObject.SetActive (false);
		mode = Mode.Off;
	}
	
	// Update is called once per frame
	private void Update () {

		// This startup block runs once per transition, because it sets status to Running. Ready
		// and Off are excluded so that nothing starts before a role is chosen.
		if (status == Status.Stopped && mode != Mode.Ready && mode != Mode.Off) {

			videoManager.InitializeVideo ();

			if (mode == Mode.Server) {
				audioManager.StartAudio (AudioManager.Modes.Recording);
			} else if (mode == Mode.Client) {
				audioManager.StartAudio (AudioManager.Modes.Playback);
			}

			status = Status.Running;

			// Closing any open dialog first resets dialogContainer to -1 so that the warning
			// dialog is actually built.
			if (Application.internetReachability != NetworkReachability.ReachableViaLocalAreaNetwork) {
				CloseDialog (new mygui.GUIEvent (mygui.MyGUI.GUIEventType.TouchDown));
				ToDialog (DialogType.Warning, state.GetDialog (32), state.GetDialog (49));
			}

			// If the warning dialog above was just opened, dialogContainer is no longer -1. In
			// that case the trial ToDialog call only takes ToDialog's else branch, but the
			// countdown still starts.
			if (mode == Mode.Server && !game.state.jniBridge.isProduct0Acquired) {

				trialTimer = Time.time;
				ToDialog (DialogType.Trial, state.GetDialog (38), state.GetDialog (39));

			} else {
				trialTimer = -1f;
			}
		}
		else if (!isScreenSaverActive && status == Status.Running && dialogContainer == -1 && Time.time > game.gameInput.lastTouchTime + GetPreferenceScreenSaverTimeInSeconds ()) {

			// A server dims after touch inactivity alone, while a client also needs the same span
			// without audio. For example, with preference 2 (30 s), a last touch at t=100 and last
			// audio at t=120, a client dims only after t=150.
			if (mode == Mode.Server || (mode == Mode.Client && Time.time > lastAudioDataReceived + GetPreferenceScreenSaverTimeInSeconds ())) {
				ShowScreenSaver ();
			}
		}

		if (isScreenSaverActive) {

			// Partway through the fade the alpha is the elapsed fraction, so 2.5 s into the 5 s
			// fade gives 0.5. The ZZZ swapping is skipped until the fade ends.
			if (Time.time < screenSaverBlendInStart + SCREEN_SAVER_BLEND_IN_TIME) {

				gui.ImageButton (screenDimButton).SetAlpha ((Time.time - screenSaverBlendInStart) / SCREEN_SAVER_BLEND_IN_TIME);
			} 
			else if (!isScreenDimZZZVisible && Time.time > screenDimZZZLast + SCREEN_SAVER_ZZZ_INTERVAL) {

				gui.Image (screenDimZZZ).Show ();
				gui.Image (screenDimZZZSmall).Hide ();
				isScreenDimZZZVisible = true;
				screenDimZZZLast = Time.time;
			}
			else if (isScreenDimZZZVisible && Time.time > screenDimZZZLast + SCREEN_SAVER_ZZZ_INTERVAL) {

				gui.Image (screenDimZZZ).Hide ();
				gui.Image (screenDimZZZSmall).Show ();
				isScreenDimZZZVisible = false;
				screenDimZZZLast = Time.time;
			}
		}


		// The trial expires only on a server with an active countdown. If product 0 was bought in
		// the meantime, the countdown is cleared instead.
		if (mode == Mode.Server && trialTimer != -1f && Time.time > trialTimer + TRIAL_TIME) {

			if (!game.state.jniBridge.isProduct0Acquired) {

				// The client is notified, which triggers ReceiveTrialTimerEnded there. The server
				// then stops and returns to the menu with the trial flag set.
				game.showTrialDialog = true;
				net.SendTrialTimerEnded ();
				StopMonitor ();
				game.SetGameMode (Game.Mode.Menu);

			} else {
				trialTimer = -1f;
			}
		}

		// The sound repeats every 5 seconds until CloseDialog clears the loop flag.
		if (isWarningSoundLoopActive && Time.time > warningSoundLoopTimer + WARNING_SOUND_LOOP_INTERVAL) {
			state.PlaySound (3);
			warningSoundLoopTimer = Time.time;
		}

		// Subtracting 0.2 keeps the leftover time, so the average rate stays at one step per 0.2
		// s. For example, frames of 0.15 s give sums of 0.15, then 0.30 (rotate, leaving 0.10),
		// then 0.25 (rotate, leaving 0.05). At most one step happens per frame.
		if (waitingCircle.renderer.isVisible) {
			waitingCircleTimeDeltaSum += Time.deltaTime;
			if (waitingCircleTimeDeltaSum > 0.2f) {
				waitingCircle.transform.RotateAround (waitingCircle.transform.position, Vector3.forward, WAITING_CIRCLE_TURN_ANGLE);
				waitingCircleTimeDeltaSum -= 0.2f;
			}
		}
	}

	public bool isVideoPreviewNotSelected()
	{
		// Returns true when the preview is in its Off mode.
		return (videoPreview.mode == VideoPreview.VideoPreviewModes.Off);
	}

	public void ResetAudioActivityTimer() {
		audioManager.ResetAudioActivityTimer ();
	}

	public void SetConnectionLamp(Lamp.State s) {

		// On a client, green hides the spinner and closes the dialog, and yellow shows the spinner
		// and a waiting dialog. A server always hides the spinner. Red on a client changes only
		// the lamp.
		lampConnection.SetState (s);

		if (s == Lamp.State.Green && mode == Mode.Client) {

			waitingCircle.Hide ();
			CloseDialog (new mygui.GUIEvent (mygui.MyGUI.GUIEventType.TouchDown));
		} else if (s == Lamp.State.Yellow && mode == Mode.Client) {

			waitingCircle.Show ();
			// If another dialog is already open, this call does not replace it. It only shrinks
			// the spinner into the corner.
			ToDialog (DialogType.Waiting, state.GetDialog (33), state.GetDialog (34));
		} else if ( mode == Mode.Server) {

			waitingCircle.Hide ();
		}
	}

	public void ReceiveTrialTimerEnded() {

		// Only a client reacts; the server that sent this has already stopped itself in Update.
		if (mode == Mode.Client) {

			CloseDialog (new mygui.GUIEvent (mygui.MyGUI.GUIEventType.TouchDown));
			ToDialog (DialogType.Trial, state.GetDialog (38), state.GetDialog (41));

			// The sound loop starts after CloseDialog, because CloseDialog clears the loop flag on
			// every call.
			ActivateWarningSoundLoop ();
		}
	}

	/// <summary>
	/// The mode is assigned before the managers are told. UpdateBatteryLamps then runs with the new
	/// mode, so a server sends its battery level immediately.
	/// </summary>
	public void SetMode(Mode m) {
		Game.MyDebug ("set mode " + m);
		mode = m;

		audioManager.SetMode ();
		videoManager.SetMode (m);

		UpdateBatteryLamps ();
	}

	public void PauseVideo() {
		videoManager.PauseVideo ();
	}

	public void ContinueVideo() {
		videoManager.ContinueVideo ();
	}

	public void ToHelp (mygui.GUIEvent e)
	{
		// The help dialog is built only after the button's press animation finishes, in
		// ToHelpAnimationEvent.
		if (e.type == mygui.MyGUI.GUIEventType.TouchDown) {

			e.guiObject.PlaySound ();

			mygui.MyGUI.PlayButtonInOutAnimation (e, ToHelpAnimationEvent);

		}
	}

	/// <summary>
	/// Builds a help dialog with a header, four text rows and a footer. The labels are created
	/// first so their heights can size the box images, and the labels are then moved onto those
	/// images.
	/// </summary>
	private void ToHelpAnimationEvent (mygui.GUIAnimationEvent e)
	{
		OpenDialogBase ("Dialog Help");

		Vector3 size = gui.GetSize ();

		// The box is 95% by 75% of the screen and centred 3/8 of the screen height above centre;
		// for a height of 1000 that is 375 units up.
		int boxContainer = gui.AddContainer ("Dialog Box", dialogContainer, new Vector3 (size.x * 0.95f, size.y * 0.75f, 1f), new Vector3 (gui.GetCenter ().x, gui.GetCenter ().y + (size.y / 2 - size.y / 8), gui.Container (dialogContainer).GetZLevel ()), false);

		int id = gui.AddLabel ("Title", game.state.GetDialog (0), Game.FontSizer (0.00015f), TextAlignment.Center, TextAnchor.MiddleCenter, boxContainer, mygui.MyGUI.GUIAlignment.Center, 0, mygui.MyGUI.GUIAlignment.Center, 0, mygui.MyGUI.NO_LINE_BREAK);

		int id2 = gui.AddLabel ("Content Microphone", game.state.GetDialog (1), Game.FontSizer (0.0001f), TextAlignment.Left, TextAnchor.UpperLeft, boxContainer, mygui.MyGUI.GUIAlignment.Center, 0, mygui.MyGUI.GUIAlignment.Center, 0, game.GetDialogLBWidth ());

		int id3 = gui.AddLabel ("Content Battery", game.state.GetDialog (2), Game.FontSizer (0.0001f), TextAlignment.Left, TextAnchor.UpperLeft, boxContainer, mygui.MyGUI.GUIAlignment.Center, 0, mygui.MyGUI.GUIAlignment.Center, 0, game.GetDialogLBWidth ());

		int id4 = gui.AddLabel ("Content Connection", game.state.GetDialog (3), Game.FontSizer (0.0001f), TextAlignment.Left, TextAnchor.UpperLeft, boxContainer, mygui.MyGUI.GUIAlignment.Center, 0, mygui.MyGUI.GUIAlignment.Center, 0, game.GetDialogLBWidth ());

		int id5 = gui.AddLabel ("Content Volume", game.state.GetDialog (4), Game.FontSizer (0.0001f), TextAlignment.Left, TextAnchor.UpperLeft, boxContainer, mygui.MyGUI.GUIAlignment.Center, 0, mygui.MyGUI.GUIAlignment.Center, 0, game.GetDialogLBWidth ());

		// BOX

		int id6 = gui.AddImage ("Box Header", boxContainer, new Vector3 (gui.Container (boxContainer).GetSize ().x, gui.Label (id).GetSize ().y * 1.4f, 1f), mygui.MyGUI.GUIImageType.NinePatch, gui.GetUVPixel1 (Game.GUI_UV_RADIO_BOX_HEADER), 4);
		// The header and footer are 1.4 times the title height, and each field is 1.1 times its
		// label's height. Two-pixel grey lines separate the parts.
		gui.AddImage ("Divider Line", boxContainer, new Vector3 (gui.Container (boxContainer).GetSize ().x, gui.pixel1Dimension.y * 2, 1f), mygui.MyGUI.GUIImageType.Quad, gui.GetUVPixel1 (Game.GUI_UV_GREY_LINE), 4);

		int id7 = gui.AddImage ("Box Image Microphone", boxContainer, new Vector3 (gui.Container (boxContainer).GetSize ().x, gui.Label (id2).GetSize ().y * 1.1f, 1f), mygui.MyGUI.GUIImageType.NinePatch, gui.GetUVPixel1 (Game.GUI_UV_FIELD), 4);
		gui.AddImage ("Divider Line", boxContainer, new Vector3 (gui.Container (boxContainer).GetSize ().x, gui.pixel1Dimension.y * 2, 1f), mygui.MyGUI.GUIImageType.Quad, gui.GetUVPixel1 (Game.GUI_UV_GREY_LINE), 4);

		int id8 = gui.AddImage ("Box Image Battery", boxContainer, new Vector3 (gui.Container (boxContainer).GetSize ().x, gui.Label (id3).GetSize ().y * 1.1f, 1f), mygui.MyGUI.GUIImageType.NinePatch, gui.GetUVPixel1 (Game.GUI_UV_FIELD), 4);
		gui.AddImage ("Divider Line", boxContainer, new Vector3 (gui.Container (boxContainer).GetSize ().x, gui.pixel1Dimension.y * 2, 1f), mygui.MyGUI.GUIImageType.Quad, gui.GetUVPixel1 (Game.GUI_UV_GREY_LINE), 4);

		int id9 = gui.AddImage ("Box Image Connection", boxContainer, new Vector3 (gui.Container (boxContainer).GetSize ().x, gui.Label (id4).GetSize ().y * 1.1f, 1f), mygui.MyGUI.GUIImageType.NinePatch, gui.GetUVPixel1 (Game.GUI_UV_FIELD), 4);
		gui.AddImage ("Divider Line", boxContainer, new Vector3 (gui.Container (boxContainer).GetSize ().x, gui.pixel1Dimension.y * 2, 1f), mygui.MyGUI.GUIImageType.Quad, gui.GetUVPixel1 (Game.GUI_UV_GREY_LINE), 4);

		int id10 = gui.AddImage ("Box Image Volume", boxContainer, new Vector3 (gui.Container (boxContainer).GetSize ().x, gui.Label (id5).GetSize ().y * 1.1f, 1f), mygui.MyGUI.GUIImageType.NinePatch, gui.GetUVPixel1 (Game.GUI_UV_FIELD), 4);
		gui.AddImage ("Divider Line", boxContainer, new Vector3 (gui.Container (boxContainer).GetSize ().x, gui.pixel1Dimension.y * 2, 1f), mygui.MyGUI.GUIImageType.Quad, gui.GetUVPixel1 (Game.GUI_UV_GREY_LINE), 4);

		gui.AddImage ("Box Footer", boxContainer, new Vector3 (gui.Container (boxContainer).GetSize ().x, gui.Label (id).GetSize ().y * 1.4f, 1f), mygui.MyGUI.GUIImageType.NinePatch, gui.GetUVPixel1 (Game.GUI_UV_RADIO_BOX_FOOTER), 4);

		// The images are added without explicit positions, and their resulting positions are read
		// below to place the icons and labels in front of them.
		gui.Container (boxContainer).AddZLevel ();

		// ICONS

		float xIcon = gui.GetCenter ().x - gui.Container (boxContainer).GetSize ().x / 3;
		// Icons sit a third of the box width left of centre; for a box 900 wide that is 300 units
		// left.
		gui.AddImage ("Icon Microphone", boxContainer, new Vector3 (size.x / 8, size.x / 8, 1f), mygui.MyGUI.GUIImageType.Quad, new Vector3 (xIcon, gui.Image (id7).transform.position.y, gui.Container (boxContainer).GetZLevel ()), gui.GetUVPixel1 (Game.GUI_UV_MICROPHONE), 1);
		gui.AddImage ("Icon Battery", boxContainer, new Vector3 (size.x / 8, size.x / 8, 1f), mygui.MyGUI.GUIImageType.Quad, new Vector3 (xIcon, gui.Image (id8).transform.position.y, gui.Container (boxContainer).GetZLevel ()), gui.GetUVPixel1 (Game.GUI_UV_BATTERY), 1);
		gui.AddImage ("Icon Connection", boxContainer, new Vector3 (size.x / 8, size.x / 8, 1f), mygui.MyGUI.GUIImageType.Quad, new Vector3 (xIcon, gui.Image (id9).transform.position.y, gui.Container (boxContainer).GetZLevel ()), gui.GetUVPixel1 (Game.GUI_UV_CONNECTION), 1);
		gui.AddImage ("Icon Volume", boxContainer, new Vector3 (size.x / 8, size.x / 8, 1f), mygui.MyGUI.GUIImageType.Quad, new Vector3 (xIcon, gui.Image (id10).transform.position.y, gui.Container (boxContainer).GetZLevel ()), gui.GetUVPixel1 (Game.GUI_UV_VOLUME), 1);

		xIcon = gui.GetCenter ().x - gui.Container (boxContainer).GetSize ().x / 6;
		// The title moves onto the header's y, and the row labels sit a sixth of the box width
		// left of centre (150 units for a 900-wide box), right of the icons.
		gui.Label (id).transform.position = new Vector3 (gui.GetCenter ().x, gui.Image (id6).transform.position.y, gui.Label (id).transform.position.z);
		gui.Label (id2).transform.position = new Vector3 (xIcon, gui.Image (id7).transform.position.y, gui.Label (id2).transform.position.z);
		gui.Label (id3).transform.position = new Vector3 (xIcon, gui.Image (id8).transform.position.y, gui.Label (id3).transform.position.z);
		gui.Label (id4).transform.position = new Vector3 (xIcon, gui.Image (id9).transform.position.y, gui.Label (id4).transform.position.z);
		gui.Label (id5).transform.position = new Vector3 (xIcon, gui.Image (id10).transform.position.y, gui.Label (id5).transform.position.z);
	}

	private void OpenDialogBase (string name)
	{
		// Opens a dialog layer 3 units in front of the main container and stores its id in
		// dialogContainer. A full-screen dim image and an invisible full-screen button are added,
		// so a tap on the dim area closes the dialog.
		gui.OpenDialog ();

		Vector3 size = gui.GetSize ();

		dialogContainer = gui.AddContainer (name, container, size, new Vector3 (gui.GetCenter ().x, gui.GetCenter ().y, gui.Container (container).transform.position.z - 3), true);

		gui.AddImage ("Dim Background", dialogContainer, gui.GetSize (), mygui.MyGUI.GUIImageType.Quad, mygui.MyGUI.GUIAlignment.Center, 0, mygui.MyGUI.GUIAlignment.Center, 0, gui.GetUVPixel1 (Game.GUI_UV_DIM), 4);

		mygui.TouchDelegateInfo touchDelegate = new mygui.TouchDelegateInfo (CloseDialog);
		gui.AddButton ("Close Dialog Button", dialogContainer, touchDelegate, size, mygui.MyGUI.GUIAlignment.Center, 0, mygui.MyGUI.GUIAlignment.Center, 0, Game.SOUND_GROUP_NONE);

		gui.Container (dialogContainer).AddZLevel ();
	}

	public void ToDialog (DialogType type, string headline, string message) {

		// A dialog is built only when none is open. Otherwise the call only shrinks the spinner,
		// leaving the existing dialog in place.
		if (dialogContainer == -1) {

			OpenDialogBase ("Dialog Warning");

			Vector3 size = gui.GetSize ();

			// The box layout, header, content field and footer sizing follow the same pattern as
			// the help dialog, with a single content row.
			int boxContainer = gui.AddContainer ("Dialog Box", dialogContainer, new Vector3 (size.x * 0.95f, size.y * 0.75f, 1f), new Vector3 (gui.GetCenter ().x, gui.GetCenter ().y + (size.y / 2 - size.y / 8), gui.Container (dialogContainer).GetZLevel ()), false);

			int id = gui.AddLabel ("Title", headline, Game.FontSizer (0.00015f), TextAlignment.Center, TextAnchor.MiddleCenter, boxContainer, mygui.MyGUI.GUIAlignment.Center, 0, mygui.MyGUI.GUIAlignment.Center, 0, mygui.MyGUI.NO_LINE_BREAK);

			int id2 = gui.AddLabel ("Content", message, Game.FontSizer (0.0001f), TextAlignment.Left, TextAnchor.UpperLeft, boxContainer, mygui.MyGUI.GUIAlignment.Center, 0, mygui.MyGUI.GUIAlignment.Center, 0, game.GetDialogLBWidth ());

			// BOX

			int id3 = gui.AddImage ("Box Header", boxContainer, new Vector3 (gui.Container (boxContainer).GetSize ().x, gui.Label (id).GetSize ().y * 1.4f, 1f), mygui.MyGUI.GUIImageType.NinePatch, gui.GetUVPixel1 (Game.GUI_UV_RADIO_BOX_HEADER), 4);
			gui.AddImage ("Divider Line", boxContainer, new Vector3 (gui.Container (boxContainer).GetSize ().x, gui.pixel1Dimension.y * 2, 1f), mygui.MyGUI.GUIImageType.Quad, gui.GetUVPixel1 (Game.GUI_UV_GREY_LINE), 4);

			int id4 = gui.AddImage ("Box Field Content", boxContainer, new Vector3 (gui.Container (boxContainer).GetSize ().x, gui.Label (id2).GetSize ().y * 1.1f, 1f), mygui.MyGUI.GUIImageType.NinePatch, gui.GetUVPixel1 (Game.GUI_UV_FIELD), 4);
			gui.AddImage ("Divider Line", boxContainer, new Vector3 (gui.Container (boxContainer).GetSize ().x, gui.pixel1Dimension.y * 2, 1f), mygui.MyGUI.GUIImageType.Quad, gui.GetUVPixel1 (Game.GUI_UV_GREY_LINE), 4);

			gui.AddImage ("Box Footer", boxContainer, new Vector3 (gui.Container (boxContainer).GetSize ().x, gui.Label (id).GetSize ().y * 1.4f, 1f), mygui.MyGUI.GUIImageType.NinePatch, gui.GetUVPixel1 (Game.GUI_UV_RADIO_BOX_FOOTER), 4);

			gui.Container (boxContainer).AddZLevel ();

			// ICON

			float xIcon = gui.GetCenter ().x - gui.Container (boxContainer).GetSize ().x / 3;

			// Warning and Waiting dialogs get a quarter-width icon. A Trial dialog gets a smaller
			// eighth-width icon and an upgrade button.
			if (type == DialogType.Warning || type == DialogType.Waiting) {
				gui.AddImage ("Icon", boxContainer, new Vector3 (size.x / 4, size.x / 4, 1f), mygui.MyGUI.GUIImageType.Quad, new Vector3 (xIcon, gui.Image (id4).transform.position.y + gui.Image (id4).GetSize ().y * 0.3f, gui.Container (boxContainer).GetZLevel ()), gui.GetUVPixel1 (Game.GUI_UV_WARNING_SIGN), 3);
			} 
			else if (type == DialogType.Trial) {
				
				gui.AddImage ("Icon", boxContainer, new Vector3 (size.x / 8, size.x / 8, 1f), mygui.MyGUI.GUIImageType.Quad, new Vector3 (xIcon, gui.Image (id4).transform.position.y + gui.Image (id4).GetSize ().y * 0.3f, gui.Container (boxContainer).GetZLevel ()), gui.GetUVPixel1 (Game.GUI_UV_WARNING_SIGN), 3);

				mygui.TouchDelegateInfo upgradeDelegate = new mygui.TouchDelegateInfo (ToUpgradeFromTrial);
				upgradeButton = gui.AddImageButton ("Upgrade Button", boxContainer, upgradeDelegate, new Vector3 (size.x * 0.25f, size.x * 0.25f, 1f), mygui.MyGUI.GUIImageType.Quad, mygui.MyGUI.GUIAlignment.Center, 0, mygui.MyGUI.GUIAlignment.Center, -0.15f, gui.GetUVPixel1 (Game.GUI_UV_UPGRADE), 3, Game.SOUND_GROUP_ALL);

				// The upgrade button animation repeats every 4 seconds, starting now, until
				// CloseDialog or ToUpgradeFromTrial cancels it.
				InvokeRepeating ("AnimateUpgradeButton", 0f,4f);
			}

			// A waiting dialog shows the spinner at full size in its original place. The spinner
			// is drawn in front of the dialog because of the higher Z levels it was given.
			if (type == DialogType.Waiting) {
				EnlargeWaitingCircle ();
			}

			float xContent = gui.GetCenter ().x - gui.Container (boxContainer).GetSize ().x / 6;
			gui.Label (id).transform.position = new Vector3 (gui.GetCenter ().x, gui.Image (id3).transform.position.y, gui.Label (id).transform.position.z);
			gui.Label (id2).transform.position = new Vector3 (xContent, gui.Image (id4).transform.position.y, gui.Label (id2).transform.position.z);

		} else {
			ShrinkWaitingCircle ();
		}
	}

	private void AnimateUpgradeButton() {
		// Synthesizes a TouchDown event for the upgrade button so the menu's press animation can
		// be replayed. The completion callback does nothing.
		Menu.PlayUpgradeButtonInOutAnimation (new mygui.GUIEvent(mygui.MyGUI.GUIEventType.TouchDown,Vector3.zero,gui.ImageButton(upgradeButton).gameObject,gui.ImageButton(upgradeButton),0),UpgradeButtonDummyAnimationEvent);
	}

	private void UpgradeButtonDummyAnimationEvent(mygui.GUIAnimationEvent e) {
	}

	public void CloseDialog (mygui.GUIEvent e)
	{
		// Only a TouchDown with an open dialog tears it down. The repeating upgrade animation is
		// cancelled and the id is reset to -1.
		if (e.type == mygui.MyGUI.GUIEventType.TouchDown && dialogContainer != -1) {

			CancelInvoke ("AnimateUpgradeButton");

			gui.CloseDialog (dialogContainer);
			dialogContainer = -1;

			// A client still waiting for a connection keeps the spinner visible, but small in the
			// corner, once the waiting dialog is gone.
			if (lampConnection.GetState () == Lamp.State.Yellow && mode == Mode.Client) {
				ShrinkWaitingCircle ();
			}
		}

		// The warning sound loop stops on every call, whatever the event type and whether or not a
		// dialog was open.
		isWarningSoundLoopActive = false;
	}

	private void ShrinkWaitingCircle() {
		// The spinner is halved in size and mirrored across x = 0 from the battery label, at the
		// label's y and the spinner's original z. Its rotation is reset.
		waitingCircle.transform.localScale = waitingCircleFullSize / 2;
		Vector3 ul = batteryPercentage.transform.position;
		waitingCircle.transform.position = new Vector3 (-ul.x, ul.y, waitingCircleEnlargedPos.z);
		waitingCircle.transform.rotation = Quaternion.identity;
	}

	private void EnlargeWaitingCircle() {
		// Restores the spinner's original position and scale and resets its rotation.
		waitingCircle.transform.position = waitingCircleEnlargedPos;
		waitingCircle.transform.localScale = waitingCircleFullSize;
		waitingCircle.transform.rotation = Quaternion.identity;
	}

	public void ActivateTransmission (mygui.GUIEvent e)
	{
		// Resumes video and audio recording. ReceiveContinueVideoOnServer also reaches this method
		// with a synthetic TouchDown.
		if (e.type == mygui.MyGUI.GUIEventType.TouchDown) {

			videoManager.ContinueVideo ();
			audioManager.ContinueRecording ();
		}
	}

	public void ToUpgradeFromTrial(mygui.GUIEvent e) {
		if (e.type == mygui.MyGUI.GUIEventType.TouchDown) {

			e.guiObject.PlaySound ();

			// Stops any running button animation, such as the one AnimateUpgradeButton replays,
			// and cancels its repeat before playing the press animation.
			if (e.gameObject.animation != null) {
				e.gameObject.animation.Stop ();
			}

			CancelInvoke ("AnimateUpgradeButton");

			mygui.MyGUI.PlayButtonInOutAnimation (e, ToUpgradeFromTrialAnimationEvent);
		}
	}

	private void ToUpgradeFromTrialAnimationEvent (mygui.GUIAnimationEvent e)
	{
		// The dialog is closed before the purchase starts.
		CloseDialog (new mygui.GUIEvent (mygui.MyGUI.GUIEventType.TouchDown));

		game.BuyProduct (0);
		Game.MyDebug ("UPGRADE from trial");
	}

	public void ToMenu (mygui.GUIEvent e)
	{
		if (e.type == mygui.MyGUI.GUIEventType.TouchDown) {
			e.guiObject.PlaySound ();

			mygui.MyGUI.PlayButtonInOutAnimation (e, ToMenuAnimationEvent);

		}
	}

	private void ToMenuAnimationEvent (mygui.GUIAnimationEvent e)
	{
		StopMonitor ();
		game.SetGameMode (Game.Mode.Menu);
	}

	public void StopMonitor() {

		// The battery repeat is cancelled and media stopped before networking. Any mode other than
		// Client stops the server side, including Ready and Off.
		CancelInvoke ("UpdateBatteryLamps");
		videoManager.StopVideo ();
		audioManager.StopAudio ();

		if (mode == Mode.Client) {
			net.StopClient ();
		} else {
			net.StopServer ();
		}

		// Resetting to Stopped lets Update restart media after the next SetMode to Client or
		// Server.
		status = Status.Stopped;
	}

	public void AddOpusBytesToAudioBuffer(byte[] opusBytes, string ipAddress) {
		// The timestamp feeds the client's screen-saver check, and incoming audio also wakes a
		// screen saver that is already showing.
		lastAudioDataReceived = Time.time;
		audioManager.OpusDecode (opusBytes, ipAddress);

		if (isScreenSaverActive) {
			HideScreenSaver (new mygui.GUIEvent (mygui.MyGUI.GUIEventType.TouchDown));
		}
	}

	public void SetVideoFrame(byte[] pixels) {
		// Each received frame also refreshes the on-screen clock.
		videoManager.SetVideoFrame (pixels);
		UpdateTimestamp ();
	}

	public void ReceiveStartServerTalkToBaby(string ipAddress) {
		audioManager.StartServerTalkToBaby (ipAddress);
	}

	public void ReceiveStopServerTalkToBaby(string ipAddress) {
		audioManager.StopServerTalkToBaby (ipAddress);
	}

	public void CheckForOpenTalkToBabyConnection(string ipAddress) {
		audioManager.CheckForOpenTalkToBabyConnection (ipAddress);
	}

	public void ReceiveSensitivityKnobPos(int pos) {
		audioManager.ReceiveSensitivityKnobPos (pos);
	}

	public void ShowSymbolNoCamera() {
		symbolNoCamera.Show ();
	}


	public Vector3 GetVideoDimension() {
		return videoManager.dimension;
	}

	public void SetVideoDimension(Vector3 dimension) {

		videoManager.SetDimension (dimension);

		// When the dimension equals the no-camera marker, the no-camera symbol and hint text are
		// shown.
		if (dimension == VideoManager.VIDEO_DIMENSION_NO_CAMERA) {
			ShowSymbolNoCamera();
			cameraHintLabel.myText.text = state.GetDialog(57);
		}
	}

	public void CompareServerVersion(int versionOfServer) {
		// Compares the other side's version with this build's. With Game.VERSION at 5, a server
		// version of 6 warns and 4 aborts, and an equal version does nothing. With
		// CompareClientVersion, an older server makes both sides abort, while a newer server makes
		// both sides warn.
		if (versionOfServer > Game.VERSION) {
			game.WarningDueToVersion ();
		} else if (versionOfServer < Game.VERSION) {
			game.AbortDueToVersion ();
		}
	}

	public void CompareClientVersion(int versionOfClient) {
		if (versionOfClient > Game.VERSION) {
			game.AbortDueToVersion ();

		} else if (versionOfClient < Game.VERSION) {
			game.WarningDueToVersion ();
		}
	}

	public void ReceiveContinueVideoOnClients() {
		// Continuing video disables the active button on clients, and ReceivePauseVideoOnClients
		// enables it again.
		videoManager.DisableActiveButton ();
	}

	public void ReceiveContinueVideoOnServer() {
		ActivateTransmission (new mygui.GUIEvent (mygui.MyGUI.GUIEventType.TouchDown));
	}

	public void ReceivePauseVideoOnClients() {
		videoManager.EnableActiveButton ();
	}

	public void UpdateBatteryLamps() {
	
		// The device's own lamp always shows the local level. A server also sends that level and
		// shows it on the recording lamp and percentage. For example, 0.55 gives a yellow lamp and
		// "55" followed by the unit text.
		float level = game.state.jniBridge.GetBatteryLevel ();
		lampBatterySelf.SetState (GetBatteryState (level));

		if (mode == Mode.Server) {
			net.SendBatteryRecordingLevel (level);
			SetBatteryRecordingLamp(level);
		}
	}

	private Lamp.State GetBatteryState(float level) {
		Lamp.State batteryState;
		// Both thresholds are inclusive, so exactly 0.8 is green and exactly 0.2 is red.
		if (level >= BATTERY_FULL) {
			batteryState = Lamp.State.Green;
		} else if (level <= BATTERY_EMPTY) {
			batteryState = Lamp.State.Red;
		} else {
			batteryState = Lamp.State.Yellow;
		}
		return batteryState;
	}

	/// <summary>
	/// Turns a raw level into both the lamp state and the percentage text.
	/// </summary>
	public void SetBatteryRecordingLamp(float level) {

		SetBatteryRecordingLamp(GetBatteryState (level));
		SetBatteryPercentage(level);
	}

	public void SetBatteryRecordingLamp(Lamp.State s) {

		lampBatteryRecording.SetState (s);

		// Only a client shows the one-time low-battery dialog, and only when no other dialog is
		// open. A red state that arrives while a dialog is showing does not set the flag, so a
		// later red state can still trigger the dialog.
		if (mode == Mode.Client && s == Lamp.State.Red && !hasBatteryWarningBeenShown && dialogContainer == -1) {
			ToDialog (DialogType.Warning, state.GetDialog (32), state.GetDialog (35));
			state.PlaySound (4);
			hasBatteryWarningBeenShown = true;

		}
	}

	private void SetBatteryPercentage(float level) {
		// Rounds to whole percent, so 0.456 becomes 46, and appends the localized dialog string
		// 51.
		batteryPercentage.myText.text = Mathf.Round (level * 100) + state.GetDialog (51);
	}

	public void ActivateWarningSoundLoop() {
		// The first sound plays 5 seconds after activation, not immediately.
		warningSoundLoopTimer = Time.time;
		isWarningSoundLoopActive = true;
	}

	public void EnableVideoPreviewSymbols() {
		symbolFingerGesture.Show ();
		// Mobile input gets the pinch hint, and other input gets the zoom button instead.
		if (game.gameInput.isMobile) {
			symbolPinchGesture.Show ();
		} else {
			videoPreviewZoom.Show ();
		}
		symbolNoCamera.Hide ();
		videoPreview.renderer.enabled = true;
		cameraHintLabel.myText.text = " ";
	}

	public void DisableVideoPreviewSymbols() {
		symbolNoCamera.Show ();
		symbolFingerGesture.Hide ();
		videoPreviewZoom.Hide ();
		symbolPinchGesture.Hide ();
		videoPreview.renderer.enabled = false;
		// The hint text differs between client and server.
		if (mode == Mode.Client) {
			cameraHintLabel.myText.text = state.GetDialog (58);
		} else {
			cameraHintLabel.myText.text = state.GetDialog (56);
		}
	}

	public void PositionTimestamp(Vector2 upperLeftCornerOfVideoPreview) {
		// Unity's object-to-bool test skips the positioning when the label is not available.
		if (videoTimestamp) {
			videoTimestamp.Show ();
			videoTimestamp.transform.position = new Vector3 (upperLeftCornerOfVideoPreview.x, upperLeftCornerOfVideoPreview.y, videoTimestamp.transform.position.z);
		}
	}

	public void UpdateTimestamp() {
		// The clock updates only while the preview is in Off mode and shows the local time as
		// HH:mm:ss.
		if (videoPreview.mode == VideoPreview.VideoPreviewModes.Off) {
			DateTime now = DateTime.Now;
			videoTimestamp.myText.text = now.ToString ("HH:mm:ss");
		}
	}

	public void HideTimestamp() {
		videoTimestamp.Hide ();
	}

	private void ShowScreenSaver() {
		
		// The overlay starts fully transparent, and Update raises its alpha from
		// screenSaverBlendInStart. Stamping screenDimZZZLast delays the first ZZZ by 6 seconds.
		isScreenSaverActive = true;

		screenSaverBlendInStart = Time.time;

		gui.ImageButton (screenDimButton).Show ();
		gui.ImageButton (screenDimButton).SetAlpha (0f);

		screenDimZZZLast = Time.time;
	}

	private void HideScreenSaver(mygui.GUIEvent e) {
		if (e.type == mygui.MyGUI.GUIEventType.TouchDown) {

			// Clears the flag and hides the overlay and both ZZZ images, so the next
			// ShowScreenSaver starts from the small-ZZZ-hidden state.
			isScreenSaverActive = false;

			gui.ImageButton (screenDimButton).Hide ();
			gui.Image (screenDimZZZ).Hide ();
			gui.Image (screenDimZZZSmall).Hide ();
			isScreenDimZZZVisible = false;
		}
	}

	private float GetPreferenceScreenSaverTimeInSeconds() {

		// Maps the stored preference index to seconds of inactivity. Index 4 gives 1,000,000
		// seconds, which is about 11.6 days, and any index outside 0 to 4 falls back to 30
		// seconds.
		switch (state.GetPreferenceScreenSaverTime ()) {

		case 0:
			return 5f;

		case 1:
			return 15f;

		case 2:
			return 30f;

		case 3:
			return 60f;

		case 4:
			return 1000000f;

		default:
			return 30f;
		}
	}
}
