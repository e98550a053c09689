/*
 * Tests of the game's online scoring, covering the seed time offset, a score post after each word,
 * the live rank texts, the leaderboard fetched near the timer's end, the after-round leaderboard
 * rows and play with no server. Each test seeds scores with Put where needed, starts the game,
 * acts with FindWord or EndRound, then uses Until on a condition before asserting on manager state
 * or shown texts.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// The online jobs, against the scores server's stand-in that each test starts.
public class ScoresTests : Play
{
    [Fact]
    public void TheSeedsOffsetComesFromTheServersClock()
    {
        StartServer();
        Start();
        Until(() => Manager.OffsetTicks != 0);
        // A zero offset reads as not yet fetched, so the offset must be positive and under one
        // second of ticks.
        Assert.InRange(Manager.OffsetTicks, 0, TimeSpan.TicksPerSecond);
    }

    [Fact]
    public void EveryWordFoundSendsTheRoundsScore()
    {
        StartServer();
        Start();
        Word first = Grid.WordList[0];
        Word second = Grid.WordList[1];

        FindWord(first);
        Until(() => Leaderboard(Grid.PlayerId.ToString()).Values.FirstOrDefault()?.Score == Points(first));
        Frames(2);
        FindWord(second);
        // The expected value is the running total of both words, so each post carries the round's
        // score so far.
        Until(() => Leaderboard(Grid.PlayerId.ToString()).Values.FirstOrDefault()?.Score == Points(first, second));
    }

    [Fact]
    public void TheLiveRankShowsThePlayerAmongTheClosePlayers()
    {
        StartServer();
        Put("top", "Top Player", 100000);
        Put("low", "Low Player", 1);
        Start();

        FindWord(Grid.WordList[0]);
        // With seeded scores 100000 and 1, the player's score after one word ranks between them,
        // so 2nd.
        Until(() => Shown("RankText") == "2nd");
        Assert.Equal("1st:100000 2nd:You 3rd:1", Shown("LeadersText"));
    }

    [Fact]
    public void InTheLastFiveSecondsTheLeaderboardIsFetchedWithThePlayerAdded()
    {
        StartServer();
        Put("top", "Top Player", 100000);
        Put("next", "Next Player", 50000);
        Start();

        Until(() => Manager.Leaderboard.Count > 0);
        // The leaderboard is filled only once the timer reads 5 or less.
        Assert.InRange(int.Parse(Shown("TimerText")), 0, 5);
        RankData you = Manager.Leaderboard.Last();
        // The player's row comes last, 3rd behind both seeded players, with score 0 since no word
        // was found.
        Assert.Equal(("3rd", Grid.PlayerName + " (You)", Grid.PlayerHash, 0), (you.Rank, you.Name, you.Id, you.Score));
    }

    [Fact]
    public void AfterRoundFetchesAHigherScoreAgainAndShowsThePlayersRowBelowAGap()
    {
        StartServer();

        // Scores 100001 to 100014 all beat the player, who therefore ranks 15th.
        for (int i = 1; i <= 14; i++)
        {
            Put($"player{i}", $"Player {i}", 100000 + i);
        }

        Start();
        string name = Grid.PlayerName;
        FindWord(Grid.WordList[0]);
        Until(() => Manager.Leaderboard.Count > 0);
        FindWord(Grid.WordList[0]);
        EndRound();

        Until(() => !Named("LoadingSpinner")?.activeSelf ?? true);
        Assert.NotEqual(0f, Game.Find<Leaderboard>().LoadingSpinner.GetComponent<RectTransform>().localEulerAngles.z);
        GameObject[] rows = Host.ActiveObjects().Where(o => o.name == "Row").ToArray();
        string[] shown = rows.Select(r => string.Join(" | ", r.GetComponentsInChildren<Text>().Select(t => t.text))).ToArray();
        Assert.Equal(14, rows.Length);
        Assert.Equal("1st | Player 14 | 100014", shown[0]);
        // Rows 0 to 9 are the top ten, row 10 is the gap and row 13 is the player's.
        Assert.Equal("---- | ---- ---- ---- | ----", shown[10]);
        Assert.Equal($"15th | {name} (You) | {Manager.Score}", shown[13]);
        Assert.True(rows[13].transform.GetChild(0).gameObject.activeSelf);
        Assert.False(rows[12].transform.GetChild(0).gameObject.activeSelf);

        Frames(30);
        // After 30 frames the list has scrolled below halfway.
        Assert.True(Game.Find<ScrollRect>().verticalNormalizedPosition < 0.5f);
    }

    [Fact]
    public void WithNoServerEachErrorIsLoggedAndTheRoundPlaysOn()
    {
        Start();
        FindWord(Grid.WordList[0]);
        EndRound();
        Until(() => Named("LoadingSpinner") == null);

        string[] log = File.ReadAllLines("Player.log");
        int requests = log.Count(l => l.StartsWith("https://"));
        Assert.All(new[] { "seed", "scores", "scores/<player>", "scores/leaderboard/<player>" }, r => Assert.Contains("https://scores.example/api/" + r, log));
        // Each logged request should have a refusal line, allowing one fewer.
        Assert.InRange(log.Count(l => l.StartsWith("Connection refused")), requests - 1, requests);
        Assert.Equal("Words Found: 1", Shown("FoundText"));
    }
}
