/*
 * Shows a camera or playback texture on a quad that the user turns a quarter turn at a time and
 * enlarges with a pinch or a zoom button. GUI callbacks (Select, DesktopZoom, EndZoom) record the
 * tracking finger and set the mode. LateUpdate acts on that mode each frame: it turns or scales
 * while the gesture runs, then switches to Resting. Resting slerps to restRotation, saves the
 * corner, places the zoom button and calls Reset, ending in Off. Initialize must run after Awake
 * and before anything else, because it supplies monitor, game and state, which nearly every method
 * uses.
 */
using System;
using UnityEngine;

public class VideoPreview : MonoBehaviour {
	public enum Corners {
		UpLeft,
		UpRight,
		DownRight,
		DownLeft
	}
	public enum VideoPreviewModes {
		Off, Selected, Resting, Zoom, DesktopZoom
	}
	public VideoPreview.Corners corner;
	public VideoPreview.VideoPreviewModes mode;
	
	/// <summary>
	/// A drag angle, in degrees, that must be exceeded before the preview commits to a quarter
	/// turn.
	/// </summary>
	static int ANGLE_TURN_THRESHOLD = 10;
	/// <summary>
	/// Only seeds aspectRatio in Awake; SetDimension later replaces it with the real height/width.
	/// </summary>
	static float BASE_SCREEN_RATIO = .6f;
	
	Material videoPreviewMaterial;
	Vector3 rotationCenter;
	Game game;
	Monitor monitor;
	State state;
	Vector3 baseScale;
	/// <summary>
	/// Height over width of the current video, e.g. 480/640 = 0.75; scaling uses it to keep the
	/// picture's shape.
	/// </summary>
	float aspectRatio;
	float zLevelNormal;
	float zLevelZoom;
	
	Vector2 upperLeftCorner;
	int finger, finger2;
	/// <summary>
	/// World units per screen pixel, computed as aspect/Screen.width.
	/// </summary>
	float pixelSize;
	float angle;   //The angle of rotation around the start corner 
	/// <summary>
	/// Set by SetPosition; GetAngleOnCircle divides by it, so SetPosition must run before any drag.
	/// </summary>
	float perimeter;
	float radius;
	Vector3 restPosition;
	/// <summary>
	/// Used as the Slerp factor, growing with frame time from 0.
	/// </summary>
	float restDuration;
	/// <summary>
	/// Target rotation that Resting animates toward.
	/// </summary>
	Quaternion restRotation;
	/// <summary>
	/// Rotation at the start of a gesture, the base that drag angles and quarter turns are applied
	/// to.
	/// </summary>
	Quaternion currentRestRotation;
	
	/// <summary>
	/// Part of the preview the finger grabbed; it decides which drag direction means clockwise.
	/// </summary>
	VideoPreview.Corners quadrant;
	Vector2 moveStart;
	/// <summary>
	/// Offset from the grab point to the zoom button centre, kept so the button does not jump to
	/// the cursor.
	/// </summary>
	Vector3 desktopZoomFingerToButtonCenterDelta;
	
	/// <summary>
	/// Captures the starting transform as the fixed pivot, z levels and base size that later
	/// scaling returns to.
	/// </summary>
	void Awake() {
		aspectRatio = BASE_SCREEN_RATIO * (BASE_SCREEN_RATIO/Camera.main.aspect);
		rotationCenter = transform.position;
		zLevelNormal = transform.position.z;
		zLevelZoom = transform.position.z - 2.5F;
		baseScale = transform.localScale;
		pixelSize = Camera.main.aspect / Screen.width;
	}
	
	public void Initialize(Monitor m, Game g) {
		monitor = m;
		game = g;
		state = game.state;
		SetUpperLeftCorner();
		corner = VideoPreview.Corners.UpLeft;
		videoPreviewMaterial = GetComponent<MeshRenderer>().material;
		restRotation = transform.rotation;
		// A saved corner index turns the rest pose by -90 degrees per step from UpLeft, e.g.
		// DownRight (2) gives -180.
		int savedCorner = GetPreferenceVideoPreviewRotation();
		if(savedCorner != (int)corner){
			corner = (Corners)savedCorner; 
			restRotation *= Quaternion.Euler(0, 0, -90*savedCorner);
			currentRestRotation = restRotation;
			transform.rotation = restRotation;
		}
		// Reset copies restRotation into the transform and currentRestRotation, so the saved
		// corner takes effect immediately.
		PositionVideoPreviewButton();
		Reset();
	}
	
	void LateUpdate() {
		if(mode == VideoPreview.VideoPreviewModes.Selected) {
			// The dominant drag axis plus the grabbed quadrant choose the direction. For example,
			// grabbing the UpLeft quadrant and dragging right turns clockwise.
			if(game.gameInput.isTouchMoved[finger]) {
				
				Vector2 touchPos = game.gameInput.touchPosition[finger];
				Vector2 move = touchPos - moveStart;
				bool horizontalMove = Mathf.Abs(move.x) > Mathf.Abs(move.y);
				switch(quadrant){
				case VideoPreview.Corners.UpLeft:
					if(horizontalMove && move.x > 0 || !horizontalMove && move.y > 0) TurnCW(touchPos);
					else TurnCCW(touchPos);
					break;
				case VideoPreview.Corners.UpRight:
					if(horizontalMove && move.x > 0 || !horizontalMove && move.y < 0) TurnCW(touchPos);
					else TurnCCW(touchPos);
					break;
				case VideoPreview.Corners.DownRight:
					if(horizontalMove && move.x < 0 || !horizontalMove && move.y < 0) TurnCW(touchPos);
					else TurnCCW(touchPos);
					break;
				case VideoPreview.Corners.DownLeft:
					if(horizontalMove && move.x < 0 || !horizontalMove && move.y > 0) TurnCW(touchPos);
					else TurnCCW(touchPos);
					break;
				}
			}
			
			// Once past 10 degrees, the sign of the angle picks a quarter turn. Negative steps
			// UpLeft to UpRight to DownRight to DownLeft and back to UpLeft; positive steps the
			// reverse way.
			if(Mathf.Abs(angle) > ANGLE_TURN_THRESHOLD) {
				restRotation = currentRestRotation * Quaternion.Euler(0, 0, Mathf.Sign(angle)*90);
				switch(corner) {
				case VideoPreview.Corners.UpLeft:
					if(Mathf.Sign(angle) < 0) corner = VideoPreview.Corners.UpRight;
					else corner = VideoPreview.Corners.DownLeft;
					break;
				case VideoPreview.Corners.UpRight:
					if(Mathf.Sign(angle) < 0) corner = VideoPreview.Corners.DownRight;
					else corner = VideoPreview.Corners.UpLeft;
					break;
				case VideoPreview.Corners.DownRight:
					if(Mathf.Sign(angle) < 0) corner = VideoPreview.Corners.DownLeft;
					else corner = VideoPreview.Corners.UpRight;
					break;
				case VideoPreview.Corners.DownLeft:
					if(Mathf.Sign(angle) < 0) corner = VideoPreview.Corners.UpLeft;
					else corner = VideoPreview.Corners.DownRight;
					break;
				}
				mode = VideoPreview.VideoPreviewModes.Resting;
			}
			
			// Lifting before the threshold snaps back to the gesture's starting rotation.
			if(game.gameInput.isTouchUp[finger]) {
				restRotation = currentRestRotation;
				mode = VideoPreview.VideoPreviewModes.Resting;
			}
		}
		
		if(mode == VideoPreview.VideoPreviewModes.Resting) {
			// With t rising each frame, Slerp returns exactly restRotation once t reaches 1, so
			// the check below is met within about a second.
			transform.rotation = Quaternion.Slerp(transform.rotation, restRotation, restDuration);
			restDuration += Time.deltaTime;
			
			if(transform.rotation == restRotation) {
				// Only a real corner change rescales for the swapped orientation; a zoom that ends
				// here keeps its enlarged scale.
				if(restRotation != currentRestRotation) {
					Scale();
					if(monitor.videoZoomDim.renderer.isVisible) {
						transform.position = new Vector3(transform.position.x, transform.position.y, zLevelNormal);
						monitor.videoZoomDim.Hide();
					}
				}
				game.ResetAudioActivityTimer();
				mode = VideoPreview.VideoPreviewModes.Off;
				state.SetPreferenceVideoPreviewRotation((int)corner);
				PositionVideoPreviewButton();
				Reset();
			}
		}
		
		// The new width comes from the distance between two fingers, or for the desktop slider
		// from the button position, capped at the GUI width.
		if(mode == VideoPreview.VideoPreviewModes.Zoom || mode == VideoPreview.VideoPreviewModes.DesktopZoom) {
			Vector3 finger1WorldPos = monitor.game.gui.GetScreenToWorldPoint(game.gameInput.touchPosition[finger]);
			float distance;
			if(mode == VideoPreview.VideoPreviewModes.DesktopZoom) {
				//Because we need to see the preview button while using the desktop zoom slider, we don't snap to the finger position
				//Instead we only use the x position of the finger to calculate its distance to the other edge of the preview
				//and only subsequently snap the preview button itself to the vertical position
				Vector3 oppositeCorner = transform.position;
				Vector3 finger1WorldPosWithOppositeCornersYValue = new Vector3(oppositeCorner.x,  transform.position.y, finger1WorldPos.z);
				//Adjust the finger position by the distance it had on grabbing to the slider's center 
				finger1WorldPos += new Vector3( monitor.videoPreviewZoom.transform.lossyScale.x/2 + desktopZoomFingerToButtonCenterDelta.x, 
												monitor.videoPreviewZoom.transform.lossyScale.y/2 + desktopZoomFingerToButtonCenterDelta.y, 
												0);
				// The centre-to-edge offset is half the width, hence the doubling, e.g. 0.8 right
				// of centre gives 1.6.
				distance = Mathf.Abs(( finger1WorldPos.x - finger1WorldPosWithOppositeCornersYValue.x )*2);
			}else{
				Vector3 finger2WorldPos = monitor.game.gui.GetScreenToWorldPoint(game.gameInput.touchPosition[finger2]);
				distance = Vector3.Distance(finger1WorldPos, finger2WorldPos);
			}	
			if(distance > monitor.game.gui.GetRight().x - monitor.game.gui.GetLeft().x) distance = monitor.game.gui.GetRight().x - monitor.game.gui.GetLeft().x;
			
			Vector3 newScale;
			// Quarter-turned corners swap local x and y. InverseTransformDirection maps the world
			// size onto local axes, and Abs drops the sign the rotation adds.
			if(corner == VideoPreview.Corners.UpRight || corner == VideoPreview.Corners.DownLeft) {
				newScale = transform.InverseTransformDirection(new Vector3(distance/Camera.main.aspect, distance/aspectRatio, 1));
				newScale = new Vector3(Mathf.Abs(newScale.x), Mathf.Abs(newScale.y), 1);
				if(newScale.y < (baseScale.y*aspectRatio/Camera.main.aspect)) {
					newScale = new Vector3(baseScale.y, baseScale.y*aspectRatio/Camera.main.aspect, 1);
				}
			}else{
				// Example: distance 2, aspect 1.6 and aspectRatio .75 give x 1.25 and y 1.5; sizes
				// below the rest size are clamped back to it.
				newScale = transform.InverseTransformDirection(new Vector3(distance/Camera.main.aspect, distance*aspectRatio, 1));
				newScale = new Vector3(Mathf.Abs(newScale.x), Mathf.Abs(newScale.y), 1);
				if(newScale.x < baseScale.y/aspectRatio/Camera.main.aspect) {
					newScale = new Vector3(baseScale.y/aspectRatio/Camera.main.aspect, baseScale.y, 1);
				}
			}
			transform.localScale = newScale;
			
			PositionVideoPreviewButton();

			//LMB up or finger 2 lift off => end the zoom gesture
			if(game.gameInput.isTouchUp[finger] || game.gameInput.isTouchUp[finger2]) {
				restRotation = currentRestRotation;
				mode = VideoPreview.VideoPreviewModes.Resting;
			}
			
		}
	}
	
	/// <summary>
	/// Restores the rest size and z at once; Resting then only completes, because the rotation
	/// already matches.
	/// </summary>
	public void EndZoom(mygui.GUIEvent e) {
		if(e.type == mygui.MyGUI.GUIEventType.TouchDown) {
			mode = VideoPreview.VideoPreviewModes.Resting;	
			Scale();
			transform.position = new Vector3(transform.position.x, transform.position.y, zLevelNormal);
			monitor.videoZoomDim.Hide();
		}
	}
	
	/// <summary>
	/// Radius is the distance from the fixed pivot to the upper-left corner; perimeter turns drag
	/// length into degrees.
	/// </summary>
	public void SetPosition() {
		restPosition = new Vector3(upperLeftCorner.x, upperLeftCorner.y, transform.position.z);
		radius = (new Vector2(rotationCenter.x, rotationCenter.y) - new Vector2(restPosition.x, restPosition.y)).magnitude;
		perimeter = 2*(float)Math.PI*radius;
	}
	
	public void SetPreviewToWebcamTexture(WebCamTexture t, int width, int height) {
		videoPreviewMaterial.mainTexture = t;
		SetDimension(width, height);
	}
	
	public void SetPreviewToPlaybackTexture(Texture2D t, int width, int height) {
		videoPreviewMaterial.mainTexture = t;
		SetDimension(width, height);
	}
	
	public void ResetPreviewTexture() {
		videoPreviewMaterial.mainTexture = null;
	}
	
	/// <summary>
	/// Example: 640x480 gives 0.75, then the quad is resized at once.
	/// </summary>
	public void SetDimension(int width, int height) {
		aspectRatio = height / (float)width;
		Scale();
	}
	
	/// <summary>
	/// Restores rest size: height baseScale.y, width from the video ratio and screen aspect, with
	/// axes swapped on quarter-turned corners.
	/// </summary>
	void Scale() {
		if(corner == VideoPreview.Corners.UpRight || corner == VideoPreview.Corners.DownLeft) {
			ScaleLocal(baseScale.y, baseScale.y*aspectRatio/Camera.main.aspect);
		}else{
			ScaleLocal(baseScale.y/aspectRatio/Camera.main.aspect, baseScale.y);
		}
		SetUpperLeftCorner();
		PositionVideoPreviewButton();
	}
	
	void ScaleLocal(float newX, float newY) {
		Vector3 newScale = transform.localScale;
		newScale.x = newX;
		newScale.y = newY;
		transform.localScale = newScale;
	}
	
	void SetUpperLeftCorner() {
		if(corner == VideoPreview.Corners.UpRight || corner == VideoPreview.Corners.DownLeft) {
			// Rotated corners swap lossyScale x and y to get world extents; the corner also places
			// the timestamp.
			upperLeftCorner = new Vector2(transform.position.x-transform.lossyScale.y/2, transform.position.y + transform.lossyScale.x/2);
		}else{
			upperLeftCorner = new Vector2(transform.position.x-transform.lossyScale.x/2, transform.position.y + transform.lossyScale.y/2);
		}
		monitor.PositionTimestamp(upperLeftCorner);
	}
	
	public void Select(mygui.GUIEvent e) {
		if(e.type == mygui.MyGUI.GUIEventType.TouchDown){
			// A second finger while a turn is held starts a pinch zoom; any other press starts a
			// new turn.
			if(mode == VideoPreview.VideoPreviewModes.Selected && e.fingerID != finger) {
				transform.position = new Vector3(transform.position.x, transform.position.y, zLevelZoom);
				monitor.activateTransmissionButton.transform.position = new Vector3(transform.position.x, transform.position.y, zLevelZoom - .5F);
				mode = VideoPreview.VideoPreviewModes.Zoom;
				finger2 = e.fingerID;
				monitor.videoZoomDim.Show();
				monitor.videoZoomDim.transform.position = new Vector3(monitor.videoZoomDim.transform.position.x, monitor.videoZoomDim.transform.position.y, zLevelZoom + .5F);
			}else{
				finger = e.fingerID;
				Reset();
				mode = VideoPreview.VideoPreviewModes.Selected;
				monitor.ActivateTransmission(new mygui.GUIEvent(mygui.MyGUI.GUIEventType.TouchDown));
				moveStart = game.gameInput.touchPosition[finger];
				Vector3 fingerPos = game.gameInput.hit.point;
				// Quadrant comes from the hit point: the left or right half of world x = 0, and
				// above or below the preview centre.
				if(fingerPos.x < 0) {
					if(fingerPos.y > transform.position.y) quadrant = VideoPreview.Corners.UpLeft;
					else quadrant = VideoPreview.Corners.DownLeft;
				}else{
					if(fingerPos.y > transform.position.y) quadrant = VideoPreview.Corners.UpRight;
					else quadrant = VideoPreview.Corners.DownRight;
				}
			}
			monitor.HideTimestamp();
		}	
	}
	
	/// <summary>
	/// Mouse drag of the zoom button; the same finger field tracks it in LateUpdate.
	/// </summary>
	public void DesktopZoom(mygui.GUIEvent e) {
		if(e.type == mygui.MyGUI.GUIEventType.TouchDown){
			transform.position = new Vector3(transform.position.x, transform.position.y, zLevelZoom);
			monitor.activateTransmissionButton.transform.position = new Vector3(transform.position.x, transform.position.y, zLevelZoom - .5F);
			mode = VideoPreview.VideoPreviewModes.DesktopZoom;
			finger = e.fingerID;
			desktopZoomFingerToButtonCenterDelta = monitor.videoPreviewZoom.transform.position - e.pos;
			monitor.HideTimestamp();
			monitor.videoZoomDim.Show();
			monitor.videoZoomDim.transform.position = new Vector3(monitor.videoZoomDim.transform.position.x, monitor.videoZoomDim.transform.position.y, zLevelZoom + .5F);
		}
	}
	
	void Reset() {
		angle = 0;
		restDuration = 0;
		transform.rotation = restRotation;
		currentRestRotation = restRotation;
	}
	
	void TurnCW(Vector2 move) {
		// Negative distance gives a negative angle; only straight-line distance from moveStart
		// counts, not the path.
		transform.rotation = currentRestRotation * Quaternion.Euler(0, 0, GetAngleOnCircle(-Vector2.Distance(moveStart, move)));
		if(monitor.videoPreviewZoom.renderer.enabled) {
			monitor.videoPreviewZoom.Hide();
		}
	}
	
	void TurnCCW(Vector2 move) {
		transform.rotation = currentRestRotation * Quaternion.Euler(0, 0, GetAngleOnCircle(Vector2.Distance(moveStart, move)));
		if(monitor.videoPreviewZoom.renderer.enabled) {
			monitor.videoPreviewZoom.Hide();
		}
	}
	
	float GetAngleOnCircle(float vectorLength) {
		// Pixels to world length, then to a fraction of the circle, e.g. 200 px, pixelSize 0.001,
		// perimeter 2 gives 36 degrees; stored for the threshold check.
		angle = vectorLength * pixelSize /perimeter*360;
		return angle;
	}
	
	int GetPreferenceVideoPreviewRotation(){
		int savedVideoPreviewRotation = state.GetPreferenceVideoPreviewRotation();
		//non existent preferences
		if(savedVideoPreviewRotation == -1){
			//a neat tablet hardware hack, almost all tablet-secondaries are rotated to the right
			savedVideoPreviewRotation = 0;
			if( monitor.mode == Monitor.Mode.Client && Application.platform == RuntimePlatform.Android ){
				// this is a tablet, since the monitor mode is client and the platform is android
				//tablet on a right
				savedVideoPreviewRotation = (int) VideoPreview.Corners.DownRight;
			}
		}
		//Default preferences settings
		state.SetPreferenceVideoPreviewRotation(savedVideoPreviewRotation);
		return savedVideoPreviewRotation;
	}
	
	/// <summary>
	/// Mobile shows no button; otherwise it sits inside the preview's upper-right world corner,
	/// half a unit lower in z, with axes swapped for turned corners.
	/// </summary>
	void PositionVideoPreviewButton(){
		if(!game.gameInput.isMobile){
			monitor.videoPreviewZoom.Show();
			if(corner == VideoPreview.Corners.UpLeft || corner == VideoPreview.Corners.DownRight) {
				monitor.videoPreviewZoom.transform.position = new Vector3(  	transform.position.x + transform.lossyScale.x / 2 - monitor.videoPreviewZoom.transform.lossyScale.x / 2, 
				                                                          		transform.position.y + transform.lossyScale.y / 2 - monitor.videoPreviewZoom.transform.lossyScale.y / 2, 
				                                                          		transform.position.z - .5f);
			}else{
				monitor.videoPreviewZoom.transform.position = new Vector3(  	transform.position.x + transform.lossyScale.y / 2 - monitor.videoPreviewZoom.transform.lossyScale.x / 2, 
				                                                          		transform.position.y + transform.lossyScale.x / 2 - monitor.videoPreviewZoom.transform.lossyScale.y / 2, 
				                                                          		transform.position.z - .5f);
			}
		}
	}
}
