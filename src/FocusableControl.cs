/*
 * Base for focusable controls: while another collider is inside this trigger, a value fills over
 * _focusTime seconds, and it drains twice as fast otherwise. Reaching full fires Trigger once,
 * then waits until the collider exits; progress is shown through the material's _Cutoff.
 */
using UnityEngine;

public class FocusableControl : MonoBehaviour 
{
	public Renderer _renderer;
	public bool _isOn;
	public float _focusTime = 1.5f;
	bool _isFocused;

	float _currentValue;
	bool _isTriggered;

	void OnTriggerEnter(Collider other)
	{
		_isFocused = true;
	}

	void OnTriggerExit(Collider other)
	{
		_isFocused = false;
		_isTriggered = false;
	}

	void Update()
	{
		if(_isOn && _renderer != null)
		{
			float divider = Time.deltaTime / _focusTime;
			// With _focusTime 1.5, filling from 0 takes 1.5 s and draining from full takes 0.75 s;
			// a click while focused fills it at once.
			_currentValue += (_isFocused ? 1 : -2) * divider;

			if(_isFocused && Input.GetMouseButtonDown(0))
				_currentValue = 1;

			if(!_isTriggered && _currentValue >= 1f)
			{
				_currentValue = 0f;
				_isFocused = false;
				_isTriggered = true;
				Trigger();
			}

			_currentValue = Mathf.Clamp(_currentValue, 0, 1);
			_renderer.material.SetFloat("_Cutoff", 1 - _currentValue);
		}
	}

	void Reset()
	{
		_isFocused = false;
		_isTriggered = false;
		_currentValue = 0f;
	}

	public virtual void Trigger(){}
}
