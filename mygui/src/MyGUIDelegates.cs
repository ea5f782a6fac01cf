/*
 * Declares the callback signatures used for animation, sound, touch, text and checkbox
 * notifications, and the contract each GUI object exposes: its type, default size, touch handling
 * and sound playback.
 */
using UnityEngine;

namespace mygui {
public delegate void AnimationDelegate(GUIAnimationEvent e);
public delegate void PlaySoundDelegate(int i);
public delegate void TouchDelegate();
public delegate void GameDelegate();
public delegate void TouchDelegateInfo(GUIEvent e);
public delegate void TouchDelegateInt(int i);
public delegate void TextInputDelegate(string t);
public delegate void CheckboxDelegate(MyGUI.GUIState selectState);
	
	
// interface for GUIObjects
public interface GUIObject {
	MyGUI.GUIObjectType Type { get; }
	Vector3 DefaultSize { get; set; }
	void TouchEvent(GUIEvent e);
	void PlaySound();
}
}
