/*
 * Opens pages in the system browser: one URL carries the current session id so a score can be
 * shared, the other is fixed.
 */
using UnityEngine;
using UnityEngine.UI;

public class FacebookFeatures : MonoBehaviour 
{
	public Text buttonText;

	private void ShareScoreOnFacebook()
	{
		string formattedMessage = ("http://game.example/baskhead/score/" + Session.instance.id);
		Application.OpenURL(formattedMessage);
	}

	void UpdateGame()
	{
		string formattedMessage = ("http://share.oculus.com/app/baskhead");
		Application.OpenURL(formattedMessage);
	}
}
