/*
 * Runs the intro scene. Start begins loading the next scene in the background with activation held
 * back and fades in the pictogram materials. The loaded scene is switched in only once
 * LaunchNextScene has been called and the load coroutine has set its ready flag.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using TMPro;

public class Intro : MonoBehaviour {

    public FocusButtonIntro _button;
    public AudioSource _audio;
    public Material[] _mats;

    private bool _nextSceneIsReady = false;
    private AsyncOperation _async;
    private bool _launchNextScene = false;

    void Start () {
        StartCoroutine(LoadNextScene());
        StartCoroutine(DisplayPictograms());
    }

    void Update () {
        if (_launchNextScene && _nextSceneIsReady) {
            _async.allowSceneActivation = true;
        }
    }

    IEnumerator DisplayPictograms () {
        foreach (Material mat in _mats) {
            mat.SetFloat("_Alpha", 0.0f);
        }

        yield return new WaitForSeconds(0.5f);         
               
        float step = 0.05f;
        float speed = 1.0f;
        float alpha = 0.0f;
        // Alpha rises by 0.05 every 0.05 seconds, about 20 steps or one second. Float rounding can
        // end just past 1, so the loop below pins it to exactly 1.
        while (alpha < 1.0f) {
            alpha += step * speed;
            foreach (Material mat in _mats) {
                mat.SetFloat("_Alpha", alpha);
            }
            yield return new WaitForSeconds(step);
        }

        foreach (Material mat in _mats) {
            mat.SetFloat("_Alpha", 1.0f);
        }
    }

    IEnumerator LoadNextScene()
    {
        _async = UnityEngine.SceneManagement.SceneManager.LoadSceneAsync("Scenes/Oculus_Bis");
        // Holding activation keeps the loaded scene from replacing the intro until Update releases
        // it.
        _async.allowSceneActivation = false;
        yield return _async.isDone;
        _nextSceneIsReady = true;
    }

    public void AllowButtonClick()
    {
        _button._isOn = true;
    }

    public void LaunchNextScene()
    {
        _launchNextScene = true;
    }
}
