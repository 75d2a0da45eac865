/*
 * Checks the level rules of CSceneController, language choice and text lookup in CStringManager,
 * and the XmlHelper attribute readers. Most tests write PlayerPrefs and then build a new object
 * that reads them. Level entries are numbered 0 to 51, and locks and solved marks are stored per
 * level name with _l and _s suffixes. Building a fresh controller proves a mark was saved and not
 * only held in memory. The language test changes process environment variables and restores them
 * in a finally block.
 */
using System.Xml;
using Localization;
using PrinevoHelpers;
using UnityEngine;
using Xunit;

/// <summary>CSceneController's numbering, locks and solved marks, CStringManager and XmlHelper.</summary>
public class RulesOverPrefsTests : GameTest
{
    static CSceneController NewSceneController()
    {
        // A fresh controller reads the saved locks and solved marks in Awake.
        World.Reset();
        return new GameObject("SceneController").AddComponent<CSceneController>();
    }

    [Fact]
    public void GetLevelNumMapsTutorialTwinsOnlyWhenAskedAndUnknownNamesToMinusOne()
    {
        CSceneController sc = NewSceneController();
        Assert.Equal(52, sc.GetNbLevels());
        // A tutorial level and its twin without _tuto share a number only when the flag is true:
        // Level_01_01 gives -1 with false and 1 with true. Level_02_05 maps to 10, Level_03_01 to
        // 11 and Ending to 51. An unknown name gives -1.
        Assert.Equal(1, sc.GetLevelNum("Level_01_01_tuto", false));
        Assert.Equal(-1, sc.GetLevelNum("Level_01_01", false));
        Assert.Equal(1, sc.GetLevelNum("Level_01_01", true));
        Assert.Equal(10, sc.GetLevelNum("Level_02_05", true));
        Assert.Equal(11, sc.GetLevelNum("Level_03_01", true));
        Assert.Equal(51, sc.GetLevelNum("Ending", false));
        Assert.Equal(-1, sc.GetLevelNum("Level_99_01", true));
    }

    [Fact]
    public void TheFirstFourEntriesAreAlwaysOpenAndIndicesOutsideAreLockedAndSolved()
    {
        // Entries 0 to 3 are open even with Intro_l saved as 0. Entry 11 is open through
        // Level_03_01_l, and entry 12 is solved through Level_03_02_s.
        PlayerPrefs.SetInt("Intro_l", 0);
        PlayerPrefs.SetInt("Level_03_01_l", 1);
        PlayerPrefs.SetInt("Level_03_02_s", 1);
        CSceneController sc = NewSceneController();
        for (int i = 0; i < 4; i++)
            Assert.False(sc.IsLevelLocked(i));
        Assert.True(sc.IsLevelLocked(4));
        Assert.False(sc.IsLevelLocked(11));
        // Indices outside 0 to 51, here -1 and 52, count as both locked and solved.
        Assert.True(sc.IsLevelLocked(-1));
        Assert.True(sc.IsLevelLocked(52));
        Assert.True(sc.IsLevelSolved(12));
        Assert.False(sc.IsLevelSolved(11));
        Assert.True(sc.IsLevelSolved(-1));
        Assert.True(sc.IsLevelSolved(52));
    }

    [Fact]
    public void UnlockNextLevelOpensTwoAndTickCurrentLevelSavesTheSolvedMark()
    {
        // With Level_01_03 as the current level, which is entry 3, UnlockNextLevel opens entries 4
        // and 5 but not 6, and TickCurrentLevelAsSolved marks entry 3.
        CGlobalVar.m_LevelToLoad = "Level_01_03";
        CSceneController sc = NewSceneController();
        sc.UnlockNextLevel();
        sc.TickCurrentLevelAsSolved();
        Assert.False(sc.IsLevelLocked(4));
        Assert.False(sc.IsLevelLocked(5));
        Assert.True(sc.IsLevelLocked(6));
        Assert.True(sc.IsLevelSolved(3));

        // A new controller reads the marks back. Entry 5 was saved under Level_01_05_tuto_l, entry
        // 3 stays solved, and entry 4 was only unlocked, so it is not solved.
        sc = NewSceneController();
        Assert.Equal(1, PlayerPrefs.GetInt("Level_01_05_tuto_l"));
        Assert.False(sc.IsLevelLocked(5));
        Assert.True(sc.IsLevelSolved(3));
        Assert.False(sc.IsLevelSolved(4));
    }

    [Fact]
    public void LanguageComesFromTheSavedCodeElseTheSystemAndSetLanguageSavesItsCode()
    {
        // Both locale variables are kept so the finally block can restore them. LC_ALL is cleared
        // and LANG set to German, so with no saved code the first check sees German.
        string lang = System.Environment.GetEnvironmentVariable("LANG"), all = System.Environment.GetEnvironmentVariable("LC_ALL");
        try
        {
            System.Environment.SetEnvironmentVariable("LC_ALL", null);
            System.Environment.SetEnvironmentVariable("LANG", "de_DE.UTF-8");
            Assert.Equal(CStringManager.Lng.German, CStringManager.Instance.GetLanguage());
            // The simplified and traditional Chinese locales both give Chinese. NewStringManager
            // rebuilds the instance so it reads LANG again.
            foreach (string chinese in new[] { "zh_CN.UTF-8", "zh_TW.UTF-8" })
            {
                System.Environment.SetEnvironmentVariable("LANG", chinese);
                NewStringManager();
                Assert.Equal(CStringManager.Lng.Chinese, CStringManager.Instance.GetLanguage());
            }

            // A saved code takes precedence over the locale: sp gives Spanish while LANG still
            // names a Chinese locale.
            PlayerPrefs.SetString("Language", "sp");
            NewStringManager();
            Assert.Equal(CStringManager.Lng.Spanish, CStringManager.Instance.GetLanguage());

            // SetLanguage saves the code cn, and a rebuilt manager reads Chinese back from it.
            CStringManager.Instance.SetLanguage(CStringManager.Lng.Chinese);
            Assert.Equal("cn", PlayerPrefs.GetString("Language"));
            NewStringManager();
            Assert.Equal(CStringManager.Lng.Chinese, CStringManager.Instance.GetLanguage());
        }
        finally
        {
            System.Environment.SetEnvironmentVariable("LANG", lang);
            System.Environment.SetEnvironmentVariable("LC_ALL", all);
        }
    }

    [Fact]
    public void AMissingTextFallsBackToEnglishThenToItsId()
    {
        PlayerPrefs.SetString("Language", "fr");
        // With fr saved, the French text is returned. An id with no entry comes back unchanged.
        Assert.StartsWith("Les moutons suivent", CStringManager.Instance.GetText("STR_TUTO_SIGNS"));
        Assert.Equal("STR_NOPE", CStringManager.Instance.GetText("STR_NOPE"));
        // A language that has no table of its own.
        typeof(CStringManager).GetField("m_CurrentLanguage", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).SetValue(CStringManager.Instance, (CStringManager.Lng)99);
        // m_CurrentLanguage is set by reflection to a value outside the enum, and lookup then
        // falls back to the English text.
        Assert.StartsWith("The sheep always follow the zebra", CStringManager.Instance.GetText("STR_TUTO_ZEBRA"));
    }

    [Fact]
    public void XmlAttributeReadersGiveTheirDefaultForAMissingNodeOrAttribute()
    {
        XmlDocument doc = new XmlDocument();
        doc.LoadXml("<level a=\"12\" s=\"text\" f=\"1.5\"/>");
        XmlNode node = doc.DocumentElement;
        // Each reader returns the attribute value when present and the given default when the
        // attribute is absent or the node is null.
        Assert.Equal(12, XmlHelper.GetAttributeInt(node, "a", 0));
        Assert.Equal(3, XmlHelper.GetAttributeInt(node, "b", 3));
        Assert.Equal(3, XmlHelper.GetAttributeInt(null, "a", 3));
        Assert.Equal("text", XmlHelper.GetAttributeString(node, "s", "d"));
        Assert.Equal("d", XmlHelper.GetAttributeString(node, "t", "d"));
        Assert.Equal("d", XmlHelper.GetAttributeString(null, "s", "d"));
        // The value 1.5 is exactly representable as a float, so exact equality holds.
        Assert.Equal(1.5f, XmlHelper.GetAttributeFloat(node, "f", 0f));
        Assert.Equal(2f, XmlHelper.GetAttributeFloat(node, "g", 2f));
    }
}
