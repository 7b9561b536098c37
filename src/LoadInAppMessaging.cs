/*
 * Fetches a text file of in-app messages from the backend and hands it to a RollingMessage for
 * display. Update retries every 120 seconds of unscaled time while the last attempt failed or none
 * has been sent, and stops after the first success. Start removes the component when no
 * RollingMessage is assigned.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class LoadInAppMessaging : MonoBehaviour
{
    /// <summary>
    /// The first Awake wins; later duplicates remove their own component.
    /// </summary>
    public static LoadInAppMessaging instance{ get; private set; }

    private RequestStatus _requestStatus = RequestStatus.NotSent;

    private float _timeBetweenRequests = 120.0f;   // time in seconds
    private float _timeToNextRequest;

    public RollingMessage _message;

    void Awake()
    {
        if ( instance != null)
        {
            DestroyImmediate(this);
            return;
        }

        instance = this;
    }

    void Start()
    {
        if (_message == null)
        {
            Debug.LogError("No RollingMessage attached to "+name);
            Destroy(this);
            return;
        }
    }

    void Update()
    {
        // check for in-app messages to display update
        if (_requestStatus != RequestStatus.Succeeded)
        {
            if ( (_requestStatus == RequestStatus.Failed) || (_requestStatus == RequestStatus.NotSent) )
            {
                _timeToNextRequest -= Time.unscaledDeltaTime;
                if (_timeToNextRequest <= 0.0f)
                {
                    _timeToNextRequest = _timeBetweenRequests; // prepare for next tentative
                    StartCoroutine(DownloadMessaging());
                }
            }
        }
    }

    IEnumerator DownloadMessaging()
    {
        _requestStatus = RequestStatus.WaitingForReply;

        int ratio = Screen.height / Screen.width * 1000;
        WWW www = new WWW("http://game-backend.example/backend/messaging.txt");
        yield return www;
        
        // Set to Failed before the checks, so an error reply leads to another attempt after
        // _timeBetweenRequests.
        _requestStatus = RequestStatus.Failed;
        if (www.error == null)
        {
            if (www.text != null)
            {
                if (_message == null)
                {
                    Debug.LogError("No RollingMessage attached to "+name);
                }
                else
                {
                    // The whole downloaded text replaces the message. The download still counts as
                    // a success when no RollingMessage is attached, so polling stops either way.
                    _message._messageToDisplay = www.text;
                }
                _requestStatus = RequestStatus.Succeeded;
            }
            else
            {
                Debug.LogError("Can't find the downloaded string.");
            }
        }
    }   
}
