/*
 * Each basket's score is checked against the bonus labels that VisualFeedbackFixed clones show:
 * combo, swish, rugby (shown as Football), golden and rimshot. Labels() collects the text of every
 * such clone currently in the scene, so asserts see all the labels alive at that moment. Each test
 * drives a fresh arcade Game with scripted steps and reads the Globals counters.
 */
using TMPro;
using UnityEngine;

public class ScoreRulesTests
{
    static string[] Labels() => Engine.Objects.Where(o => o.name == "VisualFeedbackFixed(Clone)")
        .Select(o => o.GetComponentInChildren<TextMeshPro>().text).ToArray();

    [Fact]
    public void EachBasketAddsItsCombosSwishGoldenAndRugbyBonuses()
    {
        using Game game = new Game();
        game.Choose("arcade");
        // The loop below expects at least one rugby ball after this call, and it runs at most 14
        // baskets.
        BonusManager.Rugby();
        bool golden = false, rugby = false;
        for (int id = 0; id < 14 && !golden; id++)
        {
            PoolItem ball = Game.NextBall();
            int before = Globals.playerScore;
            game.Do("basket");
            // Each basket adds 130 plus 20 per earlier basket, plus the ball's bonus; for example
            // the third basket (id 2) with a rugby ball adds 130 + 40 + 50 = 220.
            int expected = 130 + 20 * id + (ball._ballType == BallType.Golden ? 200 : 0) + (ball._ballType == BallType.Rugby ? 50 : 0);
            Assert.Equal(expected, Globals.playerScore - before);
            Assert.Contains("<size=-12>Swish</size> +30", Labels());
            // The first basket has no combo label; after that the combo grows by 20 per basket.
            if (id > 0) Assert.Contains("<size=-12>Combo</size> +" + 20 * id, Labels());
            if (ball._ballType == BallType.Rugby)
            {
                rugby = true;
                Assert.Contains("<size=-12>Football</size> +50", Labels());
            }
            if (ball._ballType == BallType.Golden)
            {
                golden = true;
                Assert.Contains("<size=-12>Golden</size> +200", Labels());
            }
        }
        Assert.True(golden && rugby);
        // Every basket in this loop is a swish, so the home count and the swish count match.
        Assert.Equal(Globals.homeScore, Globals.swishCount);
    }

    [Fact]
    public void ABallHeldOnTheRimScoresByHoldTimeAndNoSwish()
    {
        using Game game = new Game();
        game.Choose("arcade");
        PoolItem held = Game.NextBall();
        // While the ball sits on the rim, a label already shows +70 after 0.7 s of hold.
        game.Do("rim", "wait 0.7");
        Assert.Contains("+70", Labels());
        game.Do("wait 0.3", "basket");
        // Held 1 s of a 1.11 s interval: 90 rounded up to tens.
        Assert.Equal(200, Globals.playerScore);
        // A rimshot basket is not counted as a swish.
        Assert.Equal(0, Globals.swishCount);
        Assert.Equal(1f, Globals.rimshotDuration, 1);
        Assert.Contains("<size=-12>Rimshot</size> +100", Labels());
        game.Do("wait 0.1");
        // A tenth of a second later the label is no longer a child of the held ball's transform.
        Assert.Null(held._transform.Find("VisualFeedbackFixed(Clone)"));

        Game.NextBall();
        // A ball that passes through the hoop in reverse adds nothing, and no pooled ball is left
        // reporting IsVirgin.
        game.Do("reverse");
        Assert.Equal(200, Globals.playerScore);
        Assert.DoesNotContain(PoolManager._activePool, b => b._ballScript.IsVirgin());
    }

    [Fact]
    public void OnMobileABallHeldOnTheRimShowsNoLabel()
    {
        using Game game = new Game();
        game.Choose("arcade");
        while (!PoolManager._activePool.Any()) Engine.Step();
        Globals.isMobile = true;
        game.Do("wait 0.1", "rim", "wait 0.7");
        Assert.Empty(Labels());
        // Also checks that the rim contact logs no error from the collision-stay handler on
        // mobile.
        Assert.DoesNotContain("in BallLife.OnCollisionStay", game.Output.ToString());
    }

    [Fact]
    public void GoldenBallsComeAtMostOnceAnArcadeGameFromTheSeventhBall()
    {
        using Game game = new Game();
        game.Choose("arcade");
        List<BallType> launched = new List<BallType>();
        for (int id = 0; id < 40; id++)
        {
            launched.Add(Game.NextBall()._ballType);
            game.Do("basket");
        }
        Assert.Equal(1, launched.Count(t => t == BallType.Golden));
        // Over 40 arcade baskets, exactly one golden ball appears, at index 7 to 13.
        Assert.InRange(launched.IndexOf(BallType.Golden), 7, 13);
    }

    [Fact]
    public void TheScoreboardShowsMinutesAndSecondsOrSecondsAndHundredths()
    {
        using Game game = new Game();
        game.Do("wait 0.5");
        Globals.gameMode = "arcade";
        ScoreBoard.Instance.DoUpdateTime(125.4f);
        Assert.Equal("02:05", Game.Text("Scoreboard/Time"));
        // At 7000 s (116 min 40 s) the minutes are capped at 99 and the seconds still show 40.
        ScoreBoard.Instance.DoUpdateTime(7000f);
        Assert.Equal("99:40", Game.Text("Scoreboard/Time"));
        Globals.gameMode = "survival";
        ScoreBoard.Instance.DoUpdateTime(7.456f);
        // In survival, 7.456 s shows as seconds and hundredths, with the hundredths cut rather
        // than rounded.
        Assert.Equal("07:45", Game.Text("Scoreboard/Time"));
        Globals.gameMode = "ultimate";
        ScoreBoard.Instance.DoUpdateTime(3f);
        // In ultimate mode the call leaves the previous text unchanged.
        Assert.Equal("07:45", Game.Text("Scoreboard/Time"));
    }
}
