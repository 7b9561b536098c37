/*
 * Keeps the player's five best scores per game mode in PlayerPrefs and memory, downloads world
 * records from a backend, and draws both on a board of text lines. Start clones a template line
 * into ten world and five local slots, loads the local records, and starts the first download.
 * Update retries failed downloads every 180 seconds and, while in the main menu, re-queries the
 * world rank of each local score. UploadScore inserts a new score into the local list, posts it to
 * the server and writes the returned rank back, forcing a world refresh when it lands in the top
 * ten. Persistent data uses keys of the form Record_<mode>_local_<slot>_<field>.
 */
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;

public class LeaderboardManager : MonoBehaviour
{
    /// <summary>
    /// The first Awake wins; duplicates log an error and remove their own component.
    /// </summary>
    public static LeaderboardManager instance{ get; private set; }

    // for setting up the display of the World Raking
    public GameObject _firstLine;
    public TextMeshPro _title;
    public float _lineHeight;
    public TextMeshPro _pseudoReminder;
    public TextMeshPro _competitionCategory;

    // list of all game modes
    private List<string> _gameModesList = new List<string>();
    // for displaying the world records
    private EntryDisplay[] _worldScores = new EntryDisplay[10];
    /// <summary>
    /// World slots 0-9 and local slots 0-4 are the on-screen lines built in Start.
    /// </summary>
    private EntryDisplay[] _localScores = new EntryDisplay[5];
    // dictionaries to store the world and local records
    private Dictionary<string,List<RecordEntry>> _localRecords = new Dictionary<string, List<RecordEntry>>();
    /// <summary>
    /// Per mode, in server order; the dictionary is rebuilt from scratch on every successful
    /// download.
    /// </summary>
    private Dictionary<string,List<RecordEntry>> _worldRecords = new Dictionary<string, List<RecordEntry>>();

    // for storing identification info about the player
    private string _myUsername = string.Empty;
    private string _myUID = string.Empty;

    // for access to world records
    private string _currentlyDisplayedGamemode = string.Empty;
    /// <summary>
    /// Update retries only from NotSent or Failed. WaitingForReply prevents overlapping downloads,
    /// and Succeeded stops polling until an upload reaches the top ten.
    /// </summary>
    private RequestStatus _requestStatus = RequestStatus.NotSent;
    private float _timeBetweenRequests = 180.0f;   // time in seconds
    /// <summary>
    /// Starts at 0, but the download begun in Start sets WaitingForReply first, so Update does not
    /// send a second one.
    /// </summary>
    private float _timeToNextRequest;

    // for getting up to date local ranks
    private float _timeBetweenRankOfLocalScoresRefreshRequests = 180.0f;   // time in seconds
    /// <summary>
    /// Also starts at 0, so the first rank refresh fires on the first main-menu frame.
    /// </summary>
    private float _timeToNextRefreshRequest;

    void Awake()
    {
        if ( instance != null)
        {
            Debug.LogError("Only 1 LeaderboardManager can exist.");
            DestroyImmediate(this);
            return;
        }

        instance = this;
    }

    private void Start()
    {
        // Update scoring system version
        int savedScoringSystemVersion = PlayerPrefs.GetInt("scoringSystemVersion",0);
        // A missing key reads as 0 and is stamped as version 1 without touching any records.
        if (savedScoringSystemVersion == 0)
        {
            PlayerPrefs.SetInt("scoringSystemVersion",1);
        }
        else if (1 > savedScoringSystemVersion)
        {
            // Erase all local records
            foreach (string gamemode in _gameModesList)
            {
                List<RecordEntry> _localEntries = new List<RecordEntry>();
                for (int i = 0; i < 5; i++)
                {
                    // All four fields of a slot are deleted together, keyed on whether the score
                    // field exists.
                    if (PlayerPrefs.HasKey("Record_"+gamemode+"_local_"+i+"_score"))
                    {
                        PlayerPrefs.DeleteKey("Record_"+gamemode+"_local_"+i+"_rank");
                        PlayerPrefs.DeleteKey("Record_"+gamemode+"_local_"+i+"_score");
                        PlayerPrefs.DeleteKey("Record_"+gamemode+"_local_"+i+"_name");
                        PlayerPrefs.DeleteKey("Record_"+gamemode+"_local_"+i+"_uid");
                    }
                }
            }
        }

        // set category display on main menu
        _competitionCategory.text = "<#888888>Competition category:</color> Mobile " + 1;
        
        Vector3 newPos = _firstLine.transform.localPosition;
        Quaternion newRot = _firstLine.transform.localRotation;
        Vector3 tmp = newPos;

        _worldScores[0] = _firstLine.GetComponent<EntryDisplay>();
        _worldScores[0].SetEntry(0,string.Empty,-1);

        // prepare world records numbers display
        for (int i = 1; i < 15; i++)
        {
            // Iterations 1-9 fill world slots and 10-14 fill local slots 0-4. At i == 10 an extra
            // line of spacing is added, so line i sits i line heights below the template for i <
            // 10 and i+1 line heights for i >= 10.
            if (i == 10)
            {
                newPos.y -= _lineHeight;
            }
            newPos.y -= _lineHeight;
            GameObject newObj = Instantiate(_firstLine) as GameObject;
            newObj.transform.parent = _firstLine.transform.parent;
            newObj.transform.localPosition = newPos;
            newObj.transform.localRotation = _firstLine.transform.localRotation;
            newObj.transform.localScale = _firstLine.transform.localScale;
            EntryDisplay newEntry = newObj.GetComponent<EntryDisplay>();
            
            // A clone without an EntryDisplay leaves its slot null.
            if (newEntry != null)
            {
                if (i < 10)
                {
                    _worldScores[i] = newEntry;
                }
                else
                {
                    _localScores[i-10] = newEntry;
                }
            }
            
        }

        // retrieve unique device identifier
        _myUID = SystemInfo.deviceUniqueIdentifier;

        // retrieve username from player pref or generate one
        GetUsername();
        
        // declare gamemodes
        _gameModesList.Add("arcade");
        _gameModesList.Add("survival");
        _gameModesList.Add("ultimate");

        // fill list with local records
        foreach (string gamemode in _gameModesList)
        {
            List<RecordEntry> _localEntries = new List<RecordEntry>();
            // Stops at the first missing slot, so only a contiguous run starting at slot 0 is
            // loaded.
            for (int i = 0; i < 5; i++)
            {
                if (PlayerPrefs.HasKey("Record_"+gamemode+"_local_"+i+"_score"))
                {
                    int   _rank   = PlayerPrefs.GetInt   ("Record_"+gamemode+"_local_"+i+"_rank" ,0);
                    int   _score  = PlayerPrefs.GetInt   ("Record_"+gamemode+"_local_"+i+"_score",0);
                    string _name  = PlayerPrefs.GetString("Record_"+gamemode+"_local_"+i+"_name" ,string.Empty);
                    // A missing uid field defaults to this device's UID, which is why _myUID is
                    // read earlier in Start.
                    string _uid   = PlayerPrefs.GetString("Record_"+gamemode+"_local_"+i+"_uid"  ,_myUID);
                    
                    _localEntries.Add(new RecordEntry(true, false,gamemode,_rank,_score,_name,_uid));
                }
                else
                    break;
            }
            // Each listed mode gets a list, possibly empty, so later code indexes
            // _localRecords[mode] directly.
            _localRecords.Add(gamemode,_localEntries);
        }

        StartCoroutine(DownloadWorldRecords());
    }

    public void OnApplicationPause(bool pause)
    {
        // Flushes to disk the PlayerPrefs writes made by uploads when the app goes to the
        // background; within this class, only this and OnApplicationQuit call Save.
        if (pause)
        {
           PlayerPrefs.Save(); 
        }
    }

    public void OnApplicationQuit()
    {
        PlayerPrefs.Save();
    }

    void Update()
    {
        // check for world records update
        if (_requestStatus != RequestStatus.Succeeded)
        {
            // Counts unscaled time so retries continue while the game's time scale is 0.
            if ( (_requestStatus == RequestStatus.Failed) || (_requestStatus == RequestStatus.NotSent) )
            {
                _timeToNextRequest -= Time.unscaledDeltaTime;
                if (_timeToNextRequest <= 0.0f)
                {
                    _timeToNextRequest = _timeBetweenRequests; // prepare for next tentative
                    StartCoroutine(DownloadWorldRecords());
                }
            }
        }

        // check for up to date local ranks
        _timeToNextRefreshRequest -= Time.unscaledDeltaTime;
        // The countdown runs in every phase but a request is sent only in the main menu, so an
        // expired timer fires on the first menu frame.
        if (Globals.phase == Phase.MainMenu && _timeToNextRefreshRequest <= 0.0f)
        {
            _timeToNextRefreshRequest = _timeBetweenRankOfLocalScoresRefreshRequests; // prepare for next tentative
            StartCoroutine(RefreshLocalRanks());
        }
    }

    IEnumerator DownloadWorldRecords()
    {
        _requestStatus = RequestStatus.WaitingForReply;
        WWWForm form = new WWWForm();

        form.AddField("scoringSystemVersion",1);
        form.AddField("platformCategory","Mobile");

        byte[] rawData = form.data;
        
        WWW www = new WWW("http://game-backend.example/backend/getWorldRecords.php",rawData);
        yield return www;
        
        // Marked Failed before the reply is checked, so an error or missing text is retried after
        // _timeBetweenRequests.
        _requestStatus = RequestStatus.Failed;
        if (www.error == null)
        {
            if (www.text != null)
            {
                // Parsing comes before RefreshBoard so the board reads the new dictionary.
                ParseResponse( www.text );
                RefreshBoard();
                _requestStatus = RequestStatus.Succeeded;
            }
            else
            {
                Debug.LogError("Can't find the downloaded string.");
            }
        }
    }

    IEnumerator RefreshLocalRanks()
    {
        // Sends one POST per local entry, one after another. An entry whose request errors keeps
        // its old rank, and a non-numeric reply stores -1.
        foreach (string gameMode in _gameModesList)
        {
            for (int i = 0; i < _localRecords[gameMode].Count; i++)
            {
                WWWForm form = new WWWForm();

                form.AddField("gameMode",_localRecords[gameMode][i].gameMode);
                form.AddField("score",_localRecords[gameMode][i].score);

                byte[] rawData = form.data;
                
                WWW www = new WWW("http://game-backend.example/backend/getWorldRank.php",rawData);
                yield return www;
                
                if (www.error == null)
                {
                    if (www.text != null)
                    {
                        _localRecords[gameMode][i].SetWorldRank( ParseWorldRank( www.text ) );
                    }
                    else
                    {
                        Debug.LogError("Can't read the downloaded string.");
                    }
                }
            }
        }
        RefreshBoard();     // display the new ranking numbers
    }

    /// <summary>
    /// Sends an analytics event with the score, then hands the local update and server upload to a
    /// coroutine.
    /// </summary>
    public void UploadScore (string gameMode_, int score_)
    {
        Dictionary<string, object> eventData = new Dictionary<string, object>();
        eventData.Add("score", score_);
        eventData.Add("gameMode", gameMode_);
        eventData.Add("briveno scoring system version", 1);
        eventData.Add("platform", "Mobile");
        Track.Event("Score", eventData);

        StartCoroutine(UploadScoreCoroutine(gameMode_,score_));
    }

    IEnumerator UploadScoreCoroutine(string gameMode_, int score_)
    {
        // The name comes from GetUsername, which also refreshes the nickname reminder.
        RecordEntry newEntry = new RecordEntry(false, false, gameMode_, 0, score_, GetUsername(), _myUID);
        int localRank = -1;
        bool saved = false;

        // update local score if necessary
        for (int i = 0; i < _localRecords[gameMode_].Count; i++)
        {
            // Local lists are kept in descending score order, and the new score goes before the
            // first lower score. Example: [90,80,70,60,50] with 75 gives i = 2; slot 3 moves to 4,
            // slot 2 moves to 3, and slot 2 takes 75, giving [90,80,75,70,60] with 50 dropped.
            if ( _localRecords[gameMode_][i].score < newEntry.score )
            {
                localRank = i;
                newEntry.isLocalRecord = true;
                // push the entries down one step in the local list
                for (int j = _localRecords[gameMode_].Count-1; j >= i; j--)
                {
                    // Walks from the bottom up so nothing is overwritten before it is copied, and
                    // PlayerPrefs slots get the same one-slot shift. Slot 4 is never copied
                    // onward, which caps the list at five. With fewer entries the last one is
                    // appended, so [90,80,70] plus 85 gives [90,85,80,70].
                    if (j >= 4)
                        continue;
                    if (j+1 >= _localRecords[gameMode_].Count)
                    {
                        _localRecords[gameMode_].Add(_localRecords[gameMode_][j]);
                    }
                    else
                    {
                        _localRecords[gameMode_][j+1] = _localRecords[gameMode_][j];
                    }
                    // update local records on drive
                    PlayerPrefs.SetInt("Record_"+gameMode_+"_local_"+(j+1)+"_rank" , PlayerPrefs.GetInt("Record_"+gameMode_+"_local_"+j+"_rank") );
                    PlayerPrefs.SetInt("Record_"+gameMode_+"_local_"+(j+1)+"_score", PlayerPrefs.GetInt("Record_"+gameMode_+"_local_"+j+"_score"));
                    PlayerPrefs.SetString("Record_"+gameMode_+"_local_"+(j+1)+"_name", PlayerPrefs.GetString("Record_"+gameMode_+"_local_"+j+"_name"));
                    PlayerPrefs.SetString("Record_"+gameMode_+"_local_"+(j+1)+"_uid", PlayerPrefs.GetString("Record_"+gameMode_+"_local_"+j+"_uid"));
                }
                _localRecords[gameMode_][i] = newEntry;
                PlayerPrefs.SetInt("Record_"+gameMode_+"_local_"+i+"_rank", newEntry.worldRank);
                PlayerPrefs.SetInt("Record_"+gameMode_+"_local_"+i+"_score", newEntry.score);
                PlayerPrefs.SetString("Record_"+gameMode_+"_local_"+i+"_name", newEntry.name);
                PlayerPrefs.SetString("Record_"+gameMode_+"_local_"+i+"_uid", newEntry.uid);
                saved = true;

                RefreshBoard(gameMode_);

                break;
            }
            else if ( _localRecords[gameMode_][i].score == newEntry.score )
            {
                // don't save if score is the same.
                saved = true;
                // An equal score is not stored and localRank stays -1, so the server's reply is
                // not written back.
                break;
            }
        }

        // A score lower than every kept entry is appended only while fewer than five are stored.
        if ( saved == false && _localRecords[gameMode_].Count < _localScores.Length)
        {
            int where = _localRecords[gameMode_].Count;
            localRank = where;
            _localRecords[gameMode_].Add(newEntry);

            PlayerPrefs.SetInt("Record_" + gameMode_ + "_local_" + localRank + "_rank", newEntry.worldRank);
            PlayerPrefs.SetInt("Record_"+gameMode_+"_local_"+where+"_score"   , newEntry.score     );
            PlayerPrefs.SetString("Record_"+gameMode_+"_local_"+where+"_name" , newEntry.name      );
            PlayerPrefs.SetString("Record_"+gameMode_+"_local_"+where+"_uid"  , newEntry.uid       );
        }
        
        // send score info to server via POST METHOD
        WWWForm form = new WWWForm();
        
        // The score is posted whether or not it became a local record.
        form.AddField("gameMode",newEntry.gameMode);
        form.AddField("scoringSystemVersion",1);
        form.AddField("platformCategory","Mobile");
        form.AddField("score",newEntry.score);
        form.AddField("name",newEntry.name);
        form.AddField("uid",newEntry.uid);

        byte[] rawData = form.data;
        
        WWW www = new WWW("http://game-backend.example/backend/saveScore.php",rawData);
        yield return www;

        // write new value that is obtained after score submission
        if (localRank != -1 && www.error == null)
        {
            if (www.text != null)
            {
                // The reply is expected to be a bare digit string; anything else parses to -1 and
                // is ignored.
                int guestimateRank = ParseWorldRank( www.text );
                if (guestimateRank > 0)
                {
                    _localRecords[gameMode_][localRank].SetWorldRank(guestimateRank);
                    PlayerPrefs.SetInt("Record_"+gameMode_+"_local_"+localRank+"_rank", guestimateRank);

                    // A top-ten rank zeroes the timer and reopens a Succeeded status, so Update
                    // downloads the world records on the next frame. A Failed status is also
                    // retried at once through the zeroed timer.
                    if (guestimateRank <= 10)
                    {
                        _timeToNextRequest = 0;    // to trigger world records update
                        if (_requestStatus == RequestStatus.Succeeded)
                        {
                            _requestStatus = RequestStatus.NotSent;     // to enable world records update
                        }
                    }
                }
            }
            else
            {
                Debug.LogError("Can't find the downloaded string.");
            }
        }
    }

    /// <summary>
    /// Expects bundles separated by ';', each in the form mode:rank:score:name:uid, for example
    /// arcade:1:5400:nick:id7. A bundle needs at least five fields and integer rank and score,
    /// since fields are indexed and parsed directly. Bundles with an empty field or an unknown mode
    /// are skipped.
    /// </summary>
    void ParseResponse(string res_)
    {
        // reset current world records dictionary
        _worldRecords.Clear();

        // Split records by gamemode
        string[] bundles = res_.Split(';');

        // Process each bundle to extract the international score bundles
        // For each bundle, append at the end of the dictionary according to the gamemode
        foreach (string bundle_ in bundles)
        {
            if (bundle_ == null || bundle_ == string.Empty )
            {
                continue;
            }

            string[] entryFields = bundle_.Split(':');
            if (entryFields[0] == null  || entryFields[0] == string.Empty
            ||  entryFields[1] == null  || entryFields[1] == string.Empty
            ||  entryFields[2] == null  || entryFields[2] == string.Empty
            ||  entryFields[3] == null  || entryFields[3] == string.Empty
            ||  entryFields[4] == null  || entryFields[4] == string.Empty)
            {
                continue;
            }

            string gamemode = entryFields[0];
            if ( _gameModesList.Contains(gamemode) == false )
            {
                continue;
            }

            RecordEntry entry = new RecordEntry(false, true, gamemode, int.Parse(entryFields[1]), int.Parse(entryFields[2]), entryFields[3], entryFields[4]);

            if ( _worldRecords.ContainsKey(gamemode) )
            {
                _worldRecords[gamemode].Add(entry);
            }
            else
            {
                List <RecordEntry> list = new List<RecordEntry>();
                list.Add(entry);
                _worldRecords.Add(gamemode, list);
            }
        }
    }

    // retrieve new rank value from server to update local score
    int ParseWorldRank(string str_)
    {
        if (string.IsNullOrEmpty(str_))
        {
            return -1;
        }

        // Any non-number character, such as '-', a space or a newline, gives -1; "42" gives 42.
        foreach (char c in str_)
        {
            if (char.IsNumber(c) == false)
            {
                return -1;
            }
        }
        return int.Parse(str_);
    }

    /// <summary>
    /// Returns the cached, stored or generated nickname, and updates the on-screen reminder as a
    /// side effect.
    /// </summary>
    public string GetUsername()
    {
        string name = string.Empty;
        if (_myUsername != string.Empty)
        {
            name = _myUsername;
        }
        else
        {
            name = PlayerPrefs.GetString("MyUsername",string.Empty);
            if (name != string.Empty)
            {
                _myUsername = name;
            }
            else
            {
                // Seeds the generator with the sum of char.GetNumericValue over the UID. Letters
                // count as -1 each, so "a1b2" sums to 1, and the same device gets the same seed.
                int UIDInt = 0;
                if (_myUID != string.Empty)
                {
                    foreach (char c in _myUID)
                    {
                        int digit = (int)char.GetNumericValue(c);
                        UIDInt = UIDInt + digit;
                    }
                }
                name = UsernameGenerator.RandomUsername(UIDInt);
                // The generated name is stored but not cached in _myUsername, so the next call
                // reads it back from PlayerPrefs.
                PlayerPrefs.SetString("MyUsername",name);
            }
        }
        _pseudoReminder.text = "<#888888>Your nickname is</color> "+name;
        return name;
    }

    /// <summary>
    /// An empty argument redisplays the last shown mode, falling back to the first listed mode.
    /// </summary>
    public void RefreshBoard(string gameMode_ = "")
    {
        // _gameModesList is filled in Start, so calls made before then do nothing.
        if (_gameModesList.Count <= 0)
        {
            return;
        }

        if (gameMode_ == string.Empty)
        {
            gameMode_ = _currentlyDisplayedGamemode;
            if (_gameModesList.Contains(gameMode_) == false)
            {
                gameMode_ = _gameModesList[0];
            }
        }
        _currentlyDisplayedGamemode = gameMode_;

        _title.text = Capitalize(gameMode_);
        
        List<RecordEntry> _worldEntries = null;
        List<RecordEntry> _localEntries = null;

        if ( _worldRecords.ContainsKey(gameMode_) )
        {
            _worldEntries = _worldRecords[gameMode_];
        }

        if ( _localRecords.ContainsKey(gameMode_) )
        {
            _localEntries = _localRecords[gameMode_];
        }

        // update world records display
        if (_worldEntries != null)
        {
            // Slots past the downloaded list are blanked with score -1, and entries whose uid
            // equals this device's UID are highlighted.
            for (int i = 0; i < _worldScores.Length; i++)
            {
                if (i < _worldEntries.Count)
                {
                    _worldScores[i].SetEntry(_worldEntries[i].worldRank,_worldEntries[i].name,_worldEntries[i].score);
                    if (_worldEntries[i].uid == _myUID)
                    {
                        _worldScores[i].SetMine(true);
                    }
                    else
                    {
                        _worldScores[i].SetMine(false);
                    }
                    
                }
                else
                {
                    _worldScores[i].SetEntry(0, string.Empty, -1); // empty world record position
                }
            }
        }
        else if ( _worldScores[4] != null ) // no connection to database
        {
            // Only the middle world line gets the message; the other world lines keep whatever
            // they showed before.
            _worldScores[4].SetEntry(0,"<size=+3>No internet connection</size>",-1);
        }

        // update local records display
        if (_localEntries != null)
        {
            // Every local entry is highlighted as the player's own.
            for (int i = 0; i < _localScores.Length; i++)
            {
                if (i < _localEntries.Count)
                {
                    _localScores[i].SetEntry(_localEntries[i].worldRank,_localEntries[i].name,_localEntries[i].score);
                    _localScores[i].SetMine(true);
                    
                }
                else
                {
                    _localScores[i].SetEntry(0, string.Empty, -1); // empty world record position
                }
            }
        }
    }

    /// <summary>
    /// Upper-cases the first character and each character after a space when it is a letter, so
    /// "ultimate" becomes "Ultimate".
    /// </summary>
    private string Capitalize(string in_)
    {
        string result = string.Empty;
        char prev = 'a';

        for (int i = 0; i < in_.Length; i++)
        {
            char c = in_[i];
            if (prev == ' ' || i==0)
            {
                if (char.IsLetter(c))
                {
                    result = result + char.ToUpper(c);
                }
                else
                {
                    result = result + c;
                }
            }
            else
            {
                result = result + c;
            } 
            prev = c;
        }
        return result;
    }
}
