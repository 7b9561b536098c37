/*
 * On quit, if the session has sent a score or a newer game version is known, cancels the quit and
 * loads the PostGameScreen scene 0.1 s later.
 */
using UnityEngine;

public class OnQuit : MonoBehaviour 
{
	void OnApplicationQuit()
	{
		bool doesSessionActuallyExist = false;
		if (Session.instance.scoreSent || Session.instance.newVersion > Session.instance.gameVersion)
			doesSessionActuallyExist = true;

		if (doesSessionActuallyExist) 
		{
			Application.CancelQuit ();
			Invoke ("LaunchExitScene", 0.1f);
		}
	}

	void LaunchExitScene ()
	{
		Application.LoadLevel ("PostGameScreen");
	}
}
