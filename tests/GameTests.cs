// Each test builds the level scene as the example does and plays it through the frame loop.
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test calls Start first, which resets the host and rebuilds the level, so a test never sees
/// objects or prefs left by another.
/// </summary>
public class GameTests
{
    /// <summary>
    /// Console output is captured here so tests can look for clip names and log lines the game
    /// prints.
    /// </summary>
    StringWriter output = new StringWriter();
    BubbleManager m;
    BubbleGrid Grid { get { return m.GetComponent<BubbleGrid>(); } }
    GUIText Timer { get { return GameObject.Find("TimerText").guiText; } }
    /// <summary>
    /// Counts every occurrence of the text anywhere in the output, not whole lines: splitting "Lose
    /// Lv Lose Lv" on "Lose Lv" gives three pieces, so the result is 2.
    /// </summary>
    int Logged(string line) { return output.ToString().Split(line).Length - 1; }
    /// <summary>
    /// The score field is private, so it is read by reflection.
    /// </summary>
    int Score { get { return (int)typeof(BubbleManager).GetField("score", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(m); } }

    /// <summary>
    /// The host is reset before the prefs and reachability are set, and the output is redirected
    /// before the build, so the first frame already sees these values and its messages are
    /// captured.
    /// </summary>
    void Start(int level, NetworkReachability reachability = NetworkReachability.ReachableViaLocalAreaNetwork, int highScore = 0)
    {
        Host.Reset();
        PlayerPrefs.SetInt("HighScore", highScore);
        Application.internetReachability = reachability;
        Console.SetOut(output);
        Level.Build(level);
        m = Level.manager;
        Level.Frames(1);
    }

    void Aim(float x, float y)
    {
        Host.Touch(x, y, TouchPhase.Began);
        Level.Frames(1);
    }

    /// <summary>Aims at a screen point and fires a shot of that colour until it has parked.</summary>
    void Fire(float x, float y, Bubble.Type type = Bubble.Type.Color1)
    {
        Aim(x, y);
        // The colour of the waiting shot is overwritten before release, so each shot's colour is
        // fixed by the test rather than random.
        Level.Shot().type = type;
        Host.Touch(x, y, TouchPhase.Ended);
        // Frames run until the shot is no longer in flight or the lose menu shows, with 300 frames
        // as a limit so a stuck shot cannot hang the test.
        for (int i = 0; i < 300 && Level.Frames(1) && m._fired && !m.MenuLose.activeSelf; i++) { }
    }

    void Click(string id)
    {
        // The button's world position is turned into a screen point, and one frame lets the click
        // be handled.
        Vector3 p = Level.ToScreen(Level.Button(id).transform.position);
        Host.Click(p.x, p.y);
        Host.Frame();
    }

    string Row(int row)
    {
        // One character per column: '-' for an empty cell, otherwise the digit of the bubble
        // type's numeric value.
        return string.Concat(Enumerable.Range(0, G.cols).Select(col => Grid.Get(row, col) == null ? '-' : (char)('0' + (int)Grid.Get(row, col).type)));
    }

    [Fact]
    public void LevelStartLoadsTheLayoutAndTheTexts()
    {
        Start(1);
        // Row 1 ends in '-' because odd rows have one column fewer.
        Assert.Equal(new[] { "-11-3344", "-2--334-", "----5566" }, Enumerable.Range(0, 3).Select(Row));
        Assert.Equal(14, Grid.Count);
        // The first shot's colour is one of the colours on the board.
        Assert.Contains((char)('0' + (int)Level.Shot().type), Row(0) + Row(1) + Row(2));
        Assert.Equal("Score : 0", m.scoretext.text);
        Assert.Equal("High Score : 0", m.highscore.text);
    }

    [Fact]
    public void AimTurnsTheCannonAndAShotParksBesideWhatItMeets()
    {
        Start(2);
        Aim(0, 150);
        // Both aims give the same angle, the limit set by G.shootingMinAngle.
        Assert.Equal(180 - G.shootingMinAngle - 90, m.cannon.transform.rotation.eulerAngles.z, 3);
        Aim(300, 50);
        Assert.Equal(180 - G.shootingMinAngle - 90, m.cannon.transform.rotation.eulerAngles.z, 3);
        Fire(120, 540);
        Assert.Equal(Bubble.Type.Color1, Grid.Get(7, 1).type);
        Fire(570, 400);
        // A shot aimed near the right edge reaches row 1 only after a wall rebound, which plays
        // reboundClip.
        Assert.Contains("reboundClip", output.ToString());
        Assert.Equal(Bubble.Type.Color1, Grid.Get(1, 1).type);
        Assert.Equal(15, Grid.Count);
    }

    [Fact]
    public void ThreeOfAColourGoAndWhatHungBelowDrops()
    {
        Start(1);
        int balls = GameObject.FindGameObjectsWithTag("ball").Length;
        Fire(270, 800);
        Level.Frames(120);
        Assert.Equal(balls - 3, GameObject.FindGameObjectsWithTag("ball").Length);
        // Rows 0 and 1 lost both 1s and the 2 that hung below them.
        Assert.Equal(new[] { "----3344", "----334-" }, Enumerable.Range(0, 2).Select(Row));
        Assert.Equal("Score : 40", m.scoretext.text);
        Assert.Equal(40, m.HighScore);
    }

    [Fact]
    public void CeilingShakesAfterTheSecondParkAndDropsARowAfterTheFourth()
    {
        Start(0);
        float y = Grid.Get(0, 0).transform.position.y;
        Fire(300, 800, Bubble.Type.Color2);
        Fire(300, 800, Bubble.Type.Color3);
        // The ceiling is shaking after the second park.
        Assert.True(m.compressor.GetComponent<iTween>());
        Fire(300, 800, Bubble.Type.Color4);
        Fire(300, 800, Bubble.Type.Color5);
        // After the fourth park the shake is stopped and row 0 has moved down by sqrt(3) times the
        // radius, the row spacing of a hexagonal grid.
        Assert.False(m.compressor.GetComponent<iTween>());
        Assert.Equal(y - Mathf.Sqrt(3) * G.radius, Grid.Get(0, 0).transform.position.y, 3);
        Assert.False(m.MenuLose.activeSelf);
    }

    [Fact]
    public void TimeOutTurnsBallsIntoEnemiesAndLoses()
    {
        Start(1);
        // With no minutes left, 3600 frames run the clock out.
        m.Minutes = 0;
        int balls = GameObject.FindGameObjectsWithTag("ball").Length;
        Level.Frames(60 * 60);
        Assert.Equal(1, Logged("Lose Clock!"));
        Assert.Equal(1, Logged("Lose Lv"));
        Assert.True(m.MenuLose.activeSelf);
        Assert.Empty(GameObject.FindGameObjectsWithTag("ball"));
        // Every ball that was on the board has become an object named enemy.
        Assert.Equal(balls, Host.objects.Count(o => o.name == "enemy"));
    }

    [Fact]
    public void ClearedBoardWinsWithStarsByScore()
    {
        // 160 points: three stars as a new high score, one below a high score of 500.
        foreach (int highScore in new[] { 0, 500 })
        {
            Start(0, highScore: highScore);
            Fire(210, 800);
            Fire(390, 800);
            // A score of 160 beats a high score of 0 but not one of 500.
            bool best = highScore < 160;
            Assert.True(m.MenuWin.activeSelf);
            Assert.True(m.Star1.activeSelf);
            Assert.Equal(best, m.Star3.activeSelf);
            Assert.Equal(best ? 1 : 0, PlayerPrefs.GetInt("Level 0/star_3"));
            Assert.Equal(1, PlayerPrefs.GetInt("Level 0/completed"));
            // The stored high score changes only when it is beaten.
            Assert.Equal(best ? 160 : highScore, PlayerPrefs.GetInt("HighScore"));
        }
        Assert.Contains("interstitial", output.ToString());
        // The game keeps running for at least 110 frames after the win and is paused by frame 130.
        Level.Frames(110);
        Assert.Equal(1, Time.timeScale);
        Level.Frames(20);
        Assert.Equal(0, Time.timeScale);
    }

    [Fact]
    public void ShotBelowTheBottomLosesAndResetsTheScore()
    {
        Start(2);
        Fire(390, 800);
        // The first shot clears a group worth 30 points.
        Assert.Equal(30, Score);
        // This shot parks below the bottom row, which loses the level.
        Fire(90, 280, Bubble.Type.Color4);
        Level.Frames(60);
        Assert.True(m.MenuLose.activeSelf);
        Assert.Equal(0, Score);
        Assert.Equal(1, Logged("Lose Lv"));
        Assert.False(m._fired);
    }

    [Fact]
    public void MenuButtonsLoadTheirScenes()
    {
        Start(0);
        foreach (var (id, scene) in new[] { ("next", "Map"), ("again", "Level 0"), ("map", "Map"), ("leaderboard", "Leaderboard"), ("menu", "Menu"), ("achi", "Achi") })
        {
            // The win menu is shown for buttons that sit on it, and the lose menu for menu and
            // achi, so each button is active when clicked.
            m.MenuWin.SetActive(scene != "Menu" && scene != "Achi");
            m.MenuLose.SetActive(!m.MenuWin.activeSelf);
            // The output is cleared so the hurryClip check covers only this click.
            output.GetStringBuilder().Clear();
            Click(id);
            Assert.Equal(scene, Host.sceneAsked);
            // Each button plays hurryClip except achi.
            Assert.Equal(id != "achi", output.ToString().Contains("hurryClip"));
        }
        Click("exit");
        Assert.True(Host.quit);
    }

    [Fact]
    public void OnlineCheckSubmitsTheScoreOnlyOnTheLocalNetwork()
    {
        foreach (NetworkReachability reachability in Enum.GetValues<NetworkReachability>())
        {
            output.GetStringBuilder().Clear();
            Start(0, reachability);
            Level.Frames(1);
            bool online = reachability == NetworkReachability.ReachableViaLocalAreaNetwork;
            // Only the local area network value submits the score; every other value prints the
            // offline message instead.
            Assert.Equal(online, output.ToString().Contains("submit score 0"));
            Assert.Equal(!online, output.ToString().Contains("No Internet :("));
        }
    }

    [Fact]
    public void ConnectionPanelShowsOfflineUntilCancelled()
    {
        Start(0);
        Assert.False(Level.check.checkinternet.activeSelf);
        Start(0, NetworkReachability.NotReachable);
        Assert.True(Level.check.checkinternet.activeSelf);
        // The cancel button hides the offline panel.
        Click("cancel");
        Assert.False(Level.check.checkinternet.activeSelf);
    }

    [Fact]
    public void IndexAndPositionRoundTripAndNeighboursOfEvenAndOddRows()
    {
        LBRect rect = new LBRect(-8, -9.66f, 16, 19.32f);
        for (int row = 0; row < G.rows; ++row)
        {
            // Odd rows have one column fewer, so their last column is skipped.
            for (int col = 0; col < G.cols - row % 2; ++col)
            {
                Vector3 p = Misc.IndexToPosition(rect, new Index(row, col), 0);
                // A point half a unit right of and below a cell's position still maps back to that
                // cell.
                Assert.Equal(new Index(row, col), Misc.PositionToIndex(rect, new Vector3(p.x + 0.5f, p.y - 0.5f)));
            }
        }
        // A point below the last row gives row G.rows, one past the grid.
        Assert.Equal(new Index(G.rows, 0), Misc.PositionToIndex(rect, new Vector3(-6, -10.5f)));
        // For even row 2 the neighbours are left, right, then columns 2 and 3 in the rows above
        // and below; odd row 3 uses columns 3 and 4 instead.
        Assert.Equal(new[] { new Index(2, 2), new Index(2, 4), new Index(1, 2), new Index(1, 3), new Index(3, 2), new Index(3, 3) }, Misc.GetNeighbours(new Index(2, 3)));
        Assert.Equal(new[] { new Index(3, 2), new Index(3, 4), new Index(2, 3), new Index(2, 4), new Index(4, 3), new Index(4, 4) }, Misc.GetNeighbours(new Index(3, 3)));
    }

    [Fact]
    public void GroupsOfFourToTenAndMoreEarnTheirBonus()
    {
        // The bonus for a group of n is bonus[n - 4], so groups of 10 and 11 both earn 1000.
        int[] bonus = { 40, 50, 160, 200, 300, 500, 1000, 1000 };
        Index[] group = { new Index(0, 3), new Index(0, 4), new Index(0, 2), new Index(0, 5), new Index(0, 1), new Index(0, 6), new Index(0, 0), new Index(0, 7), new Index(1, 0), new Index(1, 5) };
        for (int n = 4; n <= 11; n++)
        {
            Start(0);
            LBRect rect = (LBRect)typeof(BubbleManager).GetField("_boundRect", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(m);
            // The level layout is cleared, so only the n - 1 placed balls and the shot form the
            // group.
            Grid.Reset();
            foreach (Index index in group.Take(n - 1))
            {
                GameObject ball = (GameObject)UnityEngine.Object.Instantiate(m.ball, Misc.IndexToPosition(rect, index, -1), Quaternion.identity);
                ball.GetComponent<Bubble>().type = Bubble.Type.Color1;
                Grid.Set(index, ball.GetComponent<Bubble>());
            }
            Fire(300, 800);
            // Each ball is worth 10 plus the group bonus: for n = 6 that is 60 + 160 = 220.
            Assert.Equal("Score : " + (10 * n + bonus[n - 4]), m.scoretext.text);
        }
    }

    [Fact]
    public void ClockRollsOverTheMinuteAndTurnsRedInTheLastTenSeconds()
    {
        Start(0);
        m.Minutes = 1;
        Level.Frames(50 * 60);
        // Seconds are shown without a leading zero, as in "1 : 9".
        Assert.Equal("1 : 9", Timer.text);
        // The green channel is still 1 before the last ten seconds.
        Assert.Equal(1, Timer.material.color.g);
        while (m.Minutes > 0) Level.Frames(1);
        // When the minute runs out, the seconds roll over to 59.
        Assert.Equal("0 : 59", Timer.text);
        Level.Frames(50 * 60);
        Assert.Equal("0 : 9", Timer.text);
        // In the last ten seconds the timer text turns red.
        Assert.Equal(Color.red, Timer.material.color);
    }
}
