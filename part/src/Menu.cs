/**
	MENU
	ヾ(~o￣▽)_^
*/



using System;
using UnityEngine;
using mygui;



/// <summary>
/// Drives the main menu: Initialize builds the widgets once, Activate shows them and opens any
/// startup dialogs, and touch handlers move through Mode before calling into Game. Each button
/// handler only acts in one expected mode and on TouchDown, then switches mode at once. A second
/// tap during the press animation is therefore ignored until the animation callback sets the next
/// mode.
/// </summary>
public class Menu : MonoBehaviour
{
	
	// access variables
	private Game game;
	/// <summary>
	/// Taken from game.state in Initialize; it supplies the startup counter, the stored preference
	/// version, dialog text by index and the purchase bridge.
	/// </summary>
	private State state;
	private MyGUI gui;

	/// <summary>
	/// Input gate for every touch handler. Ready accepts main-menu buttons, the Open* values block
	/// input while a press animation plays, and the dialog values route a tap on the dim background
	/// in CloseDialog.
	/// </summary>
	public Mode mode;
	public enum Mode
	{
		Off,
		Ready,
		OpenCredits,
		Credits,
		OpenRateIt,
		OpenHelp,
		Help,
		OpenUpgrade,
		OpenServer,
		OpenClient,
		OpenPreferences,
		OpenQuit,
		Disclaimer,
		DownloadDesktop,
		Trial,
		OpenUpgradeTrial,
		Warning
	}
	
	// containers
	private int container;
	/// <summary>
	/// Handle of the most recent dialog opened by OpenDialogBase. Each new dialog overwrites it,
	/// and both CloseDialog and ToUpgradeFromTrialAnimationEvent close whatever it holds.
	/// </summary>
	private int dialogContainer;

	// widgets
	private int upgradeButton;
	
	// disclaimer dialog show once
	private bool hasDisclaimerDialogBeenShown;
	/// <summary>
	/// Like the disclaimer flag, this lives on the component, so Activate does not show the dialog
	/// again when the menu is re-entered during the same run, even though startupCounter is
	/// unchanged.
	/// </summary>
	private bool hasDownloadDesktopVersionsDialogBeenShown;
	
	
	
	
	
	/// <summary>
	/// Both flags are cleared here rather than in Initialize, so re-running Initialize does not
	/// re-arm the one-time dialogs.
	/// </summary>
	private void Awake()
	{
		hasDisclaimerDialogBeenShown = false;
		hasDownloadDesktopVersionsDialogBeenShown = false;
	}
	
	
	/// <summary>
	/// Requires Initialize to have run first, since it uses gui, state and container. Mode is set
	/// to Ready before any dialog opens. Each dialog opener then overrides mode with its own dialog
	/// value, so the last dialog opened decides which tap handlers work.
	/// </summary>
	public void Activate()
	{
		gui.Container(container).gameObject.SetActive(true);
		mode = Mode.Ready;
		
		// disclaimer dialog
		if ((state.startupCounter == 1) && (!hasDisclaimerDialogBeenShown))
		{
			// Storing the current version on the first start means that on later starts the
			// new-version branch below only fires once the stored value no longer matches
			// Game.VERSION.
			state.SetPreferenceVersion(Game.VERSION);
			ToDisclaimerDialog();
			hasDisclaimerDialogBeenShown = true;
		}
		
		// show trial dialog (when showing first time in session)
		if (game.showTrialDialog)
		{
			game.showTrialDialog = false;
			ToTrial();
		}
		
		// show version warning dialog (when comming back from the game showing first time in session)
		if (game.showVersionDialog)
		{
			// Cleared before the dialog opens so that returning to the menu again does not repeat
			// it.
			game.showVersionDialog = false;
			ToWarningDialog(state.GetDialog(32), state.GetDialog(47));	// Cannot Connect, Player Versions Mismatch
		}
		// show other version warning dialog
		else if ((state.startupCounter > 1) && (state.GetPreferenceVersion() != Game.VERSION))
		{
			// save version to preferences to show this dialog only once
			state.SetPreferenceVersion(Game.VERSION);
			// The three branches are exclusive and checked in order: a pending mismatch warning
			// wins over the new-version notice, and both win over the download dialog. On the
			// third start, if the version also changed, only the version notice appears.
			ToWarningDialog(state.GetDialog(65), state.GetDialog(48));	// New version, Version#100 features
		}
		// get download desktop version dialog
		else if ((state.startupCounter == 3) && (!hasDownloadDesktopVersionsDialogBeenShown))
		{
			hasDownloadDesktopVersionsDialogBeenShown = true;
			// The flag is set in code, but the startupCounter == 3 test already limits this to one
			// start.
			ToDownloadDesktopVersionsDialog();
		}
		
		// show or remove paygate
		if (state.jniBridge.IsProductAcquired(Game.PRODUCT_PLUS))
		{
			// Passes the constant when the bridge reports the product, otherwise the literal 2;
			// what Game does with either value happens in Game.
			game.SwitchToProductAcquired(Game.PRODUCT_PLUS);
		}
		else
		{
			game.SwitchToProductAcquired(2);
		}
		
		// Starts the upgrade pulse immediately and repeats it every 4 seconds. The clip is 1.4
		// seconds long, so pulses never overlap.
		InvokeRepeating("AnimateUpgradeButton", 0.0f, 4.0f);	// start animation sequence
	}
	
	
	public void Deactivate()
	{
		// Hides the widget container only. Repeating invokes started by Activate keep running
		// until something calls CancelInvoke or OnDisable runs.
		gui.Container(container).gameObject.SetActive(false);
		mode = Mode.Off;
	}
	
	
	/// <summary>
	/// Creates every main-menu widget once and stores the container and upgrade button handles for
	/// later calls. It must run before Activate. Widget sizes scale from gui.refSize. For example,
	/// with refSize 800 the corner buttons are 160 square, the upgrade button is 200, and the
	/// server and client buttons are 280.
	/// </summary>
	public void Initialize(Game game_)
	{
		// save references
		game = game_;
		state = game.state;
		gui = game.gui;

		container = gui.AddContainer("Menu Container");
		// Read once here; later layout offsets use this snapshot, so a screen size change after
		// Initialize is not reflected in the main menu.
		Vector3 screenSize = gui.GetSize();
		
		// Background Image
		gui.AddImage("Background Image", container, screenSize, MyGUI.GUIImageType.Quad, MyGUI.GUIAlignment.Center, 0.00f, MyGUI.GUIAlignment.Center, 0.00f, gui.GetUVPixel1(Game.GUI_FULL), 0);
		// Raises the container's z level after the background, so the buttons added next are not
		// placed on the same level as the background image.
		gui.Container(container).AddZLevel();
		
		// Credits Button
		TouchDelegateInfo creditsDelegate = new TouchDelegateInfo(ToCredits);
		gui.AddImageButton(
			"Credits Button", 
			container, 
			creditsDelegate, 
			new Vector3(gui.refSize * 0.2f, gui.refSize * 0.2f, 1.00f), 
			MyGUI.GUIImageType.Quad, 
			MyGUI.GUIAlignment.Left, 0.025f, 
			MyGUI.GUIAlignment.Bottom, 0.025f, 
			gui.GetUVPixel1(Game.GUI_UV_CREDITS_BUTTON), 
			1, 
			Game.SOUND_GROUP_ALL);
		
		// RateIt Button
		TouchDelegateInfo rateitDelegate = new TouchDelegateInfo(ToRateIt);
		gui.AddImageButton(
			"RateIt Button", 
			container, 
			rateitDelegate, 
			new Vector3(gui.refSize * 0.2f, gui.refSize * 0.2f, 1.00f), 
			MyGUI.GUIImageType.Quad, 
			MyGUI.GUIAlignment.Right, 0.025f, 
			MyGUI.GUIAlignment.Bottom, 0.025f, 
			gui.GetUVPixel1(Game.GUI_UV_RATEIT_BUTTON), 
			1, 
			Game.SOUND_GROUP_ALL);
		
		// Help Button
		TouchDelegateInfo helpDelegate = new TouchDelegateInfo(ToHelp);
		gui.AddImageButton(
			"Help Button", 
			container, 
			helpDelegate, 
			new Vector3(gui.refSize * 0.2f, gui.refSize * 0.2f, 1.00f), 
			MyGUI.GUIImageType.Quad, 
			MyGUI.GUIAlignment.Left, 0.025f, 
			MyGUI.GUIAlignment.Top, 0.025f, 
			gui.GetUVPixel1(Game.GUI_UV_HELP_BUTTON), 
			1, 
			Game.SOUND_GROUP_ALL);
		
		// Upgrade Button
		TouchDelegateInfo upgradeDelegate = new TouchDelegateInfo(ToUpgrade);
		// The handle is kept so RemovePaygate, ShowPaygate and AnimateUpgradeButton can reach this
		// button later.
		upgradeButton = 
		gui.AddImageButton(
			"Upgrade Button", 
			container, 
			upgradeDelegate, 
			new Vector3(gui.refSize * 0.25f, gui.refSize * 0.25f, 1.00f), 
			MyGUI.GUIImageType.Quad, 
			MyGUI.GUIAlignment.Center, 0.00f, 
			MyGUI.GUIAlignment.Bottom, 0.075f, 
			gui.GetUVPixel1(Game.GUI_UV_UPGRADE), 
			3, 
			Game.SOUND_GROUP_ALL);
		
		// Title Image
		gui.AddImage("Title Image", container, new Vector3(gui.refSize / 2.00f, gui.refSize / 2.00f, 1.00f), MyGUI.GUIImageType.Quad, MyGUI.GUIAlignment.Center, 0.00f, MyGUI.GUIAlignment.Center, 0.125f, gui.GetUVPixel1(Game.GUI_FULL), 5);
		
		
		// Server Button
		TouchDelegateInfo serverDelegate = new TouchDelegateInfo(ToServer);
		// Server and client buttons sit symmetrically at minus and plus refSize/4 from center,
		// both shifted by minus screenSize.y/6. With refSize 800 and height 1200 that is x = -200
		// or +200 and y = -200.
		gui.AddImageButton(
			"Server Button", 
			container, 
			serverDelegate, 
			new Vector3(gui.refSize * 0.35f, gui.refSize * 0.35f, 1.00f), 
			MyGUI.GUIImageType.Quad, 
			MyGUI.GUIAlignment.Center, -gui.refSize / 4.00f, 
			MyGUI.GUIAlignment.Center, -screenSize.y / 6.00f, 
			gui.GetUVPixel1(Game.GUI_UV_SERVER_BUTTON), 
			2, 
			Game.SOUND_GROUP_ALL);
		
		// Client Button
		TouchDelegateInfo clientDelegate = new TouchDelegateInfo(ToClient);
		gui.AddImageButton(
			"Client Button", 
			container, 
			clientDelegate, 
			new Vector3(gui.refSize * 0.35f, gui.refSize * 0.35f, 1.00f), 
			MyGUI.GUIImageType.Quad, 
			MyGUI.GUIAlignment.Center, gui.refSize / 4.00f, 
			MyGUI.GUIAlignment.Center, -screenSize.y / 6.00f,
			gui.GetUVPixel1(Game.GUI_UV_CLIENT_BUTTON), 
			2, 
			Game.SOUND_GROUP_ALL);
		
		
		// Preferences Button
		TouchDelegateInfo preferencesDelegate = new TouchDelegateInfo(ToPreferences);
		// On the iPhone player the preferences button takes the top-right corner because no quit
		// button is created there. On every other platform it moves to top center and the quit
		// button takes top-right.
		if (Application.platform == RuntimePlatform.IPhonePlayer)
		{
			gui.AddImageButton(
				"Preferences Button", 
				container, 
				preferencesDelegate, 
				new Vector3(gui.refSize * 0.2f, gui.refSize * 0.2f, 1.00f), 
				MyGUI.GUIImageType.Quad, 
				MyGUI.GUIAlignment.Right, 0.025f, 
				MyGUI.GUIAlignment.Top, 0.025f, 
				gui.GetUVPixel1(Game.GUI_UV_PREFERENCES_BUTTON), 
				1, 
				Game.SOUND_GROUP_ALL);
		}
		else
		{
			gui.AddImageButton(
				"Preferences Button", 
				container, 
				preferencesDelegate, 
				new Vector3(gui.refSize * 0.2f, gui.refSize * 0.2f, 1.00f), 
				MyGUI.GUIImageType.Quad, 
				MyGUI.GUIAlignment.Center, 0.00f, 
				MyGUI.GUIAlignment.Top, 0.025f, 
				gui.GetUVPixel1(Game.GUI_UV_PREFERENCES_BUTTON), 
				1, 
				Game.SOUND_GROUP_ALL);
		}
		
		
		// Quit Button
		TouchDelegateInfo quitDelegate = new TouchDelegateInfo(ToQuit);
		// The quit delegate above is built on every platform but is only attached to a button
		// here.
		if (Application.platform != RuntimePlatform.IPhonePlayer)
		{
			gui.AddImageButton(
				"Quit Button", 
				container, 
				quitDelegate, 
				new Vector3(gui.refSize * 0.2f, gui.refSize * 0.2f, 1.00f), 
				MyGUI.GUIImageType.Quad, 
				MyGUI.GUIAlignment.Right, 0.025f, 
				MyGUI.GUIAlignment.Top, 0.025f, 
				gui.GetUVPixel1(Game.GUI_UV_EXIT_BUTTON), 
				1, 
				Game.SOUND_GROUP_ALL);
		}
	}
	
	
	/// <summary>
	/// CancelInvoke with no argument stops every pending invoke on this component, not just the
	/// upgrade pulse.
	/// </summary>
	public void RemovePaygate()
	{
		gui.ImageButton(upgradeButton).Hide();
		CancelInvoke();
	}
	
	
	/// <summary>
	/// Only makes the button visible again. The pulse loop is restarted by Activate or by an
	/// upgrade callback, not here.
	/// </summary>
	public void ShowPaygate()
	{
		gui.ImageButton(upgradeButton).Show();
	}
	
	
	public void ToUpgrade(GUIEvent e)
	{
		// The mode check means a tap on the upgrade button behind an open dialog or during another
		// press animation does nothing.
		if ((mode == Mode.Ready) && (e.type == MyGUI.GUIEventType.TouchDown))
		{
			mode = Mode.OpenUpgrade;
			e.guiObject.PlaySound();
			// Stops the pulse if it is mid-play, so the press animation is not fighting the scale
			// curves of the upgrade clip.
			if (e.gameObject.animation != null)	{ e.gameObject.animation.Stop(); }	// stop all animations
			// Cancelled first so a pulse timer cannot fire during the press animation.
			CancelInvoke("AnimateUpgradeButton");
			MyGUI.PlayButtonInOutAnimation(e, ToUpgradeAnimationEvent);
		}
	}
	
	private void ToUpgradeAnimationEvent(GUIAnimationEvent e)
	{
		// Returns to Ready before BuyProduct, so the menu accepts taps again whatever the purchase
		// flow does.
		mode = Mode.Ready;
		game.BuyProduct(Game.PRODUCT_PLUS);
		Game.MyDebug("UPGRADE from menu");
		if (!game.state.jniBridge.isProduct0Acquired)
		{
			// Restarts the pulse only while the bridge flag is false, waiting 4 seconds first
			// instead of pulsing immediately after the press.
			InvokeRepeating("AnimateUpgradeButton", 4.0f, 4.0f);	// start animation sequence
		}
	}
	
	public void ToUpgradeFromTrial(GUIEvent e)
	{
		// Only the upgrade button inside the trial dialog reaches this handler, and it requires
		// mode Trial, which ToTrial sets.
		if ((mode == Mode.Trial) && (e.type == MyGUI.GUIEventType.TouchDown))
		{
			mode = Mode.OpenUpgradeTrial;
			e.guiObject.PlaySound();
			if (e.gameObject.animation != null) { e.gameObject.animation.Stop(); }	// stop all animations
			CancelInvoke("AnimateUpgradeButton");
			MyGUI.PlayButtonInOutAnimation(e, ToUpgradeFromTrialAnimationEvent);
		}
	}
	
	private void ToUpgradeFromTrialAnimationEvent(GUIAnimationEvent e)
	{
		// Closes the trial dialog first, since dialogContainer still points at it, and only then
		// returns to Ready and starts the purchase.
		gui.CloseDialog(dialogContainer);
		mode = Mode.Ready;
		game.BuyProduct(Game.PRODUCT_PLUS);
		Game.MyDebug("UPGRADE from trial");
		if (!game.state.jniBridge.isProduct0Acquired)
		{
			InvokeRepeating("AnimateUpgradeButton", 4.0f, 4.0f);	// start animation sequence
		}
	}
	
	
	/// <summary>
	/// Bound to the invisible full-screen button in OpenDialogBase, so a TouchDown anywhere over an
	/// open dialog lands here. The dialog is closed whatever the mode. Only modes listed below
	/// change mode, and any other value is kept as it was.
	/// </summary>
	private void CloseDialog(GUIEvent e)
	{
		if (e.type == MyGUI.GUIEventType.TouchDown)
		{
			gui.CloseDialog(dialogContainer);	// close dialog
			
			if (mode == Mode.Credits || mode == Mode.Help || mode == Mode.DownloadDesktop || mode == Mode.Trial || mode == Mode.Warning)
			{
				// Back to Ready so the main-menu buttons respond again.
				mode = Mode.Ready;
			}
			else if (mode == Mode.Disclaimer)
			{
				// after disclaimer dialog show Help dialog with special instructions pointing to preferences
				ToHelpAnimationEvent(null);
			}
		}
	}

	
	/// <summary>
	/// Shared start of every dialog. It opens the GUI dialog state, makes a screen-sized child of
	/// the menu container with z 4 lower than the menu container, and adds a dim backdrop and a
	/// close button that covers the whole screen. Callers then build a box container at this
	/// container's z level.
	/// </summary>
	private void OpenDialogBase(string name)
	{
		gui.OpenDialog();	// open GUI for dialog and property
		Vector3 screenSize = gui.GetSize();
		// Stores the new handle in the field, replacing any earlier dialog handle.
		dialogContainer = gui.AddContainer(name, container, screenSize, new Vector3(gui.GetCenter().x, gui.GetCenter().y, gui.Container(container).transform.position.z - 4.00f), true);
		
		// Dim Dialog Background Image
		gui.AddImage("Dim Background", dialogContainer, gui.GetSize(), MyGUI.GUIImageType.Quad, MyGUI.GUIAlignment.Center, 0.00f, MyGUI.GUIAlignment.Center, 0.00f, gui.GetUVPixel1(Game.GUI_UV_DIM), 4);	// no sound
		
		// Whole Dialog Invisible Close Button
		TouchDelegateInfo closeDialogDelegate = new TouchDelegateInfo(CloseDialog);
		// Added after the dim image and covers the full screen, so any tap inside the dialog area
		// closes it unless a widget added later takes the touch first.
		gui.AddButton("Close Dialog Button", dialogContainer, closeDialogDelegate, screenSize, MyGUI.GUIAlignment.Center, 0.00f, MyGUI.GUIAlignment.Center, 0.00f, Game.SOUND_GROUP_NONE);	// no sound
		
		// Raises the z level after the backdrop and close button, and callers read GetZLevel right
		// after to place their box container.
		gui.Container(dialogContainer).AddZLevel();
	}
	
	
	public void ToCredits(GUIEvent e)
	{
		if ((mode == Mode.Ready) && (e.type == MyGUI.GUIEventType.TouchDown))
		{
			mode = Mode.OpenCredits;
			e.guiObject.PlaySound();
			MyGUI.PlayButtonInOutAnimation(e, ToCreditsAnimationEvent);
		}
	}
	
	/// <summary>
	/// Builds the credits box. Labels are created first because the header and content image
	/// heights come from their measured sizes: 1.4 times the title height and 1.1 times the content
	/// height. Only after the images exist can the labels be moved to each image's y.
	/// </summary>
	private void ToCreditsAnimationEvent(GUIAnimationEvent e)
	{
		mode = Mode.Credits;
		OpenDialogBase("Dialog Credits");

		Vector3 screenSize = gui.GetSize();
		// Box is 85% wide and 75% tall, centered with a small fixed y shift of 0.3.
		int dialogBoxContainer = gui.AddContainer("Dialog Box", dialogContainer, new Vector3(screenSize.x * 0.85f, screenSize.y * 0.75f, 1.00f), new Vector3(gui.GetCenter().x, gui.GetCenter().y + 0.3f, gui.Container(dialogContainer).GetZLevel()), false);
		int dialogTitleLabel = gui.AddLabel("Title", state.GetDialog(5), Game.FontSizer(0.00015f), TextAlignment.Center, TextAnchor.MiddleCenter, dialogBoxContainer, MyGUI.GUIAlignment.Center, 0, MyGUI.GUIAlignment.Center, 0, MyGUI.NO_LINE_BREAK);	// Version #100
		int dialogContentLabel = gui.AddLabel("Content", state.GetDialog(6), Game.FontSizer(0.0001f), TextAlignment.Center, TextAnchor.MiddleCenter, dialogBoxContainer, MyGUI.GUIAlignment.Center, 0, MyGUI.GUIAlignment.Center, 0, game.GetDialogLBWidth());
		// The header and footer both use the title label's height, so the box's top and bottom
		// bars always match.
		int dialogTitleImage = gui.AddImage("Box Header", dialogBoxContainer, new Vector3(gui.Container(dialogBoxContainer).GetSize().x, gui.Label(dialogTitleLabel).GetSize().y * 1.4f, 1.00f), MyGUI.GUIImageType.NinePatch, gui.GetUVPixel1(Game.GUI_UV_RADIO_BOX_HEADER), 4);
		gui.AddImage("Divider Line", dialogBoxContainer, new Vector3(gui.Container(dialogBoxContainer).GetSize().x, gui.pixel1Dimension.y * 2.00f, 1.00f), MyGUI.GUIImageType.Quad, gui.GetUVPixel1(Game.GUI_UV_GREY_LINE), 4);
		int dialogContentImage = gui.AddImage("Box Image", dialogBoxContainer, new Vector3(gui.Container(dialogBoxContainer).GetSize().x, gui.Label(dialogContentLabel).GetSize().y * 1.1f, 1.00f), MyGUI.GUIImageType.NinePatch, gui.GetUVPixel1(Game.GUI_UV_FIELD), 4);
		gui.AddImage("Divider Line", dialogBoxContainer, new Vector3(gui.Container(dialogBoxContainer).GetSize().x, gui.pixel1Dimension.y * 2.00f, 1.00f), MyGUI.GUIImageType.Quad, gui.GetUVPixel1(Game.GUI_UV_GREY_LINE), 4);
		gui.AddImage("Box Footer", dialogBoxContainer, new Vector3(gui.Container(dialogBoxContainer).GetSize().x, gui.Label(dialogTitleLabel).GetSize().y * 1.4f, 1.00f), MyGUI.GUIImageType.NinePatch, gui.GetUVPixel1(Game.GUI_UV_RADIO_BOX_FOOTER), 4);
		
		// adjust text position
		gui.Label(dialogTitleLabel).transform.position = new Vector3(gui.GetCenter().x, gui.Image(dialogTitleImage).transform.position.y, gui.Label(dialogTitleLabel).transform.position.z);
		gui.Label(dialogContentLabel).transform.position = new Vector3(gui.GetCenter().x, gui.Image(dialogContentImage).transform.position.y, gui.Label(dialogContentLabel).transform.position.z);
	}
	
	
	/// <summary>
	/// Opened only from Activate on the first start. Because mode becomes Disclaimer, closing it
	/// leads CloseDialog to open the help dialog next.
	/// </summary>
	public void ToDisclaimerDialog()
	{
		mode = Mode.Disclaimer;
		OpenDialogBase("Dialog Disclaimer");

		Vector3 screenSize = gui.GetSize();
		// Box is 95% wide and 75% tall, with its center raised by h/2 - h/8 = 3h/8. For a
		// 1200-high screen that is 450 above center. The help, download and warning dialogs use
		// the same placement.
		int dialogBoxContainer = gui.AddContainer("Dialog Box", dialogContainer, new Vector3(screenSize.x * 0.95f, screenSize.y * 0.75f, 1.00f), new Vector3(gui.GetCenter().x, gui.GetCenter().y + (screenSize.y / 2.00f - screenSize.y / 8.00f), gui.Container(dialogContainer).GetZLevel()), false);
		int dialogTitleLabel = gui.AddLabel("Title", state.GetDialog(13), Game.FontSizer(0.00015f), TextAlignment.Center, TextAnchor.MiddleCenter, dialogBoxContainer, MyGUI.GUIAlignment.Center, 0, MyGUI.GUIAlignment.Center, 0, MyGUI.NO_LINE_BREAK);	// DISCLAIMER
		// Content is left aligned with a MiddleLeft anchor, so the x set for it at the end becomes
		// the left edge of the text.
		int dialogContentLabel = gui.AddLabel("Content", state.GetDialog(14), Game.FontSizer(0.0001f), TextAlignment.Left, TextAnchor.MiddleLeft, dialogBoxContainer, MyGUI.GUIAlignment.Center, 0, MyGUI.GUIAlignment.Center, 0, game.GetDialogLBWidth());
		int dialogTitleImage = gui.AddImage("Box Header", dialogBoxContainer, new Vector3(gui.Container(dialogBoxContainer).GetSize().x, gui.Label(dialogTitleLabel).GetSize().y * 1.4f, 1.00f), MyGUI.GUIImageType.NinePatch, gui.GetUVPixel1(Game.GUI_UV_RADIO_BOX_HEADER), 4);
		gui.AddImage("Divider Line", dialogBoxContainer, new Vector3(gui.Container(dialogBoxContainer).GetSize().x, gui.pixel1Dimension.y * 2.00f, 1.00f), MyGUI.GUIImageType.Quad, gui.GetUVPixel1(Game.GUI_UV_GREY_LINE), 4);
		int dialogContentImage = gui.AddImage("Box Field Content", dialogBoxContainer, new Vector3(gui.Container(dialogBoxContainer).GetSize().x, gui.Label(dialogContentLabel).GetSize().y * 1.1f, 1.00f), MyGUI.GUIImageType.NinePatch, gui.GetUVPixel1(Game.GUI_UV_FIELD), 4);
		gui.AddImage("Divider Line", dialogBoxContainer, new Vector3(gui.Container(dialogBoxContainer).GetSize().x, gui.pixel1Dimension.y * 2.00f, 1.00f), MyGUI.GUIImageType.Quad, gui.GetUVPixel1(Game.GUI_UV_GREY_LINE), 4);
		gui.AddImage("Box Footer", dialogBoxContainer, new Vector3(gui.Container(dialogBoxContainer).GetSize().x, gui.Label(dialogTitleLabel).GetSize().y * 1.4f, 1.00f), MyGUI.GUIImageType.NinePatch, gui.GetUVPixel1(Game.GUI_UV_RADIO_BOX_FOOTER), 4);
		gui.Container(dialogBoxContainer).AddZLevel();
		
		// ICON HELP AND CONTENT TEXT
		float xMirror = gui.GetCenter().x - gui.Container(dialogBoxContainer).GetSize().x / 3.00f;	// x mirrored in dialog
		gui.AddImage("Icon", dialogBoxContainer, new Vector3(screenSize.x / 4.00f, screenSize.x / 4.00f, 1.00f), MyGUI.GUIImageType.Quad, new Vector3(xMirror, gui.Image(dialogContentImage).transform.position.y, gui.Container(dialogBoxContainer).GetZLevel()), gui.GetUVPixel1(Game.GUI_UV_CREDITS_BUTTON), 1);
		// The text starts one sixth of the box width left of center, to the right of the icon. In
		// the same example that is x = 350.
		xMirror = gui.GetCenter().x - gui.Container(dialogBoxContainer).GetSize().x / 6.00f;	// x mirrored in dialog
		gui.Label(dialogTitleLabel).transform.position = new Vector3(gui.GetCenter().x, gui.Image(dialogTitleImage).transform.position.y, gui.Label(dialogTitleLabel).transform.position.z);
		gui.Label(dialogContentLabel).transform.position = new Vector3(xMirror, gui.Image(dialogContentImage).transform.position.y, gui.Label(dialogContentLabel).transform.position.z);
	}
	
	/// <summary>
	/// Same layout as the disclaimer but with its own text. Its mode, DownloadDesktop, makes
	/// CloseDialog return to Ready.
	/// </summary>
	public void ToDownloadDesktopVersionsDialog()
	{
		mode = Mode.DownloadDesktop;
		OpenDialogBase("Dialog Download Desktop");

		Vector3 screenSize = gui.GetSize();
		int dialogBoxContainer = gui.AddContainer("Dialog Box", dialogContainer, new Vector3(screenSize.x * 0.95f, screenSize.y * 0.75f, 1.00f), new Vector3(gui.GetCenter().x, gui.GetCenter().y + (screenSize.y / 2.00f - screenSize.y / 8.00f), gui.Container(dialogContainer).GetZLevel()), false);
		// Unlike the other titles, this one gets the wrapping width instead of NO_LINE_BREAK, so a
		// long title can span lines and the header grows with it.
		int dialogTitleLabel = gui.AddLabel("Title", state.GetDialog(64), Game.FontSizer(0.00015f), TextAlignment.Center, TextAnchor.MiddleCenter, dialogBoxContainer, MyGUI.GUIAlignment.Center, 0, MyGUI.GUIAlignment.Center, 0, game.GetDialogLBWidth());	// DOWNLOAD DESKTOP
		int dialogContentLabel = gui.AddLabel("Content", state.GetDialog(63), Game.FontSizer(0.0001f), TextAlignment.Left, TextAnchor.MiddleLeft, dialogBoxContainer, MyGUI.GUIAlignment.Center, 0, MyGUI.GUIAlignment.Center, 0, game.GetDialogLBWidth()); // There are Windows and Mac OS X desktop versions
		int dialogTitleImage = gui.AddImage("Box Header", dialogBoxContainer, new Vector3(gui.Container(dialogBoxContainer).GetSize().x, gui.Label(dialogTitleLabel).GetSize().y * 1.4f, 1.00f), MyGUI.GUIImageType.NinePatch, gui.GetUVPixel1(Game.GUI_UV_RADIO_BOX_HEADER), 4);
		gui.AddImage("Divider Line", dialogBoxContainer, new Vector3(gui.Container(dialogBoxContainer).GetSize().x, gui.pixel1Dimension.y * 2.00f, 1.00f), MyGUI.GUIImageType.Quad, gui.GetUVPixel1(Game.GUI_UV_GREY_LINE), 4);
		int dialogContentImage = gui.AddImage("Box Field Content", dialogBoxContainer, new Vector3(gui.Container(dialogBoxContainer).GetSize().x, gui.Label(dialogContentLabel).GetSize().y * 1.1f, 1.00f), MyGUI.GUIImageType.NinePatch, gui.GetUVPixel1(Game.GUI_UV_FIELD), 4);
		gui.AddImage("Divider Line", dialogBoxContainer, new Vector3(gui.Container(dialogBoxContainer).GetSize().x, gui.pixel1Dimension.y * 2.00f, 1.00f), MyGUI.GUIImageType.Quad, gui.GetUVPixel1(Game.GUI_UV_GREY_LINE), 4);
		gui.AddImage("Box Footer", dialogBoxContainer, new Vector3(gui.Container(dialogBoxContainer).GetSize().x, gui.Label(dialogTitleLabel).GetSize().y * 1.4f, 1.00f), MyGUI.GUIImageType.NinePatch, gui.GetUVPixel1(Game.GUI_UV_RADIO_BOX_FOOTER), 4);
		gui.Container(dialogBoxContainer).AddZLevel();
		
		// ICON HELP AND CONTENT TEXT
		float xMirror = gui.GetCenter().x - gui.Container(dialogBoxContainer).GetSize().x / 3.00f;	// x mirrored in dialog
		// Uses the credits button artwork as the icon, placed at the same x as the disclaimer
		// icon.
		gui.AddImage("Icon", dialogBoxContainer, new Vector3(screenSize.x / 4.00f, screenSize.x / 4.00f, 1.00f), MyGUI.GUIImageType.Quad, new Vector3(xMirror, gui.Image(dialogContentImage).transform.position.y, gui.Container(dialogBoxContainer).GetZLevel()), gui.GetUVPixel1(Game.GUI_UV_CREDITS_BUTTON), 1);
		xMirror = gui.GetCenter().x - gui.Container(dialogBoxContainer).GetSize().x / 6.00f;	// x mirrored in dialog
		gui.Label(dialogTitleLabel).transform.position = new Vector3(gui.GetCenter().x, gui.Image(dialogTitleImage).transform.position.y, gui.Label(dialogTitleLabel).transform.position.z);
		gui.Label(dialogContentLabel).transform.position = new Vector3(xMirror, gui.Image(dialogContentImage).transform.position.y, gui.Label(dialogContentLabel).transform.position.z);
	}
	

	/// <summary>
	/// RateIt only plays the press animation and hands off to Game. Its callback returns to Ready,
	/// so no dialog is involved.
	/// </summary>
	public void ToRateIt(GUIEvent e)
	{
		if ((mode == Mode.Ready) && (e.type == MyGUI.GUIEventType.TouchDown))
		{
			mode = Mode.OpenRateIt;
			e.guiObject.PlaySound();
			MyGUI.PlayButtonInOutAnimation(e, ToRateItAnimationEvent);
		}
	}
	
	private void ToRateItAnimationEvent(GUIAnimationEvent e)
	{
		// Ready is restored before calling game.RateIt, so the menu is usable again as soon as the
		// animation finishes.
		mode = Mode.Ready;
		game.RateIt();
	}
	
	
	public void ToHelp(GUIEvent e)
	{
		if ((mode == Mode.Ready) && (e.type == MyGUI.GUIEventType.TouchDown))
		{
			mode = Mode.OpenHelp;
			e.guiObject.PlaySound();
			MyGUI.PlayButtonInOutAnimation(e, ToHelpAnimationEvent);
		}
	}
	
	/// <summary>
	/// Also called directly by CloseDialog after the disclaimer, so it must not use e. It builds
	/// five rows, each with an icon, a left-aligned label and a background image.
	/// </summary>
	private void ToHelpAnimationEvent(GUIAnimationEvent e)
	{
		mode = Mode.Help;
		OpenDialogBase("Dialog Help");

		Vector3 screenSize = gui.GetSize();
		int dialogBoxContainer = gui.AddContainer("Dialog Box", dialogContainer, new Vector3(screenSize.x * 0.95f, screenSize.y * 0.75f, 1.00f), new Vector3(gui.GetCenter().x, gui.GetCenter().y + (screenSize.y / 2.00f - screenSize.y / 8.00f), gui.Container(dialogContainer).GetZLevel()), false);
		int dialogTitleLabel = gui.AddLabel("Title", state.GetDialog(7), Game.FontSizer(0.00015f), TextAlignment.Center, TextAnchor.MiddleCenter, dialogBoxContainer, MyGUI.GUIAlignment.Center, 0, MyGUI.GUIAlignment.Center, 0, MyGUI.NO_LINE_BREAK);	// HOW TO PLAY
		// All five content labels are created before any background image, because two of the
		// image heights read these label sizes.
		int dialogContentLabelRecording = gui.AddLabel("Content Recording", state.GetDialog(8), Game.FontSizer(0.0001f), TextAlignment.Left, TextAnchor.MiddleLeft, dialogBoxContainer, MyGUI.GUIAlignment.Center, 0, MyGUI.GUIAlignment.Center, 0, game.GetDialogLBWidth()); // tether phone to music...
		int dialogContentLabelListening = gui.AddLabel("Content Listening", state.GetDialog(9), Game.FontSizer(0.0001f), TextAlignment.Left, TextAnchor.MiddleLeft, dialogBoxContainer, MyGUI.GUIAlignment.Center, 0, MyGUI.GUIAlignment.Center, 0, game.GetDialogLBWidth()); // Touch the button to play...
		int dialogContentLabelPreferences = gui.AddLabel("Content Preferences", state.GetDialog(10), Game.FontSizer(0.0001f), TextAlignment.Left, TextAnchor.MiddleLeft, dialogBoxContainer, MyGUI.GUIAlignment.Center, 0, MyGUI.GUIAlignment.Center, 0, game.GetDialogLBWidth()); // Change controls...
		int dialogContentLabelRateIt = gui.AddLabel("Content RateIt", state.GetDialog(11), Game.FontSizer(0.0001f), TextAlignment.Left, TextAnchor.MiddleLeft, dialogBoxContainer, MyGUI.GUIAlignment.Center, 0, MyGUI.GUIAlignment.Center, 0, game.GetDialogLBWidth()); // RateIt! Tells Android Market...
		int dialogContentLabelCredits = gui.AddLabel("Content Credits", state.GetDialog(12), Game.FontSizer(0.0001f), TextAlignment.Left, TextAnchor.MiddleLeft, dialogBoxContainer, MyGUI.GUIAlignment.Center, 0, MyGUI.GUIAlignment.Center, 0, game.GetDialogLBWidth()); // Credits...
		int dialogTitleImage = gui.AddImage("Box Header", dialogBoxContainer, new Vector3(gui.Container(dialogBoxContainer).GetSize().x, gui.Label(dialogTitleLabel).GetSize().y * 1.4f, 1.00f), MyGUI.GUIImageType.NinePatch, gui.GetUVPixel1(Game.GUI_UV_RADIO_BOX_HEADER), 4);
		gui.AddImage("Divider Line", dialogBoxContainer, new Vector3(gui.Container(dialogBoxContainer).GetSize().x, gui.pixel1Dimension.y * 2.00f, 1.00f), MyGUI.GUIImageType.Quad, gui.GetUVPixel1(Game.GUI_UV_GREY_LINE), 4);
		// The recording and listening rows take their height from their labels, 1.1 times the
		// label height, to fit their large icons of width/4.
		int dialogContentImageRecording = gui.AddImage("Box Image Recording", dialogBoxContainer, new Vector3(gui.Container(dialogBoxContainer).GetSize().x, gui.Label(dialogContentLabelRecording).GetSize().y * 1.1f, 1.00f), MyGUI.GUIImageType.NinePatch, gui.GetUVPixel1(Game.GUI_UV_FIELD), 4);
		gui.AddImage("Divider Line", dialogBoxContainer, new Vector3(gui.Container(dialogBoxContainer).GetSize().x, gui.pixel1Dimension.y * 2.00f, 1.00f), MyGUI.GUIImageType.Quad, gui.GetUVPixel1(Game.GUI_UV_GREY_LINE), 4);
		int dialogContentImageListening = gui.AddImage("Box Image Listening", dialogBoxContainer, new Vector3(gui.Container(dialogBoxContainer).GetSize().x, gui.Label(dialogContentLabelListening).GetSize().y * 1.1f, 1.00f), MyGUI.GUIImageType.NinePatch, gui.GetUVPixel1(Game.GUI_UV_FIELD), 4);
		gui.AddImage("Divider Line", dialogBoxContainer, new Vector3(gui.Container(dialogBoxContainer).GetSize().x, gui.pixel1Dimension.y * 2.00f, 1.00f), MyGUI.GUIImageType.Quad, gui.GetUVPixel1(Game.GUI_UV_GREY_LINE), 4);
		// The preferences, rate-it and credits rows use a fixed height of width/8 times 1.1,
		// matching their smaller width/8 icons rather than their text. For a width of 800 each row
		// is 110 tall.
		int dialogContentImagePreferences = gui.AddImage("Box Image Preferences", dialogBoxContainer, new Vector3(gui.Container(dialogBoxContainer).GetSize().x, screenSize.x / 8.00f * 1.1f, 1.00f), MyGUI.GUIImageType.NinePatch, gui.GetUVPixel1(Game.GUI_UV_FIELD), 4);
		gui.AddImage("Divider Line", dialogBoxContainer, new Vector3(gui.Container(dialogBoxContainer).GetSize().x, gui.pixel1Dimension.y * 2.00f, 1.00f), MyGUI.GUIImageType.Quad, gui.GetUVPixel1(Game.GUI_UV_GREY_LINE), 4);
		int dialogContentImageRateIt = gui.AddImage("Box Image RateIt", dialogBoxContainer, new Vector3(gui.Container(dialogBoxContainer).GetSize().x, screenSize.x / 8.00f * 1.1f, 1.00f), MyGUI.GUIImageType.NinePatch, gui.GetUVPixel1(Game.GUI_UV_FIELD), 4);
		gui.AddImage("Divider Line", dialogBoxContainer, new Vector3(gui.Container(dialogBoxContainer).GetSize().x, gui.pixel1Dimension.y * 2.00f, 1.00f), MyGUI.GUIImageType.Quad, gui.GetUVPixel1(Game.GUI_UV_GREY_LINE), 4);
		int dialogContentImageCredits = gui.AddImage("Box Image Credits", dialogBoxContainer, new Vector3(gui.Container(dialogBoxContainer).GetSize().x, screenSize.x / 8.00f * 1.1f, 1.00f), MyGUI.GUIImageType.NinePatch, gui.GetUVPixel1(Game.GUI_UV_FIELD), 4);
		gui.AddImage("Divider Line", dialogBoxContainer, new Vector3(gui.Container(dialogBoxContainer).GetSize().x, gui.pixel1Dimension.y * 2.00f, 1.00f), MyGUI.GUIImageType.Quad, gui.GetUVPixel1(Game.GUI_UV_GREY_LINE), 4);
		gui.AddImage("Box Footer", dialogBoxContainer, new Vector3(gui.Container(dialogBoxContainer).GetSize().x, gui.Label(dialogTitleLabel).GetSize().y * 1.4f, 1.00f), MyGUI.GUIImageType.NinePatch, gui.GetUVPixel1(Game.GUI_UV_RADIO_BOX_FOOTER), 4);
		gui.Container(dialogBoxContainer).AddZLevel();

		// ICON HELP AND CONTENT TEXT
		float xMirror = gui.GetCenter().x - gui.Container(dialogBoxContainer).GetSize().x / 3.00f;	// x mirrored in dialog
		gui.AddImage("Icon Recording", dialogBoxContainer, new Vector3(screenSize.x / 4.00f, screenSize.x / 4.00f, 1.00f), MyGUI.GUIImageType.Quad, new Vector3(xMirror, gui.Image(dialogContentImageRecording).transform.position.y, gui.Container(dialogBoxContainer).GetZLevel()), gui.GetUVPixel1(Game.GUI_UV_SERVER_BUTTON), 2);
		gui.AddImage("Icon Listening", dialogBoxContainer, new Vector3(screenSize.x / 4.00f, screenSize.x / 4.00f, 1.00f), MyGUI.GUIImageType.Quad, new Vector3(xMirror, gui.Image(dialogContentImageListening).transform.position.y, gui.Container(dialogBoxContainer).GetZLevel()), gui.GetUVPixel1(Game.GUI_UV_CLIENT_BUTTON), 2);
		gui.AddImage("Icon Preferences", dialogBoxContainer, new Vector3(screenSize.x / 8.00f, screenSize.x / 8.00f, 1.00f), MyGUI.GUIImageType.Quad, new Vector3(xMirror, gui.Image(dialogContentImagePreferences).transform.position.y, gui.Container(dialogBoxContainer).GetZLevel()), gui.GetUVPixel1(Game.GUI_UV_PREFERENCES_BUTTON), 1);
		gui.AddImage("Icon RateIt", dialogBoxContainer, new Vector3(screenSize.x / 8.00f, screenSize.x / 8.00f, 1.00f), MyGUI.GUIImageType.Quad, new Vector3(xMirror, gui.Image(dialogContentImageRateIt).transform.position.y, gui.Container(dialogBoxContainer).GetZLevel()), gui.GetUVPixel1(Game.GUI_UV_RATEIT_BUTTON), 1);
		gui.AddImage("Icon Credits", dialogBoxContainer, new Vector3(screenSize.x / 8.00f, screenSize.x / 8.00f, 1.00f), MyGUI.GUIImageType.Quad, new Vector3(xMirror, gui.Image(dialogContentImageCredits).transform.position.y, gui.Container(dialogBoxContainer).GetZLevel()), gui.GetUVPixel1(Game.GUI_UV_CREDITS_BUTTON), 1);
		// All five content labels then start at one sixth of the box width left of center, each
		// vertically centered on its own row image.
		xMirror = gui.GetCenter().x - gui.Container(dialogBoxContainer).GetSize().x / 6.00f;	// x mirrored in dialog
		gui.Label(dialogTitleLabel).transform.position = new Vector3(gui.GetCenter().x, gui.Image(dialogTitleImage).transform.position.y, gui.Label(dialogTitleLabel).transform.position.z);
		gui.Label(dialogContentLabelRecording).transform.position = new Vector3(xMirror, gui.Image(dialogContentImageRecording).transform.position.y, gui.Label(dialogContentLabelRecording).transform.position.z);
		gui.Label(dialogContentLabelListening).transform.position = new Vector3(xMirror, gui.Image(dialogContentImageListening).transform.position.y, gui.Label(dialogContentLabelListening).transform.position.z);
		gui.Label(dialogContentLabelPreferences).transform.position = new Vector3(xMirror, gui.Image(dialogContentImagePreferences).transform.position.y, gui.Label(dialogContentLabelPreferences).transform.position.z);
		gui.Label(dialogContentLabelRateIt).transform.position = new Vector3(xMirror, gui.Image(dialogContentImageRateIt).transform.position.y, gui.Label(dialogContentLabelRateIt).transform.position.z);
		gui.Label(dialogContentLabelCredits).transform.position = new Vector3(xMirror, gui.Image(dialogContentImageCredits).transform.position.y, gui.Label(dialogContentLabelCredits).transform.position.z);
	}
	
	
	/// <summary>
	/// Called from Activate when game.showTrialDialog is set. Its upgrade button only responds
	/// while mode stays Trial, and a tap on the backdrop closes it and returns to Ready.
	/// </summary>
	public void ToTrial()
	{
		mode = Mode.Trial;
		OpenDialogBase("Dialog Trial");

		Vector3 screenSize = gui.GetSize();
		int dialogBoxContainer = gui.AddContainer("Dialog Box", dialogContainer, new Vector3(screenSize.x * 0.85f, screenSize.y * 0.75f, 1.00f), new Vector3(gui.GetCenter().x, gui.GetCenter().y + 0.3f, gui.Container(dialogContainer).GetZLevel()), false);
		int dialogTitleLabel = gui.AddLabel("Title", state.GetDialog(38), Game.FontSizer(0.00015f), TextAlignment.Center, TextAnchor.MiddleCenter, dialogBoxContainer, MyGUI.GUIAlignment.Center, 0, MyGUI.GUIAlignment.Center, 0, MyGUI.NO_LINE_BREAK);	// 30 MIN TRIAL
		int dialogContentLabel = gui.AddLabel("Content", state.GetDialog(40), Game.FontSizer(0.0001f), TextAlignment.Center, TextAnchor.MiddleCenter, dialogBoxContainer, MyGUI.GUIAlignment.Center, 0, MyGUI.GUIAlignment.Center, 0, game.GetDialogLBWidth()); // You may play 30 minutes...
		int dialogTitleImage = gui.AddImage("Box Header", dialogBoxContainer, new Vector3(gui.Container(dialogBoxContainer).GetSize().x, gui.Label(dialogTitleLabel).GetSize().y * 1.4f, 1.00f), MyGUI.GUIImageType.NinePatch, gui.GetUVPixel1(Game.GUI_UV_RADIO_BOX_HEADER), 4);
		gui.AddImage("Divider Line", dialogBoxContainer, new Vector3(gui.Container(dialogBoxContainer).GetSize().x, gui.pixel1Dimension.y * 2.00f, 1.00f), MyGUI.GUIImageType.Quad, gui.GetUVPixel1(Game.GUI_UV_GREY_LINE), 4);
		int dialogContentImage = gui.AddImage("Content Background", dialogBoxContainer, new Vector3(gui.Container(dialogBoxContainer).GetSize().x, gui.Label(dialogContentLabel).GetSize().y * 1.1f, 1.00f), MyGUI.GUIImageType.NinePatch, gui.GetUVPixel1(Game.GUI_UV_FIELD), 4);
		// An extra row sized 1.1 times width/4, so the width/4 upgrade button added below fits
		// inside it.
		int dialogButtonImage = gui.AddImage("Button Background", dialogBoxContainer, new Vector3(gui.Container(dialogBoxContainer).GetSize().x, screenSize.x / 4.00f * 1.1f, 1.00f), MyGUI.GUIImageType.NinePatch, gui.GetUVPixel1(Game.GUI_UV_FIELD), 4);
		gui.AddImage("Divider Line", dialogBoxContainer, new Vector3(gui.Container(dialogBoxContainer).GetSize().x, gui.pixel1Dimension.y * 2.00f, 1.00f), MyGUI.GUIImageType.Quad, gui.GetUVPixel1(Game.GUI_UV_GREY_LINE), 4);
		gui.AddImage("Box Footer", dialogBoxContainer, new Vector3(gui.Container(dialogBoxContainer).GetSize().x, gui.Label(dialogTitleLabel).GetSize().y * 1.4f, 1.00f), MyGUI.GUIImageType.NinePatch, gui.GetUVPixel1(Game.GUI_UV_RADIO_BOX_FOOTER), 4);
		// Unlike the other dialogs, the labels are moved before AddZLevel, but the button is added
		// afterwards so it is placed at the raised level.
		gui.Label(dialogTitleLabel).transform.position = new Vector3(gui.GetCenter().x, gui.Image(dialogTitleImage).transform.position.y, gui.Label(dialogTitleLabel).transform.position.z);
		gui.Label(dialogContentLabel).transform.position = new Vector3(gui.GetCenter().x, gui.Image(dialogContentImage).transform.position.y, gui.Label(dialogContentLabel).transform.position.z);
		gui.Container(dialogBoxContainer).AddZLevel();

		// Upgrade Button
		TouchDelegateInfo upgradeDelegate = new TouchDelegateInfo(ToUpgradeFromTrial);
		// A separate button from the main-menu one: it is not stored in upgradeButton, and
		// AnimateUpgradeButton never pulses it.
		gui.AddImageButton("Upgrade Button", 
			dialogBoxContainer, 
			upgradeDelegate, 
			new Vector3(screenSize.x / 4.00f, screenSize.x / 4.00f, 1.00f), 
			MyGUI.GUIImageType.Quad, 
			new Vector3(gui.GetCenter().x, gui.Image(dialogButtonImage).transform.position.y, gui.Container(dialogBoxContainer).GetZLevel()), 
			gui.GetUVPixel1(Game.GUI_UV_UPGRADE), 
			3, 
			Game.SOUND_GROUP_ALL);
	}
	
	
	/// <summary>
	/// Generic notice builder; Activate passes text from state.GetDialog for the version cases. Its
	/// mode, Warning, makes CloseDialog return to Ready.
	/// </summary>
	public void ToWarningDialog(string headline, string message)
	{
		mode = Mode.Warning;
		OpenDialogBase("Dialog Warning");

		Vector3 screenSize = gui.GetSize();
		int dialogBoxContainer = gui.AddContainer("Dialog Box", dialogContainer, new Vector3(screenSize.x * 0.95f, screenSize.y * 0.75f, 1.00f), new Vector3(gui.GetCenter().x, gui.GetCenter().y + (screenSize.y / 2.00f - screenSize.y / 8.00f), gui.Container(dialogContainer).GetZLevel()), false);
		int dialogTitleLabel = gui.AddLabel("Title", headline, Game.FontSizer(0.00015f), TextAlignment.Center, TextAnchor.MiddleCenter, dialogBoxContainer, MyGUI.GUIAlignment.Center, 0, MyGUI.GUIAlignment.Center, 0, MyGUI.NO_LINE_BREAK);
		int dialogContentLabel = gui.AddLabel("Content", message, Game.FontSizer(0.0001f), TextAlignment.Left, TextAnchor.MiddleLeft, dialogBoxContainer, MyGUI.GUIAlignment.Center, 0, MyGUI.GUIAlignment.Center, 0, game.GetDialogLBWidth());
		int dialogTitleImage = gui.AddImage("Box Header", dialogBoxContainer, new Vector3(gui.Container(dialogBoxContainer).GetSize().x, gui.Label(dialogTitleLabel).GetSize().y * 1.4f, 1.00f), MyGUI.GUIImageType.NinePatch, gui.GetUVPixel1(Game.GUI_UV_RADIO_BOX_HEADER), 4);
		gui.AddImage("Divider Line", dialogBoxContainer, new Vector3(gui.Container(dialogBoxContainer).GetSize().x, gui.pixel1Dimension.y * 2.00f, 1.00f), MyGUI.GUIImageType.Quad, gui.GetUVPixel1(Game.GUI_UV_GREY_LINE), 4);
		int dialogContentImage = gui.AddImage("Box Field Content", dialogBoxContainer, new Vector3(gui.Container(dialogBoxContainer).GetSize().x, gui.Label(dialogContentLabel).GetSize().y * 1.1f, 1.00f), MyGUI.GUIImageType.NinePatch, gui.GetUVPixel1(Game.GUI_UV_FIELD), 4);
		gui.AddImage("Divider Line", dialogBoxContainer, new Vector3(gui.Container(dialogBoxContainer).GetSize().x, gui.pixel1Dimension.y * 2.00f, 1.00f), MyGUI.GUIImageType.Quad, gui.GetUVPixel1(Game.GUI_UV_GREY_LINE), 4);
		gui.AddImage("Box Footer", dialogBoxContainer, new Vector3(gui.Container(dialogBoxContainer).GetSize().x, gui.Label(dialogTitleLabel).GetSize().y * 1.4f, 1.00f), MyGUI.GUIImageType.NinePatch, gui.GetUVPixel1(Game.GUI_UV_RADIO_BOX_FOOTER), 4);
		gui.Container(dialogBoxContainer).AddZLevel();
		
		// ICON HELP AND CONTENT TEXT
		float xMirror = gui.GetCenter().x - gui.Container(dialogBoxContainer).GetSize().x / 3.00f;	// x mirrored in dialog
		// Same column as the other dialog icons, but using the warning-sign artwork.
		gui.AddImage("Icon", dialogBoxContainer, new Vector3(screenSize.x / 4.00f, screenSize.x / 4.00f, 1.00f), MyGUI.GUIImageType.Quad, new Vector3(xMirror, gui.Image(dialogContentImage).transform.position.y, gui.Container(dialogBoxContainer).GetZLevel()), gui.GetUVPixel1(Game.GUI_UV_WARNING_SIGN), 3);
		xMirror = gui.GetCenter().x - gui.Container(dialogBoxContainer).GetSize().x / 6.00f;	// x mirrored in dialog
		gui.Label(dialogTitleLabel).transform.position = new Vector3(gui.GetCenter().x, gui.Image(dialogTitleImage).transform.position.y, gui.Label(dialogTitleLabel).transform.position.z);
		gui.Label(dialogContentLabel).transform.position = new Vector3(xMirror, gui.Image(dialogContentImage).transform.position.y, gui.Label(dialogContentLabel).transform.position.z);
	}
	
	
	public void ToClient(GUIEvent e)
	{
		if ((mode == Mode.Ready) && (e.type == MyGUI.GUIEventType.TouchDown))
		{
			mode = Mode.OpenClient;
			e.guiObject.PlaySound();
			MyGUI.PlayButtonInOutAnimation(e, ToClientAnimationEvent);
		}
	}
	
	/// <summary>
	/// Stops all pending invokes, including the upgrade pulse, before leaving the menu. Mode stays
	/// OpenClient here, and the menu only reads Ready again after Activate runs.
	/// </summary>
	private void ToClientAnimationEvent(GUIAnimationEvent e)
	{
		CancelInvoke();
		game.StartClient();
	}
	
	
	public void ToServer(GUIEvent e)
	{
		if ((mode == Mode.Ready) && (e.type == MyGUI.GUIEventType.TouchDown))
		{
			mode = Mode.OpenServer;
			e.guiObject.PlaySound();
			MyGUI.PlayButtonInOutAnimation(e, ToServerAnimationEvent);
		}
	}
	
	/// <summary>
	/// Same hand-off as the client path, but it calls StartServer; mode stays OpenServer until
	/// Activate.
	/// </summary>
	private void ToServerAnimationEvent(GUIAnimationEvent e)
	{
		CancelInvoke();
		game.StartServer();
	}

	
	public void ToPreferences(GUIEvent e)
	{
		if ((mode == Mode.Ready) && (e.type == MyGUI.GUIEventType.TouchDown))
		{
			mode = Mode.OpenPreferences;
			e.guiObject.PlaySound();
			MyGUI.PlayButtonInOutAnimation(e, ToPreferencesAnimationEvent);
		}
	}

	/// <summary>
	/// Cancels the pulse and switches Game to its preferences mode. Mode stays OpenPreferences
	/// until Activate resets it.
	/// </summary>
	private void ToPreferencesAnimationEvent(GUIAnimationEvent e)
	{
		CancelInvoke();
		game.SetGameMode(Game.Mode.Preferences);
	}
	
	
	public void ToQuit(GUIEvent e)
	{
		if ((mode == Mode.Ready) && (e.type == MyGUI.GUIEventType.TouchDown))
		{
			mode = Mode.OpenQuit;
			e.guiObject.PlaySound();
			MyGUI.PlayButtonInOutAnimation(e, ToQuitAnimationEvent);
		}
	}

	/// <summary>
	/// No cancel or mode reset is needed because the application is asked to quit.
	/// </summary>
	private void ToQuitAnimationEvent(GUIAnimationEvent e)
	{
		Application.Quit();
	}
	
	
	// upgrade button animation
	
	private void AnimateUpgradeButton()
	{
		// Called by name from InvokeRepeating. It fakes a TouchDown on the stored upgrade button
		// so the shared player below gets the game object and GUI object it reads. It passes an
		// empty callback because nothing should happen when the pulse ends.
		PlayUpgradeButtonInOutAnimation(
			new GUIEvent(
				MyGUI.GUIEventType.TouchDown, 
				Vector3.zero, 
				gui.ImageButton(upgradeButton).gameObject, 
				gui.ImageButton(upgradeButton), 
				0),	// need dummy touch because of the way upgrade animation runs
			UpgradeButtonDummyAnimationEvent);	// need dummy event
	}
	
	/// <summary>
	/// Registered as the Event1 handler the first time the pulse clip is built for the button.
	/// </summary>
	private void UpgradeButtonDummyAnimationEvent(GUIAnimationEvent e) { }	// need dummy event
	
	/// <summary>
	/// Static so it only uses what the event carries. On first use it attaches Animation and
	/// GUIAnimation components to the object and builds the pulse clip. Later calls reuse the
	/// stored clip by name, so the callback d is only registered on that first build.
	/// </summary>
	public static void PlayUpgradeButtonInOutAnimation(GUIEvent e, AnimationDelegate d)
	{
		Animation a = e.gameObject.animation;
		GUIAnimation guiA;
		// If an Animation component already exists, the GUIAnimation is assumed to be there too
		// and is fetched instead of added.
		if (a == null)	// either everything null or gui animation is null
		{
			guiA = e.gameObject.AddComponent<GUIAnimation>();
			a = e.gameObject.AddComponent<Animation>();
			// Turned off so the component does not start a clip on its own. BasedOnRenderers lets
			// Unity skip animating while the object's renderers are not visible.
			a.playAutomatically = false;
			a.cullingType = AnimationCullingType.BasedOnRenderers;
		}
		else
		{
			guiA = e.gameObject.GetComponent<GUIAnimation>();
		}
		
		// add clip if not exists
		if (a.GetClip("UpgradeButtonInOut") == null)
		{
			// x
			AnimationCurve xCurve = new AnimationCurve();
			// Scale rises from the default size to 115% at 0.7 s and returns at 1.4 s. With a
			// default x of 100 the keys are 100, 115, 100.
			xCurve.AddKey(0.0f, e.guiObject.DefaultSize.x);
			xCurve.AddKey(0.7f, e.guiObject.DefaultSize.x * 1.15f);
			xCurve.AddKey(1.4f, e.guiObject.DefaultSize.x);
			
			// y
			AnimationCurve yCurve = new AnimationCurve();
			yCurve.AddKey(0.0f, e.guiObject.DefaultSize.y);
			yCurve.AddKey(0.7f, e.guiObject.DefaultSize.y * 1.15f);
			yCurve.AddKey(1.4f, e.guiObject.DefaultSize.y);
			
			// set animation curves
			AnimationClip c = new AnimationClip();
			// The empty path targets the Transform of the object that owns the Animation component
			// itself.
			c.SetCurve(string.Empty, typeof(Transform), "localScale.x", xCurve);	// x
			c.SetCurve(string.Empty, typeof(Transform), "localScale.y", yCurve);	// y
			
			// add animation event
			AnimationEvent ae = new AnimationEvent();
			// Fires at the final key, so the callback runs exactly when the scale is back at its
			// default.
			ae.time = 1.4f;
			// Animation events call a method by name on the object's components, and GUIAnimation
			// provides the method named by EVENT1.
			ae.functionName = GUIAnimation.EVENT1;
			
			// add animation event to animation clip
			c.AddEvent(ae);
			
			// add clip to animation
			a.AddClip(c, "UpgradeButtonInOut");
			
			// add GUIAnimation event handleer
			guiA.AddEvent(MyGUI.GUIAnimationEventType.Event1, d);
		}
		
		// play
		e.gameObject.animation.Play("UpgradeButtonInOut");
	}
	
	
	/// <summary>
	/// Stops the repeating pulse if this component or its object is disabled, so no
	/// AnimateUpgradeButton call runs while the menu is inactive.
	/// </summary>
	private void OnDisable()
	{
		// make sure everything is turned off, just in case everything else fails
		CancelInvoke();
	}
}
