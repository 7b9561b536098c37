/// <summary>
/// Plays the arcade mode: two timed baskets give 280 points, "02" on the scoreboard and a clock in
/// the fifties; 58 seconds later the clock reads 00:00, and four more seconds bring the results
/// phase with caught balls, total and the hide-results menu.
/// </summary>
public class ArcadeTests
{
    [Fact]
    public void AnArcadeGameScoresBasketsRunsOutOfTimeAndShowsTheResults()
    {
        using Game game = new Game();
        game.Choose("arcade").Do("wait 1.5", "basket", "wait 1.2", "basket");
        Assert.Equal(Phase.Playing, Globals.phase);
        // Balls 0 and 1 in a row: 100 + 30 swish, then 100 + 20 combo + 30 swish.
        Assert.Equal(280, Globals.playerScore);
        Assert.Equal("02", Game.Text("Scoreboard/HomeScore"));
        Assert.Matches(@"^00:5\d$", Game.Text("Scoreboard/Time"));

        game.Do("wait 58");
        Assert.Equal("00:00", Game.Text("Scoreboard/Time"));
        game.Do("wait 4");
        Assert.Equal(Phase.ScoreDisplay, Globals.phase);
        string shown = game.Show();
        Assert.Contains("Caught balls: 2 (", shown);
        Assert.Contains("total:    280", shown);
        Assert.Contains("menu: HideScoreboardMenu/hide_resultsboard", shown);
    }
}
