/*
 * Captures webcam frames on the server, packs each into RGB bytes, compresses it to JPEG through a
 * native libjpeg-turbo call and sends it over Net. On a client it decodes received JPEGs into a
 * playback texture sized by the dimension the server announced. Update runs the server's frame
 * cycle: once the throttle interval has passed it encodes a frame and switches to sending, and on
 * the next frame it sends and returns to recording. Pause, continue and stop change the recording
 * mode and notify peers. Initialize must run before Update, which reads monitor.
 */
using UnityEngine;
using System.Runtime.InteropServices;  // Marshal.Copy

public class VideoManager : MonoBehaviour {

	/// <summary>
	/// These are only the requested capture size and rate; dimension is always read back from the
	/// texture.
	/// </summary>
	private static int WEB_CAM_WIDTH  = 320;
	private static int WEB_CAM_HEIGHT = 240;
	/// <summary>
	/// Frames wider than this get a dimension of half their width and height.
	/// </summary>
	private static int WEB_CAM_MAX_WIDTH = 480;
	private static int FPS = 15;

	private enum RecordingModes {stopped, recording, sending, receiving, off};
	private enum PlaybackModes  {Play, Stop, Off};

	/// <summary>
	/// Output size sent to clients; (-1,-1,-1) means no camera.
	/// </summary>
	public Vector3 dimension;
	public TextAsset jpegTemplate;

	private Monitor   monitor;
	private State     state;
	private Net       net;
	private RecordingModes recordingMode;
	private PlaybackModes  playbackMode;

	private WebCamTexture     webCamTexture = null;
	private Texture2D         videoPlaybackTexture = null;
	private VideoPreview      videoPreview = null;
	private Color32[]         videoData;

	public static Vector3 VIDEO_DIMENSION_NO_CAMERA = new Vector3 (-1, -1, -1);


	private bool  encodingTaskCompleted = false;
	/// <summary>
	/// Filled by the Color32ToByteArray methods with three bytes per pixel and passed to the
	/// encoder.
	/// </summary>
	private byte[] pixelResult; // JPEG/PNG as byte array
	private byte[] jpegBytes;
	/// <summary>
	/// Seconds between sent frames, static and so shared by all instances, set in Initialize.
	/// </summary>
	private static float NEXT_FRAME_INTERVAL;

	private float frameTimer = 0;
	private bool  isIPhoneWebcamtextureInitialized;
	/// <summary>
	/// Allocated in InitializeRecording, which first frees the last recording's block, and handed to
	/// the native encoder, which writes the JPEG into it and may enlarge it; freed in OnDisable on
	/// the server.
	/// </summary>
	private System.IntPtr unmanagedPointer;

	void Awake() {
		recordingMode = RecordingModes.stopped;
		playbackMode = PlaybackModes.Off;
	}

	public void Initialize( Monitor m, Net n, State s, VideoPreview vP){
		monitor = m;
		state   = s;
		net     = n;
		videoPreview = vP;
		videoPreview.SetPosition();
		// Preferences 0 to 3 map to 4, 2, 1 or -1 quarters of a second: 0 gives 1 s between
		// frames, 1 gives 0.5 s and 2 gives 0.25 s. Preference 3 gives -0.25 s, but it also turns
		// recording off in InitializeRecording; unknown values fall back to 1 s.
		int i = state.GetPreferenceImagesPerSecond();
		switch (i) {
		case 0:
			i = 4;
			break;
		case 1:
			i = 2;
			break;
		case 2:
			i = 1;
			break;
		case 3:
			i = -1;
			break;
		default:
			i = 4;
			break;
		}
		NEXT_FRAME_INTERVAL = i / 4f;
	}

	void Update() {

        if ( monitor.mode == Monitor.Mode.Server ) {
			// A Unity object tests false when it is null or destroyed;
			// didUpdateThisFrame skips frames with no new camera image.
			if (recordingMode == RecordingModes.recording && webCamTexture && webCamTexture.didUpdateThisFrame) {
				if (Time.time > frameTimer + NEXT_FRAME_INTERVAL) {
					// On iPhone the dimension, pixel buffer, preview and the clients' size are
					// refreshed once, on the first frame handled after InitializeRecording resets
					// the flag.
					if (Application.platform == RuntimePlatform.IPhonePlayer &&
					   !isIPhoneWebcamtextureInitialized){
						DetermineDimension();
						videoData = new Color32[webCamTexture.width * webCamTexture.height];
						isIPhoneWebcamtextureInitialized = true;
						net.SendVideoDimension(); // send the changes to the client
						videoPreview.SetDimension(webCamTexture.width, webCamTexture.height);
						Game.MyDebug("WebCam dimension changed " + webCamTexture.width + "/" + webCamTexture.height);
						}

					// Clearing the result and switching to sending keeps this branch from running
					// again until the send branch has run.
					encodingTaskCompleted = false;
					pixelResult = null;
					recordingMode = RecordingModes.sending;

                    EncodeJPEGNative();
                    
				}
			} 

			// ---  Initialise sending ----
			else if (encodingTaskCompleted && recordingMode == RecordingModes.sending) { 
				// This runs on the Update after encoding, because sending mode fails the first
				// test. With no client the frame is dropped, but the timer and mode still reset.
				if(Net.connectedClients > 0){
						Game.MyDebug("SendVideo data");
					net.SendVideo(jpegBytes);
				}
				// The interval counts from the send, so at 0.5 s a new frame is encoded at the
				// earliest half a second after the last one went out.
				frameTimer = Time.time;
				recordingMode = RecordingModes.recording;
			}
		}
	}

	public void InitializeVideo(){
		// Starts from no camera; recording fills in the real size, and a client waits for
		// SetDimension.
		dimension = VIDEO_DIMENSION_NO_CAMERA;
		if (monitor.mode == Monitor.Mode.Server) {
			InitializeRecording();
		} else if (monitor.mode == Monitor.Mode.Client) {
			InitializePlayback();
		}
		monitor.HideTimestamp();
	}

	public void StopVideo ()
	{
		if (monitor.mode == Monitor.Mode.Server) {

			if( webCamTexture ){ 
				webCamTexture.Stop();  //it is disposed by the Unity engine
				webCamTexture = null;
				videoPreview.ResetPreviewTexture();
			}
			// no Dispose for WebcamTexture object! See Known issues
			recordingMode = RecordingModes.stopped; 

			Game.MyDebug("Video STOPPED");
		}
	}

	public void PauseVideo () {
		// Only a recording or sending camera is paused; the activate button is shown and the
		// clients are told.
		if(monitor.mode == Monitor.Mode.Server && recordingMode != RecordingModes.off &&  recordingMode != RecordingModes.stopped){
			if( webCamTexture )
				webCamTexture.Pause();
			EnableActiveButton();
			net.SendPauseVideoToClients();
			recordingMode = RecordingModes.stopped;
		}		
	}

	public void ContinueVideo () {
		// The button is hidden in either role. The server resumes only from stopped with a live
		// texture, and a client asks the server instead.
		if( monitor.activateTransmissionButton.renderer.enabled)
			DisableActiveButton();

			if (monitor.mode == Monitor.Mode.Server) {
			if(recordingMode == RecordingModes.stopped && webCamTexture) {
				webCamTexture.Play();
				recordingMode = RecordingModes.recording;
				net.SendContinueVideoToClients();
			}
			}
			else if (monitor.mode == Monitor.Mode.Client){
				if(Net.connectedClients > 0)
					net.SendContinueVideoToServer();
			}
	}
	
	public void EnableActiveButton(){
		if( monitor.activateTransmissionButton.transform) {
			monitor.activateTransmissionButton.Show();
		}
	}
	
	public void DisableActiveButton(){
		monitor.activateTransmissionButton.Hide();
	}

	public void SetMode(Monitor.Mode m){
		if (m == Monitor.Mode.Server) {
			// The server starts in recording; a client's playback stays Off until a playable
			// dimension arrives.
			recordingMode = RecordingModes.recording;
		} else if (m == Monitor.Mode.Client) {
			playbackMode  = PlaybackModes.Off;
		}
	}

	//native run in main thread
	private void EncodeJPEGNative ()
	{
		// videoData must hold exactly width times height pixels for GetPixels32.
		webCamTexture.GetPixels32 (videoData);
		Color32ToByteArray(webCamTexture.width, webCamTexture.height);

        //size is not constant -> must be set as pointer on native c++ side
        int jpegSize = VideoManager.EncodeTurboJPEG(25, (int)dimension.x, (int)dimension.y, ref pixelResult[0], ref unmanagedPointer);

		// casting from nint to c#
		jpegBytes = new byte[jpegSize];
		// The native call returns the JPEG length and points unmanagedPointer at its bytes;
		// copying them into a managed array lets the frame travel as an RPC argument.
		Marshal.Copy (unmanagedPointer, jpegBytes, 0, jpegSize);

		encodingTaskCompleted = true;
	}

		//skipping every second pixel is crazy fast for 50% dimension
	private void Color32ToByteArray(int w, int h){
		// Chooses the half-size copy when the camera is wider than WEB_CAM_MAX_WIDTH, as
		// DetermineDimension does, and the full copy otherwise.
		if (w > WEB_CAM_MAX_WIDTH) {
			Color32ToByteArrayReduced (w, h);
		} else
			Color32ToByteArrayNormal (w, h);
		encodingTaskCompleted = true;
	}

	private void Color32ToByteArrayReduced(int w, int h){
		//skip every second pixel
		pixelResult = new byte[(videoData.Length / 4) * 3];
		int count = 0;
		int yOffsetB;
		for (int y = 0; y < h; y+= 2) {
			// videoData is stored row by row, so row y starts at y*w.
			yOffsetB = y * w;
			for (int x = 0; x < w; x+=2) {
				pixelResult[count + 0] = videoData[yOffsetB + x].r;
				pixelResult[count + 1] = videoData[yOffsetB + x].g;
				pixelResult[count + 2] = videoData[yOffsetB + x].b;
				count += 3;
			}
		}
	}

	private void Color32ToByteArrayNormal(int w, int h){
		// For 320x240 this gives 76800 pixels and 230400 bytes, one RGB triple per Color32 with
		// alpha dropped.
		pixelResult = new byte[w * h * 3]; // 3 color bytes
		int count = 0;
		for (int i = 0; i < pixelResult.Length; i+=3) {
			pixelResult[i]   = videoData[count].r;
			pixelResult[i+1] = videoData[count].g;
			pixelResult[i+2] = videoData[count].b;
			count++;
		}
	}

	private void InitializeRecording() {
		// A camera preference of -1 or an images-per-second preference of 3 turns recording off
		// and shows the no-camera symbol.
		if (state.GetPreferenceCameraDevice() == -1 || state.GetPreferenceImagesPerSecond() == 3) {
			recordingMode = RecordingModes.off;
			monitor.DisableVideoPreviewSymbols();
			monitor.ShowSymbolNoCamera();
			DisableActiveButton();
		} else {
			monitor.EnableVideoPreviewSymbols();
			// Opens the device stored in preferences by index, asking for 320x240 at 15 fps.
			webCamTexture = new WebCamTexture(WebCamTexture.devices[state.GetPreferenceCameraDevice()].name, WEB_CAM_WIDTH, WEB_CAM_HEIGHT, FPS);
			webCamTexture.Play();
			
			// The dimension is read after Play, from the texture's width and height.
			DetermineDimension();
			videoPreview.SetPreviewToWebcamTexture(webCamTexture, webCamTexture.width, webCamTexture.height);
			videoPreview.SetPosition();
			videoData = new Color32[webCamTexture.width * webCamTexture.height];
			frameTimer = Time.time;
            Marshal.FreeHGlobal(unmanagedPointer);
            unmanagedPointer = Marshal.AllocHGlobal(35000);

            isIPhoneWebcamtextureInitialized = false;
			Game.MyDebug("WebCam recording STARTED " + webCamTexture.width + "/" + webCamTexture.height);
		}
	}

	private void ResetPlayback(){
		if (videoPlaybackTexture != null) {  // experimental
			
		}
	}

	private void InitializePlayback() {

		// A client with no announced size hides the video symbols and the button; a valid size
		// creates an RGB24 texture of that size for LoadImage.
		if (dimension == VIDEO_DIMENSION_NO_CAMERA) {
			monitor.DisableVideoPreviewSymbols();
			DisableActiveButton();

		} 
		else {
			Game.MyDebug("InitializePlayback 02 " + dimension);
			playbackMode = PlaybackModes.Play;
			monitor.EnableVideoPreviewSymbols();
			videoPlaybackTexture = new Texture2D((int)dimension.x, (int)dimension.y, TextureFormat.RGB24, false);

			videoPreview.SetPreviewToPlaybackTexture(videoPlaybackTexture, (int)dimension.x, (int)dimension.y);

			//change the texture of the video preview to mirror it horizontally
			if (state.GetPreferenceCameraMirrored() == 0) {
				// A mirror preference of 0 flips the picture horizontally: a scale of -1 with an
				// offset of 1 maps u to 1-u.
				videoPreview.GetComponent<Renderer>().material.mainTextureScale = new Vector2 (-1, 1);
				videoPreview.GetComponent<Renderer> ().material.mainTextureOffset = new Vector2 (1, 0);
			} else {
				videoPreview.GetComponent<Renderer>().material.mainTextureScale = new Vector2 ( 1, 1);
				videoPreview.GetComponent<Renderer> ().material.mainTextureOffset = new Vector2 (0, 0);
			}
			videoPreview.SetPosition();
			EnableActiveButton();
		}
	}

	// ----Helper Methods----
	private void DetermineDimension() { 
		if (recordingMode == RecordingModes.off) {
			dimension = VIDEO_DIMENSION_NO_CAMERA;
		} else if(webCamTexture.width > WEB_CAM_MAX_WIDTH){// divide by two because we skipping a pixel each line
			// A 640x480 camera yields (320,240,0).
			dimension = new Vector3( webCamTexture.width / 2f , webCamTexture.height / 2f , 0);
		} else {
			dimension = new Vector3( webCamTexture.width, webCamTexture.height, 0);
		}
	}

	// ----Network States (Playback ) -----
	//This is set from the server and then received on the client
	public void SetDimension(Vector3 d){
		// Rejects sizes below 1 or above the device's maximum texture size, such as the no-camera
		// marker (-1,-1,-1), and falls back to the no-camera setup.
		if (!IsPlayableDimension(d))
			d = VIDEO_DIMENSION_NO_CAMERA;
		dimension = d;
		if (playbackMode == PlaybackModes.Play)
			ResetPlayback();
		InitializePlayback();
	}
	
	public void SetVideoFrame(byte[] bytes){
		// Frames arriving before a playable dimension are dropped; LoadImage decodes the JPEG and
		// can resize the texture to match it.
		if (playbackMode == PlaybackModes.Play)
			videoPlaybackTexture.LoadImage(bytes);
	}

	private static bool IsPlayableDimension(Vector3 d){
		int max = SystemInfo.maxTextureSize;
		return d.x >= 1 && d.y >= 1 && d.x <= max && d.y <= max;
	}

	void OnDisable(){
		// Only the server allocates the buffer, so only the server frees it.
		if (monitor.mode == Monitor.Mode.Server)
			Marshal.FreeHGlobal(unmanagedPointer);
	}

    [DllImport("libjtandroid", EntryPoint = "EncodeTurboJPEG")]
    private static extern int EncodeTurboJPEG(int quality, int w, int h, ref byte bIn, ref System.IntPtr bOut);
}
