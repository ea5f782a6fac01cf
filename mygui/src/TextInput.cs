/*
 * Runs a numeric text field over a MyGUI label and cursor image; Initialize must precede Start,
 * which reads what it resolves. On mobile, Update opens a number-pad keyboard, mirrors its text
 * into the label and passes the final text to the delegate. Elsewhere OnGUI edits at the cursor
 * from key presses once blinking has begun. After each edit AlignLabel and SetCursorPosition
 * reposition the label and cursor.
 */
using UnityEngine;

namespace mygui {
public class TextInput : MonoBehaviour {
	private MyGUI myGUI;
	
	private Transform label;
	private TextMesh textMesh;
	private Transform cursor;
	
	private TextInputDelegate del;
	
	private CursorMode cursorMode;
	private int cursorPos, maxLength;
	
	private Vector3 labelLeftAlignment;
	
	// for mobile text input
	private TouchScreenKeyboard mobileKeyboard;
	private string mobileInputString;
	private bool isInMobileKeyboardMode;

	public enum CursorMode {
		Off,
		BlinkOn,
		BlinkOff
	}

	void Awake() {
		isInMobileKeyboardMode = false;
	}

	public void Initialize(MyGUI mG, int label_, int cursor_, TextInputDelegate del_, int maxLength_) {
		myGUI = mG;
		maxLength = maxLength_;
		del = del_;
		isInMobileKeyboardMode = false;

		this.label = myGUI.Label(label_).transform;
		this.cursor = myGUI.Image(cursor_).transform;
		this.textMesh = myGUI.Label(label_).myText;
		// Left edge of the label (center minus half its width), the anchor the text grows from.
		labelLeftAlignment = new Vector3(label.position.x - label.renderer.bounds.size.x/2, label.position.y, label.position.z);
		this.cursorMode = CursorMode.Off;
		cursorPos = textMesh.text.Length;
		SetCursorPosition();	
	}
	
	
	void Start() {
		// Initialize leaves the mode Off, so on desktop blinking starts here, and the first blink
		// switches OnGUI input on.
		if (myGUI.gameInput.isMobile || cursorMode != CursorMode.Off) {
			cursor.renderer.enabled = false;
		} else {
			InvokeRepeating("BlinkCursor", 0, 0.5f);
		}
	}
	
	
	void Update () {
		if (myGUI.gameInput.isMobile) {
			if (!isInMobileKeyboardMode) {
				isInMobileKeyboardMode = true;
				mobileInputString = textMesh.text;
				mobileKeyboard = TouchScreenKeyboard.Open(mobileInputString, TouchScreenKeyboardType.NumberPad, false, false, false, false, "");			
			} else {
				if (isInMobileKeyboardMode && mobileKeyboard.done) {
					del(mobileKeyboard.text);
					// Clearing the flag makes the next Update open a fresh keyboard with the
					// current text.
					isInMobileKeyboardMode = false;
				}	
			}

			if (textMesh.text != mobileKeyboard.text) {
				textMesh.text = mobileKeyboard.text;
				cursorPos = textMesh.text.Length;
				AlignLabel();
				SetCursorPosition();
			}
		}
	}
	
	
	void OnGUI() {
		if (cursorMode != CursorMode.Off) {
			Event e = Event.current;
			if (e.isKey && e.type == EventType.KeyDown){
				if (e.keyCode == KeyCode.Backspace && textMesh.text != "" && cursorPos > 0) {
					// Removes the character before the cursor: "123" with cursor 2 becomes "13"
					// with cursor 1.
					cursorPos--;
					textMesh.text = textMesh.text.Substring(0, cursorPos) + textMesh.text.Substring(cursorPos+1);
					AlignLabel();
					SetCursorPosition();
				} else if (e.keyCode == KeyCode.Delete && cursorPos < textMesh.text.Length) {
					textMesh.text = textMesh.text.Substring(0, cursorPos) + textMesh.text.Substring(cursorPos+1);
					AlignLabel();
					SetCursorPosition();
				} else if (e.keyCode == KeyCode.Return && textMesh.text != ""){
					del(textMesh.text);
				} else if (e.keyCode == KeyCode.LeftArrow && cursorPos > 0) {
					cursorPos--;
					SetCursorPosition();
				} else if (e.keyCode == KeyCode.RightArrow && cursorPos < textMesh.text.Length) {
					cursorPos++;
					SetCursorPosition();
				} else if (textMesh.text.Length < maxLength && char.IsDigit(e.character)) {
					textMesh.text = textMesh.text.Insert(cursorPos, e.character.ToString());
					cursorPos++;
					AlignLabel();
					SetCursorPosition();
				}
				// Consumes every key-down while editing, including ignored keys.
				e.Use();
			}
		}
	}
	
	
	private void BlinkCursor() {
		if (cursorMode == CursorMode.Off || cursorMode == CursorMode.BlinkOff) {
			cursor.renderer.enabled = true;
			cursorMode = CursorMode.BlinkOn;
		} else {
			cursor.renderer.enabled = false;
			cursorMode = CursorMode.BlinkOff;
		}
	}
	
	
	private void SetCursorPosition ()
	{
		if (textMesh.text.Length == cursorPos)
			cursor.position = new Vector3(label.position.x+label.renderer.bounds.size.x/2, cursor.position.y, cursor.position.z);
		else {
			string savedText = textMesh.text;
			// Temporarily cuts the text to the part before the cursor so the bounds measure that
			// prefix, then restores it: cursor 2 in "1234" measures "12".
			textMesh.text = textMesh.text.Substring(0, cursorPos);
			cursor.position = new Vector3(labelLeftAlignment.x+label.renderer.bounds.size.x, cursor.position.y, cursor.position.z);
			textMesh.text = savedText;
		}
	}
	
	
	private void AlignLabel() {
		// Places the center half a width right of the anchor, keeping the left edge fixed as the
		// text changes.
		label.position = new Vector3(labelLeftAlignment.x+label.renderer.bounds.size.x/2, labelLeftAlignment.y, labelLeftAlignment.z);
	}
	
	
	void OnDisable() {
		// Stops the repeating blink.
		CancelInvoke();
	}
}
}
