// The person in the headset and physics' part: typed commands become gaze, clicks and ball
// contacts, sent to the scripts as Unity's physics would send them; `show` prints what the
// player would see.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using TMPro;
using UnityEngine;

/// <summary>
/// Keeps the state that the commands share: the ball held on the rim, the object under the gaze,
/// and when each active pool ball was first seen. The constructor hooks Engine so that Frame runs
/// on every frame and all engine output goes to the same writer as command errors.
/// </summary>
public class Player
{
    /// <summary>Game time from a ball's launch to its landing on the ground.</summary>
    public const float FlightTime = 3f;

    readonly TextWriter _out;
    /// <summary>
    /// Holds each ball seen in the active pool, with the Time.time of the frame it was first seen.
    /// The landing timer counts from that time. An entry is dropped once its ball is destroyed or
    /// leaves the pool. List order is the order balls were first seen.
    /// </summary>
    readonly List<(PoolItem ball, float time)> _launched = new List<(PoolItem, float)>();
    /// <summary>
    /// This object gets trigger enter, stay and exit messages carrying the crosshair's collider, as
    /// if the crosshair sphere had touched it.
    /// </summary>
    GameObject _gazed;
    /// <summary>
    /// Only one ball is held at a time. It gets OnCollisionStay every frame until Release clears
    /// this field.
    /// </summary>
    PoolItem _onRim;

    public Player(TextWriter output)
    {
        _out = output;
        // These are plain assignments that replace any earlier hooks, so the last Player
        // constructed receives the output and the frame callbacks.
        Engine.Output = line => _out.WriteLine(line);
        Engine.OnFrame = Frame;
    }

    /// <summary>Runs one command line; false for an unknown command or name.</summary>
    public bool Execute(string line)
    {
        // Removing empty entries makes extra spaces harmless. The argument is then rejoined with
        // single spaces, so a name with a space such as "Main Camera" still reaches
        // GameObject.Find.
        string[] words = line.Trim().Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
        // A blank line does nothing and counts as success.
        if (words.Length == 0) return true;
        string arg = words.Length > 1 ? string.Join(" ", words.Skip(1)) : null;
        switch (words[0])
        {
            case "wait":
                // Parsing uses the invariant culture, so "0.5" reads the same on any locale. A
                // missing argument is null, fails TryParse and is reported.
                if (!float.TryParse(arg, NumberStyles.Float, CultureInfo.InvariantCulture, out float seconds)) return Fail("wait takes seconds");
                Engine.Run(seconds);
                return true;
            case "look": return Look(arg);
            // Look(null) never fails; it only sends OnTriggerExit to the current target.
            case "away": Look(null); return true;
            // The mouse is pressed and the engine is stepped once, so the press is processed now
            // rather than at the next wait.
            case "click": Engine.PressMouse(); Engine.Step(); return true;
            case "basket": return ThroughRing(true);
            case "reverse": return ThroughRing(false);
            case "rim": return Rim();
            case "backboard":
                if (!float.TryParse(arg, NumberStyles.Float, CultureInfo.InvariantCulture, out float impulse)) return Fail("backboard takes an impulse");
                return Backboard(impulse);
            case "send":
                // A path is a single word here, unlike look, because the method name must be the
                // third word.
                if (words.Length != 3) return Fail("send takes a path and a method");
                GameObject target = GameObject.Find(words[1]);
                if (target == null) return Fail("No object " + words[1]);
                target.SendMessage(words[2]);
                return true;
            case "quit": Application.Quit(); return true;
            case "show": Show(); return true;
            default: return Fail("Unknown command " + words[0]);
        }
    }

    /// <summary>
    /// It returns false so that callers can write return Fail(...) and report the failure in one
    /// statement.
    /// </summary>
    bool Fail(string message)
    {
        _out.WriteLine("! " + message);
        return false;
    }

    /// <summary>
    /// Returns null when no object is tagged CrossHair, as in the post-game scene, whose builder
    /// adds no crosshair.
    /// </summary>
    static Collider Gaze()
    {
        GameObject crossHair = GameObject.FindWithTag("CrossHair");
        return crossHair != null ? crossHair.GetComponent<Collider>() : null;
    }

    bool Look(string name)
    {
        GameObject target = null;
        // An unknown name fails before anything is sent, so the current gaze target is kept.
        if (name != null && (target = GameObject.Find(name)) == null) return Fail("No object " + name);
        // Exit goes to the old target before Enter goes to the new one. Looking again at the same
        // object therefore sends it exit and then enter.
        if (_gazed) _gazed.SendMessage("OnTriggerExit", Gaze());
        _gazed = target;
        if (_gazed) _gazed.SendMessage("OnTriggerEnter", Gaze());
        return true;
    }

    /// <summary>Balls launched before this frame and neither scored nor landed, oldest first.</summary>
    IEnumerable<PoolItem> BallsInPlay()
    {
        // The strict < leaves out balls first seen in this very frame. The result keeps the order
        // of _launched.
        return _launched.Where(l => l.time < Time.time && l.ball._ballScript.IsVirgin()).Select(l => l.ball);
    }

    bool ThroughRing(bool down)
    {
        PoolItem ball = BallsInPlay().FirstOrDefault();
        if (ball == null) return Fail("No ball in play");
        Transform ring = HoopPart("HoopRing/RingCenter");
        Collider goal = ring.GetComponent<Collider>();
        // The offset of 0.2 equals the RingCenter trigger radius set in Scenes. For "basket" the
        // ball enters 0.2 above the centre and exits 0.2 below it; "reverse" swaps the two
        // positions.
        Vector3 step = ring.up * 0.2f;
        ball._transform.position = ring.position + (down ? step : -step);
        ball._gameObject.SendMessage("OnTriggerEnter", goal);
        ball._transform.position = ring.position - (down ? step : -step);
        ball._gameObject.SendMessage("OnTriggerExit", goal);
        // A ball scored from the rim is released first, so it stops receiving OnCollisionStay.
        if (ball == _onRim) Release();
        return true;
    }

    static Transform HoopPart(string path)
    {
        // Works only in the main scene, where the Hoop-tagged object has these children. A path
        // that is not found returns null, and callers use the result unchecked.
        return GameObject.FindWithTag("Hoop").transform.Find(path);
    }

    static Collision Contact(Transform with, Vector3 velocity, Vector3 impulse)
    {
        // The Collision has one contact point, placed at the other collider's position, with its
        // normal facing against that transform's forward.
        return new Collision
        {
            collider = with.GetComponent<Collider>(),
            relativeVelocity = velocity,
            impulse = impulse,
            contacts = new[] { new ContactPoint { point = with.position, normal = -with.forward } }
        };
    }

    bool Rim()
    {
        // The ball already on the rim is skipped, so a second "rim" puts the next ball there and
        // releases the first.
        PoolItem ball = BallsInPlay().FirstOrDefault(b => b != _onRim);
        if (ball == null) return Fail("No ball in play");
        if (_onRim != null) Release();
        Transform rim = HoopPart("RingCollider");
        _onRim = ball;
        ball._transform.position = rim.position;
        // The ball arrives falling at 2 units per second with no impulse.
        ball._gameObject.SendMessage("OnCollisionEnter", Contact(rim, Vector3.down * 2f, Vector3.zero));
        return true;
    }

    void Release()
    {
        // The field is cleared before the exit message is sent. Every caller checks _onRim first,
        // so ball is never null here.
        PoolItem ball = _onRim;
        _onRim = null;
        Transform rim = HoopPart("RingCollider");
        ball._gameObject.SendMessage("OnCollisionExit", Contact(rim, Vector3.zero, Vector3.zero));
    }

    bool Backboard(float impulse)
    {
        PoolItem ball = BallsInPlay().FirstOrDefault();
        if (ball == null) return Fail("No ball in play");
        Transform board = HoopPart("HoopBackboard");
        ball._transform.position = board.position;
        // The impulse scales the board's unit forward vector. For example, "backboard 3" gives an
        // impulse of length 3, against a fixed relative speed of 8.
        ball._gameObject.SendMessage("OnCollisionEnter", Contact(board, board.forward * 8f, board.forward * impulse));
        return true;
    }

    /// <summary>Each frame: the gaze stays, a held ball stays on the rim, launched balls land.</summary>
    void Frame()
    {
        if (_gazed != null) _gazed.SendMessage("OnTriggerStay", Gaze());
        else _gazed = null;

        // Before a pool manager exists, for example in the intro scene, no balls are tracked or
        // landed.
        if (PoolManager._activePool == null) return;
        _launched.RemoveAll(l => l.ball == null || !PoolManager._activePool.Contains(l.ball));
        foreach (PoolItem ball in PoolManager._activePool.ToArray())
            if (!_launched.Any(l => l.ball == ball)) _launched.Add((ball, Time.time));
        foreach ((PoolItem ball, float time) in _launched.ToArray())
        {
            // A ball lands once FlightTime has passed and it has not touched the terrain. For
            // example, a ball seen at 10.0 is skipped at 12.9 and landed at 13.0.
            if (ball._ballScript.terrainTouchCount > 0 || Time.time - time < FlightTime) continue;
            if (ball == _onRim) Release();
            // The first child of TerrainColliders is the Ground sphere built in Scenes.
            Transform ground = GameObject.Find("TerrainColliders").transform.GetChild(0);
            // The ball is dropped to y = 0 and keeps its x and z.
            ball._transform.position = new Vector3(ball._transform.position.x, 0f, ball._transform.position.z);
            // The landing contact has a downward velocity of 7.5 and an upward impulse of 4.
            ball._gameObject.SendMessage("OnCollisionEnter", Contact(ground, Vector3.down * 7.5f, Vector3.up * 4f));
        }
        // This runs after landing, so a ball released by a landing in this frame gets no stay
        // message.
        if (_onRim != null) _onRim._gameObject.SendMessage("OnCollisionStay", Contact(HoopPart("RingCollider"), Vector3.zero, Vector3.zero));
    }

    /// <summary>
    /// Returns "-" when the object or its text is missing, so a missing label is not confused with
    /// empty text.
    /// </summary>
    static string TextOf(string path)
    {
        GameObject go = GameObject.Find(path);
        TextMeshPro text = go != null ? go.GetComponent<TextMeshPro>() : null;
        return text != null ? text.text : "-";
    }

    void Show()
    {
        _out.WriteLine("scene: " + Engine.LoadedScene);
        _out.WriteLine("phase: " + Globals.phase + ", mode: " + Globals.gameMode);
        _out.WriteLine("score: " + Globals.playerScore + ", baskets: " + Globals.homeScore + ", longest combo: " + Globals.longestCombo
            + ", swish: " + Globals.swishCount + ", rimshot: " + Globals.rimshotDuration.ToString("0.00", CultureInfo.InvariantCulture) + ", impacts: " + Globals.impactsCount);
        if (Globals.gameMode == "multiplayer")
            _out.WriteLine("players: " + Globals.numberOfPlayers + ", current: " + Globals.currentPlayerNumber
                + ", scores: " + string.Join(" ", Globals.multiplayerScores.Take(Math.Max(0, Globals.numberOfPlayers))));
        // The boards below exist only in the main scene.
        if (Engine.LoadedScene != Scenes.Main) return;

        GameObject bonus = GameObject.Find("Scoreboard/BonusIndicator");
        _out.WriteLine("scoreboard: " + TextOf("Scoreboard/Time") + "  " + TextOf("Scoreboard/HomeScore") + (bonus != null ? "  bonus" : ""));
        List<string> stats = new List<string>();
        // Stat slots whose key text is empty are left out. A slot that cannot be found reads "-"
        // and is kept.
        for (int i = 1; i <= 4; i++)
            if (TextOf("ResultsBoard/Stat" + i + "Key") != string.Empty)
                stats.Add(TextOf("ResultsBoard/Stat" + i + "Key") + " " + TextOf("ResultsBoard/Stat" + i + "Value"));
        _out.WriteLine("results: " + string.Join(" | ", stats) + " | total: " + TextOf("ResultsBoard/Total"));
        _out.WriteLine("leaderboard: " + TextOf("Leaderboard/Title") + " | " + TextOf("Leaderboard/Nickname") + " | " + TextOf("Leaderboard/Category"));
        // The label comes from the line's position, not from how many lines were printed: the
        // first ten components are world and the rest are local, even when some are skipped as
        // empty.
        EntryDisplay[] lines = GameObject.Find("Leaderboard/Lines").GetComponentsInChildren<EntryDisplay>();
        for (int i = 0; i < lines.Length; i++)
        {
            string entry = (lines[i]._rank.text + " " + lines[i]._name.text + " " + lines[i]._score.text).Trim();
            if (entry != string.Empty) _out.WriteLine((i < 10 ? "  world: " : "  local: ") + entry);
        }
        _out.WriteLine("ladder: " + string.Join(" | ", Enumerable.Range(1, 4).Select(i => TextOf("LadderBoard/Line" + i)).Where(t => t != string.Empty)));
        _out.WriteLine("message: " + TextOf("RollingMessage"));
        // Each button that is on is printed as its menu's name, then "/", then its action string.
        _out.WriteLine("menu: " + string.Join(" ", GameObject.Find("OculusUIManager/Menus").GetComponentsInChildren<FocusButton>().Where(b => b._isOn).Select(b => b.transform.parent.name + "/" + b._action)));
        _out.WriteLine("balls in play: " + string.Join(" ", BallsInPlay().Select(b => b.name)));
    }
}
