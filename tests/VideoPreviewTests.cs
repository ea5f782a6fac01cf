using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;

public class VideoPreviewTests
{
	// The preview's turn on the screen in degrees between -180 and 180: where its right edge lies from its centre.
	private static float Turn(Transform t)
	{
		Vector3 c = Camera.main.WorldToScreenPoint(t.position), r = Camera.main.WorldToScreenPoint(t.TransformPoint(Vector3.right));
		return (float)(System.Math.Atan2(r.y - c.y, r.x - c.x) * 180 / System.Math.PI);
	}

	[Fact]
	public void ADragTurnsThePreviewAQuarterAndTheCornerIsKept()
	{
		App app = App.Unit("Server Button", null, null, true);
		Transform preview = Session.Visible("Video Preview").transform;
		Assert.Equal(0, PlayerPrefs.GetInt("preferenceVideoPreviewRotation"));

		// Beside the activate button, which lies on the preview's centre. The preview's corner
		// lies 180 px from its pivot, so the 10 degrees that turn it take about 31 px of drag.
		Vector3 p = Camera.main.WorldToScreenPoint(preview.position);
		app.session.Press((p.x + 110) + " " + p.y, 0);
		app.session.Press((p.x + 70) + " " + p.y, 0);
		app.session.Release(0);
		app.session.Wait(1.5f);
		Assert.NotEqual(0, PlayerPrefs.GetInt("preferenceVideoPreviewRotation"));
		Assert.Equal(90f, System.Math.Abs(Turn(preview)), 1);
	}

	[Fact]
	public void AShortDragSnapsBack()
	{
		App app = App.Unit("Server Button", null, null, true);
		Transform preview = Session.Visible("Video Preview").transform;
		Vector3 p = Camera.main.WorldToScreenPoint(preview.position);
		app.session.Press((p.x + 110) + " " + p.y, 0);
		app.session.Press((p.x + 100) + " " + p.y, 0);
		app.session.Release(0);
		app.session.Wait(1.5f);
		Assert.Equal(0, PlayerPrefs.GetInt("preferenceVideoPreviewRotation"));
		Assert.Equal(0f, Turn(preview), 1);
	}

	[Fact]
	public void TheDesktopZoomGrowsThePreviewUnderThePointerAndTheDimBackgroundEndsIt()
	{
		App app = App.Unit("Server Button", null, null, true);
		Transform preview = Session.Visible("Video Preview").transform;
		Transform zoom = Session.Visible("Video Zoom").transform;
		float width = preview.lossyScale.x;
		// Outward on the line from the preview's centre through the button, as the corner grows.
		Vector3 centre = Camera.main.WorldToScreenPoint(preview.position);
		Vector3 start = Camera.main.WorldToScreenPoint(zoom.position);
		app.session.Press("Video Zoom", 0);
		for (float k = 1.1f; k < 1.45f; k += 0.1f)
		{
			Vector3 pointer = centre + (start - centre) * k;
			app.session.Press(pointer.x + " " + pointer.y, 0);
			Vector3 at = Camera.main.WorldToScreenPoint(zoom.position);
			Assert.True(Vector2.Distance(new Vector2(at.x, at.y), new Vector2(pointer.x, pointer.y)) < 4, "the zoom button is at " + at + ", the pointer at " + pointer);
		}
		app.session.Release(0);
		app.session.Wait(1.5f);
		Assert.True(preview.lossyScale.x > width * 1.3f);
		Assert.True(app.Shows("Video Zoom Dim Background"));

		// Above the enlarged preview.
		app.session.Tap("240 795");
		app.session.Wait(0.1f);
		Assert.Equal(width, preview.lossyScale.x, 3);
		Assert.False(app.Shows("Video Zoom Dim Background"));
	}

	[Fact]
	public void APinchOnThePhoneGrowsThePreviewToTheFingersDistance()
	{
		App app = App.Unit("Server Button", new Dictionary<string, string> { { "platform", "Android" } }, null, true);
		Transform preview = Session.Visible("Video Preview").transform;
		app.session.Press("160 320", 0);
		app.session.Press("320 320", 1);
		app.session.Press("470 320", 1);
		app.session.Press("100 320", 0);
		Vector3 half = new Vector3(preview.lossyScale.x / 2, 0, 0);
		Assert.Equal(370f, Camera.main.WorldToScreenPoint(preview.position + half).x - Camera.main.WorldToScreenPoint(preview.position - half).x, 1f);
	}

	[Fact]
	public void SoundBelowTheSensitivityPausesTheVideoAndATouchOnThePreviewResumesItForTheTransmitTime()
	{
		// A tone at half the full scale, below the knob at its top, counts as silence.
		string tone = Path.Combine(Path.GetTempPath(), "quiet.wav");
		App.WriteTone(tone, 0.5f);
		Dictionary<string, int> prefs = App.Seasoned();
		prefs["preferenceSensitivityKnobPos"] = 15;
		App app = App.Unit("Server Button", new Dictionary<string, string> { { "mic", tone } }, prefs, true);
		Assert.True(app.Shows("Activate Transmission Button"));

		app.session.Tap("Video Preview");
		app.session.Wait(0.1f);
		Assert.False(app.Shows("Activate Transmission Button"));
		app.session.Wait(4.5f);
		Assert.False(app.Shows("Activate Transmission Button"));
		app.session.Wait(1f);
		Assert.True(app.Shows("Activate Transmission Button"));
	}
}
