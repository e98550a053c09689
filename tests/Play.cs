/*
 * Base of the test classes: each test gets a new temporary working folder and a SCORES_SERVER
 * address on a free loopback port, then drives the static Game by frames and commands and reads
 * the Text components of named objects. A test that needs scores starts ScoresServer on that port,
 * and Dispose stops it.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Each test plays the example's scenes in a new working folder, with no scores server unless it starts one.
public abstract class Play : IDisposable
{
    private static readonly HttpClient Http = new HttpClient();
    private ScoresServer _server;
    private readonly string _address = "http://127.0.0.1:" + FreePort();

    // The game's web requests finish on the thread pool while the test's thread runs the frames.
    static Play()
    {
        // A higher minimum lets the pool start those threads at once, instead of adding them
        // slowly while a test waits in Until.
        ThreadPool.SetMinThreads(16, 16);
    }

    protected Play()
    {
        // Files written by relative path, such as Debug.Log's Player.log, start from an empty
        // folder in each test.
        Directory.SetCurrentDirectory(Directory.CreateTempSubdirectory("wordsearch").FullName);
        Environment.SetEnvironmentVariable("SCORES_SERVER", _address);
    }

    public void Dispose()
    {
        _server?.Stop();
    }

    protected static Wordsearch Grid => Game.Find<Wordsearch>();

    protected static ScoreManager Manager => Game.Find<ScoreManager>();

    protected void StartServer()
    {
        // The constructor already binds and starts the listener, so requests made before the
        // thread runs are queued; Stop closes the listener, which makes GetContext throw and Serve
        // return.
        _server = new ScoresServer(new Uri(_address).Port);
        new Thread(_server.Serve) { IsBackground = true }.Start();
    }

    protected void Put(string id, string name, int score)
    {
        var body = new StringContent(JsonUtility.ToJson(new ScoreData { Id = id, Name = name, Score = score }), Encoding.UTF8);
        // Blocks on the result; EnsureSuccessStatusCode throws on the 404 that the server gives
        // for any request it does not match.
        Http.PutAsync(_address + "/api/scores", body).Result.EnsureSuccessStatusCode();
    }

    protected LeaderboardResponse Leaderboard(string playerId)
    {
        return JsonUtility.FromJson<LeaderboardResponse>(Http.GetStringAsync($"{_address}/api/scores/leaderboard/{playerId}").Result);
    }

    // Starts the example and plays past the opening transition.
    protected static void Start(int width = 1080, int height = 1920)
    {
        Game.Start(width, height);
        Frames(20);
    }

    protected static void Frames(int count, float seconds = 0.1f)
    {
        for (int i = 0; i < count; i++)
        {
            Game.Frame(seconds);
        }
    }

    protected static void Until(Func<bool> done, float seconds = 0.1f)
    {
        var clock = Stopwatch.StartNew();

        // Each pass plays one frame of the given game time and sleeps 2 ms so request threads can
        // finish; after 30 s of wall time the test fails.
        while (!done())
        {
            Assert.True(clock.Elapsed < TimeSpan.FromSeconds(30), "timed out");
            Game.Frame(seconds);
            Thread.Sleep(2);
        }
    }

    protected static void EndRound()
    {
        Until(() => Game.Find<AfterRound>() != null, 1f / 3f);
        Game.Frame(0.1f);
    }

    protected static GameObject Named(string name)
    {
        return Host.ActiveObjects().FirstOrDefault(o => o.name == name);
    }

    protected static string Shown(string name)
    {
        return Named(name).GetComponent<Text>().text;
    }

    protected static string LetterAt(int row, int column)
    {
        return Game.Letter(row, column).GetComponent<Text>().text;
    }

    protected static void FindWord(Word word)
    {
        Drag(word.LetterPositions.First(), word.LetterPositions.Last());
    }

    protected static void Drag(Letter from, Letter to)
    {
        // Id is decoded as row Id / 11 and column Id % 11, so Id 27 is row 2, column 5.
        Game.Command($"drag {from.Id / 11} {from.Id % 11} {to.Id / 11} {to.Id % 11}");
        Game.Frame(0.1f);
    }

    // The points of a word, by the game's rule.
    protected static int Points(params Word[] words)
    {
        // A 5-letter word gives (int)(√5 · 100) = 223 plus (int)√100 = 10, for 233.
        return words.Sum(w => (int)(Math.Sqrt(w.Text.Length) * 100) + (int)Math.Sqrt(w.Text.Length * 20));
    }

    private static int FreePort()
    {
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        int port = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        return port;
    }
}
