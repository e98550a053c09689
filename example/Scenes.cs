/*
 * Builds each scene in code when SceneManager loads it by name, so Register must run before the
 * host loads WordSearch. Both builders start with a white camera tagged MainCamera and a canvas
 * the size of Screen.currentResolution, then create the UI objects and hand them to the game's
 * components through their fields. WordSearch adds GridWidth × GridHeight letters under a
 * Wordsearch grid, and AfterRound builds the score labels, the Next Round button, a scrolling
 * leaderboard and an AdManager. Objects meant as prefabs are taken out of the scene with
 * Host.Prefab.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

// Builds the game's two scenes and their prefabs in code, as the Unity scenes hold them.
public static class Scenes
{
    /// <summary>
    /// 11 × 16 gives 176 letters with Ids 0 to 175; Game also uses GridWidth to turn a row and a
    /// column into an Id.
    /// </summary>
    public const int GridWidth = 11;
    public const int GridHeight = 16;

    public static void Register()
    {
        SceneManager.Register("WordSearch", WordSearch);
        SceneManager.Register("AfterRound", AfterRound);
    }

    private static void WordSearch()
    {
        Resolution screen = Screen.currentResolution;
        MainCamera();
        Transform canvas = Canvas(screen);
        GameObject topBar = Ui("TopBar", canvas, typeof(Image));
        GameObject scoreText = Label("ScoreText", canvas);
        GameObject rankText = Label("RankText", canvas);
        GameObject timerText = Label("TimerText", canvas);
        GameObject timerSpinner = Ui("TimerSpinner", canvas, typeof(Image));
        GameObject leadersText = Label("LeadersText", canvas);
        var grid = Ui("Grid", canvas).AddComponent<Wordsearch>();
        // Square cells that fill the screen's width: a screen 1100 wide gives cells of 100.
        float cell = screen.width / (float)GridWidth;

        for (int id = 0; id < GridWidth * GridHeight; id++)
        {
            GameObject letter = Ui("Letter", grid.transform, typeof(LetterInput), typeof(Text));
            letter.GetComponent<LetterInput>().Id = id;
            // Centres each letter in its cell, with rows going down from 200 below the top: with
            // cells of 100 and a height of 2000, Id 25 (row 2, column 3) sits at x 350, y 1550.
            letter.transform.position = new Vector3((id % GridWidth + 0.5f) * cell, screen.height - 200f - (id / GridWidth + 0.5f) * cell, 0f);
        }

        grid.LettersSelectedText = Label("LettersSelectedText", canvas);
        grid.WordListText = Label("WordListText", canvas);
        grid.BottomBar = Ui("BottomBar", canvas, typeof(Image));
        grid.Transition = Circle("Transition", canvas, 4000f);
        grid.EndTransition = Circle("EndTransition", canvas, 0f);
        grid.TopBar = topBar;
        grid.ScoreText = scoreText;
        grid.RankText = rankText;
        grid.TimerText = timerText;
        grid.TimerSpinner = timerSpinner;
        grid.LeadersText = leadersText;
        grid.LineMaterial = new Material();
        // Line and ScoreManager stay outside the scene, so they neither update nor show in Draw;
        // the tag set here is carried to each instance, since Copy starts from MemberwiseClone.
        grid.Line = Host.Prefab(new GameObject("Line", typeof(LineRenderer)) { tag = "Line" });
        grid.ScoreManagerPrefab = Host.Prefab(new GameObject("ScoreManager", typeof(ScoreManager)) { tag = "ScoreManager" });
    }

    private static void AfterRound()
    {
        Resolution screen = Screen.currentResolution;
        MainCamera();
        Transform canvas = Canvas(screen);
        var afterRound = Ui("AfterRound", canvas).AddComponent<AfterRound>();
        Transform texts = afterRound.transform;
        afterRound.ScoreText = Label("ScoreText", texts);
        afterRound.FoundText = Label("FoundText", texts);
        afterRound.BonusText = Label("BonusText", texts);
        afterRound.MissedText = Label("MissedText", texts);
        afterRound.TotalFoundText = Label("TotalFoundText", texts);
        afterRound.TotalMissedText = Label("TotalMissedText", texts);
        afterRound.BestWordText = Label("BestWordText", texts);

        var nextRound = Ui("NextRoundButton", canvas, typeof(Button)).AddComponent<NextRound>();
        nextRound.ButtonText = Label("ButtonText", nextRound.transform, "Next Round");

        GameObject scroll = Ui("ScrollView", canvas, typeof(ScrollRect), typeof(ScrollHeight));
        scroll.GetComponent<RectTransform>().anchoredPosition = new Vector2(0f, -600f);
        GameObject leaders = Ui("Leaders", scroll.transform, typeof(Leaderboard));
        // Inactive from the start, so nothing under Leaders is listed or started until some
        // component sets it active.
        leaders.SetActive(false);
        var scrollHeight = scroll.GetComponent<ScrollHeight>();
        scrollHeight.Canvas = canvas.gameObject;
        scrollHeight.Leaders = leaders;

        var leaderboard = leaders.GetComponent<Leaderboard>();
        leaderboard.Scroll = scroll;
        // The spinner sits under the scroll view, not under Leaders, so it stays active while
        // Leaders is hidden.
        leaderboard.LoadingSpinner = Ui("LoadingSpinner", scroll.transform, typeof(Image));
        // Built with no parent, then taken out as a prefab; Game.Draw finds its copies by the name
        // Row, and its Highlight child starts inactive.
        GameObject row = Ui("Row", null);
        Ui("Highlight", row.transform, typeof(Image)).SetActive(false);
        Label("Rank", row.transform);
        Label("Name", row.transform);
        Label("Score", row.transform);
        leaderboard.LeaderboardRowPrefab = Host.Prefab(row);

        nextRound.Transition = Circle("Transition", canvas, 4000f);
        nextRound.Transition.SetActive(false);
        nextRound.LoadingTransition = Circle("LoadingTransition", canvas, 0f);
        nextRound.LoadingTransition.SetActive(false);
        // Created as a root object that starts and updates with the scene; no field refers to it.
        new GameObject("AdManager", typeof(AdManager));
    }

    private static void MainCamera()
    {
        // The MainCamera tag is what Camera.main searches for, and the white background prints as
        // #FFFFFF in Draw.
        var camera = new GameObject("Main Camera", typeof(Camera)) { tag = "MainCamera" };
        camera.GetComponent<Camera>().backgroundColor = Color.white;
    }

    private static Transform Canvas(Resolution screen)
    {
        GameObject canvas = Ui("Canvas", null);
        canvas.GetComponent<RectTransform>().sizeDelta = new Vector2(screen.width, screen.height);
        return canvas.transform;
    }

    /// <summary>
    /// Every UI object gets a RectTransform, which the GameObject constructor puts in the
    /// Transform's place; a null parent leaves it a root object.
    /// </summary>
    private static GameObject Ui(string name, Transform parent, params Type[] components)
    {
        var ui = new GameObject(name, components.Prepend(typeof(RectTransform)).ToArray());
        ui.transform.parent = parent;
        return ui;
    }

    private static GameObject Label(string name, Transform parent, string text = "")
    {
        GameObject label = Ui(name, parent, typeof(Text));
        label.GetComponent<Text>().text = text;
        return label;
    }

    /// <summary>
    /// Sets both sides to the diameter, so the image fills a square box.
    /// </summary>
    private static GameObject Circle(string name, Transform parent, float diameter)
    {
        GameObject circle = Ui(name, parent, typeof(Image));
        circle.GetComponent<RectTransform>().sizeDelta = new Vector2(diameter, diameter);
        return circle;
    }
}
