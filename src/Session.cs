/*
 * Keeps one Session alive across scene loads, holding the session id, the score-sent flag, the
 * goodbye text and the version numbers. On Start it fetches the latest version number and a
 * goodbye text over HTTP into that instance.
 */
using System;using System.Collections;
using System.Globalization;
using UnityEngine;

public class Session : MonoBehaviour {

    public static Session instance {
        get;
        private set;
    }

    public string id {
        get;
        set;
    }

    public bool scoreSent {
        get;
        set;
    }

    public string goodbyeText {
        get;
        set;
    }

    public float gameVersion {
        get;
        set;
    }

    public float newVersion {
        get;
        set;
    }

    void Awake() {
        // A second Session removes only this component, not its GameObject, and the first one
        // stays as instance.
        if(instance != null) {
            DestroyImmediate(this);
            return;
        }

        instance = this;

        //	No session ID at the start
        id = string.Empty;

        scoreSent = false;
        goodbyeText = string.Empty;
        gameVersion = 0.2f;
        newVersion = 0f;

        DontDestroyOnLoad(gameObject);

        GetLatestVersionNumber();
    }

    void Start() {
        StartCoroutine(GetLatestVersionNumber());
        StartCoroutine(GetGoodbyeText());
    }

    public IEnumerator GetLatestVersionNumber() {
        string url = "http://scores.example/baskhead/latestVersion.html";
        WWW www = new WWW(url);

        yield return www;
        if(www.error == null && www.text != string.Empty) {
            float newVersionNumber = 0;

            // Parses with the invariant culture so a reply like "0.3" reads the same under any
            // device locale; on failure newVersion becomes 0.
            if(!float.TryParse(www.text, NumberStyles.Float, CultureInfo.InvariantCulture, out newVersionNumber)) {
                Debug.LogError("Couldn't parse the new version number.");
            }

            instance.newVersion = newVersionNumber;
        }
    }

    public IEnumerator GetGoodbyeText() {
        string url = "http://scores.example/baskhead/goodbyeText.html";
        WWW www = new WWW(url);

        yield return www;
        // Whitespace-only replies are ignored, and any other text is stored untrimmed.
        if(www.error == null && www.text.Trim() != string.Empty) {
            instance.goodbyeText = www.text;
        }
    }
}
