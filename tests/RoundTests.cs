/*
 * Plays rounds of the WordSearch scene through Play's helpers, with no scores server: the saved
 * player and filled grid at a round's start, the timer, drags and found words, the bonus round,
 * key r and the idle reset, the example program fed through its console, and the AfterRound stats
 * and next-round button.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// The jobs of a round in the WordSearch scene and the AfterRound scene that follows it.
public class RoundTests : Play
{
    [Fact]
    public void ARoundStartsWithTheSavedPlayerAFilledGridAndTheTimer()
    {
        Start();
        Wordsearch grid = Grid;
        string playerId = PlayerPrefs.GetString("PlayerId");
        string[] wordList = File.ReadAllLines(Path.Combine(AppContext.BaseDirectory, "Resources", "GeneralWordList.txt")).Select(w => w.ToUpper()).ToArray();

        Assert.Equal(grid.PlayerId.ToString(), playerId);
        Assert.Equal(3, PlayerPrefs.GetString("PlayerName").Split(' ').Length);
        // The hash is the lowercase hex SHA-256 of the id's UTF-8 bytes, the same form that
        // ScoresServer gives as Id in leaderboard entries.
        Assert.Equal(Convert.ToHexStringLower(SHA256.HashData(Encoding.UTF8.GetBytes(playerId))), PlayerPrefs.GetString("PlayerHash"));
        Assert.Single(GameObject.FindGameObjectsWithTag("ScoreManager"));
        Assert.Equal((int)((DateTimeOffset.UtcNow.Ticks - Manager.OffsetTicks) / 2340000057L), Manager.Seed);
        Assert.InRange(grid.WordList.Count, 1, 30);
        Assert.All(grid.WordList, w => Assert.Contains(w.Text, wordList));
        // Each word's letters, read in order at the places their Ids decode to, must spell the
        // word.
        Assert.All(grid.WordList, w => Assert.Equal(w.Text, string.Concat(w.LetterPositions.Select(l => LetterAt(l.Id / 11, l.Id % 11)))));
        Assert.Equal(string.Join(" ", grid.WordList.Select(w => w.Text).OrderBy(t => t)), Shown("WordListText"));

        // The timer and the spinner angle are read after Start's 20 frames (2 s) and again 12
        // frames (1.2 s) later; both must have moved.
        int timer = int.Parse(Shown("TimerText"));
        float angle = Named("TimerSpinner").GetComponent<RectTransform>().localEulerAngles.z;
        Frames(12);
        Assert.InRange(timer, 57, 59);
        Assert.True(int.Parse(Shown("TimerText")) < timer);
        Assert.NotEqual(angle, Named("TimerSpinner").GetComponent<RectTransform>().localEulerAngles.z);

        // A second Start in the same test keeps the working folder, so the saved id and name are
        // expected back.
        Start();
        Assert.Equal(playerId, Grid.PlayerId.ToString());
        Assert.Equal(grid.PlayerName, Grid.PlayerName);
    }

    /// <summary>
    /// Each row is a start, the letter the pointer enters and the expected last letter selected:
    /// from (5,5), entering (3,2) is expected to select the diagonal to (2,2), entering (2,4) the
    /// column up to (2,5), and entering (6,1) the row left to (5,1).
    /// </summary>
    [Theory]
    [InlineData(5, 5, 3, 2, 2, 2)]
    [InlineData(5, 5, 2, 4, 2, 5)]
    [InlineData(5, 5, 6, 1, 5, 1)]
    [InlineData(5, 5, 7, 2, 8, 2)]
    [InlineData(1, 5, 0, 3, 0, 4)]
    [InlineData(14, 8, 15, 10, 15, 9)]
    public void ADragSelectsTheLettersOnItsLineAndANonWordIsCleared(int row, int column, int toRow, int toColumn, int endRow, int endColumn)
    {
        Start();
        LetterInput start = Game.Letter(row, column);
        // For (5,5) to (2,2) the length is 3 and each step is (−1, −1), so the expected text is
        // the letters at (5,5), (4,4), (3,3) and (2,2).
        int length = Math.Max(Math.Abs(endRow - row), Math.Abs(endColumn - column));
        string line = string.Concat(Enumerable.Range(0, length + 1).Select(i => LetterAt(row + i * Math.Sign(endRow - row), column + i * Math.Sign(endColumn - column))));

        start.OnBeginDrag(null);
        Game.Letter(toRow, toColumn).OnPointerEnter(null);
        Assert.Equal(line, Shown("LettersSelectedText"));
        Assert.Single(GameObject.FindGameObjectsWithTag("Line"));

        // After one frame the selection text and the line are expected to be gone, as for a line
        // that is not a word.
        start.OnEndDrag(null);
        Game.Frame(0.1f);
        Assert.Equal(string.Empty, Shown("LettersSelectedText"));
        Assert.Empty(GameObject.FindGameObjectsWithTag("Line"));
    }

    [Fact]
    public void AWordFoundFromItsFirstLetterToItsLastScoresAndFlashes()
    {
        Start();
        Word word = Grid.WordList[0];

        // A drag from the last letter to the first is expected not to count, leaving the word
        // listed.
        Drag(word.LetterPositions.Last(), word.LetterPositions.First());
        Assert.Contains(word, Grid.WordList);

        Drag(word.LetterPositions.First(), word.LetterPositions.Last());
        Assert.DoesNotContain(word, Grid.WordList);
        Assert.DoesNotContain(word.Text, Shown("WordListText").Split(' '));
        // Two frames after the find, the selection text is blank, and two frames later it shows
        // the word again: the flash of the name.
        Frames(2);
        Assert.Equal(string.Empty, Shown("LettersSelectedText"));
        Frames(2);
        Assert.Equal(word.Text, Shown("LettersSelectedText"));
        Frames(60);
        Assert.Equal(Points(word).ToString(), Shown("ScoreText"));

        EndRound();
        Assert.Equal(word.Text, Manager.BestWord);
    }

    [Fact]
    public void FindingEveryWordStartsABonusRoundInANewTheme()
    {
        Start();
        Color theme = Manager.Theme;
        int words = Grid.WordList.Count;

        // ToList copies the list, since each find removes its word from WordList, and changing a
        // List while enumerating it throws.
        Grid.WordList.ToList().ForEach(FindWord);
        Assert.NotEqual(theme, Manager.Theme);
        Assert.Equal(Manager.Theme, Named("TopBar").GetComponent<Image>().color);
        Assert.NotEmpty(Grid.WordList);

        FindWord(Grid.WordList[0]);
        EndRound();
        // Found counts the first grid's words, bonus counts the one word found in the new grid,
        // and none are missed.
        Assert.Equal((words, 1, 0), (Manager.WordsFound, Manager.WordsBonus, Manager.WordsMissed));
    }

    [Fact]
    public void KeyRMakesANewGridAndTwoIdleHoursResetTheGridAndScore()
    {
        Start();
        string letters = Letters();
        Game.Command("key r");
        Game.Frame(0.1f);
        Assert.NotEqual(letters, Letters());

        FindWord(Grid.WordList[0]);
        Frames(60);
        Assert.NotEqual("0", Shown("ScoreText"));
        letters = Letters();
        // One frame of 7201 seconds is just over two hours idle.
        Game.Frame(7201f);
        Assert.NotEqual(letters, Letters());
        Assert.Equal("0", Shown("ScoreText"));
    }

    [Fact]
    public void TheExampleShowsWhatTheLastPipedCommandDidBeforeItEnds()
    {
        // Runs the built example as its own process with piped input and output; row 0 of each
        // drawn grid is the line starting with "   0 ", and the last such line before the timer
        // text starts with 5 is kept.
        using var example = Process.Start(new ProcessStartInfo("dotnet", Path.Combine(AppContext.BaseDirectory, "Example.dll")) { RedirectStandardInput = true, RedirectStandardOutput = true });
        string line, firstRow = null;

        while (!(line = example.StandardOutput.ReadLine()).StartsWith("TimerText: 5"))
        {
            firstRow = line.StartsWith("   0 ") ? line : firstRow;
        }

        example.StandardInput.Write("key r\n");
        // Closing input ends the example's reading thread after key r is queued; the example draws
        // at the top of each pass before it checks for the end, so it prints the new grid once
        // more and then returns, and ReadToEnd waits for that.
        example.StandardInput.Close();
        string lastRow = example.StandardOutput.ReadToEnd().Split('\n').Last(l => l.StartsWith("   0 "));
        Assert.NotEqual(firstRow, lastRow);
    }

    [Fact]
    public void AtZeroTheRoundsStatsShowInAfterRound()
    {
        Start();
        ScoreManager manager = Manager;
        Word word = Grid.WordList[0];
        int missed = Grid.WordList.Count - 1;

        FindWord(word);
        EndRound();
        // The ScoreManager is expected to be the same object after AfterRound loads.
        Assert.Same(manager, Manager);
        Assert.Equal(Points(word).ToString(), Shown("ScoreText"));
        Assert.Equal("Words Found: 1", Shown("FoundText"));
        Assert.Equal("Bonus: 0", Shown("BonusText"));
        Assert.Equal($"Words Missed: {missed}", Shown("MissedText"));
        Assert.Equal("Total Found: 1", Shown("TotalFoundText"));
        Assert.Equal($"Total Missed: {missed}", Shown("TotalMissedText"));
        Assert.Equal($"Best Word: {word.Text}", Shown("BestWordText"));
        Assert.Equal(manager.Theme, Camera.main.backgroundColor);
    }

    [Fact]
    public void NextRoundWorksAfterThreeSecondsAndLoadsRoundTwoInANewTheme()
    {
        Start();
        EndRound();
        Color theme = Manager.Theme;

        // The first next comes about 0.1 s into AfterRound; 20 frames later (2.1 s) the scene is
        // still shown with transparent button text, and 12 more frames reach 3.3 s, past the three
        // seconds of the name.
        Game.Command("next");
        Frames(20);
        Assert.NotNull(Game.Find<AfterRound>());
        Assert.Equal(0f, Named("ButtonText").GetComponent<Text>().color.a);

        Frames(12);
        Assert.True(Game.Find<Button>().enabled);
        Assert.True(Named("ButtonText").GetComponent<Text>().color.a > 0f);
        Game.Command("next");
        Until(() => Grid != null);
        Game.Frame(0.1f);
        Assert.Equal(2, Manager.Round);
        Assert.NotEqual(theme, Manager.Theme);
    }

    /// <summary>
    /// Joins every Text under the grid object, so the letters of two grids can be compared as one
    /// string each.
    /// </summary>
    private static string Letters()
    {
        return string.Concat(Game.Find<Wordsearch>().GetComponentsInChildren<Text>().Select(t => t.text));
    }
}
