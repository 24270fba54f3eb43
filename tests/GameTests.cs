using System;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// The game, through the example host's scene and commands.
public class GameTests
{
    private readonly StringWriter log = new StringWriter();
    private Host host;

    public GameTests()
    {
        // Objects, tweens and coroutines left by an earlier test would otherwise keep running in
        // this test's frames.
        Engine.Reset();
        // A fresh file per test hides values saved by other tests or by real runs.
        PlayerPrefs.FilePath = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".json");
        Console.SetOut(log);
    }

    private void Start()
    {
        host = new Host();
        Engine.RunUntilIdle();
    }

    private void StartWithASavedGame()
    {
        // Setting these before the host exists makes the game start as it would with a saved game,
        // showing the tips panel with no tiles.
        ApplicationData.Instance.SCORE = 120;
        ApplicationData.Instance.CURRENT_LEVEL = 2;
        Start();
    }

    // A checkerboard of colours 1 and 2, where no move is left, but for the cells given.
    private void Paint(params (int col, int row, int color)[] cells)
    {
        for (int col = 0; col < 10; col++)
        {
            for (int row = 0; row < 10; row++)
            {
                // For the checkerboard, 1 + (col + row) % 2 alternates between the two colours:
                // (0,0) gets 1, while (1,0) and (0,1) get 2. No two neighbours share a colour
                // until the given cells are painted over it.
                host.TileAt(col, row).color = 1 + (col + row) % 2;
            }
        }
        foreach (var cell in cells)
        {
            host.TileAt(cell.col, cell.row).color = cell.color;
        }
    }

    private int TileCount()
    {
        // Each index 0..99 splits into a column (cell / 10) and a row (cell % 10).
        return Enumerable.Range(0, 100).Count(cell => host.TileAt(cell / 10, cell % 10) != null);
    }

    private GameObject[,] Matrix()
    {
        // The private matrix is indexed as [column, row], as the first test checks.
        return (GameObject[,])typeof(GameManager).GetField("starsMatrix", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(host.game);
    }

    [Fact]
    public void WithNoSavedScoreANewGameStarts()
    {
        Start();
        for (int col = 0; col < 10; col++)
        {
            for (int row = 0; row < 10; row++)
            {
                // Every cell's tile on screen is the same object the game keeps in its matrix.
                Assert.Same(Matrix()[col, row], host.TileAt(col, row).gameObject);
            }
        }
        Assert.Equal("关卡   1", host.game.levelText.text);
        Assert.Equal("目标   800", host.game.tarScoreText.text);
        Assert.Equal("0", host.game.curScoreText.text);
        Assert.False(host.game.tipsPanel.activeSelf);
    }

    [Fact]
    public void WithASavedScoreResumeKeepsTheScoreAndLevel()
    {
        StartWithASavedGame();
        Assert.True(host.game.tipsPanel.activeSelf);
        Assert.Equal(0, TileCount());

        host.Command("resume");
        Assert.Equal("120", host.game.curScoreText.text);
        Assert.Equal("关卡   2", host.game.levelText.text);
        Assert.Equal("目标   1650", host.game.tarScoreText.text);
        Assert.Equal(100, TileCount());
        Assert.False(host.game.tipsPanel.activeSelf);
    }

    [Fact]
    public void RestartStartsAtLevelOneWithNoScore()
    {
        StartWithASavedGame();
        host.Command("restart");
        Assert.Equal("0", host.game.curScoreText.text);
        Assert.Equal("关卡   1", host.game.levelText.text);
        Assert.Equal((0, 1), (ApplicationData.Instance.SCORE, ApplicationData.Instance.CURRENT_LEVEL));
        Assert.Equal(100, TileCount());
        Assert.False(host.game.tipsPanel.activeSelf);
    }

    [Fact]
    public void ATapClearsTheGroupAndTheRestDropsAndSlidesLeft()
    {
        Start();
        // The group is the whole of column 0 plus (1,0), 11 tiles of colour 0. The tile at (5,5)
        // has no same-coloured neighbour, so tapping it changes nothing.
        Paint(Enumerable.Range(0, 10).Select(row => (0, row, 0)).Append((1, 0, 0)).ToArray());
        string before = host.Show();
        host.Command("tap 5 5");
        Assert.Equal(before, host.Show());

        Star above = host.TileAt(1, 1);
        Star right = host.TileAt(2, 0);
        host.Command("tap 0 3");
        Assert.Equal("605", host.game.curScoreText.text);
        // The slider shows the score over the level target: 605 / 800.
        Assert.Equal(605f / 800, host.game.slider.value);
        Assert.Contains("combo8: Animation.Play", log.ToString());
        // Column 0 empties, so column 1, which has one tile fewer after losing (1,0), slides left.
        // Its tile from row 1 drops to (0,0), and (2,0) slides to (1,0). That leaves the top of
        // column 0 and all of column 9 empty: 100 - 11 = 89 tiles.
        Assert.Same(above, host.TileAt(0, 0));
        Assert.Same(above.gameObject, Matrix()[0, 0]);
        Assert.Same(right, host.TileAt(1, 0));
        Assert.Same(right.gameObject, Matrix()[1, 0]);
        Assert.Null(host.TileAt(0, 9));
        Assert.Null(host.TileAt(9, 0));
        Assert.Equal(89, TileCount());
    }

    [Fact]
    public void ABoardWithNoMoveLeftEndsTheLevel()
    {
        Start();
        // Clearing the pair adds 20, giving 790 + 20 = 810, which reaches the 800 target once the
        // board has no move left.
        ApplicationData.Instance.SCORE = 790;
        Paint((0, 8, 0), (0, 9, 0));
        // A leftover tile tapped while the sweep is running starts no second sweep.
        var leftover = host.TileAt(5, 5).GetComponent<LongPressOrClickEventtrigger>();
        host.TileAt(0, 9).GetComponent<LongPressOrClickEventtrigger>().OnPointerClick(new PointerEventData());
        // Frames are stepped by hand so that the leftover tap lands part way through, after (9,9)
        // is gone but before the board is empty.
        while (host.TileAt(9, 9) != null)
        {
            Engine.Frame();
        }
        leftover.OnPointerClick(new PointerEventData());
        while (TileCount() > 0)
        {
            Engine.Frame();
        }
        // One effect for each of the 100 tiles, beside the two "+20" labels.
        Assert.Equal(102, host.game.gridTrans.childCount);
        Engine.RunUntilIdle();
        Assert.Contains("arrive: Animation.Play", log.ToString());
        Assert.Equal("关卡   2", host.game.levelText.text);
        Assert.Equal("目标   1650", host.game.tarScoreText.text);
        Assert.Equal(2, ApplicationData.Instance.CURRENT_LEVEL);
        Assert.Equal(100, TileCount());

        Paint((0, 8, 0), (0, 9, 0));
        host.Command("tap 0 9");
        // Level 2 starts from 810, and the pair brings it to 830, short of 1650. The level stays 2
        // and no tile is left.
        Assert.Equal("830", host.game.curScoreText.text);
        Assert.Equal("关卡   2", host.game.levelText.text);
        Assert.Equal(2, ApplicationData.Instance.CURRENT_LEVEL);
        Assert.Equal(0, TileCount());
    }

    [Fact]
    public void TheSoundButtonStopsAndRestartsTheMusic()
    {
        Start();
        AudioSource music = Camera.main.GetComponent<AudioSource>();
        // Each press flips the music started in the host's constructor.
        host.Command("sound");
        Assert.False(music.isPlaying);
        host.Command("sound");
        Assert.True(music.isPlaying);
    }

    [Fact]
    public void InTwoClickModeTheFirstTapSelectsAndTheSecondClears()
    {
        Start();
        // There are two pairs, colour 0 in column 0 and colour 3 in column 5. "mode" turns the
        // toggle from one-click to two-click.
        Paint((0, 8, 0), (0, 9, 0), (5, 8, 3), (5, 9, 3));
        host.Command("mode");
        string before = host.Show();
        host.Command("tap 0 9");
        Assert.Equal(before, host.Show());
        Assert.True(host.TileAt(0, 8).selected);

        // A first tap on another group moves the selection instead of clearing anything.
        host.Command("tap 5 9");
        Assert.Equal(before, host.Show());
        Assert.False(host.TileAt(0, 8).selected);

        // A second tap on the selected group clears it and scores 20, leaving column 0's pair
        // alone.
        host.Command("tap 5 8");
        Assert.Equal("20", host.game.curScoreText.text);
        Assert.Null(host.TileAt(5, 8));
        Assert.NotNull(host.TileAt(0, 8));
    }

    [Fact]
    public void TheCloseButtonAsksThenGoesBackToTheStartPanel()
    {
        Start();
        Paint((0, 8, 0), (0, 9, 0), (5, 8, 3), (5, 9, 3));
        // In one-click mode this single tap clears the colour-0 pair for 20 points.
        host.Command("tap 0 9");
        string before = host.Show();
        host.Command("back");
        Assert.True(host.game.backToStartPanel.activeSelf);
        host.Command("no");
        Assert.Equal(before, host.Show());

        host.Command("back");
        host.Command("yes");
        Assert.True(host.game.tipsPanel.activeSelf);
        Assert.False(host.game.backToStartPanel.activeSelf);
        // Resume keeps the score of 20 and level 1 but deals a full board of 100 tiles again.
        host.Command("resume");
        Assert.Equal("20", host.game.curScoreText.text);
        Assert.Equal("关卡   1", host.game.levelText.text);
        Assert.Equal(100, TileCount());
    }

    [Fact]
    public void SavedDataHasDefaultsAndSurvivesARestart()
    {
        // With a fresh, empty file every value reads as its default.
        Assert.Equal((0, 1, ""), (ApplicationData.Instance.SCORE, ApplicationData.Instance.CURRENT_LEVEL, ApplicationData.Instance.UID));
        ApplicationData.Instance.SCORE = 42;
        ApplicationData.Instance.NAME = "玩家";
        // Setting FilePath to its own value drops the cached values, so these asserts pass only if
        // the setters wrote the values to the file.
        PlayerPrefs.FilePath = PlayerPrefs.FilePath;
        Assert.Equal((42, "玩家"), (ApplicationData.Instance.SCORE, ApplicationData.Instance.NAME));
    }
}
