/*
 * Drives the game as text from outside the Unity loop: Start sets the screen size, registers the
 * scene builders and loads WordSearch, and each Frame runs one host frame. Command turns a typed
 * line into what a player's input would do, and Draw turns the active objects into lines of text.
 * A key typed with Command waits in _keyUp until the next Frame, which hands it to the host and
 * clears it, so the key reads as released in that frame alone. Start must come first, since the
 * other calls search the scene it builds.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.EventSystems;
using UnityEngine.UI;

// The Unity player's part: starts the game, runs its frames, takes the typed commands and draws the screen.
public static class Game
{
    private const string Usage = "Commands: drag R1 C1 R2 C2 | key r | next | quit";
    /// <summary>
    /// Set only by the key command and cleared by Frame; a second key typed before the next frame
    /// replaces the first.
    /// </summary>
    private static string _keyUp;

    public static void Start(int width, int height)
    {
        // Set before anything is built, because Scenes reads Screen.currentResolution to size the
        // canvas and place every letter.
        Screen.currentResolution = new Resolution { width = width, height = height };
        Scenes.Register();
        Host.Start("WordSearch");
    }

    public static void Frame(float seconds)
    {
        string keyUp = _keyUp;
        _keyUp = null;
        Host.Frame(seconds, keyUp);
    }

    // Takes one typed command; false when the player quits.
    public static bool Command(string line)
    {
        // Runs of spaces give no empty words; a blank line gives none at all, so FirstOrDefault is
        // null and the usage is printed.
        string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        // Each word after the first becomes a number, or -1 where it is not an integer: drag 2 x 3
        // 4 gives 2, -1, 3, 4, and Letter rejects the -1 column.
        int[] at = words.Skip(1).Select(w => int.TryParse(w, out int n) ? n : -1).ToArray();

        // An exception from game code is logged and the session goes on, still returning true.
        try
        {
            switch (words.FirstOrDefault())
            {
                case "quit":
                    return false;
                case "key" when words.Length == 2:
                    _keyUp = words[1];
                    break;
                case "next":
                    // Takes the first active object with a Button, in depth-first order; if that
                    // button is disabled, next does nothing.
                    Button button = Find<Button>();

                    if (button != null && button.enabled)
                    {
                        button.GetComponent<NextRound>().LoadScene();
                    }

                    break;
                // Needs four numbers naming two cells that both hold a letter, or the usage is
                // printed; the drag begins on the first cell, enters only the last and then ends,
                // so drag 0 0 0 3 sends events to Id 0 and Id 3 alone.
                case "drag" when at.Length == 4 && Letter(at[0], at[1]) is LetterInput from && Letter(at[2], at[3]) is LetterInput to:
                    from.OnBeginDrag(new PointerEventData());
                    to.OnPointerEnter(new PointerEventData());
                    from.OnEndDrag(new PointerEventData());
                    break;
                default:
                    Console.WriteLine(Usage);
                    break;
            }
        }
        catch (Exception e)
        {
            Debug.Log(e);
        }

        return true;
    }

    // What the screen shows: the background, every active Text by its object's name, the letters as a grid,
    // the leaderboard's rows, the Next Round button while it is enabled and the ad banner while it is shown.
    public static string Draw()
    {
        // One snapshot in depth-first order; the letters come in the order Scenes creates them,
        // which is Id order, and Grid relies on that.
        List<GameObject> objects = Host.ActiveObjects().ToList();
        List<LetterInput> letters = objects.Select(o => o.GetComponent<LetterInput>()).Where(l => l != null).ToList();
        var screen = new List<string>();

        if (Camera.main != null)
        {
            Color background = Camera.main.backgroundColor;
            // Each channel prints as two hex digits, so a white background prints #FFFFFF.
            screen.Add($"Background: #{Byte(background.r)}{Byte(background.g)}{Byte(background.b)}");
        }

        foreach (GameObject o in objects)
        {
            Text text = o.GetComponent<Text>();

            // A leaderboard row prints as one line of all its texts, and the parent test further
            // down keeps those texts from printing again on their own.
            if (o.name == "Row")
            {
                screen.Add("Row: " + string.Join(" | ", o.GetComponentsInChildren<Text>().Select(t => t.text)));
            }
            else if (letters.Count > 0 && o == letters[0].gameObject)
            {
                screen.AddRange(Grid(letters));
            }
            else if (text != null && text.color.a > 0f && o.GetComponent<LetterInput>() == null && o.transform.parent?.gameObject.name != "Row")
            {
                screen.Add($"{o.name}: {text.text}");
            }

            if (o.GetComponent<Button>()?.enabled == true)
            {
                screen.Add("[ Next Round button: type next ]");
            }
        }

        if (Advertisement.Banner.Shown != null)
        {
            screen.Add($"[ Ad banner: {Advertisement.Banner.Shown} ]");
        }

        return string.Join(Environment.NewLine, screen);
    }

    private static IEnumerable<string> Grid(List<LetterInput> letters)
    {
        yield return "    " + string.Concat(Enumerable.Range(0, Scenes.GridWidth).Select(c => $"{c,3}"));

        // One row for each block of GridWidth letters that has begun: 176 letters give rows 0 to
        // 15.
        for (int row = 0; row * Scenes.GridWidth < letters.Count; row++)
        {
            yield return $"{row,4}" + string.Concat(letters.Skip(row * Scenes.GridWidth).Take(Scenes.GridWidth).Select(l => $"{l.GetComponent<Text>().text,3}"));
        }
    }

    /// <summary>
    /// Id is column + row × GridWidth, so row 2, column 3 is Id 25; a row below the grid finds no
    /// letter and gives null, as an out-of-range column does.
    /// </summary>
    public static LetterInput Letter(int row, int column)
    {
        return column >= 0 && column < Scenes.GridWidth && row >= 0
            ? Host.ActiveObjects().Select(o => o.GetComponent<LetterInput>()).FirstOrDefault(l => l != null && l.Id == column + row * Scenes.GridWidth)
            : null;
    }

    public static T Find<T>() where T : class
    {
        return Host.ActiveObjects().Select(o => o.GetComponent<T>()).FirstOrDefault(c => c != null);
    }

    private static string Byte(float channel)
    {
        // Rounds channel × 255 to the nearest integer, with halves going to even: 0.5 gives 127.5,
        // then 128, printed 80.
        return ((int)Math.Round(channel * 255f)).ToString("X2");
    }
}
