// Stand-in for Wordsearch's scores server, which can't be had here: a console program on HttpListener,
// bound to 127.0.0.1, its port from its argument (5080 by default), that keeps the scores in memory and
// answers the routes that the game calls.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;

public class ScoresServer
{
    private readonly HttpListener _listener = new HttpListener();
    private readonly Dictionary<string, (string Name, int Score)> _scores = new Dictionary<string, (string Name, int Score)>();

    public ScoresServer(int port)
    {
        _listener.Prefixes.Add($"http://127.0.0.1:{port}/");
        _listener.Start();
    }

    public static void Main(string[] args)
    {
        int port = args.Length > 0 ? int.Parse(args[0]) : 5080;
        var server = new ScoresServer(port);
        Console.WriteLine($"Scores server on http://127.0.0.1:{port}");
        server.Serve();
    }

    // Answers requests one at a time until Stop.
    public void Serve()
    {
        try
        {
            while (true)
            {
                Answer(_listener.GetContext());
            }
        }
        catch (Exception e) when (e is HttpListenerException || e is ObjectDisposedException)
        {
        }
    }

    public void Stop()
    {
        _listener.Close();
    }

    private void Answer(HttpListenerContext context)
    {
        string[] path = context.Request.Url.AbsolutePath.Trim('/').Split('/');
        bool get = context.Request.HttpMethod == "GET";
        List<string> ranked = _scores.OrderByDescending(p => p.Value.Score).Select(p => p.Key).ToList();
        string body = null;

        if (get && path is ["api", "seed"])
        {
            body = DateTimeOffset.UtcNow.Ticks.ToString();
        }
        else if (context.Request.HttpMethod == "PUT" && path is ["api", "scores"])
        {
            using var reader = new StreamReader(context.Request.InputStream);
            JsonElement score = JsonDocument.Parse(reader.ReadToEnd()).RootElement;
            _scores[score.GetProperty("Id").GetString()] = (score.GetProperty("Name").GetString(), score.GetProperty("Score").GetInt32());
            body = string.Empty;
        }
        else if (get && path is ["api", "scores", "leaderboard", string leader])
        {
            int place = ranked.IndexOf(leader);
            body = JsonSerializer.Serialize(new { Values = Ranks(ranked, i => i < 10 || (place >= 0 && Math.Abs(i - place) <= 2)) });
        }
        else if (get && path is ["api", "scores", string player] && ranked.Contains(player))
        {
            int place = ranked.IndexOf(player);
            body = JsonSerializer.Serialize(new { Rank = RankText(place + 1), Close = Ranks(ranked, i => i != place && Math.Abs(i - place) <= 2) });
        }

        byte[] bytes = Encoding.UTF8.GetBytes(body ?? "Not Found");
        context.Response.StatusCode = body == null ? 404 : 200;
        context.Response.OutputStream.Write(bytes);
        context.Response.Close();
    }

    // The players whose place (0 for the first) is chosen, as RankData; the Id is the SHA-256 of the player's id.
    private object[] Ranks(List<string> ranked, Func<int, bool> chosen)
    {
        return ranked.Select((id, i) => (id, i)).Where(p => chosen(p.i)).Select(p => (object)new
        {
            Id = Convert.ToHexStringLower(SHA256.HashData(Encoding.UTF8.GetBytes(p.id))),
            Name = _scores[p.id].Name,
            Rank = RankText(p.i + 1),
            Score = _scores[p.id].Score
        }).ToArray();
    }

    // As the game writes ranks: 1st, 2nd, 3rd, 4th, 11th, 12th, 13th, 21st.
    private static string RankText(int rank)
    {
        string suffix = rank % 100 >= 11 && rank % 100 <= 13 ? "th" : (rank % 10) switch { 1 => "st", 2 => "nd", 3 => "rd", _ => "th" };
        return rank + suffix;
    }
}
