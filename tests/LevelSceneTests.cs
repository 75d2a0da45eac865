/*
 * Drives the menus and the Level scene through typed commands and clicks at screen points, and
 * checks what each action prints, such as sounds, analytics and scene loads. It also checks the
 * statuses, texts and sprites that result. Most tests open a level with OpenLevel and place orders
 * by clicking a bank and then a cell, given as an offset from the first sheep's start. They then
 * tap Run, Stop, Hint, Retry or Next. Menu tests start the Player and move between scenes with
 * taps and Escape, after setting PlayerPrefs keys first.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>Playing, tutorials, help and the level flow, through the Player's Level scene and typed commands.</summary>
public class LevelSceneTests : LevelTest
{
    static GameObject Find(string name) => GameObject.Find(name);
    /// <summary>
    /// True when the point lies within one unit of the object's position; used to follow the
    /// tutorial hand.
    /// </summary>
    static bool Near(Vector2 point, GameObject go) => (point - (Vector2)go.transform.position).magnitude < 1;

    [Fact]
    public void AnEntryOfTheListOpensItsBoard()
    {
        // These keys are set before Player.Start so the level list is built from them.
        PlayerPrefs.SetInt("FirstTime", 0);
        PlayerPrefs.SetInt("Level_03_02_l", 1);
        PlayerPrefs.SetInt("Ending_l", 1);
        Player.Start();
        Do("tap ButtonPlay");
        Transform grid = Find("GridLevels").transform;
        // Child 12 of the level grid is entry 12, which loads Level_03_02, as the analytics line
        // and the resource path show.
        string printed = Click(Centre(grid.GetChild(12).gameObject));
        Assert.Contains("analytics: level start 12", printed);
        Assert.Contains("Levels/Level_03_02)", printed);

        CLevel level = CGlobalVar.m_Level;
        // The debug text shows the entry index, not the file name.
        Assert.Equal("12", level.m_TextDebugLevelName.text);
        Assert.Equal("1", level.m_TextNbHostagesTotal.text);
        Assert.Equal("0", level.m_TextNbHostagesFound.text);
        CAsset hostage = Assets(level).Single();
        Assert.Equal((Vector2)hostage.transform.position, level.m_UICanvasGrid.GetCellPosition(hostage.GetCell()));
        Assert.Equal((Vector2)level.m_Sheep[0].transform.position, level.m_UICanvasGrid.GetCellPosition(level.m_Sheep[0].GetInitialCell()));
        Assert.NotNull(level.m_LayerAssets.GetComponentInChildren<CAssetWall>());
        Assert.Equal(2, Orders(level).Count);
        // Banks 0 and 1 hold one order each and bank 2 none. For such banks the number image is
        // hidden, so BankCount checks whether the bank has an order.
        Assert.Equal(new[] { 1, 1, 0 }, new[] { BankCount(level, 0), BankCount(level, 1), BankCount(level, 2) });

        Do("key Escape");
        grid = Find("GridLevels").transform;
        // Entry 51 plays the ending video instead of opening a board.
        Assert.Contains("video: Ending", Click(Centre(grid.GetChild(51).gameObject)));
    }

    [Fact]
    public void TheSelectorLaysAnOrderAndTakesItBack()
    {
        CLevel level = OpenLevel("Level_02_02");
        Assert.Equal(2, BankCount(level, 0));
        Assert.Contains("sound: OrderSelect", Click(Centre(level.m_BankContainers[0])));
        // A selected order is not put on the exit or on a sheep's start, and it stays selected for
        // the next click.
        Assert.DoesNotContain("OrderPut", Click(At(level, 2, 1)));   // an exit
        Assert.DoesNotContain("OrderPut", Click(At(level, 1, 0)));   // a sheep's start
        Assert.Contains("sound: OrderPut", Click(At(level, 0, 2)));
        Assert.Equal(1, BankCount(level, 0));
        Assert.NotNull(level.GetOrderPutOnCell(CellAt(level, 0, 2)));

        // Clicking a laid order again takes it off the cell and raises bank 0 back to 2.
        Click(At(level, 0, 2));
        Assert.Null(level.GetOrderPutOnCell(CellAt(level, 0, 2)));
        Assert.Equal(2, BankCount(level, 0));
    }

    [Fact]
    public void DragAndDropTurnsRedOverARefusingCellAndSendsItBack()
    {
        CLevel level = OpenLevel("Level_02_02");
        // The debug button switches input to drag and drop and relabels itself with the mode it
        // would switch to next.
        Do("tap ButtonDebugInputMode");
        Assert.Equal(CGlobalVar.EInputMode.DragNDrop, CGlobalVar.m_InputMode);
        Assert.Equal("Debug: Change Input mode to Click to Select", Find("ButtonDebugInputMode").GetComponentInChildren<Text>().text);

        Vector2 bank = Centre(level.m_BankContainers[0]);
        Input.SetMouse(bank, true);
        World.Step();
        COrder dragged = Orders(level).Single(o => o.GetStatus() == COrder.EStatus.Dragged);
        // Dragged over the exit, the order is tinted (255, 100, 100); released there, it returns
        // to its bank.
        Input.SetMouse(At(level, 2, 1), true);
        World.Step();
        Assert.Equal(new Color32(255, 100, 100, 255).ToString(), ((Color32)dragged.GetComponent<Image>().color).ToString());
        Input.SetMouse(At(level, 2, 1), false);
        World.Step();
        Assert.Equal(COrder.EStatus.Bank, dragged.GetStatus());

        Vector2 cell = At(level, 0, 2);
        Assert.Contains("sound: OrderPut", Do($"drag {bank.x} {bank.y} {cell.x} {cell.y}"));
        Assert.Equal(1, BankCount(level, 0));
        // Dragging the laid order away to (100, 1000) returns it and brings the count back to 2.
        Do($"drag {cell.x} {cell.y} 100 1000");
        Assert.Equal(2, BankCount(level, 0));
    }

    [Fact]
    public void RunRescuesTheCaptiveAndCountsIt()
    {
        CLevel level = OpenLevel("Level_01_02");
        LaySolution(level);
        // The one-second wait lets the sheep reach the captive after Run starts.
        string printed = Do("tap ButtonRun") + Do("wait 1");
        Assert.Contains("music: RunMode", printed);
        Assert.Contains("sound: HostageRescued", printed);
        Assert.Equal("1", level.m_TextNbHostagesFound.text);
        // Find gives null for objects that are not active, so this checks that Stop is shown
        // during a run.
        Assert.True(Find("ButtonStop"));
    }

    [Fact]
    public void AWinShowsThePanelSavesTheLevelAndRetrySetsTheBoardUp()
    {
        CLevel level = OpenLevel("Level_01_03");
        LaySolution(level);
        Do("tap ButtonRun");
        string printed = Do("wait 4");
        Assert.Contains("sound: LevelSuccess", printed);
        Assert.Contains("analytics: level complete 3", printed);
        Assert.True(level.m_CanvasCongratulation.m_UIImage.transform.localPosition.y < 1);
        // The win stores keys for this tutorial and the next two, but not for Level_02_01_tuto.
        Assert.Equal((1, 1, 1), (PlayerPrefs.GetInt("Level_01_03_tuto_s"), PlayerPrefs.GetInt("Level_01_04_tuto_l"), PlayerPrefs.GetInt("Level_01_05_tuto_l")));
        Assert.Equal(0, PlayerPrefs.GetInt("Level_02_01_tuto_l"));

        // Retry hides the panel, returns to edit mode and puts the sheep back on its start cell.
        Do("tap ButtonRetry");
        Assert.False(level.m_CanvasCongratulation.gameObject.activeSelf);
        Assert.Equal("EditMode", Status(level));
        Assert.Equal((Vector2)level.m_Sheep[0].transform.position, At(level, 0, 0));

        Do("tap ButtonRun");
        Do("wait 4");
        Do("tap ButtonLevels");
        Assert.Equal("Menu_Levels", World.SceneName);
    }

    [Fact]
    public void ALossSetsTheBoardUpAfterThreeSecondsAndStopAtOnce()
    {
        CLevel level = OpenLevel("Level_01_01");
        Assert.Contains("dead!OutOfWorld", Do("tap ButtonRun") + Do("wait 1"));
        Do("wait 1.5");
        // The death is logged within a second. The level is still Running at 2.5 s and back in
        // EditMode by 3.5 s, with the sheep Idle.
        Assert.Equal("Running", Status(level));
        Do("wait 1");
        Assert.Equal("EditMode", Status(level));
        Assert.Equal(CSheep.EStatus.Idle, level.m_Sheep[0].GetStatus());

        // Stop resets the board at once, without the delay that follows a death.
        Do("tap ButtonRun");
        Do("tap ButtonStop");
        Assert.Equal("EditMode", Status(level));
        Assert.Equal((Vector2)level.m_Sheep[0].transform.position, At(level, 0, 0));
        Assert.True(Find("ButtonRun"));
    }

    [Fact]
    public void TheHintComesAfterThreeRunsOrTwoMinutesAndLaysOneOrder()
    {
        CLevel level = OpenLevel("Level_01_02");
        Assert.Equal("HintGrayed", level.m_ButtonHint.GetComponent<Image>().sprite.name);
        // Before the runs, the greyed button still prints OrderPut, yet every order stays in its
        // bank.
        Assert.Contains("sound: OrderPut", Do("tap ButtonHint"));
        Assert.All(Orders(level), o => Assert.Equal(COrder.EStatus.Bank, o.GetStatus()));

        RunAndStopThrice();
        Assert.Equal("Hint", level.m_ButtonHint.GetComponent<Image>().sprite.name);
        Assert.Contains("sound: Hint", Do("tap ButtonHint"));
        COrder hinted = Orders(level).Single(o => o.GetStatus() == COrder.EStatus.Set);
        Assert.Equal(hinted.m_Data.m_SolutionCell, hinted.GetCurrentCell());
        Assert.Equal("HintGrayed", level.m_ButtonHint.GetComponent<Image>().sprite.name);
        Assert.Equal("#FF6A00", ((Color32)level.m_UICanvasGrid.GetCell(hinted.GetCurrentCell()).m_gameObject.GetComponent<Image>().color).ToString());

        // Two minutes of waiting make the hint available again without any runs.
        Do("wait 120");
        Assert.Equal("Hint", level.m_ButtonHint.GetComponent<Image>().sprite.name);
    }

    [Fact]
    public void TheTutorialHandPointsAtTheMisplacedOrderThenTheSolutionThenRun()
    {
        CLevel level = OpenLevel("Level_01_01");
        GameObject hand = Find("TutorialHand");
        Assert.True(hand);
        Do("wait 3");
        // After three seconds the hand points at offset (0, 1).
        Assert.True(Near(At(level, 0, 1), hand));

        // After a click on (1, 1) the hand moves to that cell. The next two clicks, on (1, 1) and
        // then (0, 1), send it toward Run.
        Click(At(level, 1, 1));
        Do("wait 3");
        Assert.True(Near(At(level, 1, 1), hand));
        Click(At(level, 1, 1));
        Click(At(level, 0, 1));
        Assert.False(Near(Find("ButtonRun").transform.position, hand));   // 500 units a second
        Do("wait 3");
        // Three seconds are enough for the hand to reach Run; tapping Run hides it.
        Assert.True(Near(Find("ButtonRun").transform.position, hand));
        Do("tap ButtonRun");
        Assert.False(hand.activeSelf);
    }

    [Fact]
    public void ATutorialMovesTheBoardShowsItsTextAndContinueOpensItsTwin()
    {
        CLevel level = OpenLevel("Level_01_03_tuto");
        Assert.Equal("Tutorial", Status(level));
        // A tutorial hides the right-side canvas and moves the grid to the tutorial anchor. Its
        // sheep starts running by itself within three seconds.
        Assert.Null(Find("CanvasRightSide"));
        Assert.Equal(Find("CanvasTutorialGridPosition").transform.position, level.m_UICanvasGrid.transform.position);
        Assert.Equal("The farmers shoot on sight, be careful!", Find("TutorialText").GetComponent<Text>().text);
        Assert.Null(Find("ButtonTutorialBack"));
        Do("wait 3");
        Assert.Equal(CSheep.EStatus.Running, level.m_Sheep[0].GetStatus());

        Do("tap ButtonTutorialContinue");
        // Continue loads the twin without the suffix, which opens in EditMode.
        Assert.Equal("Level_01_03", CGlobalVar.m_LevelToLoad);
        Assert.Equal("EditMode", Status(CGlobalVar.m_Level));

        OpenLevel("Level_01_03_tuto");
        // Escape from a tutorial opened from the list returns to the list.
        Do("key Escape");
        Assert.Equal("Menu_Levels", World.SceneName);
    }

    [Fact]
    public void HelpOpensEachTutorialInHelpModeAndBackReturnsToHelp()
    {
        Player.Start();
        Do("tap ButtonHelp");
        Assert.All(Enumerable.Range(1, 10), i => Assert.True(Find("ButtonTuto" + i)));
        Do("tap ButtonTuto5");
        // From help, a tutorial loads in Help mode with Back instead of Continue. Back and Escape
        // lead to the help menu, and Escape there leads to the start menu.
        Assert.Equal(("Level_01_05_tuto", CGlobalVar.EPlayMode.Help), (CGlobalVar.m_LevelToLoad, CGlobalVar.m_PlayMode));
        Assert.Null(Find("ButtonTutorialContinue"));
        Do("tap ButtonTutorialBack");
        Assert.Equal("Menu_Help", World.SceneName);
        Do("tap ButtonTuto1");
        Do("key Escape");
        Assert.Equal("Menu_Help", World.SceneName);
        Do("key Escape");
        Assert.Equal("Menu_Start", World.SceneName);
    }

    [Fact]
    public void TheTutorialTextFollowsTheChosenLanguage()
    {
        Player.Start();
        Do("tap ButtonOptions");
        // The language is picked by dropdown index. Restarting the Player before the second pick
        // rebuilds the menus, and each tutorial text follows the latest pick.
        Do("pick DropdownLanguage 4");
        Do("key Escape");
        Do("tap ButtonHelp");
        Do("tap ButtonTuto4");
        Assert.Equal("Las ovejas azules pueden saltar obstáculos pero no vallas.", Find("TutorialText").GetComponent<Text>().text);

        Player.Start();
        Do("tap ButtonOptions");
        Do("pick DropdownLanguage 5");
        Do("key Escape");
        Do("tap ButtonHelp");
        Do("tap ButtonTuto6");
        Assert.StartsWith("As ovelhas verdes", Find("TutorialText").GetComponent<Text>().text);
    }

    [Fact]
    public void RandomLevelOpensARandomEntry()
    {
        Player.Start();
        Do("tap ButtonPlus");
        string printed = Do("tap ButtonRandomLevel");
        // The entry index is the last word of the analytics line. Entries 0 and 51 open the video
        // scene, and any other entry opens a board.
        int entry = int.Parse(printed.Split('\n').First(l => l.StartsWith("analytics: level start")).Split(' ').Last());
        Assert.InRange(entry, 0, 51);
        Assert.Equal(entry == 0 || entry == 51 ? "Menu_Video" : "Level", World.SceneName);
    }

    [Fact]
    public void EscapeInALevelReturnsToTheList()
    {
        OpenLevel("Level_04_01");
        Do("key Escape");
        Assert.Equal("Menu_Levels", World.SceneName);
    }

    [Fact]
    public void NextOpensTheFollowingEntryAndAfterTheLastPlaysTheEnding()
    {
        CLevel level = OpenLevel("Level_01_05");
        LaySolution(level);
        Do("tap ButtonRun");
        Do("wait 5");
        // Next after Level_01_05 opens entry 6, whose file is Level_02_01_tuto.
        Assert.Contains("analytics: level start 6", Do("tap ButtonNext"));
        Assert.Equal("Level_02_01_tuto", CGlobalVar.m_LevelToLoad);

        level = OpenLevel("Level_10_05");
        LaySolution(level);
        Do("tap ButtonRun");
        Do("wait 5");
        // Next after Level_10_05 plays the ending video, and five seconds later the level list
        // loads.
        Assert.Contains("video: Ending", Do("tap ButtonNext"));
        Assert.Contains("scene: Menu_Levels", Do("wait 5"));
    }
}
