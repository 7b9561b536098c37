/*
 * Tests the leaderboard's world and local records. Its Lines hold EntryDisplay rows: the first ten
 * show world records and the rest local ones. LocalLines reads the local ones back as their
 * non-empty score texts. Upload sends scores through LeaderboardManager with a short wait after
 * each. Local records are kept in PlayerPrefs under per-mode keys, and two tests check that they
 * last into a new Game on the same data path.
 */
using System.Reflection;
using UnityEngine;

public class LeaderboardTests
{
    /// <summary>
    /// Skips the ten world rows and drops empty local rows.
    /// </summary>
    static string[] LocalLines() =>
        GameObject.Find("Leaderboard/Lines").GetComponentsInChildren<EntryDisplay>().Skip(10)
            .Select(e => e._score.text).Where(s => s != string.Empty).ToArray();

    static void Upload(Game game, params int[] scores)
    {
        foreach (int score in scores)
        {
            LeaderboardManager.instance.UploadScore("arcade", score);
            // The wait lets each upload finish before the next one.
            game.Do("wait 0.1");
        }
    }

    [Fact]
    public void AFinishedGamesScoreIsAWorldRecordWithItsRankAndStaysLocalAcrossRuns()
    {
        string dataPath;
        using (Game game = new Game(backend: true))
        {
            dataPath = game.DataPath;
            game.Do("wait 0.5");
            string nickname = PlayerPrefs.GetString("MyUsername");
            Assert.Equal("<#888888>Your nickname is</color> " + nickname, Game.Text("Leaderboard/Nickname"));

            // One basket in an arcade game ends with 130 points, ranked first in both lists.
            game.Choose("arcade").Do("wait 1.5", "basket", "wait 62", "wait 0.5");
            string shown = game.Show();
            Assert.Contains("  world: 1 " + nickname + " 130", shown);
            Assert.Contains("  local: 1 " + nickname + " 130", shown);

            // The panel slides in while it is watched.
            float x = GameObject.Find("Leaderboard").transform.position.x;
            game.Do("look Leaderboard", "wait 1");
            Assert.True(GameObject.Find("Leaderboard").transform.position.x < x - 0.5f);
            game.Do("quit");
        }
        // A second run without a backend still shows the local 130.
        using (Game game = new Game(dataPath: dataPath))
        {
            game.Do("wait 0.5");
            Assert.Equal(new[] { "130" }, LocalLines());
        }
    }

    [Fact]
    public void AnExampleSessionWhoseInputEndsWithoutQuitIsClosedAndKeepsItsLocalRecord()
    {
        string dataPath;
        using (Game game = new Game(scene: null))
        {
            dataPath = game.DataPath;
            TextReader input = Console.In;
            TextWriter output = Console.Out;
            // These lines feed Program.Main's console input, which ends with no quit command. The
            // old streams are restored in finally so later tests get them back.
            Console.SetIn(new StringReader("wait 3.5\nlook Button\nwait 2\nlook arcade\nwait 3.5\nbasket\nwait 63\n"));
            Console.SetOut(game.Output);
            try { Program.Main(); }
            finally { Console.SetIn(input); Console.SetOut(output); }
        }
        using (Game game = new Game(dataPath: dataPath))
        {
            game.Do("wait 0.5");
            Assert.Equal(new[] { "130" }, LocalLines());
        }
    }

    [Fact]
    public void ANewLocalRecordPushesTheOthersDownAndAnEqualScoreIsNotAdded()
    {
        using Game game = new Game();
        game.Do("wait 0.5");
        // 450 slots in between 500 and 400. Local slots count from 0, so slot 2 holds 400 and slot
        // 3 holds 300.
        Upload(game, 500, 400, 300, 450);
        Assert.Equal(new[] { "500", "450", "400", "300" }, LocalLines());
        Assert.Equal(400, PlayerPrefs.GetInt("Record_arcade_local_2_score"));
        Assert.Equal(300, PlayerPrefs.GetInt("Record_arcade_local_3_score"));

        // A second 400 is not added, and 100 takes the fifth place. The list keeps five entries,
        // so 50 gets no slot and no key numbered 5 is written.
        Upload(game, 400, 100, 50);
        LeaderboardManager.instance.RefreshBoard("arcade");
        Assert.Equal(new[] { "500", "450", "400", "300", "100" }, LocalLines());
        Assert.False(PlayerPrefs.HasKey("Record_arcade_local_5_score"));
    }

    [Fact]
    public void LocalRanksAreRefreshedFromTheBackendInTheMainMenu()
    {
        using Game game = new Game(backend: true);
        game.Do("wait 0.5");
        Upload(game, 300);
        // Row 10 is the first local row.
        EntryDisplay mine = GameObject.Find("Leaderboard/Lines").GetComponentsInChildren<EntryDisplay>()[10];
        Assert.Equal("1", mine._rank.text);

        // Another player beats it; the next refresh, 180 s later in the main menu, shows the new rank.
        WWWForm form = new WWWForm();
        form.AddField("gameMode", "arcade");
        form.AddField("score", 999);
        form.AddField("name", "Other");
        form.AddField("uid", "other");
        Assert.Null(new WWW("http://game-backend.example/backend/saveScore.php", form.data).error);
        // The refresh comes 180 s after the last one: at 170 s the old rank still shows, and by
        // 181 s the new one.
        game.Do("wait 170");
        Assert.Equal("1", mine._rank.text);
        game.Do("wait 11");
        Assert.Equal("2", mine._rank.text);
    }

    [Fact]
    public void WorldRecordsSkipABadRecordAndShowNoInternetWithoutThem()
    {
        using Game game = new Game();
        game.Do("wait 0.5");
        // Without a backend, the fifth world row shows the no-connection message.
        Assert.Equal("<size=+3>No internet connection</size>", GameObject.Find("Leaderboard/Lines").GetComponentsInChildren<EntryDisplay>()[4]._name.text);

        // ParseResponse is private, so it is called by reflection. Bob's record has an empty
        // second field and is skipped; the golf record belongs to another mode.
        typeof(LeaderboardManager).GetMethod("ParseResponse", BindingFlags.Instance | BindingFlags.NonPublic)
            .Invoke(LeaderboardManager.instance, new object[] { "arcade:1:900:Ann:a;arcade::800:Bob:b;golf:1:5:Cid:c;arcade:2:700:Dee:d;" });
        LeaderboardManager.instance.RefreshBoard("arcade");
        string[] names = GameObject.Find("Leaderboard/Lines").GetComponentsInChildren<EntryDisplay>().Take(10)
            .Select(e => (e._rank.text + " " + e._name.text + " " + e._score.text).Trim()).ToArray();
        // Dee's record moves up to the second row, and rows with no record are blank.
        Assert.Equal(new[] { "1 Ann 900", "2 Dee 700", "", "", "", "", "", "", "", "" }, names);
    }
}
