/*
 * Menu button that, once its focus completes, plays its sound, restarts an optional child particle
 * effect and, 0.4 s later, passes its action string to OculusUIManager, which also places it using
 * _depth and the angle fields.
 */
using UnityEngine;

public class FocusButton : FocusableControl 
{

	public string _action;
	public float _depth;
	public float _desiredAngle;
	public float _currentAngle;

	ParticleSystem _particle;

	void Start()
	{
		_particle = GetComponentInChildren<ParticleSystem>();

		if(_particle != null)
		{
			_particle.playOnAwake = true;
			// Kept inactive until triggered; with playOnAwake set, each reactivation plays the
			// effect from its start.
			_particle.gameObject.SetActive(false);
		}
	}

	public override void Trigger()
	{
		GetComponent<AudioSource>().Play();

		if(_particle != null)
		{
			_particle.gameObject.SetActive(false);
			_particle.gameObject.SetActive(true);
		}

		Invoke("ActivateAction",0.4f);
	}

	void ActivateAction()
	{
		OculusUIManager.instance.ValidateButton(_action);
	}
}
