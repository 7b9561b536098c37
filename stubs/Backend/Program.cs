// Stand-in for the game's web backend. It is no rebuilt game server: a small HTTP server on
// 127.0.0.1 that the game reaches through the http_proxy setting, so requests arrive in proxy form
// with their own host. It answers each address the scripts call from real data: the scores it was
// sent (kept while it runs), ranks and world records computed from them, the clock, and the
// message, version, goodbye text and banner from its settings. It draws nothing, plays no sound and
// simulates no physics.
//
// Settings (command line): --port N, --message TEXT, --version V, --goodbye TEXT, --banner FILE.
using System.Globalization;

public class Backend
{
    record Score(string GameMode, int Value, string Name, string Uid);

    readonly List<Score> _scores = new List<Score>();
    readonly IConfiguration _settings;

    Backend(IConfiguration settings) { _settings = settings; }

    public static void Main(string[] args)
    {
        WebApplication app = Start(args);
        Console.WriteLine("Backend listening on " + app.Urls.First());
        app.WaitForShutdown();
    }

    /// <summary>Starts the server with the given settings; the caller stops it.</summary>
    public static WebApplication Start(string[] args)
    {
        WebApplicationBuilder builder = WebApplication.CreateBuilder(args);
        builder.Logging.SetMinimumLevel(LogLevel.Warning);
        builder.WebHost.UseUrls("http://127.0.0.1:" + builder.Configuration["port"]);
        WebApplication app = builder.Build();
        Backend backend = new Backend(app.Configuration);
        app.Run(backend.Answer);
        app.Start();
        return app;
    }

    async Task Answer(HttpContext context)
    {
        HttpRequest request = context.Request;
        IFormCollection form = request.HasFormContentType ? await request.ReadFormAsync() : null;
        string[] segments = request.Path.Value.Split('/', StringSplitOptions.RemoveEmptyEntries);
        string last = segments.Length > 0 ? segments[^1] : string.Empty;
        string text;

        if (request.Host.Host == "icanhazip.com")
            text = context.Connection.RemoteIpAddress + "\n";
        else if (last == "getWorldRecords.php")
            text = WorldRecords();
        else if (last == "saveScore.php" && form != null)
        {
            Score score = new Score(form["gameMode"], int.Parse(form["score"], CultureInfo.InvariantCulture), form["name"], form["uid"]);
            lock (_scores) _scores.Add(score);
            text = Rank(score.GameMode, score.Value).ToString(CultureInfo.InvariantCulture);
        }
        else if (last == "getWorldRank.php" && form != null)
            text = Rank(form["gameMode"], int.Parse(form["score"], CultureInfo.InvariantCulture)).ToString(CultureInfo.InvariantCulture);
        else if (last == "messaging.txt")
            text = _settings["message"] ?? "Welcome to the court! New world records every day.";
        else if (last == "unixtimestamp.php")
            text = DateTimeOffset.UtcNow.ToUnixTimeSeconds().ToString(CultureInfo.InvariantCulture);
        else if (last == "latestVersion.html")
            text = _settings["version"] ?? "0.2";
        else if (last == "goodbyeText.html")
            text = _settings["goodbye"] ?? "Thanks for playing!";
        else if (segments.Length >= 3 && segments[^3] == "save-score")
            text = "ok";
        else if (last == "billboards.jpg")
        {
            string banner = _settings["banner"] ?? Path.Combine(AppContext.BaseDirectory, "billboards.jpg");
            context.Response.ContentType = "image/jpeg";
            await context.Response.Body.WriteAsync(await File.ReadAllBytesAsync(banner));
            return;
        }
        else
        {
            context.Response.StatusCode = 404;
            return;
        }
        await context.Response.WriteAsync(text);
    }

    /// <summary>The best 10 of each mode, best first: gameMode:rank:score:name:uid, separated by ';'.</summary>
    string WorldRecords()
    {
        lock (_scores)
            return string.Concat(_scores.GroupBy(s => s.GameMode).SelectMany(mode => mode
                .OrderByDescending(s => s.Value).Take(10)
                .Select((s, i) => s.GameMode + ":" + (i + 1) + ":" + s.Value + ":" + s.Name + ":" + s.Uid + ";")));
    }

    /// <summary>One more than the number of better scores of the mode.</summary>
    int Rank(string gameMode, int value)
    {
        lock (_scores)
            return 1 + _scores.Count(s => s.GameMode == gameMode && s.Value > value);
    }
}
