/*
 * Logs an error on each left click while _p is unassigned.
 */
using UnityEngine;

public class Test : MonoBehaviour
{
	public ParticleSystem _p;

	void Start ()
	{
	}

	void Update ()
	{
		if (Input.GetMouseButtonDown (0)) {
			if (null == _p) {
				Debug.LogError ("No particle found. Error.");
			}
		}
	}
}
