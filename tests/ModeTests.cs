/*
 * Tests the survival, ultimate and multiplayer modes. Survival adds time for each basket, cracks
 * the backboard on strong hits, caps the time and speeds up launches. Ultimate ends on the first
 * uncaught ball. Multiplayer passes the headset from player to player through the PlayerChange
 * phase and keeps scores in Globals.multiplayerScores. It ends with a ladder or with a relaunch of
 * the same players.
 */
using UnityEngine;

public class ModeTests
{
    [Fact]
    public void SurvivalGainsTimePerBasketCracksTheBackboardAndScoresTheSecondsSurvived()
    {
        using Game game = new Game();
        game.Choose("survival");
        AmbiantMusicManager music = Game.Find<AmbiantMusicManager>("AmbiantMusic");
        // Survival has a normal loop and a stress loop ready to crossfade.
        Assert.Equal("SurvivalNormalLoop", music._mainAudioSource.clip.name);
        Assert.Equal("SurvivalStressLoop", music._auxiliaryAudioSource.clip.name);

        Game.NextBall();
        float before = Timer.instance.GetTime();
        game.Do("basket");
        // One launch period of 1.428 s times 1.3, a basket of 130 points over 100.
        Assert.Equal(before + 1.428f * 1.3f, Timer.instance.GetTime(), 3);

        Game.NextBall();
        // A hit of strength 20 leaves a crack; the weaker hit of 5 adds no impact.
        game.Do("backboard 20");
        Assert.Equal(1, Globals.impactsCount);
        Transform impact = GameObject.FindWithTag("Hoop").transform.Find("Impact(Clone)");
        Assert.StartsWith("Crack", impact.GetComponent<Renderer>().material.mainTexture.name);
        Game.NextBall();
        game.Do("backboard 5");
        Assert.Equal(1, Globals.impactsCount);

        // Below the stress threshold of 5 s the music crossfades to the stress loop.
        while (Timer.instance.GetTime() > 4f) Engine.Step();
        game.Do("wait 1");
        Assert.True(music._auxiliaryAudioSource.volume > music._mainAudioSource.volume);

        game.Do("wait 5");
        Assert.Equal(Phase.ScoreDisplay, Globals.phase);
        // The score is the game's duration in hundredths of a second, cut down to a whole number:
        // 12.345 s would give 1234.
        Assert.Equal((int)(PhaseManager.instance.GetGameDuration() * 100f), Globals.playerScore);
        Assert.InRange(PhaseManager.instance.GetGameDuration(), 11f, 13f);
        // The crack is removed when the game ends.
        Assert.Null(GameObject.FindWithTag("Hoop").transform.Find("Impact(Clone)"));
    }

    [Fact]
    public void SurvivalTimeIsCappedAtFifteenSecondsAndLaunchesGetFasterEveryTwentyBaskets()
    {
        using Game game = new Game();
        game.Choose("survival");
        // A fixed seed makes the ball types repeatable, so a bowling ball turns up among them.
        UnityEngine.Random.seed = 7;
        HashSet<BallType> types = new HashSet<BallType>();
        for (int i = 0; i < 20; i++)
        {
            types.Add(Game.NextBall()._ballType);
            game.Do("basket");
            // Baskets never push the timer past 15 s, and after 20 of them it sits at the cap.
            Assert.True(Timer.instance.GetTime() <= 15f);
        }
        Assert.Equal(15f, Timer.instance.GetTime(), 1);
        // Twenty baskets raise the launch speed to 1.2.
        Assert.Equal(1.2f, Launcher.singleton._launchSpeed, 3);
        Assert.Contains(BallType.Bowling, types);
    }

    [Fact]
    public void UltimateCountsABasketAPointAndEndsWithTheFirstUncaughtBall()
    {
        using Game game = new Game();
        game.Choose("ultimate");
        Game.NextBall();
        game.Do("basket");
        Assert.Equal(1, Globals.playerScore);
        Game.NextBall();
        // The ball left uncaught for 3.1 s ends the game.
        game.Do("wait 3.1");
        Assert.Equal(Phase.ScoreDisplay, Globals.phase);
        game.Do("wait 2");
        Assert.Contains("results: Caught balls: 1 | Game duration: ", game.Show());
    }

    [Fact]
    public void PlayersPassTheHeadsetInTurnsAndTheWinnerTopsTheLadder()
    {
        using Game game = new Game();
        // With two players chosen, player 1 is asked in red to take the headset.
        game.Do("wait 0.5").Choose("multiplayer").Choose("players_amount_2");
        Assert.Equal(Phase.PlayerChange, Globals.phase);
        Assert.Equal("Pass the headset to\n<#ff0000>Player 1</color>\nReady?", Game.Text("MultiplayerInstructions"));

        game.Choose("ready");
        Game.NextBall();
        game.Do("basket", "wait 63");
        Assert.Equal(Phase.ScoreDisplay, Globals.phase);
        game.Do("wait 2").Choose("hide_resultsboard");
        Assert.Equal(Phase.PlayerChange, Globals.phase);
        // Player 1 made one basket for 130; player 2 makes two, for 280.
        Assert.Equal(130, Globals.multiplayerScores[0]);
        Assert.Contains("Player 2", Game.Text("MultiplayerInstructions"));

        game.Choose("ready");
        Game.NextBall();
        game.Do("basket");
        Game.NextBall();
        game.Do("basket", "wait 63", "wait 2").Choose("hide_resultsboard");
        // After the last player, the game offers to continue or announce a winner.
        Assert.Equal(Phase.ContinueMultiplayer, Globals.phase);
        Assert.Equal(new[] { 130, 280 }, Globals.multiplayerScores.Take(2));

        game.Choose("announce_winner");
        Assert.Equal(Phase.AnnounceWinner, Globals.phase);
        // The ladder lists the higher score first.
        Assert.Contains("ladder: 1. Player 2: 280 | 2. Player 1: 130\n", game.Show());
        Assert.Contains("Analytics: MultiplayerStats {numberOfPlayers=2, relaunchTimes=0}", game.Output.ToString());
        game.Choose("hide_ladder");
        Assert.Equal(Phase.MainMenu, Globals.phase);
        Assert.False(Game.Find<Animator>("LadderBoard").GetBool("Show"));
    }

    [Fact]
    public void KeepPlayingRelaunchesTheSamePlayers()
    {
        using Game game = new Game();
        game.Do("wait 0.5").Choose("multiplayer").Choose("players_amount_2");
        // Each player plays a whole game without scoring.
        for (int player = 1; player <= 2; player++)
            game.Choose("ready").Do("wait 63", "wait 2").Choose("hide_resultsboard");
        // Keep playing starts again at player 1 and counts one relaunch.
        game.Choose("keep_playing");
        Assert.Equal(Phase.PlayerChange, Globals.phase);
        Assert.Equal(1, Globals.currentPlayerNumber);
        Assert.Equal(1, Globals.multiplayerRelaunchTimes);
    }
}
