/*
 * Singleton for the radial menu. Start groups the FocusButtons under each non-button child of the
 * menu container by that child's name, parks them far away and fixes an arc centre below the main
 * camera. OpenMenu gives each button of one menu a target angle, CloseAllMenus sends lit buttons
 * to 360 and hides the logo and boards, and Update eases everything toward its targets. Button
 * actions return through ValidateButton, which switches menus, sets globals and advances the
 * phase.
 */
using UnityEngine;
using System.Collections.Generic;

public class OculusUIManager : MonoBehaviour 
{
	public static OculusUIManager instance{ get; private set;}

	public float _speed;
	public Transform _menuContainer;

	public Transform _logo;

	Vector3 _center;
	Vector3 _desiredPosLogo;
	Vector3 _hiddenPosLogo;
	Vector3 _displayedPosLogo;

	public Animator[] _boardAnimators;

	Dictionary<string, FocusButton[]> _menuList = new Dictionary<string, FocusButton[]>();
	string _openedMenu = string.Empty;

	float _desiredAngleOffset = 30f;
	float _maxUIAngle = 100f;

	void Awake () 
	{
		// A later duplicate removes only its own component, so the first instance stays
		// registered.
		if (instance != null) 
		{
			DestroyImmediate(this);
			return;
		}
		
		instance = this;
	}

	void Start () 
	{
		_displayedPosLogo = (_logo != null) ? _logo.position : Vector3.zero;
		_hiddenPosLogo = _displayedPosLogo + Vector3.up * 8;
		_desiredPosLogo = _hiddenPosLogo;

		if (_logo != null) _logo.position = _hiddenPosLogo;

		// We go through the menu container to build an array of the menus and their buttons and their initial position
		for (int i = 0; i < _menuContainer.childCount; i++) 
		{
			Transform container = _menuContainer.GetChild(i);
			// The children that aren't buttons are our menus
			if(container.GetComponent<FocusButton>() != null)
				continue;

			FocusButton[] fb = container.GetComponentsInChildren<FocusButton>(false);

			if(fb.Length > 0)
			{
				_menuList.Add(container.name, fb);
				foreach(FocusButton button in fb)
				{
					// Parked far away; Update moves a button onto the arc only while its angle is
					// still changing.
					button.transform.position = Vector3.one * 666f;
				}
			}
		}

		GameObject cam = GameObject.FindWithTag("MainCamera");

		if(cam == null)
		{
			Debug.LogError("No MainCamera tag found. Destroying the UI script.");
			DestroyImmediate(this);
			return;
		}

		// Buttons orbit this point, which sits 0.7 units below the camera, each at its own _depth.
		_center = cam.transform.position - Vector3.up * 0.7f;

		CloseAllMenus();
		OpenMenu("MainMenu");
	}
	
	void Update () 
	{
		Vector3 dir = (_logo != null) ? _desiredPosLogo - _logo.position : Vector3.zero;
		if(dir.magnitude > 0.1f)
		{
			// Each frame covers a fraction of the remaining gap, so the logo slows as it arrives
			// and stops once within 0.1 units.
			_logo.position += _speed * Time.deltaTime * dir;
		}

		foreach(KeyValuePair<string, FocusButton[]> fbs in _menuList)
		{
			foreach(FocusButton fb in fbs.Value)
			{
				// Angle constraints for the buttons
				float angleOffset = fb._desiredAngle - fb._currentAngle;
				if(Mathf.Abs( angleOffset )> 0.1f)
				{
					// The offset starts behind the centre and is turned about Y by the current
					// angle: at 180 it points along +Z, at 0 or 360 along -Z.
					Vector3 v = -Vector3.forward * fb._depth;

					// Eases by a share of the remaining angle; with a gap of 180, _speed 2 and a
					// 0.02 s frame, the button turns 7.2 degrees.
					fb._currentAngle += angleOffset * Time.deltaTime * _speed;
					v = Quaternion.Euler(0, fb._currentAngle, 0) * v;

					fb.transform.position = _center + v;
				}
				else if(fb._desiredAngle == 360)
				{
					// 360 and 0 face the same way, so a closed button is reset to 0 and the next
					// opening swings from there.
					fb._currentAngle = fb._desiredAngle = 0;
				}
			}
		}
	}


	public void CloseAllMenus()
	{
		_desiredPosLogo = _hiddenPosLogo;

		foreach(KeyValuePair<string, FocusButton[]> fbs in _menuList)
		{
			foreach(FocusButton fb in fbs.Value)
			{
				// Force the on buttons to be off
				if(fb._isOn)
				{
					// Closing swings lit buttons on round to the back of the circle.
					fb._desiredAngle = 360;
					fb._isOn = false;
				}
			}
		}

		foreach(Animator anim in _boardAnimators)
		{
			anim.SetBool("Show", false);
		}
	}

	public void OpenMenu(string menuName_)
	{
		_desiredPosLogo = _displayedPosLogo;

		_openedMenu = menuName_;

		// menuName_ must be a key collected in Start, otherwise the dictionary indexer throws.
		FocusButton[] fbs = _menuList[menuName_];
		int amountOfButtons = fbs.Length;
		
		if (amountOfButtons <= 0)
			return;

		// Buttons sit 30 degrees apart unless that exceeds 100 in total: 3 buttons get 150, 180
		// and 210; 5 buttons get 20 apart, from 140 to 220.
		float angle = _desiredAngleOffset * amountOfButtons > _maxUIAngle ? _maxUIAngle / amountOfButtons : _desiredAngleOffset;
		float totalAngle = angle * (amountOfButtons - 1);
		float desiredAngle = 180 - totalAngle/2f;
		
		for(int i = 0; i < amountOfButtons; i++)
		{
			fbs[i]._isOn = true;
			fbs[i]._desiredAngle = (desiredAngle  + i * angle);
		}
	}
	
	public void ValidateButton(string action)
	{
		// A null or empty action is ignored.
		if(action == null || action == string.Empty)
			return;
			

		if(action == "exit")
		{
			Exit();
		}
		else if(action.StartsWith("menu_"))
		{
			// For example "menu_Options" closes everything and opens the menu container child
			// named Options.
			action = action.Substring("menu_".Length);
			CloseAllMenus();
			OpenMenu(action);
		}
		else if (action.StartsWith("players_amount_")) 
		{
			action = action.Substring("players_amount_".Length);
			CloseAllMenus();
            // "players_amount_2" sets two players; a suffix that is not an integer makes int.Parse
            // throw.
            Globals.numberOfPlayers = int.Parse(action);
			PhaseManager.instance.NextPhase();
		}
		else 
		{
			CloseAllMenus();
			// Every remaining action, recognised or not, closes the menus and advances the phase;
			// mode names are stored first, and the other prefixes adjust the player number or hide
			// a board.
			if (action == "arcade" || action == "survival" || action == "multiplayer" || action == "ultimate") {
				Globals.gameMode = action;
			} else if (action.StartsWith ("keep_playing")) {
					Globals.currentPlayerNumber = 1;
			} else if (action.StartsWith ("announce_winner")) {
					Globals.currentPlayerNumber = 0;
			} else if (action.StartsWith ("hide_resultsboard")) {
					ResultsboardManager.instance.HideMenu ();
			} else if (action.StartsWith ("hide_ladder")) {
					LadderManager.instance.HideMenu ();
			}

			PhaseManager.instance.NextPhase ();
		}
	}
	
	public void Exit()
	{
		// In the main menu the platform quit confirmation is shown; from PlayerChange the phase is
		// set to AnnounceWinner before advancing.
		if(Globals.phase == Phase.MainMenu)
		{
			OVRManager.PlatformUIConfirmQuit();
		}
		else if(Globals.phase == Phase.PlayerChange)
		{
			// We celebrate the multiplayer score
			Globals.phase = Phase.AnnounceWinner;
			PhaseManager.instance.NextPhase();
		}
		else
		{
			PhaseManager.instance.NextPhase();
		}
	}
}
