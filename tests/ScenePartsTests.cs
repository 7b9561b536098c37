/*
 * Tests separate scene parts: the music for each mode and its fades, and the hoop's place relative
 * to the camera. It also covers the markers around the origin, the platform-specific objects, the
 * turning menu ball and trophy materials. Finally it checks the cheerleaders, the pull toward the
 * ring, timed effect objects and the intro's fog reveal.
 */
using UnityEngine;

public class ScenePartsTests
{
    [Fact]
    public void GameMusicPlaysForTheModeFadesOutAtTheEndAndTheMenuMusicFadesIn()
    {
        using Game game = new Game();
        game.Choose("arcade");
        AmbiantMusicManager music = Game.Find<AmbiantMusicManager>("AmbiantMusic");
        Assert.Equal("ArcadeMusic", music._mainAudioSource.clip.name);
        // Arcade music plays once at half volume while the menu music is silent.
        Assert.False(music._mainAudioSource.loop);
        Assert.True(music._mainAudioSource.isPlaying);
        Assert.Equal(0.5f, music._mainAudioSource.volume);
        Assert.Equal(0f, music._menuAudioSource.volume);

        // After the game ends, the game music has faded to 0 and stopped, and the menu music has
        // risen to 0.15.
        game.Do("wait 65");
        Assert.Equal(Phase.ScoreDisplay, Globals.phase);
        Assert.Equal(0f, music._mainAudioSource.volume);
        Assert.False(music._mainAudioSource.isPlaying);
        Assert.Equal(0.15f, music._menuAudioSource.volume, 3);
    }

    [Fact]
    public void TheHoopIsFixedToTheCameraAndTheSceneHoldsItsMarkersAndPlatformParts()
    {
        using Game game = new Game();
        game.Do("wait 0.5");
        Transform camera = GameObject.Find("HoopPosition/Camera").transform;
        // Turning the camera 90 degrees about y carries the hoop along. Its offset of 1.1 forward
        // now points along x, so its x is 1.1.
        camera.localRotation = Quaternion.Euler(0, 90, 0);
        Transform hoop = GameObject.FindWithTag("Hoop").transform;
        Assert.Same(camera, hoop.parent);
        Assert.Equal(0f, (hoop.position - camera.TransformPoint(new Vector3(0, -0.5f, 1.1f))).magnitude, 3);
        Assert.Equal(1.1f, hoop.position.x, 3);

        GameObject[] markers = Engine.Objects.Where(o => o.name == "Marker(Clone)").ToArray();
        // Eight markers, each 2 units from the origin and facing straight outward.
        Assert.Equal(8, markers.Length);
        Assert.All(markers, m => Assert.Equal(2f, m.transform.position.magnitude, 3));
        Assert.All(markers, m => Assert.Equal(0f, (m.transform.forward - m.transform.position / 2f).magnitude, 3));

        // The mobile controls and mobile camera are off; the headset camera is used.
        Assert.False(Engine.Objects.Single(o => o.name == "MobileControls").activeSelf);
        Assert.False(Game.Find<Camera>("MobileCamera").enabled);
        Assert.True(camera.GetComponent<Camera>().enabled);

        float angle = GameObject.Find("MenuBall").transform.localEulerAngles.y;
        game.Do("wait 0.25");
        // The menu ball turns 45 degrees in 0.25 s.
        Assert.Equal(45f, GameObject.Find("MenuBall").transform.localEulerAngles.y - angle, 1);

        Material gold = new Material();
        // Every mesh renderer under the trophy ends up with just the given material.
        Game.Find<TrophyIdentifier>("Trophy").SetMaterial(gold);
        Assert.All(GameObject.Find("Trophy").GetComponentsInChildren<MeshRenderer>(), r => Assert.Same(gold, r.materials.Single()));
    }

    [Fact]
    public void DuringPlayCheerleadersDanceTheMagnetPullsAndEffectsLastTheirTime()
    {
        using Game game = new Game();
        game.Choose("arcade");
        Animator cheerleader = Game.Find<Animator>("Cheerleaders/Cheerleader1");
        // Cheerleaders dance while a game is running.
        Assert.True(cheerleader.GetBool("Dance"));

        PoolItem ball = Game.NextBall();
        Transform ring = GameObject.Find("HoopRing").transform;
        // Places the ball 0.3 to the right of the ring. One step later its x velocity has dropped,
        // pulled back toward the ring.
        ball._transform.position = ring.position + Vector3.right * 0.3f;
        Vector3 velocity = ball._rigidbody.velocity;
        Engine.Step();
        Assert.True(ball._rigidbody.velocity.x < velocity.x);

        game.Do("basket");
        GameObject label = Engine.Objects.First(o => o.name == "VisualFeedbackFixed(Clone)");
        game.Do("wait 0.1");
        Transform pivot = label.transform.Find("Pivot");
        // The basket's label turns to face the camera.
        Assert.True(Vector3.Dot(pivot.forward, (GameObject.FindWithTag("MainCamera").transform.position - pivot.position).normalized) > 0.99f);
        // The shine appears at the ring centre. After a second it and the label are gone, while
        // the goal effect lasts one more second.
        Assert.Equal(0f, (GameObject.Find("Shine(Clone)").transform.position - ring.Find("RingCenter").position).magnitude, 3);
        game.Do("wait 1");
        Assert.Null(GameObject.Find("Shine(Clone)"));
        // Unity objects convert to false once destroyed, which is what this checks.
        Assert.False(label);
        Assert.NotNull(GameObject.Find("Goal(Clone)"));
        game.Do("wait 1");
        Assert.Null(GameObject.Find("Goal(Clone)"));

        game.Do("wait 60");
        // Once the game is over, the dancing stops.
        Assert.False(cheerleader.GetBool("Dance"));
    }

    [Fact]
    public void AClickInTheIntroRevealsTheSceneThroughTheFog()
    {
        using Game game = new Game(Scenes.Intro);
        game.Do("wait 0.5");
        Assert.True(RenderSettings.fog);
        // The intro starts with fog ending at distance 0, so nothing is visible.
        Assert.Equal(0f, RenderSettings.fogEndDistance);
        game.Do("click", "wait 2");
        // Two seconds after a click the fog spans 10 to 40, and about a second later it is
        // switched off.
        Assert.Equal(40f, RenderSettings.fogEndDistance, 0);
        Assert.Equal(10f, RenderSettings.fogStartDistance, 0);
        game.Do("wait 1.1");
        Assert.False(RenderSettings.fog);
    }
}
