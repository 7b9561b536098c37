/*
 * On each left click, fog is switched on and its end distance grows by 20 units per second, with
 * the start distance trailing 30 units behind. Once the distance passes 60, after about three
 * seconds, the fog is switched off.
 */
using UnityEngine;

public class Warnings : MonoBehaviour {

	private bool _isAnimating;
	private float _speed = 20;
	private float _fogDist;
	private float _fogMaxDist = 60;
	private bool _isDone;

	// Use this for initialization
	void Start () {
		RenderSettings.fog = true;
		RenderSettings.fogEndDistance = 0;
		RenderSettings.fogStartDistance = 0;
	}
	
	// Update is called once per frame
	void Update () {
		if( Input.GetMouseButtonDown(0) ) {
			RenderSettings.fog = true;
			_fogDist = 0;
			_isAnimating = true;
			_isDone = false;
		}
		if( _isAnimating && !_isDone ) {
			_fogDist += Time.deltaTime*_speed;
			RenderSettings.fogEndDistance = Mathf.Max(0f, _fogDist);
			RenderSettings.fogStartDistance = Mathf.Max(0f, _fogDist-30f);
			if( !_isDone && _fogDist > _fogMaxDist ) {
				_isDone = true;
				RenderSettings.fog = false;
			}
		}
	}
}
