/*
 * Exercises the game's online features against a backend that Game starts on its free loopback
 * port when given backend: true, with extra command-line settings such as the message, version and
 * goodbye text. Each test builds a Game and advances simulated time with "wait" commands so
 * requests can finish. It then reads scene texts, PlayerPrefs, Session fields or the log captured
 * in Output. Tests that check state across runs reuse one DataPath in a second Game, and WithPrefs
 * seeds a prefs file before the game starts.
 */
using System.Text.RegularExpressions;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Hosting;
using UnityEngine;

public class BackendTests
{
    /// <summary>
    /// At 36 characters this is longer than the 24-character window the test expects, so the text
    /// has to scroll and wrap.
    /// </summary>
    const string Message = "ABCDEFGHIJKLMNOPQRSTUVWXYZ0123456789";

    [Fact]
    public void TheRollingMessageIsDownloadedScrollsWrapsAndStopsDuringPlay()
    {
        using Game game = new Game(backend: true, settings: new[] { "--message", Message });
        // Gives the download time to finish before the first window is read.
        game.Do("wait 0.2");
        Assert.Equal(Message.Substring(0, 24), Game.Text("RollingMessage"));
        List<string> shown = new List<string>();
        // Forty samples 0.15 s apart cover 6 s of scrolling, and the wrapped window checked below
        // has to turn up among them.
        for (int i = 0; i < 40; i++)
        {
            game.Do("wait 0.15");
            shown.Add(Game.Text("RollingMessage"));
        }
        // Each window must be a substring of the message written twice, which is all a wrapping
        // scroll can produce: no gaps and no other characters.
        Assert.All(shown, text => Assert.Contains(text, Message + Message));
        // This window starts at index 32 ("6789") and goes on with the first 20 letters, so the
        // scroll has wrapped from the end back to the start.
        Assert.Contains("6789ABCDEFGHIJKLMNOPQRST", shown);

        // Starting a game mode clears the message.
        game.Choose("arcade");
        Assert.Equal(string.Empty, Game.Text("RollingMessage"));
    }

    [Fact]
    public void AMessageShorterThanTheWindowIsShownWhole()
    {
        using Game game = new Game(backend: true, settings: new[] { "--message", "Short news" });
        game.Do("wait 0.5");
        // Ten characters fit inside the 24-character window, so nothing is cut or scrolled.
        Assert.Equal("Short news", Game.Text("RollingMessage"));
    }

    [Fact]
    public void TheSponsorBannerIsDownloadedCachedOnDiskAndSetOnItsMaterial()
    {
        // The downloaded banner must match this file byte for byte.
        byte[] banner = File.ReadAllBytes(Path.Combine(AppContext.BaseDirectory, "billboards.jpg"));
        string dataPath;
        using (Game game = new Game(backend: true))
        {
            dataPath = game.DataPath;
            game.Do("wait 0.5");
            // In the first run, with the backend, the banner is written to disk as banners.jpg.
            Assert.Equal(banner, File.ReadAllBytes(Path.Combine(dataPath, "banners.jpg")));
        }
        // The second run reuses the data path without a backend, so the material can only get its
        // texture from the cached file.
        using (Game game = new Game(dataPath: dataPath))
        {
            game.Do("wait 0.1");
            Material material = Game.Find<Renderer>("SponsorBanner").sharedMaterial;
            Assert.Equal(banner, ((Texture2D)material.mainTexture).EncodeToJPG());
        }
    }

    /// <summary>
    /// Writes a prefs file into a fresh data directory before the game starts, with a last playing
    /// date and 300 s of remaining play time. Each line holds a type letter, key and value
    /// separated by tabs, and the letters match the getters the tests use: GetString for the date,
    /// GetInt for the time.
    /// </summary>
    static Game WithPrefs(string lastPlayingDate, out string dataPath, bool backend = true)
    {
        dataPath = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString());
        Directory.CreateDirectory(dataPath);
        File.WriteAllLines(Path.Combine(dataPath, "prefs"), new[] { "s\tLastPlayingDate\t" + lastPlayingDate, "i\tRemainingPlayTime\t300" });
        return new Game(backend: backend, dataPath: dataPath);
    }

    [Fact]
    public void ANewDayFromTheTimeServerResetsTheDailyPlayRecord()
    {
        using Game game = WithPrefs("20200101", out _);
        // The stored date is older than today, so the day rolls over: today's date is saved and
        // the remaining play time drops to 0.
        game.Do("wait 0.5");
        Assert.Equal(DateTime.Now.ToString("yyyyMMdd"), PlayerPrefs.GetString("LastPlayingDate"));
        Assert.Equal(0, PlayerPrefs.GetInt("RemainingPlayTime"));
    }

    [Fact]
    public void ATimeServerAnswerThatIsNoTimestampLeavesTheDevicesDate()
    {
        using Game game = WithPrefs("20200101", out _, backend: false);
        // With no backend, this page takes Game.Port, where the game's HTTP traffic goes through
        // the proxy setting. It answers every request with HTML, not a timestamp.
        WebApplicationBuilder builder = WebApplication.CreateBuilder();
        builder.WebHost.UseUrls("http://127.0.0.1:" + Game.Port);
        using WebApplication page = builder.Build();
        page.Run(context => context.Response.WriteAsync("<html>Service unavailable</html>"));
        page.Start();
        game.Do("wait 0.5");
        // The device's own date is used instead. It is still newer than the stored one, so the
        // record is reset as well.
        Assert.Equal(DateTime.Today.ToString("yyyyMMdd"), PlayerPrefs.GetString("LastPlayingDate"));
        Assert.Equal(0, PlayerPrefs.GetInt("RemainingPlayTime"));
    }

    [Fact]
    public void ADateLaterThanTheServersIsLeftAsItIs()
    {
        using Game game = WithPrefs("29991231", out _);
        // A stored date later than the server's is left alone, and so are the 300 s of play time.
        game.Do("wait 0.5");
        Assert.Equal("29991231", PlayerPrefs.GetString("LastPlayingDate"));
        Assert.Equal(300, PlayerPrefs.GetInt("RemainingPlayTime"));
    }

    [Fact]
    public void ANewerVersionTurnsQuittingIntoThePostGameScene()
    {
        using Game game = new Game(backend: true, settings: new[] { "--version", "0.3", "--goodbye", "See you soon" });
        // The backend's version 0.3 and goodbye text end up on Session.
        game.Do("wait 0.5");
        Assert.Equal(0.3f, Session.instance.newVersion);
        Assert.Equal("See you soon", Session.instance.goodbyeText);

        // Because a newer version is known, quitting loads the PostGame scene and does not end the
        // engine.
        game.Do("quit", "wait 0.2");
        Assert.False(Engine.HasQuit);
        Assert.Equal(Scenes.PostGame, Engine.LoadedScene);
        // Sharing logs an OpenURL whose path ends with the session id, followed by a newline.
        game.Do("send FacebookFeatures ShareScoreOnFacebook");
        Assert.Contains("OpenURL: http://game.example/baskhead/score/" + Session.instance.id + "\n", game.Output.ToString());
        Assert.Matches("^[0-9a-f]{32}$", Session.instance.id);
    }

    [Fact]
    public void ASentBestScoreTurnsQuittingIntoThePostGameScene()
    {
        using Game game = new Game(backend: true);
        // In ultimate mode, one basket scores 1 point.
        game.Do("wait 0.5").Choose("ultimate");
        Game.NextBall();
        game.Do("basket");
        // The next ball is left uncaught, which ends the game. The best score of 1 is then sent,
        // and the request is logged.
        Game.NextBall();
        game.Do("wait 3.2");
        Assert.Equal(1, Globals.bestScore);
        Assert.True(Session.instance.scoreSent);
        Assert.Contains("URL=#http://scores.example/baskhead/save-score/", game.Output.ToString());
        // A sent score also turns quitting into the PostGame scene.
        game.Do("quit", "wait 0.2");
        Assert.Equal(Scenes.PostGame, Engine.LoadedScene);
    }

    [Fact]
    public void TheHostRegistersUnderItsExternalAddress()
    {
        using Game game = new Game(backend: true);
        game.Do("wait 0.5");
        Assert.True(Network.isServer);
        MasterServer.RequestHostList(NetworkManager.DEV_UNIQUE_GAME_NAME);
        // The host is listed under the external address as its game name, here the loopback
        // address with the trailing newline kept.
        HostData host = MasterServer.PollHostList().Single(h => h.gameName == "127.0.0.1\n");
        Assert.Equal(SystemInfo.deviceName, host.comment);
        // The host still has room for at least one more player.
        Assert.True(host.connectedPlayers < host.playerLimit);
    }

    [Fact]
    public void WithoutTheExternalAddressNoSessionIdIsMade()
    {
        using Game game = new Game();
        // Without a backend the address lookup fails, so the session id stays empty and the
        // request error is logged.
        game.Do("wait 0.5");
        Assert.Equal(string.Empty, Session.instance.id);
        Assert.Contains("Log: www.error=", game.Output.ToString());
    }

    [Fact]
    public void AnalyticsEventsTellTheSystemEachScoreAndTheSession()
    {
        using Game game = new Game();
        game.Do("wait 0.5").Choose("ultimate");
        Game.NextBall();
        game.Do("wait 3.2", "quit");
        string output = game.Output.ToString();
        // The user event comes directly before the System event, which carries the operating
        // system, language and processor.
        Assert.Matches(new Regex(@"Analytics: user [0-9a-f]+\nAnalytics: System \{operatingSystem=.+, systemLanguage=\w+, processorType="), output);
        // A game ended by an uncaught ball, with no basket, sends a score of 0.
        Assert.Contains("Analytics: Score {score=0, gameMode=ultimate, briveno scoring system version=1, platform=Mobile}", output);
        // Session totals are logged at quit, counting the single ultimate game.
        Assert.Contains("Analytics: PerSession {GamesPlayedAmount=1, TimeSpent=", output);
        Assert.Contains("UltimateGamesAmount=1, SurvivalGamesAmount=0, MultiplayerGamesAmount=0, LeaderboardWatched=0}", output);
        // Nothing here sets a newer version or sends a best score, so quit ends the engine.
        Assert.True(Engine.HasQuit);
    }
}
