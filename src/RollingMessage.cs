/*
 * Scrolls _messageToDisplay through a window of _characterAmountToDisplay characters, moving one
 * character every _rollingDelay seconds and wrapping the start of the message in behind its end.
 * SetState(false) blanks the text and rewinds the scroll until it is turned back on.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using System.Collections;
using System.Collections.Generic;
using TMPro;

public class RollingMessage : MonoBehaviour
{
	public static RollingMessage instance
	{
		get;
		private set;
	}

	public string _messageToDisplay;
	public float _rollingDelay;
	public int _characterAmountToDisplay;
	public TextMeshPro _textMesh;

	private int _cursorPosition;
	private string _displayedText = string.Empty;
	private bool _running = true;

	void Awake ()
	{
		if (instance) {
			Debug.LogError ("Only 1 RollingMessage can exist.");
			DestroyImmediate (this);
			return;
		}

		instance = this;
	}

	// Use this for initialization
	void Start () {
		StartCoroutine (Rolling ());
	}
	
	IEnumerator Rolling ()
	{
		while (true) {
			if (0 >= _messageToDisplay.Length) {
				yield return new WaitForSeconds (_rollingDelay);
				continue;
			}

			if (false == _running) {
				_cursorPosition = 0;
				_textMesh.text = string.Empty;
				yield return new WaitForSeconds (_rollingDelay);
				continue;
			}

			// An empty or short previous window, as on the first pass, restarts the scroll from
			// the beginning.
			if (_displayedText.Length < _characterAmountToDisplay) {
				_cursorPosition = 0;
			}

			int nbBefore = _characterAmountToDisplay;
			if (_cursorPosition + _characterAmountToDisplay > _messageToDisplay.Length) {
				nbBefore = _messageToDisplay.Length - _cursorPosition;
			}
			// E.g. with "HELLO WORLD", a window of 5 and the cursor at 8, this takes "RLD" and the
			// lines below append "HE", showing "RLDHE".
			_displayedText = _messageToDisplay.Substring (_cursorPosition, nbBefore);

			// Only the characters before the cursor wrap in, so a message shorter than the window shows
			// once.
			int nbAfter = 0;
			if (nbBefore < _characterAmountToDisplay) {
				nbAfter = Mathf.Min (_characterAmountToDisplay - nbBefore, _cursorPosition);
				_displayedText += _messageToDisplay.Substring (0, nbAfter);
			}

			_textMesh.text = _displayedText;
			yield return new WaitForSeconds (_rollingDelay);

			// Messages that fit in the window stay still.
			if (_messageToDisplay.Length > _characterAmountToDisplay) {
				_cursorPosition = (_cursorPosition + 1) % _messageToDisplay.Length;
			}
		}
	}

	public void SetState (bool state_)
	{
		_running = state_;
	}
}
