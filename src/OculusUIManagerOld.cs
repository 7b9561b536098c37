/*
 * Singleton that slides the logo vertically and a set of buttons along X and Z between shown and
 * hidden targets taken from the first button, fading the buttons by their progress. Outside
 * mobile, a phase change shows the UI in the main menu and hides it elsewhere. A validated action
 * hides the UI and is carried out once the first button is within 0.15 of its hidden X: "exit"
 * quits or advances, anything else becomes the game mode before the phase advances.
 */
using UnityEngine;

/// <summary>
/// Oculus UI manager old.
/// 
/// OLD MANAGER
/// 
/// </summary>
public class OculusUIManagerOld : MonoBehaviour 
{
	public static OculusUIManagerOld instance{ get; private set;}

	public Transform _logo;
	public GameObject _resultBoard;
	public GameObject[] _buttons;
	public GameObject _buttonSelector;

	GameObject _challengeButton;

	public float _speed = 3;
	public float _maxDist = 3;
	
	Vector3 _desiredPos;
	Vector3 _hiddenPos;
	Vector3 _displayedPos;

	Vector3 _desiredPosLogo;
	Vector3 _hiddenPosLogo;
	Vector3 _displayedPosLogo;

	bool _isAnimating;
	bool _isHiding;

	string _currentAction = string.Empty;
	Phase _lastFramePhase = Phase.MainMenu;

	bool previousHSWstate = true;

	void Awake () 
	{
		if (instance != null) 
		{
			enabled = false;
			DestroyImmediate(this);
			return;
		}
		
		instance = this;
	}

	void Start () 
	{
		if (_buttons.Length > 0) 
		{
			_challengeButton = _buttons[0];
		} else 
		{
			Debug.LogError("Buttons missing.");
		}
		
		_displayedPos = _challengeButton.transform.position;
		_hiddenPos = _displayedPos;
		// The hidden X is the shown X scaled by _maxDist: a shown X of -1.2 with _maxDist 3 gives
		// -3.6.
		_hiddenPos.x *= _maxDist;
		_desiredPos = _hiddenPos;

		_displayedPosLogo = (_logo != null) ? _logo.position : Vector3.zero;
		_hiddenPosLogo = _displayedPosLogo + Vector3.up * 8;
		_desiredPosLogo = _hiddenPosLogo;

		if (_logo != null) 
		{
			_logo.position = _hiddenPosLogo;

			Debug.Log(_logo + " pos " + _logo.position + " disp " + _displayedPosLogo + " hid " + _hiddenPosLogo);
		}

		if (_challengeButton) 
		{
			// Passing the whole gap, not a per-frame share, puts the buttons at their hidden spot
			// at once, fully transparent.
			float move = _desiredPos.x - _challengeButton.transform.position.x;
			float alphaRatio = 0;
			AnimateUI(move, alphaRatio);
			ShowUI();
		}

		_lastFramePhase = Globals.phase;
	}

	void Update () 
	{
		if (!Globals.isMobile) 
		{
			if (_challengeButton) 
			{
				if (_lastFramePhase != Globals.phase)
				{
					if (Globals.phase == Phase.MainMenu)
					{
						ShowUI();
					}
					else
					{
						HideUI();
					}
				}

				// A per-frame share of the gap, so the slide slows near its target.
				float moveX = _speed*Time.deltaTime*(_desiredPos.x - _challengeButton.transform.position.x);
				// 0 at the hidden X and 1 at the shown X; the square root raises midway values, so
				// 0.5 becomes about 0.71.
				float alpha = ((_challengeButton.transform.position.x - _hiddenPos.x)/(_displayedPos.x - _hiddenPos.x));
				alpha = Mathf.Sqrt(alpha);

				AnimateUI(moveX, alpha);

				// Only a pending action during a hide is acted on, and _isAnimating is cleared so
				// it fires once.
				if ((_currentAction != string.Empty) && _isAnimating && _isHiding) 
				{
					if (Mathf.Abs(_desiredPos.x - _challengeButton.transform.position.x) < 0.15f) 
					{
						_isAnimating = false;
						if(_currentAction == "exit")
							Exit ();
						else
						{
							Globals.gameMode = _currentAction;
							PhaseManager.instance.NextPhase();
						}
						_currentAction = string.Empty;
					}
				}
			}
		}

		_lastFramePhase = Globals.phase;
	}
	
	void AnimateUI(float move, float alphaRatio) 
	{

		if (_logo != null) 
		{
			float moveY = _speed*Time.deltaTime*(_desiredPosLogo.y - _logo.position.y);
			_logo.Translate(0, moveY, 0);
		}


		foreach(GameObject button in _buttons)
		{
			// Buttons at negative X move by +move on X and the rest by -move, mirroring the two
			// sides; every button moves by move on Z.
			if(button.transform.position.x < 0)
				button.transform.position +=  new Vector3(move, 0, move);
			else
				button.transform.position -=  new Vector3(move, 0, -move);
			
			RendererOpacity(button.transform, alphaRatio);
		}
	}
	
	void RendererOpacity(Transform tr, float alpha) 
	{
		if (tr.GetComponent<Renderer>() && tr.GetComponent<Renderer>().material.HasProperty("_Color")) 
		{
			float final = alpha;
			
			// While hiding, objects named FocusButton go fully transparent whatever the slide
			// progress.
			if(tr.name == "FocusButton" && _isHiding)
			{
				final = 0f;
			}

			// Only the alpha is replaced; the material's RGB is kept.
			tr.GetComponent<Renderer>().material.color = new Color(tr.GetComponent<Renderer>().material.color.r, tr.GetComponent<Renderer>().material.color.g, tr.GetComponent<Renderer>().material.color.b, final);
		}
		
		// Recurses so every descendant renderer gets the same alpha.
		foreach (Transform child in tr) 
		{
			RendererOpacity(child, alpha);
		}
	}

	public void ValidateButton(string action)
	{
		// We validate the action
		HideUI();
		// Stored after HideUI; Update carries it out once the slide has nearly finished.
		_currentAction = action;
	}

	public void EndGame()
	{
	}

	void HideUI()
	{
		_desiredPosLogo = _hiddenPosLogo;
		_desiredPos = _hiddenPos;
		_isAnimating = true;
		_isHiding = true;

		foreach (GameObject button in _buttons) 
		{
			// Without colliders the buttons cannot be focused while hidden.
			button.GetComponentInChildren<SphereCollider>().enabled = false;
		}
	}
	
	void ShowUI()
	{
		_desiredPosLogo = _displayedPosLogo;
		_desiredPos = _displayedPos;
		_isAnimating = true;
		_isHiding = false;

		foreach (GameObject button in _buttons) 
		{
			button.GetComponentInChildren<SphereCollider>().enabled = true;
			// Calls every Reset on the button's objects, clearing focus state left over from the
			// previous selection.
			button.BroadcastMessage("Reset");
		}
	}

	void Exit()
	{
		if(Globals.phase == Phase.MainMenu)
		{
			Application.Quit();
		}
		else
		{
			PhaseManager.instance.NextPhase();
		}
	}
}
