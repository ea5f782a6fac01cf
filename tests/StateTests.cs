/*
 * State tests. They cover the sound and music switches, every preference setter surviving a
 * restart through a prefs file shared by two App instances, and how missing cameras or microphones
 * change the stored device and the preference rows.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;

public class StateTests
{
	[Fact]
	public void SoundOffSilencesAndTakesMusicAlong()
	{
		App app = App.Menu(null, App.Seasoned());
		State state = app.Game.state;
		// A sound is printed while sound is on. Switching sound off turns music off too and
		// silences later sounds, and both flags are stored as 1 once switched back on.
		state.PlaySound(3);
		Assert.Contains("sound: sound3", app.Printed);

		state.SwitchSound();
		Assert.False(state.isSoundOn);
		Assert.False(state.isMusicOn);
		state.PlaySound(4);
		Assert.DoesNotContain("sound: sound4", app.Printed);

		state.SwitchMusic();
		Assert.True(state.isMusicOn);
		state.SwitchSound();
		Assert.Equal(1, PlayerPrefs.GetInt("isSoundOn"));
		Assert.Equal(1, PlayerPrefs.GetInt("isMusicOn"));
	}

	[Fact]
	public void EveryPreferenceSurvivesARestart()
	{
		// Both App instances use the same temporary prefs file, so the second one reads back what
		// the first stored. The two microphones make index 1 a valid choice.
		string file = Path.GetTempFileName();
		try
		{
			Dictionary<string, string> settings = new Dictionary<string, string> { { "prefs", file }, { "microphones", "Microphone,Headset" } };
			State state = App.Menu(settings).Game.state;
			state.SetPreferenceCameraDevice(0);
			state.SetPreferenceMicrophoneDevice(1);
			state.SetPreferenceServerPort(26001);
			state.SetPreferenceBroadcastPort(23001);
			state.SetPreferenceTransmitTime(3);
			state.SetPreferenceScreenSaverTime(4);
			state.SetPreferenceSensitivityKnobPos(9);
			state.SetPreferenceVolumeKnobPos(8);
			state.SetPreferenceImagesPerSecond(2);
			state.SetPreferenceVideoPreviewRotation(3);
			state.SetPreferenceStartStopSound(1);
			state.SetPreferenceCameraMirrored(0);
			// Sound is switched off here so that the restart can show that this flag persists too.
			state.SwitchSound();

			state = App.Menu(settings).Game.state;
			Assert.Equal(0, state.GetPreferenceCameraDevice());
			Assert.Equal(1, state.GetPreferenceMicrophoneDevice());
			Assert.Equal(26001, state.GetPreferenceServerPort());
			Assert.Equal(23001, state.GetPreferenceBroadcastPort());
			Assert.Equal(3, state.GetPreferenceTransmitTime());
			Assert.Equal(4, state.GetPreferenceScreenSaverTime());
			Assert.Equal(9, state.GetPreferenceSensitivityKnobPos());
			Assert.Equal(8, state.GetPreferenceVolumeKnobPos());
			Assert.Equal(2, state.GetPreferenceImagesPerSecond());
			Assert.Equal(3, state.GetPreferenceVideoPreviewRotation());
			Assert.Equal(1, state.GetPreferenceStartStopSound());
			Assert.Equal(0, state.GetPreferenceCameraMirrored());
			Assert.Equal(Game.VERSION, state.GetPreferenceVersion());
			Assert.False(state.isSoundOn);
			// The counter reaches 2 because each of the two starts counts once.
			Assert.Equal(2, state.startupCounter);
		}
		finally
		{
			File.Delete(file);
		}
	}

	[Fact]
	public void WithoutACameraOrAMicrophoneTheirRowsAreMissing()
	{
		// An empty camera list stores device -1 and hides the camera row. An empty microphone list
		// hides the microphone row, yet client mode still starts without an error.
		App app = App.Menu(new Dictionary<string, string> { { "cameras", "" } }, App.Seasoned());
		Assert.Equal(-1, app.Game.state.GetPreferenceCameraDevice());
		app.Tap("Preferences Button");
		Assert.False(app.Shows("Label Camera"));
		Assert.True(app.Shows("Label Microphone"));

		app = App.Menu(new Dictionary<string, string> { { "microphones", "" } }, App.Seasoned());
		app.Tap("Preferences Button");
		Assert.False(app.Shows("Label Microphone"));
		Assert.True(app.Shows("Label Camera"));
		app.Tap("Menu Button");
		app.Tap("Client Button");
		Assert.Equal(Monitor.Mode.Client, app.Find<Monitor>("Monitor").mode);
		Assert.DoesNotContain("error:", app.Printed);
	}
}
