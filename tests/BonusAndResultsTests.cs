/*
 * Tests the bonuses carried by special balls and the results board shown after a game. Launched
 * steps the engine frame by frame and records the type of each ball that newly appears in the
 * active pool. The other tests play through Game's commands, then check the scoreboard indicator,
 * the hoop ring's scale, the launch speed and the result texts.
 */
using UnityEngine;

public class BonusAndResultsTests
{
    /// <summary>The types of the balls launched in the next seconds.</summary>
    static List<BallType> Launched(float seconds)
    {
        // Balls already in flight are treated as seen, so only new launches are counted.
        List<PoolItem> seen = PoolManager._activePool.ToList();
        List<BallType> types = new List<BallType>();
        // The loop counts 60 frames per second of requested time, so Launched(3) runs 180 frames.
        for (int i = 0; i < seconds * 60; i++)
        {
            Engine.Step();
            // Comparing against seen records each ball once, even when it stays active over many
            // frames.
            foreach (PoolItem ball in PoolManager._activePool.Except(seen).ToList())
            {
                seen.Add(ball);
                types.Add(ball._ballType);
            }
        }
        return types;
    }

    [Fact]
    public void TheTenthBallCarriesABonusThatLightsTheScoreboardIndicatorForItsDuration()
    {
        using Game game = new Game();
        game.Choose("arcade");
        PoolItem ball;
        // Scores basket after basket until the launched ball shows its bonus particle.
        do
        {
            ball = Game.NextBall();
            game.Do("basket");
        } while (!ball._bonusParticle.activeSelf);

        // The loop stops after the bonus ball's basket, with the home score at 11.
        Assert.Equal(11, Globals.homeScore);
        Assert.NotNull(GameObject.Find("Scoreboard/BonusIndicator"));
        // The bonus is one of three effects, so any one is accepted: a larger rim, a faster
        // launch, or a rugby ball next.
        bool rim = GameObject.Find("HoopRing").transform.localScale.x > 1f;
        bool fast = Launcher.singleton._launchSpeed > 1f;
        Assert.True(rim || fast || Game.NextBall()._ballType == BallType.Rugby);
        // Ten seconds later the bonus is over and its indicator has gone from the scoreboard.
        game.Do("wait 10");
        Assert.Null(GameObject.Find("Scoreboard/BonusIndicator"));
    }

    [Fact]
    public void EachBonusIsUndoneWhenItEnds()
    {
        using Game game = new Game();
        game.Choose("arcade");
        Transform ring = GameObject.Find("HoopRing").transform;
        float ringRadius = ring.Find("RingCenter").lossyScale.x;

        // With both bonuses active, the ring centre's scale grows to 1.5 times and the launch
        // speed becomes 1.5.
        BonusManager.GrowRim();
        BonusManager.FastLaunch();
        Assert.Equal(ringRadius * 1.5f, ring.Find("RingCenter").lossyScale.x, 3);
        Assert.Equal(1.5f, Launcher.singleton._launchSpeed, 3);
        game.Do("wait 5");
        // Rugby starts 5 s after the other two, so their end times differ.
        BonusManager.Rugby();
        List<BallType> rugby = Launched(3);
        Assert.Contains(BallType.Rugby, rugby);
        Assert.DoesNotContain(BallType.Standard, rugby);
        game.Do("wait 2");
        // By 7 s the rim and speed bonuses have ended and been undone. The indicator stays lit
        // because the rugby bonus is still running.
        Assert.Equal(ringRadius, ring.Find("RingCenter").lossyScale.x, 3);
        Assert.Equal(1f, Launcher.singleton._launchSpeed, 3);
        Assert.NotNull(GameObject.Find("Scoreboard/BonusIndicator"));
        game.Do("wait 5");
        // After another 5 s rugby has ended too: no rugby balls are launched and the indicator is
        // gone.
        Assert.DoesNotContain(BallType.Rugby, Launched(3));
        Assert.Null(GameObject.Find("Scoreboard/BonusIndicator"));
    }

    [Fact]
    public void TheResultsBoardCountsTheTotalUpThenItsHideButtonGoesBackToTheMenu()
    {
        using Game game = new Game();
        game.Choose("arcade");
        Game.NextBall();
        // One basket, then wait out the rest of the arcade game.
        game.Do("basket", "wait 59");
        while (Game.Text("ResultsBoard/Total") == string.Empty) Engine.Step();
        Assert.Equal("1 (2%)", Game.Text("ResultsBoard/Stat1Value"));
        Assert.Equal("Longest combo:", Game.Text("ResultsBoard/Stat2Key"));
        Assert.Equal("0.0 sec", Game.Text("ResultsBoard/Stat4Value"));
        game.Do("wait 0.5");
        // Half a second in, the total is still counting up from 1 toward 130.
        Assert.InRange(int.Parse(Game.Text("ResultsBoard/Total")), 1, 129);
        game.Do("wait 1");
        // The final total of 130 is padded to six characters.
        Assert.Equal("   130", Game.Text("ResultsBoard/Total"));
        Assert.Contains("menu: HideScoreboardMenu/hide_resultsboard", game.Show());

        // The hide button returns to the main menu and clears the board's Show flag.
        game.Choose("hide_resultsboard");
        Assert.Equal(Phase.MainMenu, Globals.phase);
        Assert.False(Game.Find<Animator>("ResultsBoard").GetBool("Show"));
    }
}
