/*
 * Moves a lever's image button along x according to a raster index and reports the index through
 * the delegate; SetPositionRemotely also stores the index in pos.
 */
using UnityEngine;

public class RasteredLever{

	public int pos;
	private mygui.ImageButton imageButton;
	private mygui.TouchDelegateInt valueDelegate;

	public RasteredLever(mygui.ImageButton imageButton_, mygui.TouchDelegateInt valueDelegate_)
	{
		imageButton = imageButton_;
		valueDelegate = valueDelegate_;
	}

	private void SetPosition(int position)
	{
		Vector3 v = imageButton.transform.localPosition;
		v.x = -.5f + position / Monitor.SENSITIVITY_LAMPS_RASTER_STEPS;
		imageButton.transform.localPosition = v;
		valueDelegate(position);
	}

	public void SetPositionRemotely(int position){
		pos = position;
		SetPosition (position);
	}
}
