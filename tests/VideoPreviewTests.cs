using UnityEngine;
using Xunit;

public class VideoPreviewTests
{
	private static App BabyUnit()
	{
		App app = App.Menu(null, App.Seasoned());
		app.Tap("Server Button");
		app.session.Wait(0.2f);
		app.Tap("Dim Background");
		return app;
	}

	// The preview's turn in degrees between -180 and 180.
	private static float Turn(Transform t)
	{
		float z = t.rotation.eulerAngles.z % 360f;
		return z > 180f ? z - 360f : z;
	}

	[Fact]
	public void ADragTurnsThePreviewAQuarterAndTheCornerIsKept()
	{
		App app = BabyUnit();
		Transform preview = Session.Visible("Video Preview").transform;
		Assert.Equal(0, PlayerPrefs.GetInt("preferenceVideoPreviewRotation"));

		// Beside the activate button, which lies on the preview's centre.
		Vector3 p = Camera.main.WorldToScreenPoint(preview.position);
		app.session.Press((p.x + 110) + " " + p.y, 0);
		for (int x = 0; x <= 200; x += 50)
		{
			app.session.Move((p.x + 110 - x) + " " + p.y, 0);
		}
		app.session.Release(0);
		app.session.Wait(1.5f);
		Assert.NotEqual(0, PlayerPrefs.GetInt("preferenceVideoPreviewRotation"));
		Assert.Equal(90f, System.Math.Abs(Turn(preview)), 1);
	}

	[Fact]
	public void AShortDragSnapsBack()
	{
		App app = BabyUnit();
		Transform preview = Session.Visible("Video Preview").transform;
		Vector3 p = Camera.main.WorldToScreenPoint(preview.position);
		app.session.Press((p.x + 110) + " " + p.y, 0);
		app.session.Move((p.x + 100) + " " + p.y, 0);
		app.session.Release(0);
		app.session.Wait(1.5f);
		Assert.Equal(0, PlayerPrefs.GetInt("preferenceVideoPreviewRotation"));
		Assert.Equal(0f, Turn(preview), 1);
	}

	[Fact]
	public void TheDesktopZoomGrowsThePreviewAndTheDimBackgroundEndsIt()
	{
		App app = BabyUnit();
		Transform preview = Session.Visible("Video Preview").transform;
		float width = preview.lossyScale.x;
		app.session.Press("Video Zoom", 0);
		app.session.Move("470 380", 0);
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
	public void SilencePausesTheVideoAndATouchOnThePreviewResumesItForTheTransmitTime()
	{
		App app = BabyUnit();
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
