/*
 * Owns the ordered list of scene names for the levels plus the intro and ending entries, and the
 * unlocked and solved flag for each. The flags are read from PlayerPrefs in Awake and written back
 * whenever one changes. A level's index in that list is its number everywhere: in both flag
 * arrays, in analytics events and in LoadLevel(int). Every scene change goes through LoadScene,
 * which waits half a second in a coroutine before a Single load and replaces any pending request.
 * All levels open the one scene named Level, with the name and play mode left in CGlobalVar;
 * videos open Menu_Video the same way.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class CSceneController : MonoBehaviour
{
    //__________________________________________________________________________
    // all the level names, in the order they will be proposed to the player
    string[] m_AllLevelsNames = new string[]
    {
        "Intro",
        "Level_01_01_tuto","Level_01_02_tuto","Level_01_03_tuto","Level_01_04_tuto","Level_01_05_tuto",
        "Level_02_01_tuto", "Level_02_02_tuto","Level_02_03_tuto","Level_02_04_tuto","Level_02_05_tuto",
        "Level_03_01","Level_03_02","Level_03_03","Level_03_04","Level_03_05",
        "Level_04_01","Level_04_02","Level_04_03","Level_04_04","Level_04_05",
        "Level_05_01","Level_05_02","Level_05_03","Level_05_04","Level_05_05",
        "Level_06_01","Level_06_02","Level_06_03","Level_06_04","Level_06_05",
        "Level_07_01","Level_07_02","Level_07_03","Level_07_04","Level_07_05",
        "Level_08_01","Level_08_02","Level_08_03","Level_08_04","Level_08_05",
        "Level_09_01","Level_09_02","Level_09_03","Level_09_04","Level_09_05",
        "Level_10_01","Level_10_02","Level_10_03","Level_10_04","Level_10_05",
        "Ending"
    };

    // all levels unlocked state
    private bool[] m_AllLevelsUnlockedStatus;
    // all levels solved state
    private bool[] m_AllLevelsSolvedStatus;

    //__________________________________________________________________________
    void Awake()
    {
        // we initialize all levels unlocked state
        m_AllLevelsUnlockedStatus = new bool[m_AllLevelsNames.Length];

        // Both arrays are indexed like m_AllLevelsNames: 0 is Intro, 1 to 50 are the levels, 51 is
        // Ending, 52 entries in all.
        for (int i = 0; i < m_AllLevelsNames.Length; i++)
        {
            // The "_l" key holds 1 for an unlocked level.
            m_AllLevelsUnlockedStatus[i] = (1 == PlayerPrefs.GetInt(m_AllLevelsNames[i] + "_l", 0)) ? true : false;

            // the first 4 levels are always available
            if (i < 4)
            {
                // Indices 0 to 3, Intro and the first three tutorial levels, are unlocked whatever
                // the stored keys say.
                m_AllLevelsUnlockedStatus[i] = true;
            }
        }

        // we initialize all levels solved state
        m_AllLevelsSolvedStatus = new bool[m_AllLevelsNames.Length];

        for (int i = 0; i < m_AllLevelsNames.Length; i++)
        {
            // A missing "_s" key reads as 0, so a level counts as unsolved until TickLevelAsSolved
            // stores 1.
            m_AllLevelsSolvedStatus[i] = (1 == PlayerPrefs.GetInt(m_AllLevelsNames[i] + "_s", 0)) ? true : false;
        }
    }

    //__________________________________________________________________________
    private IEnumerator loadLevelCoroutine = null;

    //__________________________________________________________________________
    private IEnumerator LoadLevelCoroutine(string sceneName)
    {
        // timer between menu and level
        yield return new WaitForSeconds(0.5f);

        // we load the level
        SceneManager.LoadScene(sceneName, LoadSceneMode.Single);

        yield return null;
    }

    //__________________________________________________________________________
    public void LoadScene(string SceneName)
    {
        // Cancelling the pending coroutine means only the last request loads: two taps within the
        // 0.5 s delay load only the second scene.
        if (null != loadLevelCoroutine)
        {
            StopCoroutine(loadLevelCoroutine);
        }

        loadLevelCoroutine = LoadLevelCoroutine(SceneName);
        StartCoroutine(loadLevelCoroutine);
    }

    //__________________________________________________________________________
    public int GetNbLevels()
    {
        // The count includes the Intro and Ending entries, so it is 52, not the number of playable
        // levels.
        return m_AllLevelsNames.Length;
    }

    //__________________________________________________________________________
    public void LoadLevel(string LevelName, CGlobalVar.EPlayMode PlayMode = CGlobalVar.EPlayMode.Normal)
    {
        // we store the data for the Level scene
        CGlobalVar.m_LevelToLoad = LevelName;
        // Scene loading takes no parameters, so the level name and mode are left in CGlobalVar
        // before the shared Level scene is loaded.
        CGlobalVar.m_PlayMode = PlayMode;

        // we load the level
        LoadScene("Level");
    }

    //__________________________________________________________________________
    public void LoadLevelHelp(string LevelName)
    {
        LoadLevel(LevelName, CGlobalVar.EPlayMode.Help);
    }

    //__________________________________________________________________________
    public void LoadLevel(int LevelNum)
    {
        // The analytics event fires before any check, so it is sent for the two video entries and
        // for out-of-range numbers too.
        CMyAnalytics.FireEventLevelStart(LevelNum);

        // intro level
        if (LevelNum == 0)
        {
            // Index 0 plays the intro video in the Bonus context instead of loading a level.
            PlayVideoIntroBonus();
            return;
        }

        // last level
        if (LevelNum == (m_AllLevelsNames.Length - 1))
        {
            // Index 51, the last entry, plays the ending video in the Bonus context.
            PlayVideoEndingBonus();
            return;
        }

        // Example: 12 loads "Level_03_02"; a negative or too large number loads nothing.
        if ((LevelNum >= 0) && (LevelNum < m_AllLevelsNames.Length))
        {
            LoadLevel(m_AllLevelsNames[LevelNum]);
        }
    }

    //__________________________________________________________________________
    public int GetLevelNum(string LevelName, bool FixTutorial)
    {
        string levelname = LevelName;

        // Tutorial levels are also loaded under names without "_tuto" (see
        // OnButtonTutorialModeContinue), so this maps them back to one index: "Level_02_03"
        // becomes "Level_02_03_tuto", index 8.
        if (FixTutorial)
        {
            if (levelname == "Level_01_01") levelname = "Level_01_01_tuto";
            if (levelname == "Level_01_02") levelname = "Level_01_02_tuto";
            if (levelname == "Level_01_03") levelname = "Level_01_03_tuto";
            if (levelname == "Level_01_04") levelname = "Level_01_04_tuto";
            if (levelname == "Level_01_05") levelname = "Level_01_05_tuto";

            if (levelname == "Level_02_01") levelname = "Level_02_01_tuto";
            if (levelname == "Level_02_02") levelname = "Level_02_02_tuto";
            if (levelname == "Level_02_03") levelname = "Level_02_03_tuto";
            if (levelname == "Level_02_04") levelname = "Level_02_04_tuto";
            if (levelname == "Level_02_05") levelname = "Level_02_05_tuto";
        }

        // An unknown name gives -1: TickLevelAsSolved then ignores it, UnlockNextLevel unlocks 0
        // and 1, and LoadNextLevel loads 0.
        int idx = -1;

        for (int i = 0; i < m_AllLevelsNames.Length; i++)
        {
            if (m_AllLevelsNames[i] == levelname)
            {
                idx = i;
            }
        }

        return idx;
    }

    //__________________________________________________________________________
    public bool IsLevelLocked(int LevelNum)
    {
        // Out-of-range numbers count as locked.
        if ((LevelNum < 0) || (LevelNum >= m_AllLevelsUnlockedStatus.Length))
            return true;

        return !m_AllLevelsUnlockedStatus[LevelNum];
    }

    //__________________________________________________________________________
    public bool IsLevelSolved(int LevelNum)
    {
        // Out-of-range numbers count as solved.
        if ((LevelNum < 0) || (LevelNum >= m_AllLevelsSolvedStatus.Length))
            return true;

        return m_AllLevelsSolvedStatus[LevelNum];
    }

    //__________________________________________________________________________
    public void DebugLockAllLevels()
    {
        // all levels from the 4th on are locked
        for (int i = 4; i < m_AllLevelsNames.Length; i++)
        {
            // Indices 0 to 3 are left alone, matching Awake, which always unlocks them.
            m_AllLevelsUnlockedStatus[i] = false;

            PlayerPrefs.SetInt(m_AllLevelsNames[i] + "_l", 0);
        }

        // all levels are considered as 'not tried'
        for (int i = 0; i < m_AllLevelsSolvedStatus.Length; i++)
        {
            // Unlike the locks, the solved flags are cleared for every index, including 0 to 3,
            // both in memory and in PlayerPrefs.
            m_AllLevelsSolvedStatus[i] = false;
            PlayerPrefs.SetInt(m_AllLevelsNames[i] + "_s", 0);
        }

        LoadMenuSelectLevel();
    }

    //__________________________________________________________________________
    public void DebugUnlockAllLevels()
    {
        // all are unlocked
        for (int i = 0; i < m_AllLevelsNames.Length; i++)
        {
            // Going through UnlockLevel stores each "_l" key as well as the in-memory flag.
            UnlockLevel(i);
        }

        LoadMenuSelectLevel();
    }

    //__________________________________________________________________________
    private void UnlockLevel(int LevelNum)
    {
        // The bounds check lets callers such as UnlockNextLevel pass indices past the end without
        // harm.
        if ((LevelNum < 0) || (LevelNum >= m_AllLevelsNames.Length))
            return;

        m_AllLevelsUnlockedStatus[LevelNum] = true;

        PlayerPrefs.SetInt(m_AllLevelsNames[LevelNum] + "_l", 1);
    }

    //__________________________________________________________________________
    private void TickLevelAsSolved(int LevelNum)
    {
        if ((LevelNum < 0) || (LevelNum >= m_AllLevelsNames.Length))
            return;

        m_AllLevelsSolvedStatus[LevelNum] = true;

        PlayerPrefs.SetInt(m_AllLevelsNames[LevelNum] + "_s", 1);
    }

    //__________________________________________________________________________
    public void TickCurrentLevelAsSolved()
    {
        // The current level comes from CGlobalVar with the tutorial mapping; the analytics event
        // is sent even when the lookup gives -1.
        int LevelNum = GetLevelNum(CGlobalVar.m_LevelToLoad, true);
        TickLevelAsSolved(LevelNum);
        CMyAnalytics.FireEventLevelCompleted(LevelNum);
    }

    //__________________________________________________________________________
    public void UnlockNextLevel()
    {
        // Example: finishing Level_03_05 (index 15) unlocks 16 and 17; finishing index 50 unlocks
        // 51 and 52, and UnlockLevel ignores 52.
        int LevelNum = GetLevelNum(CGlobalVar.m_LevelToLoad, true);

        // we unlock 2 levels (current + 2 = current + 1 + 1)
        for (int count = 2, i = LevelNum + 1; i <= (LevelNum + count); i++)
        {
            UnlockLevel(i);
        }
    }

    //__________________________________________________________________________
    public void LoadNextLevel()
    {
        string LevelName = CGlobalVar.m_LevelToLoad;
        int LevelNum = GetLevelNum(LevelName, true);
        int NextLevelNum = LevelNum + 1;
        // Past the last entry the number wraps to 0; from index 50 the next is 51, which plays the
        // ending video.
        if (NextLevelNum >= m_AllLevelsNames.Length)
            NextLevelNum = 0;

        LoadLevel(NextLevelNum);
    }

    //__________________________________________________________________________
    public void LoadRandomLevel()
    {
        // Range with int bounds excludes the maximum, giving 0 to 51, so the Intro and Ending
        // video entries can be chosen.
        int ran = UnityEngine.Random.Range(0, m_AllLevelsNames.Length);
        LoadLevel(ran);
    }

    //__________________________________________________________________________
    public void OnButtonTutorialModeContinue()
    {
        // Maps a tutorial level to the same level without the "_tuto" suffix; any other current
        // name loads nothing.
        if (CGlobalVar.m_LevelToLoad == "Level_01_01_tuto") LoadLevel("Level_01_01");
        if (CGlobalVar.m_LevelToLoad == "Level_01_02_tuto") LoadLevel("Level_01_02");
        if (CGlobalVar.m_LevelToLoad == "Level_01_03_tuto") LoadLevel("Level_01_03");
        if (CGlobalVar.m_LevelToLoad == "Level_01_04_tuto") LoadLevel("Level_01_04");
        if (CGlobalVar.m_LevelToLoad == "Level_01_05_tuto") LoadLevel("Level_01_05");

        if (CGlobalVar.m_LevelToLoad == "Level_02_01_tuto") LoadLevel("Level_02_01");
        if (CGlobalVar.m_LevelToLoad == "Level_02_02_tuto") LoadLevel("Level_02_02");
        if (CGlobalVar.m_LevelToLoad == "Level_02_03_tuto") LoadLevel("Level_02_03");
        if (CGlobalVar.m_LevelToLoad == "Level_02_04_tuto") LoadLevel("Level_02_04");
        if (CGlobalVar.m_LevelToLoad == "Level_02_05_tuto") LoadLevel("Level_02_05");
    }

    //__________________________________________________________________________
    public void MainMenuPlay()
    {
        // A missing "FirstTime" key reads as 1; it is set to 0 before the video, so later calls go
        // straight to level select.
        int valFirstTime = PlayerPrefs.GetInt("FirstTime", 1);
        if (valFirstTime > 0)
        {
            // very first time we launch the game, we play intro
            PlayerPrefs.SetInt("FirstTime", 0);

            // we inform analytics that level 0 is starting
            CMyAnalytics.FireEventLevelStart(0);

            // The intro runs in the GameFlow context here, whereas LoadLevel(0) uses the Bonus
            // context.
            PlayVideoIntroNormal();
        }
        else
        {
            LoadMenuSelectLevel();
        }
    }

    //__________________________________________________________________________
    public void LoadMenuMain()
    {
        // Each menu is its own scene, loaded by name through the same delayed LoadScene.
        LoadScene("Menu_Start");
    }

    //__________________________________________________________________________
    public void LoadMenuSelectLevel()
    {
        LoadScene("Menu_Levels");
    }

    //__________________________________________________________________________
    public void LoadMenuOptions()
    {
        LoadScene("Menu_Options");
    }

    //__________________________________________________________________________
    public void LoadMenuHelp()
    {
        LoadScene("Menu_Help");
    }

    //__________________________________________________________________________
    public void LoadMenuPlus()
    {
        LoadScene("Menu_Plus");
    }

    //__________________________________________________________________________
    public void OpenTorreMexWebsite()
    {
        Application.OpenURL("https://www.studio.example");
    }

    //__________________________________________________________________________
    public void PlayVideoIntroNormal()
    {
        // The video and its context are left in CGlobalVar for the Menu_Video scene, which is
        // loaded like any other scene.
        CGlobalVar.m_NextVideoToPlay = CMenuVideo.EVideo.Intro;
        CGlobalVar.m_VideoContext = CGlobalVar.EVideoContext.GameFlow;
        LoadScene("Menu_Video");
    }

    //__________________________________________________________________________
    public void PlayVideoIntroBonus()
    {
        CGlobalVar.m_NextVideoToPlay = CMenuVideo.EVideo.Intro;
        CGlobalVar.m_VideoContext = CGlobalVar.EVideoContext.Bonus;
        LoadScene("Menu_Video");
    }

    //__________________________________________________________________________
    public void PlayVideoEndingNormal()
    {
        CGlobalVar.m_NextVideoToPlay = CMenuVideo.EVideo.Ending;
        CGlobalVar.m_VideoContext = CGlobalVar.EVideoContext.GameFlow;
        LoadScene("Menu_Video");
    }

    //__________________________________________________________________________
    public void PlayVideoEndingBonus()
    {
        CGlobalVar.m_NextVideoToPlay = CMenuVideo.EVideo.Ending;
        CGlobalVar.m_VideoContext = CGlobalVar.EVideoContext.Bonus;
        LoadScene("Menu_Video");
    }
}
