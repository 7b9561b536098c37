/*
 * Keeps a daily play-time preference in step with the calendar day. Update sends a server time
 * request at once, retries every 120 unscaled seconds while requests fail, and stops after one
 * succeeds. Each reply's date, or the local date when the reply is unusable, is compared with the
 * stored last playing date; a later day clears RemainingPlayTime.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Text;
using UnityEngine.Networking;

public class PlayingTimePolice : MonoBehaviour
{
    float _timeToNextRequest = 0.0f;
    bool _serverDateFound = false;
    /// <summary>
    /// Update counts down only in NotSent or Failed; WaitingForReply pauses retries until the reply
    /// arrives.
    /// </summary>
    RequestStatus _requestStatus = RequestStatus.NotSent;
    float _timeBetweenRequests = 120.0f;
    String _today = string.Empty;

    //singleton
    public static PlayingTimePolice instance { get; private set; }

	void Awake () {
        //Singleton
        if (instance != null)
        {
            DestroyImmediate(this);
            return;
        }
        instance = this;
    }

    // Use this for initialization
    void Start () {
        GetToday();

        Debug.Log("Ticks=" + UnixTimestampFromDateTime(DateTime.UtcNow));

        Debug.Log("True ticks=" + DateTime.UtcNow.Ticks);
        Debug.Log("Fake ticks=" + TimeFromUnixTimestamp(1453367055).Ticks);
        

    }

    // Update is called once per frame
    void Update () {
        if (_requestStatus != RequestStatus.Succeeded) {
            if (_requestStatus == RequestStatus.Failed || _requestStatus == RequestStatus.NotSent) {
                _timeToNextRequest -= Time.unscaledDeltaTime;
                if (_timeToNextRequest <= 0.0f) {
                    _timeToNextRequest = _timeBetweenRequests;
                    StartCoroutine(RequestServerTime());
                }
            }
        }
    }

    void GetToday () {
        _requestStatus = RequestStatus.NotSent;
        // A zero countdown makes the next Update send the first request immediately.
        _timeToNextRequest = 0.0f;
    }

    IEnumerator RequestServerTime () {
        
        _requestStatus = RequestStatus.WaitingForReply;
        WWW www = new WWW ("http://time-server.example/backend/unixtimestamp.php");
        yield return www;
        // Marked failed before parsing, so any reply that misses the success branch leaves a retry
        // scheduled.
        _requestStatus = RequestStatus.Failed;

        // The device's local date is used when the server gives an error or unreadable text.
        _today = DateTime.Today.ToString("yyyyMMdd");

        if (www.error == null) {
            if (www.text != null && Int32.TryParse(www.text, out int timestamp)) {
                _today = TimeFromUnixTimestamp(timestamp).ToLocalTime().ToString("yyyyMMdd");
                _serverDateFound = true;
                _requestStatus = RequestStatus.Succeeded;
            } else {
                Debug.LogError("Can't read the downloaded time.");
            }
        }

        int lastPlayingDate = Int32.Parse(GetLastPlayingDate());
        // yyyyMMdd strings compare as integers in calendar order. An earlier day changes nothing;
        // a later day zeroes RemainingPlayTime and stores the new day.
        if (Int32.Parse(_today) < lastPlayingDate) {
            //Time manually rolled back
        } else if (Int32.Parse(_today) > lastPlayingDate) {
            PlayerPrefs.SetInt("RemainingPlayTime",0);
            PlayerPrefs.SetString("LastPlayingDate",_today);
        }
    }

    string GetLastPlayingDate () {
        String preferenceString;
        if (PlayerPrefs.HasKey("LastPlayingDate")) {
            preferenceString = PlayerPrefs.GetString("LastPlayingDate");
            return preferenceString;
        } else {
            // On first run the stored date becomes today, so no reset happens that day.
            if (_today == string.Empty) {
                _today = DateTime.Now.ToString("yyyyMMdd");
            }
            PlayerPrefs.SetString("LastPlayingDate",_today);
            return _today;
        }
    }

    public static Int64 UnixTimestampFromDateTime(DateTime date)
     {
         Int64 unixTimestamp = date.Ticks - new DateTime(1970, 1, 1).Ticks;
         // Ticks are 100-nanosecond units: one day past the epoch is 864000000000 ticks, or 86400
         // seconds. Partial seconds are dropped.
         unixTimestamp = unixTimestamp / TimeSpan.TicksPerSecond;
         return unixTimestamp;
     }

     private static DateTime TimeFromUnixTimestamp(int unixTimestamp)
     {
         DateTime baseDate = new DateTime(1970, 1, 1);
         // Multiplying by the long constant widens the int, so the product can't overflow.
         // ToLocalTime treats the resulting unspecified kind as UTC.
         long ticks = unixTimestamp * TimeSpan.TicksPerSecond;
         DateTime dateTime = new DateTime(baseDate.Ticks + ticks);
         return dateTime;
     }
}
