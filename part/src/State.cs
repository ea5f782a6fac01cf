/*
 * Holds app-wide settings in PlayerPrefs and survives scene loads, so every scene shares this one
 * instance. Awake loads each stored value once, falling back to a default, and adds one to the
 * launch counter. It also wires up the sibling AudioSource, JNIBridge and Languages components,
 * and Start may then ask for a store rating. Each setter writes its field and its PlayerPrefs key
 * together, so memory and storage stay in step. PlaySound and SwitchToProductAcquiredBySend read
 * game, so Initialize must supply a Game first.
 */
using UnityEngine;

public class State : MonoBehaviour
{
	/// <summary>
	/// Indices into game.audioClips for the sounds AudioManager plays: 1 when playback starts, 2
	/// when it stops, and 7 for a knob step, the same click the buttons pass as Game.SOUND_GROUP_ALL.
	/// </summary>
	public enum SoundIndex
	{
		startrecord = 1,
		stoprecord = 2,
		click = 7
	}

	/// <summary>
	/// Dialog indices for the talk-to-baby warning; no other text uses them.
	/// </summary>
	public enum DialogMessage
	{
		RecordingTooShort = 36,
		RecordingTooShortText = 37
	}

	/// <summary>
	/// The fifth transmit-time option, which sends sound all the time.
	/// </summary>
	public enum TransmitTime
	{
		InstantSound = 4
	}

	public bool isSoundOn = true;
	public bool isMusicOn = true;
	public int startupCounter = 0;
	public bool hasStartupCounterBeenDisplayed = false;
	public Game game = null;
	public JNIBridge jniBridge = null;

	private Languages languages = null;
	private int preferenceCameraDevice = 0;
	private int preferenceMicrophoneDevice = 0;
	private int preferenceBroadcastPort = 0;
	private int preferenceServerPort = 0;
	private int preferenceTransmitTime = 0;
	private int preferenceScreenSaverTime = 0;
	private int preferenceSensitivityKnobPos = 0;
	private int preferenceVolumeKnobPos = 0;
	private int preferenceImagesPerSecond = 0;
	private int preferenceVideoPreviewRotation = 0;
	private int preferenceStartStopSound = 0;
	private int preferenceCameraMirrored = 0;
	private int preferenceVersion = 0;
	private AudioSource sounds = null;
	public AudioSource music = null;
	private bool isInitialized = false;

	private void Awake()
	{
		// The block below runs only while isInitialized is false, and the flag is set right after
		// it, so loading and launch counting happen at most once per instance.
		DontDestroyOnLoad(this);
		if (!isInitialized)
		{
			// The flag is stored as 1 or 0. A missing key reads as 1, so sound starts on for a
			// fresh install.
			isSoundOn = PlayerPrefs.GetInt("isSoundOn", 1) == 1;
			isMusicOn = PlayerPrefs.GetInt("isMusicOn", 1) == 1;

			// The counter is written back at once, so the first launch stores 1 and the fourth
			// stores 4.
			startupCounter = PlayerPrefs.GetInt("startupCounter", 0);
			startupCounter ++;
			PlayerPrefs.SetInt("startupCounter", startupCounter);

			// -1 marks no stored camera. It becomes 0 only when at least one webcam exists, so
			// with no camera -1 stays and callers of GetPreferenceCameraDevice can receive it.
			preferenceCameraDevice = PlayerPrefs.GetInt("preferenceCameraDevice", -1);
			if (preferenceCameraDevice == -1 && WebCamTexture.devices.Length > 0)
			{
				//Set to first physical device
				preferenceCameraDevice = 0;
			}
			preferenceMicrophoneDevice = PlayerPrefs.GetInt("preferenceMicrophoneDevice", 0);
			preferenceBroadcastPort = PlayerPrefs.GetInt("preferenceBroadcastPort", 22043);
			preferenceServerPort = PlayerPrefs.GetInt("preferenceServerPort", 25742);
			preferenceTransmitTime = PlayerPrefs.GetInt("preferenceTransmitTime", 0);
			preferenceScreenSaverTime = PlayerPrefs.GetInt("preferenceScreenSaverTime", 2);
			preferenceSensitivityKnobPos = PlayerPrefs.GetInt("preferenceSensitivityKnobPos", 1);
			preferenceVolumeKnobPos = PlayerPrefs.GetInt("preferenceVolumeKnobPos", 15);
			preferenceImagesPerSecond = PlayerPrefs.GetInt("preferenceImagesPerSecond", 0);
			preferenceVideoPreviewRotation = PlayerPrefs.GetInt("preferenceVideoPreviewRotation", -1);
			preferenceStartStopSound = PlayerPrefs.GetInt("preferenceStartStopSound", 0);
			preferenceCameraMirrored = PlayerPrefs.GetInt("preferenceCameraMirrored", 1);
			preferenceVersion = PlayerPrefs.GetInt("preferenceVersion", 0);

			// The object needs at least two AudioSource components, in this order: index 0 plays
			// one-shot effects and index 1 plays music. With fewer, this throws.
			AudioSource[] audioSources = GetComponents<AudioSource>();
			sounds = audioSources[0];
			music = audioSources[1];
			jniBridge = GetComponent<JNIBridge>();
			// The bridge is initialized before its locale is read to set up Languages.
			jniBridge.Initialize();
			languages = GetComponent<Languages>();
			languages.Initialize(jniBridge.GetMyLocale());
			Application.runInBackground = true;
			Application.targetFrameRate = 60;
		}
		isInitialized = true;
	}

	private void Start()
	{
		// The rating prompt appears only on the 4th and 10th launch, counted in Awake, and only if
		// it has not already been shown on this instance. For example, a count of 4 shows the
		// dialog and a count of 5 does nothing.
		if (!hasStartupCounterBeenDisplayed)
		{
			if (startupCounter == 4 || startupCounter == 10)
			{
				ShowMarketDialog();
			}
		}
	}

	/// <summary>
	/// The Game given here is what PlaySound and SwitchToProductAcquiredBySend use.
	/// </summary>
	public void Initialize(Game g)
	{
		game = g;
	}

	/// <summary>
	/// The text comes from Languages, which was set up in Awake with the bridge's locale.
	/// </summary>
	public string GetDialog(int id)
	{
		return languages.GetDialog(id);
	}

	public int GetLanguage()
	{
		return languages.GetLanguage();
	}

	public int GetPreferenceCameraDevice()
	{
		return preferenceCameraDevice;
	}

	public int GetPreferenceMicrophoneDevice()
	{
		return preferenceMicrophoneDevice;
	}

	public int GetPreferenceServerPort()
	{
		return preferenceServerPort;
	}

	public int GetPreferenceBroadcastPort()
	{
		return preferenceBroadcastPort;
	}

	public int GetPreferenceTransmitTime()
	{
		return preferenceTransmitTime;
	}

	public int GetPreferenceScreenSaverTime()
	{
		return preferenceScreenSaverTime;
	}

	public int GetPreferenceSensitivityKnobPos()
	{
		return preferenceSensitivityKnobPos;
	}

	public int GetPreferenceVolumeKnobPos()
	{
		return preferenceVolumeKnobPos;
	}

	public int GetPreferenceImagesPerSecond()
	{
		return preferenceImagesPerSecond;
	}

	public int GetPreferenceVideoPreviewRotation()
	{
		return preferenceVideoPreviewRotation;
	}

	public int GetPreferenceStartStopSound()
	{
		return preferenceStartStopSound;
	}

	public int GetPreferenceCameraMirrored()
	{
		return preferenceCameraMirrored;
	}

	public int GetPreferenceVersion()
	{
		return preferenceVersion;
	}

	/// <summary>
	/// This setter and the ones below store the value exactly as given, with no range check, and
	/// update the field and PlayerPrefs in the same call.
	/// </summary>
	public void SetPreferenceCameraDevice(int d)
	{
		preferenceCameraDevice = d;
		PlayerPrefs.SetInt("preferenceCameraDevice", preferenceCameraDevice);
	}

	public void SetPreferenceMicrophoneDevice(int d)
	{
		preferenceMicrophoneDevice = d;
		PlayerPrefs.SetInt("preferenceMicrophoneDevice", preferenceMicrophoneDevice);
	}

	public void SetPreferenceServerPort(int d)
	{
		preferenceServerPort = d;
		PlayerPrefs.SetInt("preferenceServerPort", preferenceServerPort);
	}

	public void SetPreferenceBroadcastPort(int d)
	{
		preferenceBroadcastPort = d;
		PlayerPrefs.SetInt("preferenceBroadcastPort", preferenceBroadcastPort);
	}

	public void SetPreferenceTransmitTime(int d)
	{
		preferenceTransmitTime = d;
		PlayerPrefs.SetInt("preferenceTransmitTime", preferenceTransmitTime);
	}

	public void SetPreferenceScreenSaverTime(int d)
	{
		preferenceScreenSaverTime = d;
		PlayerPrefs.SetInt("preferenceScreenSaverTime", preferenceScreenSaverTime);
	}

	public void SetPreferenceSensitivityKnobPos(int d)
	{
		preferenceSensitivityKnobPos = d;
		PlayerPrefs.SetInt("preferenceSensitivityKnobPos", preferenceSensitivityKnobPos);
	}

	public void SetPreferenceVolumeKnobPos(int d)
	{
		preferenceVolumeKnobPos = d;
		PlayerPrefs.SetInt("preferenceVolumeKnobPos", preferenceVolumeKnobPos);
	}

	public void SetPreferenceImagesPerSecond(int d)
	{
		preferenceImagesPerSecond = d;
		PlayerPrefs.SetInt("preferenceImagesPerSecond", preferenceImagesPerSecond);
	}

	public void SetPreferenceVideoPreviewRotation(int d)
	{
		preferenceVideoPreviewRotation = d;
		PlayerPrefs.SetInt("preferenceVideoPreviewRotation", preferenceVideoPreviewRotation);
	}

	public void SetPreferenceStartStopSound(int d)
	{
		preferenceStartStopSound = d;
		PlayerPrefs.SetInt("preferenceStartStopSound", preferenceStartStopSound);
	}

	public void SetPreferenceCameraMirrored(int d)
	{
		preferenceCameraMirrored = d;
		PlayerPrefs.SetInt("preferenceCameraMirrored", preferenceCameraMirrored);
	}

	public void SetPreferenceVersion(int d)
	{
		preferenceVersion = d;
		PlayerPrefs.SetInt("preferenceVersion", preferenceVersion);
	}

	/// <summary>
	/// Turning sound off also turns music off and stops it. Turning sound back on leaves music off
	/// until SwitchMusic is called.
	/// </summary>
	public void SwitchSound()
	{
		if (isSoundOn)
		{
			isSoundOn = false;
			PlayerPrefs.SetInt("isSoundOn", 0);
			// Turning sound off also turns music off
			isMusicOn = false;
			PlayerPrefs.SetInt("isMusicOn", 0);
			music.Stop();
		}
		else
		{
			isSoundOn = true;
			PlayerPrefs.SetInt("isSoundOn", 1);
		}
	}

	/// <summary>
	/// id is an index into game.audioClips, and a value outside its range throws. When sound is
	/// off, the call does nothing.
	/// </summary>
	public void PlaySound(int id)
	{
		if (isSoundOn)
		{
			sounds.PlayOneShot(game.audioClips[id]);
		}
	}

	/// <summary>
	/// This toggle does not look at isSoundOn, so music can be turned on while sound is off.
	/// </summary>
	public void SwitchMusic()
	{
		if (isMusicOn)
		{
			isMusicOn = false;
			PlayerPrefs.SetInt("isMusicOn", 0);
			music.Stop();
		}
		else
		{
			isMusicOn = true;
			PlayerPrefs.SetInt("isMusicOn", 1);
			music.Play();
		}
	}

	/// <summary>
	/// The dialog opens only on Android or iOS. On any other platform nothing happens and
	/// hasStartupCounterBeenDisplayed stays false.
	/// </summary>
	public void ShowMarketDialog()
	{
		if (Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer)
		{
			hasStartupCounterBeenDisplayed = true;
			jniBridge.ShowMarketDialog();
		}
	}

	public void HideAd()
	{
		if (Application.platform != RuntimePlatform.Android)
		{
			if (Application.platform == RuntimePlatform.IPhonePlayer)
			{
			}
		}
	}

	public void ShowAd()
	{
		if (Application.platform != RuntimePlatform.Android)
		{
			if (Application.platform == RuntimePlatform.IPhonePlayer)
			{
			}
		}
	}

	/// <summary>
	/// Either of the two ids for product 0 unlocks product 0 in the Game. Any other item is
	/// ignored.
	/// </summary>
	public void SwitchToProductAcquiredBySend(string item)
	{
		if (item == "product0" || item == "com.syravia.babyphone.product0")
		{
			game.SwitchToProductAcquired(0);
		}
	}
}
