/*
 * Holds the game clock as a float and changes it only outside the main menu and pause. It counts
 * down from a set duration in arcade, multiplayer and survival, counts up in practice and stands
 * still in ultimate. Reaching zero during Playing advances the phase, and in survival, crossing
 * _survivalStressThreshold switches the ambient music channel.
 */
using UnityEngine;

public class Timer : MonoBehaviour
{
	public static Timer instance {
		get;
		private set;
	}

	public float _arcadeDuration;
	public float _survivalDuration;
	public float _survivalStressThreshold;

	private float _time;

	void Awake ()
	{
		if (null != instance) {
			Debug.LogError ("There can be only one timer.");
			DestroyImmediate (this);
			return;
		}

		instance = this;
	}

	void Start ()
	{
		if (_arcadeDuration <= 0.0f) {
			Debug.LogError ("Please set a valid duration for the arcade mode.");
			DestroyImmediate (this);
			return;
		}
		if (_survivalDuration <= 0.0f) {
			Debug.LogError ("Please set a valid duration for the survival mode.");
			DestroyImmediate (this);
			return;
		}		
		Reset ();
	}

	void Update ()
	{
		if (Globals.phase != Phase.MainMenu && Globals.phase != Phase.Paused) {
			if (Globals.gameMode == "ultimate") {
				return;
			} else if (Globals.gameMode == "practice") {
				_time += Time.deltaTime;
			} else {
				// Fires only on the frame the time drops across the threshold, not on every frame
				// below it.
				if ("survival" == Globals.gameMode && _time > _survivalStressThreshold && _time - Time.deltaTime <= _survivalStressThreshold)
				{
					AmbiantMusicManager.instance.FadeToAuxiliaryChannel ();
				}
				_time -= Time.deltaTime;
				if (_time < 0.0f) {
					_time = 0.0f;
					if (Phase.Playing == Globals.phase) {
						PhaseManager.instance.NextPhase ();
					}
				}
			}
		}
	}
		
	public float GetTime ()
	{
		return _time;
	}

	public void AddTime (float amount_)
	{
		if ("survival" == Globals.gameMode)
		{
			// Raising the time above the threshold restores the main channel, and a negative
			// amount that drops it to or below the threshold switches to the auxiliary one; e.g.
			// with a threshold of 5 and a time of 4, adding 3 gives 7 and fades to main.
			if (_time <= _survivalStressThreshold && _time + amount_ > _survivalStressThreshold)
			{
				AmbiantMusicManager.instance.FadeToMainChannel ();
			}
			if (_time > _survivalStressThreshold && _time + amount_ <= _survivalStressThreshold)
			{
				AmbiantMusicManager.instance.FadeToAuxiliaryChannel ();
			}
		}

		_time += amount_;

		if ("survival" == Globals.gameMode)
		{
			_time = Mathf.Min (_time, 15.0f);
		}
	}

	public void Reset ()
	{
		if (Globals.gameMode == "arcade" || Globals.gameMode == "multiplayer") {
			_time = _arcadeDuration;
		} else if (Globals.gameMode == "survival") {
			_time = _survivalDuration;
		} else {
			_time = 0.0f;
		}
	}
}
