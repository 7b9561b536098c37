/*
 * Keeps the in-world scoreboard's home score and clock text up to date. Start looks up the Time,
 * GuestScore and HomeScore objects by path and takes the Timer from the Time object; Update then
 * reads that timer every frame. Scoring, resetting and time updates go to every peer as a
 * NetworkView RPC when SetNetworkView has supplied one. Without one they call the matching Do
 * method directly, so the Do methods are where the text actually changes.
 */
using UnityEngine;
using System.Linq;

public class ScoreBoard : MonoBehaviour
{
    public static ScoreBoard Instance { get; private set; }

    private TMPro.TextMeshPro _time;

    private TMPro.TextMeshPro _guestScore;
    private TMPro.TextMeshPro _homeScore;

    private Timer _timer;
    private NetworkView _networkView;
	private int _lastRemainingSeconds = -1;
	public GameObject _bonusIndicator;

    private void Awake()
    {
        // If there is an instance, and it's not me, delete myself.

        if (Instance != null)
        {
            enabled = false;
            DestroyImmediate(this);
        }
        else
        {
            Instance = this;
        }
    }

    // Use this for initialization
    void Start ()
    {
        GetComponents();

		SetBonusIndicatorState (false);
    }

    private void GetComponents()
    {
        // Each missing object or component is logged, and the matching field stays null.
        var timeGameObject = GameObject.Find("Scoreboard/Time");
        if (timeGameObject == null)
        {
            Debug.LogError("No Scoreboard/Time GameObject found.");
        }
        else
        {
            _time = timeGameObject.GetComponent<TMPro.TextMeshPro>();
            _timer = timeGameObject.GetComponent<Timer>();
            if (_time == null)
                Debug.LogError("No TextMeshPro attached to the GameObject Scoreboard/Time.");
            if (_timer == null)
                Debug.LogError("No Timer attached to the GameObject Scoreboard/Time.");
        }

        var guestScoreGameObject = GameObject.Find("Scoreboard/GuestScore");
        if (guestScoreGameObject == null)
        {
            Debug.LogError("No Scoreboard/GuestScore GameObject found.");
        }
        else
        {
            _guestScore = guestScoreGameObject.GetComponent<TMPro.TextMeshPro>();
            if (_guestScore == null)
                Debug.LogError("No TextMeshProPro attached to the GameObject Scoreboard/GuestScore.");
        }

        var homeScoreGameObject = GameObject.Find("Scoreboard/HomeScore");
        if (homeScoreGameObject == null)
        {
            Debug.LogError("No Scoreboard/HomeScore GameObject found.");
        }
        else
        {
            _homeScore = homeScoreGameObject.GetComponent<TMPro.TextMeshPro>();
            if (_homeScore == null)
                Debug.LogError("No TextMeshPro attached to the GameObject Scoreboard/HomeScore.");
        }
    }

    // Update is called once per frame
    void Update ()
    {
        UpdateTimeTextMesh();
    }

    public void Score()
    {
        if (_networkView)
        {
            // RPCMode.All runs DoScore on every peer, this one included, through the [RPC] methods
            // on the NetworkView's object.
            _networkView.RPC("DoScore", RPCMode.All);
        }
        else
        {
            DoScore();
        }
    }

    public void DoScore()
    {
        // Increments the shared Globals.homeScore on each peer that receives the call.
        Globals.homeScore++;
        UpdateScoreTextMesh(_homeScore, Globals.homeScore);
    }


    public void ResetScoreBoard()
    {
        if (_networkView)
        {
            _networkView.RPC("DoReset", RPCMode.All);
        }
        else
        {
            DoReset();
        }
    }

    public void DoReset()
    {
        Globals.homeScore = 0;
        _homeScore.text = "00";

        // -1 matches no whole second, so the next Update refreshes the clock in the timed modes.
        _lastRemainingSeconds = -1;
        _time.text = "-:-";
    }

    private void UpdateScoreTextMesh(TMPro.TextMeshPro target, int value)
    {
        // Caps the shown value at 9999 and pads it to two digits; e.g. 7 shows "07" and 12345
        // shows "9999".
        var maxScore = Mathf.Min(9999, value);
        target.text = maxScore.ToString().PadLeft(2, '0');
    }

    private void UpdateTimeTextMesh()
    { 
        var updateNow = false;
        var time = _timer.GetTime();
        // Survival sends the time every frame because it shows hundredths. Other timed modes send
        // only when the whole second changes, so a networked game sends one RPC per second rather
        // than one per frame.
        switch (Globals.gameMode)
        {
            case "survival":
            {
                updateNow = true;
                break;
            }
            case "ultimate": // no timer for ultimate mode
            {
                return;
            }
            default:
            {
                if ((int)time != _lastRemainingSeconds)
                {
                    updateNow = true;
                    _lastRemainingSeconds = (int)time;
                }
                break;
            }
        }

        if (updateNow)
        {
            if (_networkView)
            {
                _networkView.RPC("DoUpdateTime", RPCMode.All, time);
            }
            else
            {
                DoUpdateTime(time);
            }
        }
    }

    public void DoUpdateTime(float time_)
    {
        // Other modes, such as ultimate, leave the text as it is.
        if (Globals.gameMode == "arcade" || Globals.gameMode == "multiplayer" || Globals.gameMode == "practice")
        {
            // Minutes and seconds, with minutes capped at 99; e.g. 125.7 gives "02:05".
            var minutes = (int)Mathf.Min(99f, Mathf.Floor(time_ / 60));
            var seconds = (int)Mathf.Floor(time_ % 60);
            _time.text = string.Format("{0}:{1}", minutes.ToString().PadLeft(2, '0'), seconds.ToString().PadLeft(2, '0'));
        }
        else if (Globals.gameMode == "survival")
        {
            // Whole seconds capped at 99, then hundredths; e.g. 7.456 gives "07:45".
            var seconds = (int)Mathf.Min(99f, Mathf.Floor(time_));
            var dseconds = (int)Mathf.Floor((time_ * 100f) % 100f);
            _time.text = string.Format("{0}:{1}", seconds.ToString().PadLeft(2, '0'), dseconds.ToString().PadLeft(2, '0'));
        }
    }

    public void SetNetworkView(NetworkView view)
    {
        _networkView = view;
    }

	public void SetBonusIndicatorState (bool state_)
	{
		// Start calls this with false, so the indicator begins hidden.
		_bonusIndicator.SetActive (state_);
	}
}
