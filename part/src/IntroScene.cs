/*
 * Runs the first scene: it sets up languages, input and a GUI, then shows either the title or a
 * promotion for another app over a black background. A saved startup counter decides which one: on
 * Android or iPhone, a non-zero multiple of 4 shows a promo, and everything else shows the title.
 * With the title showing, Update loads scene 1 after 2 seconds. With a promo showing, the cancel
 * button hides it and shows the title. A press on the center image starts a timer, and once
 * PARENTAL_GATE_DURATION passes Update opens the store link for that promo, unless GameInput
 * reports a touch up for the same finger first. The promo index cycles through promoTextures and
 * is saved to PlayerPrefs.
 */
using UnityEngine;
using mygui;

/// <summary>
/// The first scene to be loaded. Serves to give initial app credits. 
/// </summary>

public class IntroScene : MonoBehaviour {

	public Material[] textureAtlas;
	/// <summary>
	/// Indexed by promoID together with the two URL arrays, which have three entries each, so there
	/// should be no more than three textures.
	/// </summary>
	public Texture2D[] promoTextures;
	
	private bool isTitleShown;
	private float startTime;
	/// <summary>
	/// Index of the next promo to show, read from and saved to PlayerPrefs.
	/// </summary>
	private int lastPromoShown;
	private int startupCounter;
	private int promoID;
	private bool isParentalGatePressed;

	private Languages languages;
	/// <summary>
	/// The platform store links. Entry n belongs to promoTextures[n].
	/// </summary>
	private static string[] PROMO_URLS_IOS = new string[]{
		"itms://itunes.apple.com/WebObjects/MZStore.woa/wa/viewSoftware?id=733788367",
		"itms://itunes.apple.com/WebObjects/MZStore.woa/wa/viewSoftware?id=444505499",
		"itms://itunes.apple.com/WebObjects/MZStore.woa/wa/viewSoftware?id=521129930"
	};
	private static string[] PROMO_URLS_ANDROID = new string[]{
		"market://details?id=com.syravia.babyrattle",
		"market://details?id=com.syravia.musicbox",
		"market://details?id=com.syravia.krakel"
	};
	public MyGUI gui;
	public GameObject guiPrefab;
	private GameInput gameInput;
	
	private int container;
	private int centerButton;
	private int cancelButton;
	private int promoLabel;
	
	/// <summary>
	/// Finger ID recorded by ToPromo, which Update watches for a touch up.
	/// </summary>
	private int finger;
	
	/// <summary>
	/// Assigned only on Android, and used only on Android-guarded paths.
	/// </summary>
	private AndroidJavaClass jc;
	private AndroidJavaObject jo;

	/// <summary>
	/// Should initialize the game. Keep things minimal here, since this is called even when DontLoadScenes is checked. 
	/// </summary>
	void Awake() {
		if(Application.platform == RuntimePlatform.Android){
			jc = new AndroidJavaClass("com.syravia.babyphone.Babyphone");
			jo = jc.GetStatic<AndroidJavaObject>("instance");
		}
		
		languages = GetComponent<Languages>();
		// Off Android, GetMyLocale returns 0.
		languages.Initialize(GetMyLocale());
		
		gameInput = GetComponent<GameInput>();
		gameInput.Initialize(DispatchGameInput);

		isParentalGatePressed = false;
		// Both counters default to 0 on first launch.
		startupCounter = PlayerPrefs.GetInt("startupCounter", 0);
		lastPromoShown = PlayerPrefs.GetInt("lastPromoShown", 0);
	}		
	
	/// <summary>
	/// Called by Java to determine the language for the german edition version. 
	/// </summary>
	public int GetMyLocale(){
		int l = 0;
		if(Application.platform == RuntimePlatform.Android){
			l = jo.Call<int>("getMyLocale");
		}
		
		return l; 
	}
	
	/// <summary>
	/// Show logo. 
	/// </summary>
	void Start () {
		gui = ((GameObject)Instantiate(guiPrefab)).GetComponent<MyGUI>();
		gui.Initialize(languages.GetLanguage(), Game.LAYER_GUI, PlaySound, gameInput, textureAtlas, Game.CHARACTER_FONT_SIZE);
		gui.CenterOnScreen(gui.transform);
		gui.ResizeToScreenSize(gui.transform);
		// White text here, while Game uses black.
		gui.activeFontMaterial.color = Color.white;
		
		Vector3 s = gui.GetSize();
		container = gui.AddContainer("Intro Container");
		
		gui.AddImage("Background Image",
					container,
					s,
					MyGUI.GUIImageType.Quad,
					MyGUI.GUIAlignment.Center, 0,
					MyGUI.GUIAlignment.Center, 0,
					gui.GetUVPixel1(Game.GUI_UV_BLACK),
					3
		);

		// Adds 2 to the container's z level, relative to the images added later.
		gui.Container(container).AddZLevel(2f);
	
		// Examples: a counter of 4 or 8 shows a promo on a phone, while 0 or 5 shows the title.
		// Any other platform always shows the title.
		if(startupCounter != 0 && startupCounter % 4 == 0 
			 && (Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer)){
			
			// Shows the saved index. ShowPromo then advances the saved value for the next time.
			ShowPromo(lastPromoShown);
		}else{
			ShowTitle();
		}
	}
	
	/// <summary>
	/// Waits 2 seconds and loads next scene in the queue. 
	/// </summary>
	void Update () {
		if(isTitleShown){
			if(Time.time > startTime + 2f){
				// Title branch: runs once 2 seconds have passed since ShowTitle set startTime.
				Application.LoadLevel(1);
			}
			
		}else if(isParentalGatePressed){
			// Measured from the press that ToPromo handled, not from when the promo appeared.
			if(Time.time > startTime + Game.PARENTAL_GATE_DURATION){
				if(Application.platform == RuntimePlatform.IPhonePlayer){
					Application.OpenURL(PROMO_URLS_IOS[promoID]);
					
				}else if(Application.platform == RuntimePlatform.Android){
					Application.OpenURL(PROMO_URLS_ANDROID[promoID]);
				}
				
				// Cleared so the link opens only once for each completed gate.
				isParentalGatePressed = false;
				
			}else if(gameInput.isTouchUp[finger]){
				isParentalGatePressed = false;
			}
		}
	}
	
	/// <summary>
	/// Shows a promotion for an own application. Load the texture from the resources, add image and remember 
	/// properties for the parental gate, e.g. the time when it was shown. 
	/// </summary>
	private void ShowPromo(int id){
		promoID = id;
		
		// Wraps around the texture count. With 3 textures and a stored 2, promo 2 is shown and 0
		// is saved.
		lastPromoShown++;
		if(lastPromoShown == promoTextures.Length) lastPromoShown = 0;
		PlayerPrefs.SetInt("lastPromoShown", lastPromoShown);
	
		// ToTitle reacts to TouchDown and swaps the promo for the title.
		TouchDelegateInfo cancelDelegate = new TouchDelegateInfo(ToTitle);
		cancelButton = gui.AddImageButton("Cancel Button",
					container,
					cancelDelegate,
					new Vector3(gui.refSize * 0.2f, gui.refSize * 0.2f, 1f),
					MyGUI.GUIImageType.Quad,
					MyGUI.GUIAlignment.Right, 0.025f,
					MyGUI.GUIAlignment.Top, 0.025f,
					gui.GetUVPixel1(Game.GUI_EXIT),
					2,
					Game.SOUND_GROUP_ALL
		);
		
		// The full-texture button whose press starts the parental gate.
		TouchDelegateInfo info = new TouchDelegateInfo(ToPromo);
		centerButton = gui.AddImageButton("Center Button",
				container,
				info,
				new Vector3(gui.GetSize().x * 0.75f, gui.GetSize().x * 0.75f, gui.GetSize().z),
				MyGUI.GUIImageType.Quad,
				MyGUI.GUIAlignment.Center, 0,
				MyGUI.GUIAlignment.Center, 0,
				Game.GUI_FULL,
				0,
				Game.SOUND_GROUP_ALL
		);
		// Replaces the button's material texture with the chosen promo image, which is why
		// GUI_FULL is used for its region.
		gui.ImageButton(centerButton).renderer.material.mainTexture = promoTextures[promoID];
		
		// Dialog texts 60 and 62, a blank line, then 61, with no line breaking.
		promoLabel = gui.AddLabel("Label",
					languages.GetDialog(60) + languages.GetDialog(62) + "\n\n" + languages.GetDialog(61),
					Game.FontSizer(0.0001f),
					TextAlignment.Center,
					TextAnchor.MiddleCenter,
					container,
					MyGUI.GUIAlignment.Center,	0,
					MyGUI.GUIAlignment.Bottom, 0.2f,
					MyGUI.NO_LINE_BREAK
		);
	}
	
	/// <summary>
	/// Show Babyphone title. Called when parental gate is locked or no promo is shown for lifting off the title in particular. When 
	/// title is shown, this counts into the next scene in the queue, that is the menu scene. 
	/// </summary>
	private void ShowTitle(){
		
gui.AddImage("Title Image",
					container,
					new Vector3(gui.refSize * 0.75f, gui.refSize * 0.75f, 1f),
					MyGUI.GUIImageType.Quad,
					MyGUI.GUIAlignment.Center, 0,
					MyGUI.GUIAlignment.Center, 0.2f,
					gui.GetUVPixel1(Game.GUI_FULL),
					0);

gui.AddImage("Loading Image",
					container,
					new Vector3(gui.refSize * 0.3f, gui.refSize * 0.3f, 1f),
					MyGUI.GUIImageType.Quad,
					MyGUI.GUIAlignment.Center, 0,
					MyGUI.GUIAlignment.Center, -0.3f,
					gui.GetUVPixel1(Game.GUI_FULL),
					1);

		// Starts the 2-second wait that Update checks before loading scene 1.
		startTime = Time.time;
		isTitleShown = true;
	}
	
	/// <summary>
	/// Closes overlay elements and makes the title shown again. Hides print preview. 
	/// </summary>
	private void ToTitle( GUIEvent e ){
		//The event type is neccessary to identyfy the TouchDown event from anywhere on screen, otherwise the event is send only 
		// if someone presses the button in the middle of the screen. 
		if(e.type == MyGUI.GUIEventType.TouchDown){
			// Hides all three promo elements before the title images are added on top.
			gui.ImageButton(centerButton).Hide();
			
			gui.ImageButton(cancelButton).Hide();
			
			gui.Label(promoLabel).Hide();
			
			ShowTitle();
		}
	}
	
	/// <summary>
	/// Shows a promotion and prepares for parental gate. 
	/// </summary>
	private void ToPromo( GUIEvent e ){
		// Only TouchDown starts the gate. It records the finger and resets startTime for the
		// duration check in Update.
		if(e.type == MyGUI.GUIEventType.TouchDown){
			finger = e.fingerID;
			isParentalGatePressed = true;
			startTime = Time.time;
		}
	}
	
	/// <summary>
	/// Called when an input event is played. 
	/// </summary>
	public void DispatchGameInput(){}
	
	/// <summary>
	/// Plays sounds when triggered by user input or other provoking events. Sound depend on state, input used and other things. 
	/// </summary>
	public void PlaySound(int id){
	}
}
