/*
 * Checks the shipped level files against the scene controller's level list, then plays every file
 * twice: once with no orders and once with its solution. Files lists the XML names in the Levels
 * folder in sorted order. The theory runs once per name; tutorials are checked by watching their
 * own play instead.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class LevelFilesTests : GameTest
{
    static string[] Files() => Directory.GetFiles(Path.Combine(Resources.Root, "Levels"), "*.xml").Select(Path.GetFileNameWithoutExtension).OrderBy(n => n).ToArray();

    public static TheoryData<string> LevelNames() => new TheoryData<string>(Files());

    [Fact]
    public void EveryLevelOfTheListAndEachTutorialTwinHasItsFile()
    {
        GameObject go = new GameObject("SceneController");
        CSceneController sc = go.AddComponent<CSceneController>();
        string[] names = Field<string[]>(sc, "m_AllLevelsNames");
        // The expected names are the list without its first and last entries, plus the plain twin
        // of each tutorial name. A list a, X_tuto, b gives X and X_tuto.
        string[] expected = names.Skip(1).Take(names.Length - 2).Concat(names.Where(n => n.EndsWith("_tuto")).Select(n => n.Replace("_tuto", ""))).OrderBy(n => n).ToArray();
        Assert.Equal(expected, Files());
    }

    [Theory]
    [MemberData(nameof(LevelNames))]
    public void EachLevelIsWonWithItsSolutionAndLostWithNoOrder(string name)
    {
        CLevel level = OpenLevel(name, CGlobalVar.EPlayMode.Normal);
        if (Status(level) == "Tutorial")
        {
            // A tutorial lays its own solution and plays it: no sheep dies, and after the win it
            // starts again at once.
            CSheep[] all = Field<CSheep[]>(level, "m_Sheep").Where(s => s != null).ToArray();
            CSheep sheep = all[0];
            Vector2 start = level.m_UICanvasGrid.GetCellPosition(sheep.GetInitialCell());
            int restarts = 0;
            // Steps 600 frames of the tutorial's own play. A restart is counted when the first
            // sheep goes from more than one cell away from its start to within half a cell of it.
            for (int frame = 0; frame < 600; frame++)
            {
                float before = ((Vector2)sheep.transform.position - start).magnitude;
                World.Step();
                Assert.DoesNotContain(all, s => s.GetStatus() == CSheep.EStatus.Dead);
                if (before > level.m_UICanvasGrid.m_CellSize && ((Vector2)sheep.transform.position - start).magnitude < level.m_UICanvasGrid.m_CellSize / 2)
                    restarts++;
            }
            Assert.True(restarts >= 1);
            return;
        }
        Do("tap ButtonRun");
        Do("wait 8");
        // Eight seconds with no orders must not end on the success panel.
        Assert.NotEqual("SuccessDlg", Status(level));

        Do("tap ButtonStop");
        LaySolution(level);
        // LaySolution skips SetDirectionForced orders, so this also checks that those already sit
        // on their solution cells.
        Assert.All(Orders(level), o => Assert.Equal(o.m_Data.m_SolutionCell, o.GetCurrentCell()));
        Do("tap ButtonRun");
        Do("wait 8");
        Assert.Equal("SuccessDlg", Status(level));
    }
}
