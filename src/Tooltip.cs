/*
 * Keeps a tooltip animator's "focused" flag in step: set on trigger entry only while the linked
 * button is on, cleared on exit, and cleared whenever the button turns off.
 */
using UnityEngine;

public class Tooltip : MonoBehaviour 
{
	public Animator _anim;
	public FocusButton _focusButton;

	bool _wasOn;

	void Start()
	{

	}

	void Update()
	{
		if(_focusButton != null)
		{
			if(_wasOn != _focusButton._isOn)
			{
				if(!_focusButton._isOn)
					_anim.SetBool("focused", false);
				_wasOn = _focusButton._isOn;
			}
		}
	}

	void OnTriggerEnter(Collider other)
	{
		if(_focusButton != null && _focusButton._isOn)
		{
			_anim.SetBool("focused", true);
		}
		else
		{
			_anim.SetBool("focused", false);
		}
	}

	void OnTriggerExit(Collider other)
	{
		_anim.SetBool("focused", false);
	}
}
