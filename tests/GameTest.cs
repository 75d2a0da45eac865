using System.Collections.Generic;
using System.IO;
using System.Reflection;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// The engine is one static world: each test starts a fresh one, with its own PlayerPrefs file, and
/// drives the scenes that the Player builds through its typed commands.
/// </summary>
public abstract class GameTest
{
    protected GameTest()
    {
        World.Reset();
        Player.TakePrinted();
        PlayerPrefs.FilePath = Path.Combine(Path.GetTempPath(), "sheep-tests-playerprefs.txt");
        PlayerPrefs.DeleteAll();
        CGlobalVar.m_MusicController = null;
        CGlobalVar.m_AudioController = null;
        CGlobalVar.m_Level = null;
        CGlobalVar.m_InputMode = CGlobalVar.EInputMode.Selector;
        CGlobalVar.m_PlayMode = CGlobalVar.EPlayMode.Normal;
        CGlobalVar.EnableMusic(true);
        CGlobalVar.EnableSounds(true);
        NewStringManager();
    }

    /// <summary>As at the next start of the program: the language is read again from PlayerPrefs.</summary>
    protected static void NewStringManager() =>
        typeof(Singleton<Localization.CStringManager>).GetField("m_Instance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);

    protected static string Do(string command) => Player.Execute(command);

    /// <summary>Opens a level the way the level list does, through the scene controller.</summary>
    protected static CLevel OpenLevel(string name, CGlobalVar.EPlayMode mode = CGlobalVar.EPlayMode.Normal)
    {
        Player.Start();
        GameObject.Find("SceneController").GetComponent<CSceneController>().LoadLevel(name, mode);
        Player.Run(Player.SettleSeconds);
        return CGlobalVar.m_Level;
    }

    protected static T Field<T>(object target, string name) =>
        (T)target.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance).GetValue(target);

    protected static List<COrder> Orders(CLevel level) => new List<COrder>(Field<COrder[]>(level, "m_Orders")).FindAll(o => o != null);
    protected static List<CAsset> Assets(CLevel level) => new List<CAsset>(Field<CAsset[]>(level, "m_Assets")).FindAll(o => o != null);
    protected static string Status(CLevel level) => Field<object>(level, "m_Status").ToString();

    protected static Vector2 Centre(GameObject go) => Player.Centre(go);

    protected static string Click(Vector2 p) => Do($"click {p.x.ToString(System.Globalization.CultureInfo.InvariantCulture)} {p.y.ToString(System.Globalization.CultureInfo.InvariantCulture)}");

    protected static string ClickCell(CLevel level, Vector2Int cell) => Click(level.m_UICanvasGrid.GetCellPosition(cell));

    /// <summary>Taps each movable order's bank, then its solution cell.</summary>
    protected static string LaySolution(CLevel level)
    {
        string printed = "";
        foreach (COrder order in Orders(level))
            if (order.m_Data.m_Type != COrder.EType.SetDirectionForced && order.GetStatus() == COrder.EStatus.Bank)
            {
                printed += Click(Centre(order.GetBank()));
                printed += ClickCell(level, order.m_Data.m_SolutionCell);
            }
        return printed;
    }
}

public abstract class LevelTest : GameTest
{
    /// <summary>The screen point of a board cell, counted from the first sheep's start cell.</summary>
    protected static Vector2 At(CLevel level, int x, int y) => level.m_UICanvasGrid.GetCellPosition(CellAt(level, x, y));

    protected static Vector2Int CellAt(CLevel level, int x, int y) => new Vector2Int(level.m_Sheep[0].GetInitialCell().x + x, level.m_Sheep[0].GetInitialCell().y + y);

    protected static int BankCount(CLevel level, int bank)
    {
        Transform number = level.m_BankContainers[bank].transform.Find("ImageNumber");
        if (!number.gameObject.activeSelf)
            return level.GetOrderFromBank(bank) ? 1 : 0;
        return number.GetComponent<UnityEngine.UI.Image>().sprite.name[6] - '0';
    }

    /// <summary>Three runs counted since the last hint make it available again.</summary>
    protected static void RunAndStopThrice()
    {
        for (int i = 0; i < 3; i++)
        {
            Do("tap ButtonRun");
            Do("tap ButtonStop");
        }
    }
}
