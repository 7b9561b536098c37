using System.Net;
using System.Net.Sockets;
using System.Reflection;
using Microsoft.AspNetCore.Builder;
using TMPro;
using UnityEngine;

// The engine is one static world: tests run one at a time.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// One run of the game as the example plays it: a fresh world and game state, the example's scenes,
/// its player's commands, and, when asked, the backend stand-in on this machine.
/// </summary>
public sealed class Game : IDisposable
{
    public static readonly int Port;
    static readonly List<(FieldInfo field, object value)> InitialState = new List<(FieldInfo, object)>();
    readonly WebApplication _backend;
    readonly Player _player;

    public readonly StringWriter Output = new StringWriter();
    public readonly string DataPath;

    static Game()
    {
        TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        Port = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        // The game's addresses reach the backend stand-in through the standard proxy setting.
        Environment.SetEnvironmentVariable("http_proxy", "http://127.0.0.1:" + Port);

        foreach (Type type in typeof(Globals).Assembly.GetTypes())
        {
            if (type.ContainsGenericParameters) continue;
            System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(type.TypeHandle);
            foreach (FieldInfo field in type.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
                if (!field.IsLiteral && !field.IsInitOnly) InitialState.Add((field, field.GetValue(null)));
        }
    }

    public Game(string scene = Scenes.Main, bool backend = false, string dataPath = null, params string[] settings)
    {
        Engine.Reset();
        ResetGameState();
        DataPath = dataPath ?? Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString());
        Environment.SetEnvironmentVariable("PERSISTENT_DATA_PATH", DataPath);
        if (backend) _backend = Backend.Start(new[] { "--port", Port.ToString() }.Concat(settings).ToArray());
        Scenes.Register();
        _player = new Player(Output);
        if (scene != null) Engine.LoadScene(scene);
    }

    /// <summary>Static state of the game's scripts back to how a new run starts.</summary>
    static void ResetGameState()
    {
        foreach ((FieldInfo field, object value) in InitialState)
            field.SetValue(null, value is Array array ? array.Clone() : value);
    }

    /// <summary>Runs the player's commands; each must be understood.</summary>
    public Game Do(params string[] commands)
    {
        foreach (string command in commands)
            Assert.True(_player.Execute(command), command + ": " + Output);
        return this;
    }

    public string Show()
    {
        int start = Output.GetStringBuilder().Length;
        Do("show");
        return Output.ToString().Substring(start);
    }

    public static T Find<T>(string path) where T : Component
    {
        GameObject go = GameObject.Find(path);
        Assert.True(go != null, "No object " + path);
        return go.GetComponent<T>();
    }

    public static string Text(string path) => Find<TextMeshPro>(path).text;

    /// <summary>From the main menu, gazes at a button until it triggers.</summary>
    public Game Choose(string button) => Do("look " + button, "wait 2.2", "away");

    /// <summary>Runs frames until a ball is launched and has had its first frame, at most 5 s.</summary>
    public static PoolItem NextBall()
    {
        for (int i = 0; i < 300; i++)
        {
            PoolItem ball = PoolManager._activePool.FirstOrDefault(b => b._ballScript.IsVirgin());
            Engine.Step();
            if (ball != null) return ball;
        }
        throw new Xunit.Sdk.XunitException("No ball launched");
    }

    public void Dispose()
    {
        Engine.Reset();
        _backend?.StopAsync().Wait();
        _backend?.DisposeAsync().AsTask().Wait();
    }
}
