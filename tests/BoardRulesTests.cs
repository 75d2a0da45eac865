/*
 * Checks the board rules by opening shipped levels, or small boards written on the fly, and
 * playing them through the Player's typed commands. Each test opens a level, may lay the solution
 * orders, taps Run and waits. It then searches the printed log for death causes and sounds, and
 * reads the statuses of sheep, orders and assets. Cells are given as offsets from the first
 * sheep's start cell through CellAt and At, so the numbers in each test count from that start.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>The rules that play on a level rests on: the grid, the refusals, deaths, the blue, red and green sheep, the hint, win and loss.</summary>
public class BoardRulesTests : LevelTest
{
    /// <summary>Opens a board written for the test, as a level file.</summary>
    static CLevel OpenBoard(string nodes)
    {
        // The file goes among the shipped levels so OpenLevel can find it by name. The fixed name
        // allows only one test board at a time, which fits the disabled test parallelization.
        string file = Path.Combine(Resources.Root, "Levels", "Test_Board.xml");
        File.WriteAllText(file, "<level displayname=\"Test\">" + nodes + "</level>");
        try
        {
            // The finally removes the file even if loading throws. The board must be fully built
            // when OpenLevel returns, since every later step runs without the file.
            return OpenLevel("Test_Board");
        }
        finally
        {
            File.Delete(file);
        }
    }

    /// <summary>
    /// Builds a one-column strip of ground at x = 0 from y = 0 to height - 1; Column(3) gives
    /// ground nodes at cy 0, 1 and 2. Further nodes appended after it place exits, sheep and pieces
    /// on the strip.
    /// </summary>
    static string Column(int height) => string.Concat(Enumerable.Range(0, height).Select(y => $"<ground cx=\"0\" cy=\"{y}\"/>"));

    /// <summary>
    /// With solution false the movable orders stay in their banks, so the sheep walks with no
    /// orders laid.
    /// </summary>
    static string RunWith(CLevel level, bool solution, float seconds = 5f)
    {
        if (solution)
            LaySolution(level);
        // Both outputs are joined because a death may be printed during the wait rather than by
        // the tap.
        return Do("tap ButtonRun") + Do("wait " + seconds);
    }

    [Fact]
    public void TheGridIsPaddedToCentreTheBoardAndScreenPointsMapBackToCells()
    {
        CLevel level = OpenLevel("Level_01_01");
        CCanvasGrid grid = level.m_UICanvasGrid;
        // Level_01_01 has a 7 by 6 grid whose first sheep starts at (2, 2), so the cells below x =
        // 2 or y = 2 hold no board.
        Assert.Equal(new Vector2Int(7, 6), grid.GetGridSize());
        Assert.Equal(new Vector2Int(2, 2), level.m_Sheep[0].GetInitialCell());
        // GetCellPosition and GetCell must round-trip: the screen point of cell (3, 3) maps back
        // to a CCell with the same indices.
        CCell cell = grid.GetCell(grid.GetCellPosition(new Vector2Int(3, 3)));
        Assert.Equal((3, 3), (cell.m_i, cell.m_j));
        Assert.Null(grid.GetCell(grid.GetCellPosition(new Vector2Int(1, 2))));   // a padding cell
        // A point one cell width left of cell (0, 0) is outside the grid and gives null rather
        // than the nearest edge cell.
        Assert.Null(grid.GetCell(grid.GetCellPosition(new Vector2Int(0, 0)) - new Vector2(grid.m_CellSize, 0)));
        Assert.Null(grid.GetCell(new Vector3(1800, 540, 0)));

        // Grid size and start cell differ per level: 8 by 5 with the start at (2, 1), and 7 by 6
        // with the start at (3, 0).
        Assert.Equal(new Vector2Int(8, 5), OpenLevel("Level_01_03").m_UICanvasGrid.GetGridSize());
        Assert.Equal(new Vector2Int(2, 1), CGlobalVar.m_Level.m_Sheep[0].GetInitialCell());
        Assert.Equal(new Vector2Int(7, 6), OpenLevel("Level_02_01").m_UICanvasGrid.GetGridSize());
        Assert.Equal(new Vector2Int(3, 0), CGlobalVar.m_Level.m_Sheep[0].GetInitialCell());
    }

    [Fact]
    public void ACellRefusesAnOrderOnAnExitAPieceASheepsStartOrAnotherOrder()
    {
        // Turns an offset from the first sheep's start into a grid cell and asks that cell whether
        // an order may be dropped on it.
        bool Receives(CLevel level, int x, int y) => level.m_UICanvasGrid.GetCell(CellAt(level, x, y)).CanReceiveOrder();
        CLevel level = OpenLevel("Level_01_02");
        Assert.True(Receives(level, 0, 1));
        Assert.False(Receives(level, 2, 2));   // exit
        Assert.False(Receives(level, 1, 1));   // captive
        Assert.False(Receives(level, 0, 0));   // start
        // Once the solution is laid, cell (0, 1) carries an order, so it refuses a second one.
        LaySolution(level);
        Assert.False(Receives(level, 0, 1));   // taken
        // Each later case opens another level to reach a piece of that kind.
        Assert.False(Receives(OpenLevel("Level_01_03"), 3, 2));   // farmer
        Assert.False(Receives(OpenLevel("Level_01_04"), 0, 2));   // hole
        Assert.False(Receives(OpenLevel("Level_03_04"), 0, 2));   // water
        Assert.False(Receives(OpenLevel("Level_02_05"), 0, 1));   // zebra
    }

    [Fact]
    public void ASheepDiesOffTheBoardAgainstAFenceInSightInAHoleAndInWater()
    {
        // With no orders each level ends in a different death, and each death line is followed by
        // the sound it plays. A fence collision plays the hole sound.
        Assert.Contains("dead!OutOfWorld", RunWith(OpenLevel("Level_01_01"), false));
        string printed = RunWith(OpenLevel("Level_01_02"), false);
        Assert.Contains("log: Poor sheep is dead!WallCollision\nsound: SheepHole", printed);
        Assert.Contains("log: Poor sheep is dead!ShotByBadguy\nsound: SheepShoot", RunWith(OpenLevel("Level_01_03"), false));
        Assert.Contains("log: Poor sheep is dead!DownTheHole\nsound: SheepHole", RunWith(OpenLevel("Level_01_04"), false));
        CLevel level = OpenLevel("Level_03_04");
        Assert.Contains("log: Poor sheep is dead!DownInTheWater\nsound: SheepWater", RunWith(level, false, 1.5f));
        // A drowned sheep is also deactivated, not just marked dead.
        Assert.False(level.m_Sheep[0].gameObject.activeSelf);

        // Shot on the cell of its jump order: it takes no order and stays dead.
        level = OpenBoard(Column(5) + "<ground cx=\"1\" cy=\"2\"/><exit cx=\"0\" cy=\"4\"/><pj2 cx=\"0\" cy=\"0\"/><arrow_jump cx=\"0\" cy=\"2\"/><badguy cx=\"1\" cy=\"2\" rot=\"270\"/>");
        // Two seconds are enough to reach the order's cell. No jump sound is printed, so the dead
        // sheep did not act on the order.
        printed = RunWith(level, true, 2f);
        Assert.Contains("dead!ShotByBadguy", printed);
        Assert.DoesNotContain("SheepJump", printed);
        Assert.Equal(CSheep.EStatus.Dead, level.m_Sheep[0].GetStatus());
    }

    [Fact]
    public void ABlueSheepJumpsTwoCellsOverAHoleButNotOverAFence()
    {
        CLevel level = OpenLevel("Level_01_04");
        LaySolution(level);
        // Holding the mouse on Run and running the Player for set times lets the test sample the
        // sheep during and after the jump.
        Input.SetMouse(Centre(GameObject.Find("ButtonRun")), true);
        Player.Run(0.5f);
        Assert.Contains("sound: SheepJump", Player.TakePrinted());
        Assert.Equal(CSheep.EStatus.Jumping, level.m_Sheep[0].GetStatus());
        Player.Run(0.8f);
        Assert.Equal(CSheep.EStatus.Running, level.m_Sheep[0].GetStatus());
        // Landing at offset (0, 3) means the sheep cleared the hole at (0, 2) from the refusal
        // test. If the sheep is over no cell, the pattern falls back to (0, 0), which fails the
        // comparison.
        Assert.Equal(CellAt(level, 0, 3), level.m_UICanvasGrid.GetCell(level.m_Sheep[0].transform.position) is CCell c ? new Vector2Int(c.m_i, c.m_j) : default);

        // A fence node spanning cy 2 to 3 lies across the jump from the order at (0, 1), so the
        // sheep dies against it instead of passing.
        level = OpenBoard(Column(5) + "<exit cx=\"0\" cy=\"4\"/><pj2 cx=\"0\" cy=\"0\"/><arrow_jump cx=\"0\" cy=\"1\"/><wall cx=\"0\" cy=\"2\" cy2=\"3\"/>");
        Assert.Contains("dead!WallCollision", RunWith(level, true));
    }

    [Fact]
    public void ARedSheepBreaksAFenceAndKnocksAFarmerOutFromBehindButNotFromTheFront()
    {
        CLevel level = OpenLevel("Level_01_05");
        string printed = RunWith(level, true);
        Assert.Contains("sound: SheepBreakWood", printed);
        Assert.Contains("sound: FarmerDeath", printed);
        // The fence's sprite changes to the broken one once the sheep has gone through it.
        Assert.Equal("FenceBroken", level.m_LayerAssets.GetComponentInChildren<CAssetWall>().GetComponent<Image>().sprite.name);
        // Single also checks that the level holds exactly one asset.
        Assert.Equal(CAsset.EStatus.Killed, Assets(level).Single().GetStatus());
        Assert.Equal(CSheep.EStatus.Completed, level.m_Sheep[0].GetStatus());

        // With no orders the sheep walks up the column into the farmer at (0, 3), which it meets
        // from the front. It is shot, and the farmer stays Set.
        level = OpenBoard(Column(5) + "<exit cx=\"0\" cy=\"4\"/><pj3 cx=\"0\" cy=\"0\"/><badguy cx=\"0\" cy=\"3\" rot=\"180\"/>");
        Assert.Contains("dead!ShotByBadguy", RunWith(level, false));
        Assert.Equal(CAsset.EStatus.Set, Assets(level).Single().GetStatus());
    }

    [Fact]
    public void AGreenSheepsBulletStopsAtTheFirstFarmerOrCaptiveOrAtAFence()
    {
        CLevel level = OpenLevel("Level_02_01");
        RunWith(level, true);
        // With the solution laid, the only asset ends Killed and the sheep still completes.
        Assert.Equal(CAsset.EStatus.Killed, Assets(level).Single().GetStatus());
        Assert.Equal(CSheep.EStatus.Completed, level.m_Sheep[0].GetStatus());

        // The captive at (0, 3) stands before the farmer at (0, 4), so the bullet from the shoot
        // order at (0, 1) stops at the captive. The statuses read Killed then Set, in the order of
        // the level's asset array.
        level = OpenBoard(Column(6) + "<exit cx=\"0\" cy=\"5\"/><pj1 cx=\"0\" cy=\"0\"/><order_shoot cx=\"0\" cy=\"1\"/><hostage cx=\"0\" cy=\"3\"/><badguy cx=\"0\" cy=\"4\"/>");
        // One second covers the shot; the run is not followed to its end.
        RunWith(level, true, 1f);
        Assert.Equal(new[] { CAsset.EStatus.Killed, CAsset.EStatus.Set }, Assets(level).Select(a => a.GetStatus()));

        // A fence across cy 2 to 3 lies between the shoot order and the farmer, so the farmer
        // stays Set.
        level = OpenBoard(Column(6) + "<exit cx=\"0\" cy=\"5\"/><pj1 cx=\"0\" cy=\"0\"/><order_shoot cx=\"0\" cy=\"1\"/><wall cx=\"0\" cy=\"2\" cy2=\"3\"/><badguy cx=\"0\" cy=\"4\"/>");
        RunWith(level, true, 1f);
        Assert.Equal(CAsset.EStatus.Set, Assets(level).Single().GetStatus());
    }

    [Fact]
    public void TheHintLaysAnUnhintedMovableOrderAndSendsBackWhatLiesOnItsCell()
    {
        CLevel level = OpenLevel("Level_01_02");
        Click(Centre(level.m_BankContainers[0]));
        Click(At(level, 2, 1));   // the first order on the second one's solution cell
        // Run and Stop three times so that the hint is available.
        RunAndStopThrice();
        Do("tap ButtonHint");
        // The hint lays the second order on its own solution cell, and the first order, which sat
        // there, goes back to its bank.
        COrder hinted = Orders(level).Single(o => o.AlreadyHinted());
        Assert.Equal(hinted.m_Data.m_SolutionCell, hinted.GetCurrentCell());
        Assert.Equal(COrder.EStatus.Bank, Orders(level).Single(o => o != hinted).GetStatus());

        level = OpenLevel("Level_02_05");
        RunAndStopThrice();
        Do("tap ButtonHint");
        // Here the hint marks only the second of the two orders.
        Assert.Equal(new[] { false, true }, Orders(level).Select(o => o.AlreadyHinted()));
        RunAndStopThrice();
        // After three more runs, a second hint plays no sound, so it lays nothing more.
        Assert.DoesNotContain("sound", Do("tap ButtonHint"));
    }

    [Fact]
    public void ALevelIsLostWhenACaptiveIsLeftOrASheepDiesAndATutorialReplaysTwoSecondsAfterALoss()
    {
        // The sheep starts at (0, 0) and walks up to the exit at (0, 2), never passing the captive
        // on (1, 0) beside its start.
        CLevel level = OpenBoard("<ground cx=\"0\" cy=\"0\"/><ground cx=\"1\" cy=\"0\"/><ground cx=\"0\" cy=\"1\"/><ground cx=\"0\" cy=\"2\"/><exit cx=\"0\" cy=\"2\"/><pj1 cx=\"0\" cy=\"0\"/><hostage cx=\"1\" cy=\"0\"/>");
        string printed = RunWith(level, false, 1.5f);
        Assert.Equal(CSheep.EStatus.Completed, level.m_Sheep[0].GetStatus());
        // The sheep completes, yet the level is not reported complete because the captive was left
        // behind.
        Assert.DoesNotContain("level complete", printed);
        Do("wait 3");
        // Three seconds later the board is back in edit mode.
        Assert.Equal("EditMode", Status(level));

        level = OpenLevel("Level_02_02");
        Click(Centre(level.m_BankContainers[0]));
        // One order on offset (0, 2) still lets the sheep leave the board, and the level is not
        // won.
        Click(At(level, 0, 2));
        printed = RunWith(level, false, 4f);
        Assert.Contains("dead!OutOfWorld", printed);
        Assert.DoesNotContain("level complete", printed);

        level = OpenLevel("Level_01_01_tuto");
        // Sending the tutorial's only order back makes its sheep die within the first second.
        Orders(level).Single().SendBackToBank();
        Player.Run(1f);
        Assert.Equal(CSheep.EStatus.Dead, level.m_Sheep[0].GetStatus());
        Player.Run(1.5f);
        Assert.Equal(CSheep.EStatus.Dead, level.m_Sheep[0].GetStatus());
        Player.Run(0.6f);
        // The sheep is still dead at 2.5 s and running again by 3.1 s after the order was removed,
        // so the replay starts about two seconds after the loss.
        Assert.Equal(CSheep.EStatus.Running, level.m_Sheep[0].GetStatus());
    }
}
