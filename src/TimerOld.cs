/*
 * An older clock derived from Time.time, where elapsed time is lastTime minus firstTime. GetTime
 * reports the seconds left out of maxSeconds in arcade and survival, or the seconds elapsed in
 * practice, clamped to 0..5999.
 */
using UnityEngine;

public class TimerOld : MonoBehaviour
{
	public int maxSeconds = 45;

	private float firstTime;
	private float lastTime;
	private float timeBoost;

	void Start ()
	{
		Reset ();
	}

	void Update ()
	{
		if (Globals.phase != Phase.MainMenu && Globals.phase != Phase.Paused) {			
			if (Globals.gameMode == "arcade" || Globals.gameMode == "survival") {
				lastTime = Time.time;
				float time = maxSeconds - (lastTime - firstTime);
				// Moving the start back by the accumulated Accelerate seconds, truncated to whole
				// seconds, makes the elapsed time jump forward; e.g. a boost of 1.7 moves it by 1
				// and the 0.7 is dropped.
				firstTime -= (int)timeBoost;
				timeBoost = 0;

				if (time < 0) {
					PhaseManager.instance.EndGame (false);
				}
			} else if (Globals.gameMode == "practice") {
				lastTime = Time.time;

				firstTime -= (int)timeBoost;
				timeBoost = 0;
			}
		}
	}
	
	public int GetTime ()
	{
		if (Globals.gameMode == "arcade" || Globals.gameMode == "survival") {
			return (int)Mathf.Clamp (maxSeconds - (lastTime - firstTime), 0, 5999);
		} else if (Globals.gameMode == "practice") {
			return (int)Mathf.Clamp (lastTime - firstTime, 0, 5999);
		}
		return 0;
	}

	public void Reset ()
	{
		lastTime = Time.time;
		firstTime = lastTime;
	}

	public void Accelerate (float seconds)
	{
		timeBoost += seconds;
	}
}
