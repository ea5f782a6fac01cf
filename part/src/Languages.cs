/*
 * The dialog texts, a component on the Game prefab and on the intro object. GetDialog returns the
 * text for a dialog index as the screens ask for it: headlines, help paragraphs, preference
 * captions and options, warnings and the promo lines. English is the only text set shipped, so
 * every locale selects language 0, which Game and MyGUI use to pick fonts and line widths.
 */
using UnityEngine;

public class Languages : MonoBehaviour {

	/// <summary>
	/// Indexed by dialog number. Entries 15, 42 and 50 are asked for by no screen and stay empty;
	/// 36 and 37 are State.DialogMessage.RecordingTooShort and RecordingTooShortText.
	/// </summary>
	private static string[] DIALOGS = new string[]{
		/* 0 */ "Help",
		/* 1 */ "The lamps show how loud it is at the baby unit. Drag the knob to set how sensitive the microphone is.",
		/* 2 */ "The battery lamps show the charge of this device and of the baby unit: green is full, yellow half, red low.",
		/* 3 */ "The connection lamp is green while the devices are connected and yellow while they search for each other.",
		/* 4 */ "Drag the lower knob to set the loudness of the baby unit's sound on this device.",
		/* 5 */ "Baby Monitor Version 2",
		/* 6 */ "Thank you for using this baby monitor.",
		/* 7 */ "How to use",
		/* 8 */ "Baby unit: put this device near your baby. It listens and sends sound and pictures to the parent unit.",
		/* 9 */ "Parent unit: start it on a second device in the same network. It finds the baby unit and plays what it hears.",
		/* 10 */ "Preferences: choose microphone, camera, ports and timing.",
		/* 11 */ "Rate it: tell the store what you think of this app.",
		/* 12 */ "Credits: who made this app.",
		/* 13 */ "Important",
		/* 14 */ "This app does not replace your own care. Check now and then that both devices are connected and charged, and never rely on it alone.",
		/* 15 */ "",
		/* 16 */ "Preferences",
		/* 17 */ "Microphone",
		/* 18 */ "Camera",
		/* 19 */ "Monitor port",
		/* 20 */ "Broadcast port",
		/* 21 */ "Transmit time",
		/* 22 */ "Images per second",
		/* 23 */ "1 per second",
		/* 24 */ "2 per second",
		/* 25 */ "4 per second",
		/* 26 */ "5 seconds",
		/* 27 */ "15 seconds",
		/* 28 */ "30 seconds",
		/* 29 */ "60 seconds",
		/* 30 */ "The broadcast port must differ from the monitor port. Please choose another number.",
		/* 31 */ "The monitor port must differ from the broadcast port. Please choose another number.",
		/* 32 */ "Warning",
		/* 33 */ "Waiting",
		/* 34 */ "Searching for the baby unit. Start it on another device in the same network.",
		/* 35 */ "The battery of the baby unit is low. Please connect it to a charger.",
		/* 36 */ "Recording too short",
		/* 37 */ "Hold the button for at least one second while you talk to your baby.",
		/* 38 */ "10 minute trial",
		/* 39 */ "The trial version monitors for 10 minutes. Upgrade for monitoring without a time limit.",
		/* 40 */ "The 10 minute trial has ended. Upgrade for monitoring without a time limit.",
		/* 41 */ "The trial of the baby unit has ended. Upgrade the baby unit for monitoring without a time limit.",
		/* 42 */ "",
		/* 43 */ "Alert sound",
		/* 44 */ "On",
		/* 45 */ "Off",
		/* 46 */ "The two devices run different versions of this app. Please install the newest version on both.",
		/* 47 */ "Cannot connect: the two devices run different versions of this app. Please install the newest version on both.",
		/* 48 */ "This app was updated. Both devices need the same version, so please update the other device too.",
		/* 49 */ "This device is not connected to a local network. Both devices must be in the same Wi-Fi network.",
		/* 50 */ "",
		/* 51 */ "%",
		/* 52 */ "Mirror camera",
		/* 53 */ "Screen saver",
		/* 54 */ "Never",
		/* 55 */ "No video",
		/* 56 */ "Video is off",
		/* 57 */ "No camera on the baby unit",
		/* 58 */ "No video from the baby unit",
		/* 59 */ "Instant sound",
		/* 60 */ "Parents: hold the picture",
		/* 61 */ "to open its page in the store.",
		/* 62 */ " for 2 seconds",
		/* 63 */ "There are desktop versions for Windows and Mac OS X, so a computer can be the baby unit or the parent unit.",
		/* 64 */ "Desktop versions",
		/* 65 */ "New version",
		/* 66 */ "The microphone and the camera the baby unit uses.",
		/* 67 */ "The ports for the connection and for finding each other. Set the same numbers on both devices.",
		/* 68 */ "How long sound is sent after the baby unit heard something. Instant sound sends all the time.",
		/* 69 */ "How many pictures the baby unit sends each second, or no video.",
		/* 70 */ "A short sound on the parent unit when sound from the baby unit starts and stops.",
		/* 71 */ "How long without a touch until the screen dims.",
		/* 72 */ "Shows the camera picture mirrored."
	};

	private int language;

	/// <summary>
	/// Called with the phone's locale before any text is read.
	/// </summary>
	public void Initialize(int locale){
		language = 0;
	}

	public int GetLanguage(){
		return language;
	}

	public string GetDialog(int id){
		return DIALOGS[id];
	}
}
