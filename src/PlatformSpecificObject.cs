/*
 * Enables or disables its GameObject in Awake, depending on whether Unity reports a mobile
 * platform.
 */
using UnityEngine;

public class PlatformSpecificObject : MonoBehaviour
{
	[Tooltip("Check to enable the GameObject on mobile.")]
	public bool _displayOnMobile = true;	
	[Tooltip("Check to enable the GameObject on PC.")]
	public bool _displayOnPC = true;
	
	void Awake()
	{
		if(Application.isMobilePlatform) gameObject.SetActive(_displayOnMobile);
		else gameObject.SetActive(_displayOnPC);	
	}
}
