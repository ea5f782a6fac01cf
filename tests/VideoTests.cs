/*
 * Tests of the video path: a unit is started through App.Unit with stored preferences, then the
 * newest encoded frame is read by reflection from VideoManager's private jpegBytes field and
 * checked against the dimension the Monitor reports. One helper encodes a 640x480 picture with the
 * native TurboJPEG encoder and writes it to a temp file, which a test hands to the unit as its
 * camera.
 */
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using Xunit;

public class VideoTests
{
	/// <summary>
	/// Stored preferences with instant sound, so a silent baby unit keeps its video running.
	/// </summary>
	private static Dictionary<string, int> Instant()
	{
		Dictionary<string, int> prefs = App.Seasoned();
		// The enum is cast because the preferences dictionary holds only ints.
		prefs["preferenceTransmitTime"] = (int)State.TransmitTime.InstantSound;
		return prefs;
	}

	private static byte[] LastFrame(App app)
	{
		VideoManager video = GameObject.Find("VideoManager").GetComponent<VideoManager>();
		// The field holds the newest frame as a byte array, so a new encoded frame shows up as a
		// different array reference.
		return (byte[])typeof(VideoManager).GetField("jpegBytes", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(video);
	}

	[Fact]
	public void TheBabyUnitEncodesANewCameraFrameEachInterval()
	{
		Dictionary<string, int> prefs = Instant();
		prefs["preferenceImagesPerSecond"] = 1;
		App app = App.Unit("Server Button", null, prefs);
		Assert.Equal(new Vector3(320, 240, 0), app.Find<Monitor>("Monitor").GetVideoDimension());
		app.session.Wait(0.6f);
		byte[] first = LastFrame(app);
		// 0xFF 0xD8 is the JPEG start-of-image marker, so the field holds a real JPEG and not raw
		// pixels.
		Assert.Equal(0xFF, first[0]);
		Assert.Equal(0xD8, first[1]);
		// The next frame, due within the interval, is the camera's next picture.
		for (float t = 0; t < 0.6f && LastFrame(app) == first; t += 0.05f)
		{
			// The loop compares references and stops at the first new array or after 12 steps of
			// 0.05 s. With one image per second, 0.6 s already waited plus up to 0.6 s here spans
			// more than one interval.
			app.session.Wait(0.05f);
		}
		Assert.NotEqual(first, LastFrame(app));
	}

	[Fact]
	public void AnUnplayableDimensionShowsTheNoCameraSymbol()
	{
		App app = App.Unit("Client Button");
		Monitor monitor = app.Find<Monitor>("Monitor");
		monitor.SetVideoDimension(new Vector3(320, 240, 0));
		app.session.Wait(0.1f);
		Assert.True(app.Shows("Video Preview"));

		// One pixel wider than the largest texture this device can make, so the frame cannot be
		// shown.
		monitor.SetVideoDimension(new Vector3(SystemInfo.maxTextureSize + 1, 240, 0));
		app.session.Wait(0.1f);
		Assert.True(app.Shows("No Camera Symbol"));
		Assert.False(app.Shows("Video Preview"));
	}

	[Fact]
	public void NoVideoChosenOrNoCameraTurnsRecordingOff()
	{
		Dictionary<string, int> prefs = App.Seasoned();
		prefs["preferenceImagesPerSecond"] = 3;
		App app = App.Unit("Server Button", null, prefs);
		// No camera was given, so the dimension is the no-camera constant even with 3 images per
		// second set.
		Assert.Equal(VideoManager.VIDEO_DIMENSION_NO_CAMERA, app.Find<Monitor>("Monitor").GetVideoDimension());
		Assert.True(app.Shows("No Camera Symbol"));
		Assert.Equal(app.Game.state.GetDialog(56), app.Text("Camera Not Available Label"));
	}

	[Fact]
	public void AWideCameraSendsJpegsOfTheAnnouncedHalfSize()
	{
		App app = App.Unit("Server Button", new Dictionary<string, string> { { "camera", WideJpeg() } }, Instant());
		app.session.Wait(1f);
		Assert.Equal(new Vector3(320, 240, 0), app.Find<Monitor>("Monitor").GetVideoDimension());
		Texture2D frame = new Texture2D(1, 1);
		Assert.True(frame.LoadImage(LastFrame(app)));
		// A 640x480 camera gives 320x240 frames, half on each side, which matches the announced
		// dimension.
		Assert.Equal(320, frame.width);
		Assert.Equal(240, frame.height);
	}

	/// <summary>
	/// A 640x480 JPEG, made by the baby unit's own encoder from a generated picture of that size.
	/// </summary>
	private static string WideJpeg()
	{
		App app = App.Menu(null, App.Seasoned());
		WebCamTexture camera = new WebCamTexture("Camera", 640, 480, 15);
		camera.Play();
		Color32[] pixels = new Color32[640 * 480];
		camera.GetPixels32(pixels);
		byte[] rgb = new byte[pixels.Length * 3];
		for (int i = 0; i < pixels.Length; i++)
		{
			// Packed as 3 bytes per pixel, so 640 * 480 pixels take 921600 bytes.
			rgb[3 * i] = pixels[i].r; rgb[3 * i + 1] = pixels[i].g; rgb[3 * i + 2] = pixels[i].b;
		}
		System.IntPtr buffer = System.Runtime.InteropServices.Marshal.AllocHGlobal(35000);
		// Passing rgb[0] by ref hands the encoder the address of the array's first byte.
		int length = EncodeTurboJPEG(90, 640, 480, ref rgb[0], ref buffer);
		byte[] jpeg = new byte[length];
		System.Runtime.InteropServices.Marshal.Copy(buffer, jpeg, 0, length);
		System.Runtime.InteropServices.Marshal.FreeHGlobal(buffer);
		string path = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "wide.jpg");
		System.IO.File.WriteAllBytes(path, jpeg);
		return path;
	}

	[System.Runtime.InteropServices.DllImport("libjtandroid")]
	private static extern int EncodeTurboJPEG(int quality, int w, int h, ref byte bIn, ref System.IntPtr bOut);
}
