/*
 * Drives the game's phase state machine kept in Globals.phase and coordinates what each change
 * touches: menus, music, launcher, scoreboard, leaderboards and multiplayer scores. NextPhase is
 * the step function. It picks the next phase from the current one, runs side effects such as
 * StartGame or EndGame, and writes Globals.phase last. Update advances on its own only out of
 * WaitingForLastBall, by polling PoolManager, and it measures play time while Playing. Backboard
 * impact objects registered here are destroyed when play stops and when a game starts.
 */
using TMPro;
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.SceneManagement;

/**
 * Manages global priorities and makes sure everything in the scene is 
 * synchronized, when following the expected gameplay.
 */
public class PhaseManager : MonoBehaviour
{
    /// <summary>
    /// Set by the first PhaseManager to wake; later copies remove themselves in Awake.
    /// </summary>
    public static PhaseManager instance { get; private set; }

    private AudioSource ambiantMusic;

    private float _gameDuration;

    /// <summary>
    /// Filled by StoreBackboardImpact and emptied, with its objects destroyed, by
    /// ClearBackboardImpacts.
    /// </summary>
    private List<GameObject> _backboardImpactList = new List<GameObject>();

    private float _remainingPlayTime = 5400f;

    private void Awake()
    {
        //Singleton
        if (instance != null)
        {
            // A second PhaseManager removes only this component and leaves its GameObject in
            // place.
            enabled = false;
            DestroyImmediate(this);
            return;
        }
        instance = this;

        Input.gyro.enabled = false;
    }

    // Use this for initialization
    void Start()
    {
        ambiantMusic = GameObject.Find("AmbiantMusic").GetComponent<AudioSource>();

        if (ambiantMusic == null) {
            Debug.LogError("No ambiantMusic found.");
        }
    }
    

    // Update is called once per frame
    void Update()
    {
        switch(Globals.phase){
            case Phase.WaitingForLastBall :
                // Arcade and multiplayer rounds wait here after play stops until every active ball
                // has scored or hit the floor, then NextPhase moves on to ScoreDisplay.
                if (PoolManager.DidAllBallsTouchTheFloor()) {
                    NextPhase();
                }
                break;
            case Phase.Playing :
                // Frames longer than half a second, such as a pause or a hitch, add nothing.
                // Unscaled time keeps timeScale changes out of the count.
                if (Time.unscaledDeltaTime < 0.5f) {
                    _gameDuration += Time.unscaledDeltaTime;
                }

                break;
        }

    }

    /**
     * Launches the game only if not on mobile.
     */
    public void LaunchGame()
    {
        // Checked case by case, a mobile build never reaches StartGame from here: when not Playing
        // it returns, and when Playing the next test fails.
        if (Globals.isMobile && Globals.phase != Phase.Playing) {
            return;
        }

        // A game already running or waiting for its last ball is not restarted. Unlike NextPhase,
        // this path leaves Globals.phase unchanged.
        if (Globals.phase != Phase.Playing
            && Globals.phase != Phase.WaitingForLastBall
        )
        { 
            StartGame();
        }        
    }

    void StartGame()
    {
        // The mobile guard is repeated here because NextPhase calls StartGame directly.
        if (Globals.isMobile) { return; }

        //Set Tracking data
        Track.gameAmount++;
        // Multiplayer games raise only the overall gameAmount counter.
        if(Globals.gameMode == "arcade") {
            Track.arcadeGameAmount++;
        } else if (Globals.gameMode == "ultimate") {
            Track.ultimateGameAmount++;
        } else if (Globals.gameMode == "survival") {
            Track.survivalGameAmount++;
        }
        
        //Reset scores and combo sizes.
        Globals.homeScore            = 0;
        Globals.playerScore          = 0;
        Globals.lastComboBallID      = 0;
        Globals.currentComboSize     = 0;
        Globals.totalComboSize       = 0;
        Globals.longestCombo         = 0;
        Globals.swishCount           = 0;
        Globals.rimshotDuration      = 0f;
        Globals.impactsCount         = 0;
        // Reset so the survival score in EndGame counts only this game's time.
        _gameDuration                = 0;

        AmbiantMusicManager.instance.MusicOn();

        //Set the launcher up.
        GameObject launcher = GameObject.FindGameObjectWithTag("Launcher");
        // An existing tagged launcher is reused and only reset. A new one is loaded from Resources
        // only when none is found, and only then is its shot interval chosen by mode.
        if (launcher)
        {
            launcher.GetComponent<Launcher>().Reset();
        }
        else
        {
            launcher = (GameObject)Instantiate(Resources.Load("Launcher"));
            Launcher script = launcher.GetComponent<Launcher>();
            if (!script) {
                Debug.LogError("No Launcher script attached to the GameObject Launcher.");
                // Without a Launcher script, the rest of the setup is skipped: crosshair, menus,
                // scoreboard, whistle, impacts and cheerleaders.
                return;
            }

            if (Globals.gameMode == "arcade") {
                // Survival gets the longer 1.428 second interval. Every other mode, multiplayer
                // included, gets 1.11.
                script.shotInterval = 1.11f;
            } else if (Globals.gameMode == "survival") {
                script.shotInterval = 1.428f;
            } else { //ultimate
                script.shotInterval = 1.11f;
            }
            script.Reset();
        }

        // Hidden during play; EndGame shows it again.
        GameObject.FindWithTag("CrossHair").GetComponent<Renderer>().enabled = false;

        RollingMessage.instance.SetState(false);
        OculusUIManager.instance.CloseAllMenus();
        // Multiplayer has no board of its own, so the arcade board is shown.
        LeaderboardManager.instance.RefreshBoard((Globals.gameMode == "multiplayer") ? "arcade" : Globals.gameMode);
        GameObject.Find("Scoreboard").GetComponentInChildren<Timer>().Reset();
        GameObject.Find("Scoreboard").GetComponentInChildren<ScoreBoard>().ResetScoreBoard();

        //Play buzzer here
        GameObject.Find("Whistle").GetComponent<AudioSource>().volume = 4.0f;
        GameObject.Find("Whistle").GetComponent<AudioSource>().Play();

        //reset backboard impact
        ClearBackboardImpacts();

        CheerleaderManager.instance.SetDancingState(true);
    }

    /// <summary>
    /// Only plays the scoreboard buzzer and stops the cheerleaders; the launcher object itself is
    /// not touched here.
    /// </summary>
    public void StopLauncher()
    {
        //play buzzer here
        GameObject.Find("Scoreboard").GetComponent<AudioSource>().volume = 4.0f;
        GameObject.Find("Scoreboard").GetComponent<AudioSource>().Play();

        CheerleaderManager.instance.SetDancingState(false);
    }

    public void EndGame(bool force_ = false)
    {
        //Upload ingame values
        if ("survival" == Globals.gameMode) {
            // The survival score is counted play time in hundredths of a second and overwrites any
            // points scored: 83.4 seconds gives 8340.
            Globals.playerScore = (int)(_gameDuration * 100.0f);
        }


        //show board
        ResultsboardManager.instance.ShowBoard();

        // Multiplayer results are added to Globals.multiplayerScores in NextPhase instead.
        if (Globals.gameMode != "multiplayer") {
            LeaderboardManager.instance.UploadScore(Globals.gameMode, Globals.playerScore);
        }

        // A new best score of the session goes to the score server.
        if (Globals.playerScore > Globals.bestScore) {
            Globals.bestScore = Globals.playerScore;
            // This runs after the survival conversion, so a survival best is compared in
            // hundredths of a second.
            StartCoroutine(FindObjectOfType<NetworkManager>().SendScore());
        }

        AmbiantMusicManager.instance.MusicFadeOut();

        GameObject.FindWithTag("CrossHair").GetComponent<Renderer>().enabled = true;
        
        RollingMessage.instance.SetState(true);
    }

    /**
     * Manages global attributes modifications of the game when changing phase.
     */
    public void NextPhase()
    {
        // Starts as the current phase. Each branch below replaces it, and a phase with no branch
        // keeps its value.
        Phase newPhase = Globals.phase;

    
        if (newPhase == Phase.MainMenu)
        {
            // Multiplayer leaves the main menu for player setup instead of warm-up.
            if (Globals.gameMode == "multiplayer")
            {
                newPhase = Phase.MultiplayerMenu;
                OculusUIManager.instance.CloseAllMenus();
                OculusUIManager.instance.OpenMenu("MultiplayerMenu");
            } 
            else
            {
                newPhase = Phase.WarmUp;
            }
        }
        else if (newPhase == Phase.MultiplayerMenu)
        {
            if (Globals.gameMode == "multiplayer")
            {
                // Fewer than two players sends the game back to the main menu.
                if (Globals.numberOfPlayers > 1) {
                    newPhase = Phase.PlayerChange;
                
                    //reset scores
                    for (int i = 0; i < 10; ++i) 
                    { 
                        // Ten slots are cleared; player N's running total lives at index N minus
                        // 1.
                        Globals.multiplayerScores[i] = 0; 
                    }
                    Globals.currentPlayerNumber     = 1;

                    // Counts replays by the same group; it is sent with the MultiplayerStats event
                    // when the winner is announced.
                    Globals.multiplayerRelaunchTimes = 0;
                } else {
                    newPhase = Phase.MainMenu;
                }
            }
            else
            {
                newPhase = Phase.WarmUp;
            }
        }
        else if (newPhase == Phase.PlayerChange)
        {
            newPhase = Phase.WarmUp;
        }
        else if (newPhase == Phase.WarmUp)
        {
            // Reached through the 0.1 second Invoke below, because by then Globals.phase has been
            // set to WarmUp.
            newPhase = Phase.Playing;
            
            //Launch automatically the game here.
            StartGame();

        }
        else if (newPhase == Phase.Playing)
        {
            //Lock the launcher so it doesn't shoot anymore.
            StopLauncher();
            // Impacts are cleared both here and at game start, so none carry over between games.
            ClearBackboardImpacts();

            // Arcade and multiplayer wait for balls still in flight; other modes end at once.
            if (Globals.gameMode == "arcade" || Globals.gameMode == "multiplayer") {
                newPhase = Phase.WaitingForLastBall;
            } else {
                newPhase = Phase.ScoreDisplay;
                EndGame();
            }
        }
        else if (newPhase == Phase.WaitingForLastBall)
        {
            newPhase = Phase.ScoreDisplay;    
            EndGame();
        }
        else if (newPhase == Phase.ScoreDisplay)
        {
            if ("multiplayer" == Globals.gameMode)
            {
                //add player score to array
                Globals.multiplayerScores[Globals.currentPlayerNumber - 1] += Globals.playerScore;

                // Totals add up across relaunches because the slots are cleared only from
                // MultiplayerMenu. With three players, the number becomes 4 after player 3's game;
                // 4 is above 3, so the continue menu opens.
                Globals.currentPlayerNumber++;

                if (Globals.currentPlayerNumber > Globals.numberOfPlayers)
                {
                    newPhase = Phase.ContinueMultiplayer;
                    OculusUIManager.instance.CloseAllMenus();
                    OculusUIManager.instance.OpenMenu("ContinueMultiplayer");
                }
                else
                {
                    newPhase = Phase.PlayerChange;
                }
            }
            else
            {
                newPhase = Phase.MainMenu;
            }
        }
        else if (newPhase == Phase.ContinueMultiplayer) 
        {
            // This method leaves currentPlayerNumber above numberOfPlayers on entering
            // ContinueMultiplayer. The relaunch branch is therefore taken only if other code has
            // set the number back to 1.
            if (Globals.currentPlayerNumber == 1)
            {
                newPhase = Phase.PlayerChange;
                Globals.multiplayerRelaunchTimes++;
            }
            else {
                newPhase = Phase.AnnounceWinner;

                LadderManager.instance.ShowBoard();

                //Track
                Track.multiplayerGameAmount++;
                Dictionary<string, object> _values = new Dictionary<string, object>();
                _values.Add("numberOfPlayers", Globals.numberOfPlayers);
                _values.Add("relaunchTimes", Globals.multiplayerRelaunchTimes);
                Track.Event("MultiplayerStats", _values);
            }
        }
        else if (newPhase == Phase.AnnounceWinner)
        {
            newPhase = Phase.MainMenu;
        }
        else if (newPhase == Phase.AchievementDisplay)
        {
            newPhase = Phase.MainMenu;
        }

        // These menu and music actions depend only on the chosen phase, whichever branch picked
        // it.
        if (newPhase == Phase.MainMenu) {

            OculusUIManager.instance.CloseAllMenus();
            OculusUIManager.instance.OpenMenu("MainMenu");
        } else if (newPhase == Phase.PlayerChange) {

            OculusUIManager.instance.CloseAllMenus();
            OculusUIManager.instance.OpenMenu("NextPlayerMenu");

        } else if (newPhase == Phase.WarmUp) {

            //wait a 1/10 seconds to let the game init before launching it.
            Invoke("NextPhase", 0.1f); 
        } else if (newPhase == Phase.ScoreDisplay) {

            // When ending from Playing or WaitingForLastBall, EndGame ran earlier in this same
            // call, so menu music starts after the ambient fade-out has begun.
            AmbiantMusicManager.instance.TurnOnMenuMusic();
        }
        

        // Written last so the branches and side effects above all see the old phase. The delayed
        // WarmUp call relies on finding WarmUp stored here.
        Globals.phase = newPhase;
    }

    public void StoreBackboardImpact(GameObject obj_) {
        _backboardImpactList.Add(obj_);
    }

    public void ClearBackboardImpacts() {
        // Destroys from the end, then empties the list so no destroyed object stays referenced.
        for (int i = _backboardImpactList.Count - 1; i >= 0; i--) {
            DestroyImmediate(_backboardImpactList[i]);
        }
        _backboardImpactList.Clear();
    }

    /// <summary>
    /// Counted unscaled play time in seconds, the same value EndGame turns into a survival score.
    /// </summary>
    public float GetGameDuration() {
        return _gameDuration;
    }
}
