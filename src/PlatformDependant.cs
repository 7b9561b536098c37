/*
 * Turns off the Camera of every object in _cameras unless the app runs on one of the platforms in
 * _platforms; with _platforms empty, all of them are disabled.
 */
using System;using System.Collections;
using UnityEngine;

public class PlatformDependant : MonoBehaviour {
    public GameObject[] _cameras;
    public RuntimePlatform[] _platforms;
    
	// Use this for initialization
	void Start () {
        foreach(RuntimePlatform _platform in _platforms) {
            if(Application.platform == _platform) {
                return;
            }
        }
        foreach(GameObject _camera in _cameras) {
            _camera.GetComponent<Camera>().enabled = false;
        }
        return;
	}
}
