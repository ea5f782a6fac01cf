/*
 * Keeps a group of radio buttons with at most one On. A touch-down plays the sound, switches the
 * selection and starts the in/out animation, whose callback then reports the selected index.
 */
using UnityEngine;
using System.Collections.Generic;

namespace mygui {
public class RadioBox {
	private MyGUI myGUI;
	private int selectedID;
	/// <summary>
	/// Maps a selection index to the ID passed to MyGUI.RadioButton.
	/// </summary>
	private Dictionary < int, int > radioButtons = new Dictionary < int, int >();
	private TouchDelegateInt valueDelegate;


	public RadioBox(MyGUI myGUI_, TouchDelegateInt valueDelegate_) {
		myGUI = myGUI_;
		valueDelegate = valueDelegate_;
		selectedID = -1;
	}
	
	
	public void TouchRadioButton(GUIEvent e) {
		if (e.type == MyGUI.GUIEventType.TouchDown) {
			e.guiObject.PlaySound();
			// The touched object's name must parse as an index added through AddRadioButton, else
			// int.Parse or the dictionary lookup throws.
			SetRadioButton(int.Parse(e.gameObject.name));			
			MyGUI.PlayButtonInOutAnimation(e, ToAnimationEvent);
		}
	}


	public void SetRadioButton(int selectedID_) {
		if (selectedID_ != selectedID) {
			// -1 means nothing selected yet, so the first selection only turns a button On.
			if (selectedID != -1)
				myGUI.RadioButton(radioButtons[selectedID]).SetState(MyGUI.GUIState.Off);
			selectedID = selectedID_;
			myGUI.RadioButton(radioButtons[selectedID]).SetState(MyGUI.GUIState.On);
		}
	}
	
	
	private void ToAnimationEvent(GUIAnimationEvent e) {
		valueDelegate(selectedID);
	}
	
	
	public void AddRadioButton(int index, int radioButtonID) {
		radioButtons.Add(index, radioButtonID);
	}
}
}
