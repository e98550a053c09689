/*
 * Checks the AfterRound scene at chosen rounds and screen sizes: whether the ad banner shows and
 * for how long, the scroll view's height and leaders, and the game view size. Each test reaches
 * the scene through the AfterRound helper below.
 */
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.SceneManagement;
using Xunit;

// The parts of the AfterRound scene: the ad banner, the scroll view's height and the game view's size.
public class AfterRoundTests : Play
{
    [Fact]
    public void TheBannerShowsFromRoundTwoOnATallScreenFor27SecondsAtATime()
    {
        // Round 1 on a tall screen and round 2 on the 800x480 screen are both expected to show no
        // banner.
        AfterRound(1, 1080, 1920);
        Assert.Null(Advertisement.Banner.Shown);
        AfterRound(2, 800, 480);
        Assert.Null(Advertisement.Banner.Shown);

        AfterRound(2, 1080, 1920);
        Assert.Equal("RankingSwap", Advertisement.Banner.Shown);
        // 84 frames of a third of a second move game time by about 28 seconds, just past the 27 in
        // the name, so the banner is expected hidden, and back after 28 more.
        Frames(84, 1f / 3f);
        Assert.Null(Advertisement.Banner.Shown);
        Frames(84, 1f / 3f);
        Assert.Equal("RankingSwap", Advertisement.Banner.Shown);

        Game.Command("next");
        Until(() => Grid != null);
        Assert.Null(Advertisement.Banner.Shown);
    }

    [Fact]
    public void TheScrollViewTakesTheCanvasHeightAndShowsLeadersOnlyWhenTallEnough()
    {
        AfterRound(1, 1080, 1920);
        // The expected height on 1080x1920 is 1920 − 600 − 40 = 1280; on 800x480 it is 480 − 600 =
        // −120, with no 40 taken, and the leaders are hidden.
        Assert.Equal(1920f - 600f - 40f, Game.Find<ScrollHeight>().GetComponent<RectTransform>().sizeDelta.y);
        Assert.True(Game.Find<ScrollHeight>().Leaders.activeSelf);

        AfterRound(1, 800, 480);
        Assert.Equal(480f - 600f, Game.Find<ScrollHeight>().GetComponent<RectTransform>().sizeDelta.y);
        Assert.False(Game.Find<ScrollHeight>().Leaders.activeSelf);
    }

    [Fact]
    public void TheGameViewsSizeIsTheScreensSize()
    {
        AfterRound(1, 720, 1280);
        // Both helpers are expected to return the width and height that were given to Game.Start.
        Assert.Equal(new Vector2(720f, 1280f), AdManager.GetMainGameViewSize());
        Assert.Equal(new Vector2(720f, 1280f), ScrollHeight.GetMainGameViewSize());
    }

    // Starts the example, sets the round and loads its AfterRound scene.
    private static void AfterRound(int round, int width, int height)
    {
        Game.Start(width, height);
        Game.Frame(0.1f);
        Manager.Round = round;
        // LoadScene only records the name for the end of the frame, so the first of the two frames
        // builds the scene and the second is its first full frame.
        SceneManager.LoadScene("AfterRound");
        Frames(2);
    }
}
