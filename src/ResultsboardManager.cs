/*
 * Drives the end-of-game results board. ShowBoard clears the value texts, sets the stat labels for
 * the current game mode and raises the animator's "Show" flag. ShowScoreAnimation then runs a
 * coroutine, but only while that flag is set. The coroutine fills the values from Globals,
 * schedules the follow-up menu and counts the total up under a looping sound, ending on a success
 * sound. HideMenu lowers the flag, so ShowScoreAnimation does nothing until ShowBoard runs again.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ResultsboardManager : MonoBehaviour
{
	public static ResultsboardManager instance
	{
		get;
		private set;
	}

	public TMPro.TextMeshPro _stat1Key;
	public TMPro.TextMeshPro _stat2Key;
	public TMPro.TextMeshPro _stat3Key;
	public TMPro.TextMeshPro _stat4Key;

	public TMPro.TextMeshPro _stat1Value;
	public TMPro.TextMeshPro _stat2Value;
	public TMPro.TextMeshPro _stat3Value;
	public TMPro.TextMeshPro _stat4Value;
	public TMPro.TextMeshPro _total;

	public AudioSource _audioLoop;
	public AudioSource _audioSuccess;

	private Animator _animator;

	void Awake ()
	{
		if (instance != null) {
			Debug.LogError ("No more than 1 Statsboard");
			// DestroyImmediate on this removes only this component, not its GameObject, and the
			// return leaves instance pointing at the first board.
			DestroyImmediate (this);
			return;
		}

		instance = this;
	}

	void Start ()
	{
		_audioLoop.Stop ();
		_audioSuccess.Stop ();
		_animator = GetComponent<Animator> ();
	}

	public void ShowBoard ()
	{
		OculusUIManager.instance.CloseAllMenus ();

		_stat1Value.text = string.Empty;
		_stat2Value.text = string.Empty;
		_stat3Value.text = string.Empty;
		_stat4Value.text = string.Empty;
		_total.text = string.Empty;

		// A mode matching none of these branches leaves the labels from the previous call.
		if ("arcade" == Globals.gameMode || "multiplayer" == Globals.gameMode) {
			_stat1Key.text = "Caught balls:";
			_stat2Key.text = "Longest combo:";
			_stat3Key.text = "Swish count:";
			_stat4Key.text = "Rimshot duration:";
		} else if ("survival" == Globals.gameMode) {
			_stat1Key.text = "Caught balls:";
			_stat2Key.text = "Game duration:";
			_stat3Key.text = "Impacts count:";
			_stat4Key.text = string.Empty;
		} else if ("ultimate" == Globals.gameMode) {
			_stat1Key.text = "Caught balls:";
			_stat2Key.text = "Game duration:";
			_stat3Key.text = string.Empty;
			_stat4Key.text = string.Empty;
		}

		_animator.SetBool ("Show", true);
	}

	public void ShowScoreAnimation ()
	{
		if (_animator.GetBool ("Show")) {
			StartCoroutine (StatsAnimationCoroutine ());
		}
	}

	private IEnumerator StatsAnimationCoroutine ()
	{
		// Percentage of launched balls that were caught, rounded; e.g. 15 caught of 20 launched
		// gives 75. Zero launches give 0 instead of dividing by zero.
		int catchRate = Launcher.singleton._launchedBalls == 0 ? 0 : (int)Mathf.Round (100f * Globals.homeScore / Launcher.singleton._launchedBalls);

		if ("arcade" == Globals.gameMode || "multiplayer" == Globals.gameMode) {
			_stat1Value.text = Globals.homeScore + " (" + catchRate + "%)";
			_stat2Value.text = Globals.longestCombo.ToString ();
			_stat3Value.text = Globals.swishCount.ToString ();
			_stat4Value.text = Globals.rimshotDuration.ToString ("N1") + " sec";
			yield return new WaitForSeconds (0.35f);
		} else if ("survival" == Globals.gameMode) {
			_stat1Value.text = Globals.homeScore + " (" + catchRate + "%)";
			_stat2Value.text = PhaseManager.instance.GetGameDuration ().ToString ("N") + " sec";
			_stat3Value.text = Globals.impactsCount.ToString ();
			yield return new WaitForSeconds (0.35f);
		} else if ("ultimate" == Globals.gameMode) {
			_stat1Value.text = Globals.homeScore.ToString ();
			_stat2Value.text = PhaseManager.instance.GetGameDuration ().ToString ("N") + " sec";
			yield return new WaitForSeconds (0.35f);
		}

		// With a zero score the menu opens at once, otherwise after 0.9 s, while the count-up
		// below keeps running.
		Invoke ("OpenMenu", Globals.playerScore == 0 ? 0 : 0.9f);
		_audioLoop.Play ();

		int iterations = 60;
		for (int i = 0; i <= iterations; ++i) {
			// Integer steps from 0 to the final score over about one second; e.g. a score of 120
			// shows 60 at step 30. A score of 0 stops at the first step.
			int tempScore = i * Globals.playerScore / iterations;
			_total.text = tempScore.ToString ("### ### ### ##0");
			if (tempScore >= Globals.playerScore) {
				break;
			}
			yield return new WaitForSeconds (1.0f / iterations);
		}

		_audioLoop.Stop ();
		_audioSuccess.Play ();
	}

	void OpenMenu ()
	{
		OculusUIManager.instance.OpenMenu ("HideScoreboardMenu");
	}

	public void HideMenu ()
	{
		_animator.SetBool ("Show", false);
	}
}
