/*
 * Delays Intro's scene launch by 0.2 seconds after the button triggers.
 */
using UnityEngine;

public class FocusButtonIntro : FocusableControl
{
	public Intro _action;
	
	override public void Trigger()
	{
		Invoke("ActivateAction", 0.2f);
	}

	void ActivateAction() {
		_action.LaunchNextScene();
	}
}
