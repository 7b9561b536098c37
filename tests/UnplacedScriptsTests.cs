/*
 * Scripts not placed in any scene are attached to GameObjects built in code and run inside a fresh
 * Game. Game.Do and Engine.Step drive time and input, and the asserts read object state, Globals,
 * scoreboard text and the log in game.Output. Each Game sits in a using block, so the next test
 * starts from a new one.
 */
using TMPro;
using UnityEngine;

/// <summary>Scripts that no scene of the game holds run when attached to an object.</summary>
public class UnplacedScriptsTests
{
    /// <summary>
    /// Runs once with an assigned logo and once without it, so both paths of the old UI manager are
    /// covered.
    /// </summary>
    [Theory, InlineData(true), InlineData(false)]
    public void TheOldUiManagerHidesItsButtonsThenStartsTheChosenMode(bool logo)
    {
        using Game game = new Game();
        game.Do("wait 0.5");
        // The two buttons start at x = -1 and x = 1; each one gets a child FocusButton with a
        // SphereCollider, which the manager toggles.
        GameObject[] buttons = { new GameObject("Left"), new GameObject("Right") };
        buttons[0].transform.position = new Vector3(-1, 1, 2);
        buttons[1].transform.position = new Vector3(1, 1, 2);
        foreach (GameObject button in buttons)
        {
            button.AddComponent<MeshRenderer>().sharedMaterial = new Material();
            GameObject focus = new GameObject("FocusButton");
            focus.transform.SetParent(button.transform, false);
            focus.AddComponent<SphereCollider>();
            focus.AddComponent<FocusButton>();
        }
        OculusUIManagerOld ui = new GameObject("Old UI").AddComponent<OculusUIManagerOld>();
        if (logo) ui._logo = new GameObject("Old logo").transform;
        ui._buttons = buttons;
        game.Do("wait 1");
        // One second after setup, the buttons are still selectable.
        Assert.True(buttons[0].GetComponentInChildren<SphereCollider>().enabled);

        ui.ValidateButton("ultimate");
        // Choosing a mode disables the buttons' colliders at once, before the move-away finishes.
        Assert.False(buttons[0].GetComponentInChildren<SphereCollider>().enabled);
        game.Do("wait 3");
        Assert.Equal("ultimate", Globals.gameMode);
        Assert.Equal(Phase.Playing, Globals.phase);
        // After three seconds the left button has slid out past x = -2.5.
        Assert.True(buttons[0].transform.position.x < -2.5f);
        Assert.DoesNotContain("Exception", game.Output.ToString());
    }

    [Fact]
    public void TheOldTimerAndTheDebugScriptsRun()
    {
        using Game game = new Game();
        game.Do("wait 0.5");
        Globals.gameMode = "practice";
        Globals.phase = Phase.Playing;
        GameObject debug = new GameObject("Debug");
        // The debug object is parented to the hoop camera, so its forward direction follows that
        // transform.
        debug.transform.SetParent(GameObject.Find("HoopPosition/Camera").transform, false);
        TimerOld timer = debug.AddComponent<TimerOld>();
        debug.AddComponent<Test>();
        debug.AddComponent<PosTracker>();
        debug.AddComponent<PlaneTest>();
        game.Do("wait 1.1");
        // After 1.1 s, GetTime reads 1, so it drops the fraction.
        Assert.Equal(1, timer.GetTime());
        timer.Accelerate(2.7f);
        game.Do("wait 1", "click");
        // 1.1 s elapsed, plus 2.7 s added, plus 1 s more, gives about 4.8 s, which reads as 4.
        Assert.Equal(4, timer.GetTime());
        string output = game.Output.ToString();
        // The debug scripts report through the log, and the test only checks the log text.
        Assert.Contains("Error: No particle found. Error.", output);
        Assert.Contains("Log: TRACKER (", output);
        // After the click, the debug object faces along (0, 1, 1) normalized, to three decimals.
        Assert.Equal(0f, (debug.transform.forward - new Vector3(0, 1, 1).normalized).magnitude, 3);
    }

    [Fact]
    public void TheBenchmarkSpawnsItsLabels()
    {
        using Game game = new Game(Scenes.PostGame);
        Font font = new Font { material = new Material() };
        new GameObject("Pro").AddComponent<TMPro.Examples.Benchmark03>();
        // SpawnType 1 makes this benchmark spawn legacy TextMesh objects with the given font,
        // while the default one spawns TextMeshPro labels.
        TMPro.Examples.Benchmark03 legacy = new GameObject("Legacy").AddComponent<TMPro.Examples.Benchmark03>();
        legacy.SpawnType = 1;
        legacy.TheFont = font;
        game.Do("wait 0.1");
        // Each benchmark spawns 12 objects.
        Assert.Equal(12, Engine.Objects.Count(o => o.GetComponent<TextMeshPro>()?.text == "@"));
        TextMesh[] meshes = Engine.Objects.Select(o => o.GetComponent<TextMesh>()).Where(t => t != null).ToArray();
        Assert.Equal(12, meshes.Length);
        // Every legacy mesh renders with the font's own material.
        Assert.All(meshes, t => Assert.Same(font.material, t.GetComponent<Renderer>().sharedMaterial));
    }

    [Fact]
    public void ThePhoneControllerThrowsADraggedBallAndDrawsMarkers()
    {
        using Game game = new Game();
        game.Do("wait 0.5");
        // The phone controller needs a launcher in the scene, so one is created through
        // Network.Instantiate.
        Network.Instantiate(Resources.Load("Launcher"), Vector3.zero, Quaternion.identity, 0);
        GameObject wall = new GameObject("Wall");
        wall.transform.position = new Vector3(0, 0, 20);
        wall.AddComponent<SphereCollider>().radius = 2f;
        // The table sphere's near surface is at z = 3 (5 - 2), closer than the wall's at z = 18,
        // so a ray from the origin hits the table first.
        GameObject table = new GameObject("Table");
        table.transform.position = new Vector3(0, 0, 5);
        table.AddComponent<SphereCollider>().radius = 2f;
        GameObject phone = new GameObject("Phone");
        Camera cam = phone.AddComponent<Camera>();
        Aim aim = phone.AddComponent<Aim>();
        aim._cam = cam;
        aim._power = 2f;
        // The drag buffer keeps at most four samples.
        aim._bufferMaxSize = 4;
        phone.AddComponent<Mobile3dDrawing>()._cam = cam;
        game.Do("wait 0.1");

        // A touch at screen centre spawns the launching ball.
        Engine.SetTouches(new Touch { position = new Vector2(960, 540), phase = TouchPhase.Began });
        Engine.Step();
        Assert.NotNull(GameObject.Find("BallLaunching(Clone)"));
        // Two touches in one frame: the first one is dragged to the right of the start.
        Engine.SetTouches(new Touch { position = new Vector2(1100, 600), phase = TouchPhase.Moved }, new Touch { position = new Vector2(960, 540), phase = TouchPhase.Moved });
        Engine.Step();
        // The marker goes on the nearest surface under the finger.
        Assert.Equal(3f, Engine.Objects.Last(o => o.name == "Marker(Clone)").transform.position.z, 2);
        // The throw happens when the touch ends to the right, so the ball leaves with a positive x
        // velocity.
        Engine.SetTouches(new Touch { position = new Vector2(1100, 600), phase = TouchPhase.Ended });
        game.Do("wait 0.1");
        // Clears the touches so later frames see no fingers down.
        Engine.SetTouches();
        Assert.True(Game.Find<Rigidbody>("Ball(Clone)").velocity.x > 0f);
        // After the throw, the launching placeholder is removed.
        Assert.Null(GameObject.Find("BallLaunching(Clone)"));
    }

    [Fact]
    public void TheServersBallScoresWhenItCrossesTheRingAndTheScoreboardSynchronizes()
    {
        using Game game = new Game();
        game.Do("wait 0.5");
        // The ball script scores only on the server, so the Game must start as server.
        Assert.True(Network.isServer);
        GameObject sync = new GameObject("ScoreboardSynchronizer");
        sync.AddComponent<NetworkView>();
        sync.AddComponent<ScoreboardSynchronization>();
        GameObject ball = new GameObject("Ball");
        ball.AddComponent<BallLifeMathematical>();
        Transform ring = GameObject.Find("HoopRing/RingCenter").transform;
        // The ball starts 0.2 above the ring centre and waits there while the phase is not
        // Playing, so this first position does not count.
        ball.transform.position = ring.position + Vector3.up * 0.2f;
        game.Do("wait 0.1");
        Globals.phase = Phase.Playing;
        // Once the phase is Playing, one step that moves the ball from above to 0.1 below the ring
        // counts as a basket.
        ball.transform.position = ring.position - Vector3.up * 0.1f;
        Engine.Step();
        Assert.Equal(130, Globals.playerScore);
        // The synchronizer copies the score to the scoreboard as a two-digit home count.
        Assert.Equal("01", Game.Text("Scoreboard/HomeScore"));
        Assert.NotNull(GameObject.Find("Shine(Clone)"));

        // The survival time goes to the peers with its hundredths.
        Globals.phase = Phase.Paused;
        Globals.gameMode = "survival";
        // Adds the difference to the current time, so the timer lands on 7.456 s whatever it read
        // before.
        Timer.instance.AddTime(7.456f - Timer.instance.GetTime());
        Engine.Step();
        Assert.Equal("07:45", Game.Text("Scoreboard/Time"));
    }
}
