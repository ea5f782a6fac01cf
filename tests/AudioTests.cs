using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using UnityEngine;
using Xunit;

public class AudioTests
{
	private static string Tone(float loudness)
	{
		string path = Path.Combine(Path.GetTempPath(), "tone" + loudness + ".wav");
		App.WriteTone(path, loudness);
		return path;
	}

	private static App BabyUnit(float loudness, Dictionary<string, int> prefs = null)
	{
		App app = App.Menu(new Dictionary<string, string> { { "mic", Tone(loudness) } }, prefs ?? App.Seasoned());
		app.Tap("Server Button");
		app.session.Wait(0.2f);
		app.Tap("Dim Background");
		return app;
	}

	private static bool AnyLampLit()
	{
		for (int i = 0; i < Monitor.NUMBER_OF_SENSITIVITY_LAMPS; i++)
		{
			if (Session.Visible("Sensitivity Lamp " + i).GetComponent<MeshFilter>().mesh.uv[0] != new Vector2(0f, 0.5f))
			{
				return true;
			}
		}
		return false;
	}

	[Fact]
	public void ALoudSoundLightsTheLampsAndKeepsTheVideoRunning()
	{
		App app = BabyUnit(0.8f);
		app.session.Wait(6f);
		Assert.True(AnyLampLit());
		Assert.False(app.Shows("Activate Transmission Button"));
	}

	[Fact]
	public void SoundBelowTheSensitivityPausesTheVideoAfterTheTransmitTime()
	{
		Dictionary<string, int> prefs = App.Seasoned();
		prefs["preferenceSensitivityKnobPos"] = 15;
		App app = BabyUnit(0.5f, prefs);
		app.Tap("Activate Transmission Button");
		app.session.Wait(4f);
		Assert.False(app.Shows("Activate Transmission Button"));
		app.session.Wait(2f);
		Assert.True(app.Shows("Activate Transmission Button"));
		Assert.True(AnyLampLit());
	}

	[Fact]
	public void InstantSoundNeverPauses()
	{
		Dictionary<string, int> prefs = App.Seasoned();
		prefs["preferenceTransmitTime"] = (int)State.TransmitTime.InstantSound;
		App app = BabyUnit(0f, prefs);
		app.session.Wait(6f);
		Assert.False(app.Shows("Activate Transmission Button"));
	}

	[Fact]
	public void EncodedFramesDecodeIntoPlaybackWithStartAndStopSounds()
	{
		App app = BabyUnit(0.8f);
		AudioManager audio = GameObject.Find("AudioManager").GetComponent<AudioManager>();
		FieldInfo sent = typeof(AudioManager).GetField("opusSendBytes", BindingFlags.NonPublic | BindingFlags.Instance);
		app.session.Wait(0.5f);
		byte[] frame = (byte[])sent.GetValue(audio);
		Assert.InRange(frame.Length, 10, 4000);

		app.Tap("Back Button");
		app.Tap("Client Button");
		app.session.Wait(0.2f);
		Monitor monitor = app.Find<Monitor>("Monitor");
		for (int i = 0; i < 10; i++)
		{
			monitor.AddOpusBytesToAudioBuffer(frame, "127.0.0.1");
		}
		app.session.Wait(0.1f);
		AudioSource output = audio.GetComponent<AudioSource>();
		Assert.True(output.isPlaying);
		Assert.Contains("sound: sound1", app.Printed);
		float[] samples = new float[1024];
		output.GetOutputData(samples, 0);
		Assert.Contains(samples, s => Math.Abs(s) > 0.1f);

		app.session.Wait(1f);
		Assert.False(output.isPlaying);
		Assert.Contains("sound: sound2", app.Printed);
	}
}
