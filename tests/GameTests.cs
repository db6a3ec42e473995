/*
 * Tests for a sliding-tile game in which equal numbers merge, driven through a Scene built by
 * Scene.Build: they send it named commands and read the board back as printed text. Start clears
 * the engine's static state, the saved prefs and the score multiplier before each test, because
 * every test shares them. Lay writes tiles straight into the manager's NumbersGrid. Cells reads
 * the printed board back in the same top-down order, and AssertSpawned compares the two while
 * allowing the single 2 that each real move adds.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

// The tests share the engine's static state, so they run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class GameTests
{
    /// <summary>
    /// Alternating 2s and 4s, so no two neighbours in a row or column are equal: a full board on
    /// which no move can merge.
    /// </summary>
    const string CheckerBoard = "2 4 2 4  4 2 4 2  2 4 2 4  4 2 4 2";

    // A new run with nothing saved, on the scene as host/ builds it, after the play button.
    static Scene Start()
    {
        Engine.Clear();
        PlayerPrefs.DeleteAll();
        // The multiplier is static and one test raises it to 1.5, so it is reset here or it would
        // carry into later tests.
        PlayerData.player_score_multipler = 1f;
        Scene scene = Scene.Build();
        scene.Command("InitGame");
        return scene;
    }

    // Lays the board from the top row down: a number, X for a rock, . for empty.
    static void Lay(Scene scene, string cells)
    {
        MainManager m = scene.manager;
        string[] c = cells.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        // Counts each laid tile, rocks included, so the manager's count matches the board that was
        // laid.
        MainManager.TOTAL_COUNT = 0;
        for (int k = 0; k < 16; k++)
        {
            // k walks the cells row by row from the top; j is flipped so the top row is j = 3. For
            // example, k = 5 gives i = 1, j = 2: the second cell of the second row.
            int i = k % 4, j = 3 - k / 4;
            // Destroys the old tile object, so a board laid over an earlier one leaves no stray
            // tiles in the scene.
            if (m.NumbersGrid[i, j] != null) UnityEngine.Object.Destroy(m.NumbersGrid[i, j].gameObject);
            m.NumbersGrid[i, j] = null;
            if (c[k] == ".") continue;
            // Same position formula the move test checks after sliding: column i maps to x = i -
            // 1.5 and row j to y = j.
            Numb tile = (UnityEngine.Object.Instantiate(m._blockNumber, new Vector3(i - 1.5f, j, -1f), Quaternion.identity) as GameObject).GetComponent<Numb>();
            // A rock is stored as the number -1.
            tile.number = c[k] == "X" ? -1 : int.Parse(c[k]);
            tile.transform.parent = m.gameArea.transform;
            m.NumbersGrid[i, j] = tile;
            MainManager.TOTAL_COUNT++;
        }
    }

    // The board as host/ prints it, one cell a word.
    static string[] Cells(Scene scene)
    {
        // Take(4) keeps only the four grid rows of the printout; flattening them gives 16 cells in
        // the order Lay reads them.
        return scene.Board().Split('\n').Take(4).SelectMany(l => l.Split(' ', StringSplitOptions.RemoveEmptyEntries)).ToArray();
    }

    // The board is the expected one with one 2 spawned on a cell it leaves empty.
    static void AssertSpawned(Scene scene, string expected)
    {
        string[] want = expected.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        // Pairs each printed cell with the expected word at the same index and keeps only the
        // mismatches.
        var changed = Cells(scene).Select((cell, k) => (want: want[k], got: cell)).Where(p => p.want != p.got).ToList();
        // Exactly one mismatch, an expected empty cell now holding a 2; a move that spawns
        // nothing, or spawns a 4, fails here.
        Assert.Equal(new[] { (".", "2") }, changed);
    }

    // The 2s would merge after the winning pair in the same move, were the set not won.
    static void WinSet(Scene scene)
    {
        // Merging the 16s is worth 160 points, which the score checks rely on; any merge of the 2s
        // would add more.
        Lay(scene, "16 16 2 2  . . . .  . . . .  . . . .");
        scene.Command("left");
    }

    [Fact]
    public void AStartedGameHasEmptyBlocksTwoTilesAndTheSetsProgress()
    {
        Scene s = Start();
        MainManager m = s.manager;
        Assert.All(m.baseGrid.Cast<GameObject>(), block => Assert.Same(m.gameArea.transform, block.transform.parent));
        Assert.Equal(new[] { "2", "2" }, Cells(s).Where(c => c != "."));
        Assert.Equal(0, m.score);
        Assert.Equal("0", m.gui_score.text.text);
        Assert.Equal("1/5", m.progres.text);
        // Set 1 uses popSounds[1]; after a win, set 2 switches to popSounds[2].
        Assert.Same(m.popSounds[1], m.soundMerge.clip);
    }

    [Fact]
    public void AnArrowKeySlidesAndMergesEachPairOnceWithPointsAndAnFX()
    {
        Scene s = Start();
        MainManager m = s.manager;
        Lay(s, "2 2 2 2  . . . .  . . . .  . . . .");
        s.Command("left");
        // 2 2 2 2 gives 4 4 and not 8, because a tile made in a move does not merge again in that
        // move.
        AssertSpawned(s, "4 4 . .  . . . .  . . . .  . . . .");
        Assert.Equal(40, m.score);
        Assert.Equal("40", m.gui_score.text.text);
        // One FX per merge. Points here are five times the new tile: 4 gives 20, 16 gives 80 and
        // 32 gives 160.
        Assert.Equal(new[] { "+20", "+20" }, UnityEngine.Object.FindObjectsOfType<ScoreFX>().Select(fx => fx.text.text));
        // Column 1 of the top row, which holds the second 4.
        Assert.Equal("4", m.NumbersGrid[1, 3].text.text);
        for (int i = 0; i < 4; i++)
        {
            for (int j = 0; j < 4; j++)
            {
                if (m.NumbersGrid[i, j] != null) Assert.Equal(new Vector3(i - 1.5f, j, -1f), m.NumbersGrid[i, j].transform.position);
            }
        }
        // Advances the engine one second, after which the FX objects are gone.
        Engine.Play(1f);
        Assert.Empty(UnityEngine.Object.FindObjectsOfType<ScoreFX>());
        // Of three equal tiles in a line, the pair nearest the move merges.
        foreach (var (key, before, after) in new[] {
            ("left", "2 2 2 .  . . . .  . . . .  . . . .", "4 2 . .  . . . .  . . . .  . . . ."),
            ("right", ". 2 2 2  . . . .  . . . .  . . . .", ". . 2 4  . . . .  . . . .  . . . ."),
            ("up", "2 . . .  2 . . .  2 . . .  . . . .", "4 . . .  2 . . .  . . . .  . . . ."),
            ("down", ". . . .  2 . . .  2 . . .  2 . . .", ". . . .  . . . .  2 . . .  4 . . .") })
        {
            Lay(s, before);
            s.Command(key);
            AssertSpawned(s, after);
        }
    }

    [Fact]
    public void ADragOfMoreThanSixtyPixelsMovesOnceAndAShorterOneDoesNothing()
    {
        Scene s = Start();
        Lay(s, ". . . .  . . . .  . . . .  2 . . 4");
        // A 30-pixel drag is under the threshold: the board is unchanged, with no spawn.
        s.Command("drag 100 100 130 100");
        Assert.Equal(". . . . . . . . . . . . 2 . . 4", string.Join(" ", Cells(s)));
        s.Command("drag 100 100 300 100");
        // The 2 slides right until it meets the 4; unequal tiles do not merge.
        AssertSpawned(s, ". . . .  . . . .  . . . .  . . 2 4");
    }

    [Fact]
    public void TheOnScreenArrowsMove()
    {
        Scene s = Start();
        Lay(s, ". . . .  . . . .  . . . .  2 . . .");
        // The capitalised command is the on-screen button, not the arrow key.
        s.Command("Up");
        AssertSpawned(s, "2 . . .  . . . .  . . . .  . . . .");
    }

    [Fact]
    public void KeysDoNothingWhilePausedUntilContinue()
    {
        Scene s = Start();
        Lay(s, "2 . . .  . . . .  . . . .  . . . .");
        s.Command("pause");
        s.Command("right");
        // Unchanged and nothing spawned: the paused key press is dropped, not queued.
        Assert.Equal("2 . . . . . . . . . . . . . . .", string.Join(" ", Cells(s)));
        s.Command("ContinueGame");
        s.Command("right");
        AssertSpawned(s, ". . . 2  . . . .  . . . .  . . . .");
    }

    [Fact]
    public void ResetClearsScoreAndBoardAndRestartClearsTheBoard()
    {
        Scene s = Start();
        MainManager m = s.manager;
        Lay(s, "2 2 . .  . . . .  . . . .  . . . .");
        s.Command("left");
        s.Command("ResetCurrentGame");
        Assert.Equal(0, m.score);
        Assert.All(Cells(s), c => Assert.Equal(".", c));
        s.Command("InitGame");
        // Restart also destroys the base blocks; Unity's == reports destroyed objects as null.
        s.Command("RestartGame");
        Assert.All(Cells(s), c => Assert.Equal(".", c));
        Assert.All(m.baseGrid.Cast<GameObject>(), block => Assert.True(block == null));
        // Play again on a full board starts a game of two new tiles.
        Lay(s, CheckerBoard);
        // InitGame on a full board replaces every tile rather than adding two.
        s.Command("InitGame");
        Assert.Equal(new[] { "2", "2" }, Cells(s).Where(c => c != "."));
    }

    [Fact]
    public void ANewBestScoreOpensTheNameOverlayAndALowerOneDoesNot()
    {
        Scene s = Start();
        MainManager m = s.manager;
        // 160 beats an empty save, so the best-score overlay opens.
        WinSet(s);
        Assert.True(m.bestScorePopup.activeSelf);
        Assert.Equal("160", m.bestScorePopupText.text);
        Assert.Contains("new global High score!", GUI.shown);
        s.Command("name Ann");
        // Saving a name closes the overlay and its label with it.
        s.Command("save");
        Assert.DoesNotContain("new global High score!", GUI.shown);

        s.Command("InitGame");
        Lay(s, CheckerBoard);
        // The lost game scored nothing, below the saved best, so no overlay.
        s.Command("left");
        Assert.True(m.p_lose.activeSelf);
        Assert.False(m.bestScorePopup.activeSelf);
        Assert.DoesNotContain("new global High score!", GUI.shown);
    }

    [Fact]
    public void TheScoreMultiplierScalesMergePoints()
    {
        Scene s = Start();
        // Set after Start, which would otherwise put it back to 1.
        PlayerData.player_score_multipler = 1.5f;
        Lay(s, "8 8 . .  . . . .  . . . .  . . . .");
        s.Command("left");
        // 8 + 8 makes 16 for 80 points, times 1.5 gives 120.
        Assert.Equal(120, s.manager.score);
        Assert.Equal("120", s.manager.gui_score.text.text);
    }

    [Fact]
    public void TheHighestTileMadeSetsTheCurrentAvatar()
    {
        Scene s = Start();
        MainManager m = s.manager;
        // Rows merge from the bottom: the 8 is made before the 4, which must not lower it.
        Lay(s, "2 2 . .  4 4 . .  . . . .  . . . .");
        s.Command("left");
        // The second row's 4s make the 8, which selects mergeMaterials[2]; the 4 made later in the
        // same move must not replace it.
        Assert.Same(m.mergeMaterials[2].mainTexture, m._currentResoultAvatar.material.mainTexture);
        Assert.Equal(2, PlayerPrefs.GetInt("avatar", 0));
    }

    [Fact]
    public void WinningASetClearsTheBoardAndOpensTheNextSet()
    {
        Scene s = Start();
        MainManager m = s.manager;
        WinSet(s);
        Assert.All(Cells(s), c => Assert.Equal(".", c));
        Assert.Equal(160, m.score);
        Assert.True(m.p_win.activeSelf);
        s.Command("InitGame");
        // InitGame after a win moves on to set 2 and closes the win panel.
        Assert.Equal(2, m.player.GetCurrentSet());
        Assert.False(m.p_win.activeSelf);
        Assert.Same(m.popSounds[2], m.soundMerge.clip);
    }

    [Fact]
    public void SetThreeStartsWithARockThatNeverMerges()
    {
        Scene s = Start();
        WinSet(s);
        s.Command("InitGame");
        WinSet(s);
        // A new run starts on the set reached.
        Engine.Clear();
        s = Scene.Build();
        s.Command("InitGame");
        Assert.Equal(3, s.manager.player.GetCurrentSet());
        // Ordinal sorting puts the digits before X.
        Assert.Equal(new[] { "2", "2", "X" }, Cells(s).Where(c => c != ".").OrderBy(c => c));
        Assert.Single(s.manager.NumbersGrid.Cast<Numb>(), n => n != null && n.renderer.material == s.manager.rockMesh);
        Lay(s, "X X . .  . . . .  . . . .  . . . .");
        s.Command("left");
        // Rocks neither merge nor slide here, and since nothing moved, nothing spawns.
        Assert.Equal("X X . . . . . . . . . . . . . .", string.Join(" ", Cells(s)));
    }

    [Fact]
    public void OnAFullBoardAMoveWithoutAMergeLosesAndOneWithAMergePlaysOn()
    {
        Scene s = Start();
        MainManager m = s.manager;
        Lay(s, "2 2 4 2  4 2 4 2  2 4 2 4  4 2 4 2");
        s.Command("left");
        // The top row's 2s merge, freeing one cell that the spawned 2 takes, so the full board
        // plays on.
        AssertSpawned(s, "4 4 2 .  4 2 4 2  2 4 2 4  4 2 4 2");
        Assert.False(m.p_lose.activeSelf);
        Lay(s, CheckerBoard);
        s.Command("left");
        Assert.All(Cells(s), c => Assert.Equal(".", c));
        // The losing move clears the board as well as showing the lose panel.
        Assert.True(m.p_lose.activeSelf);
    }

    [Fact]
    public void AClickOnTheLinkOpensItsUrl()
    {
        Scene s = Start();
        TextWriter console = Console.Out;
        var output = new StringWriter();
        // The URL open is logged to the console, so output is captured and restored before the
        // assert.
        Console.SetOut(output);
        s.Command("link");
        Console.SetOut(console);
        Assert.Contains("opened URL: " + s.manager.lineURL.url, output.ToString());
    }
}
