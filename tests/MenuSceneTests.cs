/*
 * Drives the menus end to end. Each test starts the Player, feeds typed commands such as tap,
 * wait, key and pick through Do, and then checks the printed output, the current scene name,
 * button sprites and values saved in PlayerPrefs. Prefs written before Player.Start set up a
 * returning player. A second Start in the same test checks that what was saved is read back.
 * Several checks pass a GetInt default that is the opposite of the expected value, so they prove
 * the key was actually written.
 */
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>The menus, the videos and the saved settings, through the Player's scenes and typed commands.</summary>
public class MenuSceneTests : GameTest
{
    /// <summary>
    /// Reads the sprite name on the Image of the object found by name. GameObject.Find returns null
    /// for an absent or inactive object, so this only works for buttons active in the current
    /// scene.
    /// </summary>
    static string Sprite(string name) => GameObject.Find(name).GetComponent<Image>().sprite.name;

    [Fact]
    public void StartShowsTheMainMenuWithItsMusicAndTheSavedSettings()
    {
        Player.Start();
        Assert.Contains("music: Menu", Player.TakePrinted());
        Assert.Equal("Menu_Start", World.SceneName);
        Assert.Equal("MusicOn", Sprite("ButtonMusic"));

        // Saving both settings as 0 and starting again checks that Start reads them: no menu music
        // is printed and both buttons show their off sprites.
        PlayerPrefs.SetInt("SettingMusicOnOff", 0);
        PlayerPrefs.SetInt("SettingSoundsOnOff", 0);
        Player.Start();
        Assert.DoesNotContain("music: Menu", Player.TakePrinted());
        Assert.Equal("MusicOff", Sprite("ButtonMusic"));
        Assert.Equal("SoundsOff", Sprite("ButtonSounds"));
    }

    [Fact]
    public void MusicAndSoundsSwitchAndTheSettingLasts()
    {
        Player.Start();
        // The music button toggles. The first tap prints a stop and shows the off sprite, and the
        // second restarts the menu music and shows the on sprite.
        Assert.Contains("music: stop", Do("tap ButtonMusic"));
        Assert.Equal("MusicOff", Sprite("ButtonMusic"));
        Assert.Contains("music: Menu", Do("tap ButtonMusic"));
        Assert.Equal("MusicOn", Sprite("ButtonMusic"));
        Do("tap ButtonSounds");
        Assert.Equal("SoundsOff", Sprite("ButtonSounds"));
        // Each GetInt default is the opposite of the expected value, so these pass only if the
        // taps wrote both keys: sounds saved as 0, music saved as 1.
        Assert.Equal(0, PlayerPrefs.GetInt("SettingSoundsOnOff", 1));
        Assert.Equal(1, PlayerPrefs.GetInt("SettingMusicOnOff", 0));
    }

    [Fact]
    public void PlayShowsTheIntroOnlyTheFirstTime()
    {
        Player.Start();
        // The first Play is treated as a first run. It prints a level start numbered 0 and the
        // intro video, and the level list loads only during a wait of 4.
        string printed = Do("tap ButtonPlay");
        Assert.Contains("analytics: level start 0", printed);
        Assert.Contains("video: Intro", printed);
        Assert.Contains("scene: Menu_Levels", Do("wait 4"));

        // Escape from the level list returns to the start menu. The second Play skips the video
        // and goes straight to the list, which shows the first run was recorded.
        Do("key Escape");
        Assert.Equal("Menu_Start", World.SceneName);
        printed = Do("tap ButtonPlay");
        Assert.DoesNotContain("video", printed);
        Assert.Equal("Menu_Levels", World.SceneName);
    }

    [Fact]
    public void TheLevelListShowsLocksTicksAndVideosAndEscapeGoesBack()
    {
        // FirstTime at 0 skips the intro. The solved mark saved for the second tutorial shows as
        // the tick on entry 2, while entry 1 has none.
        PlayerPrefs.SetInt("FirstTime", 0);
        PlayerPrefs.SetInt("Level_01_02_tuto_s", 1);
        Player.Start();
        Do("tap ButtonPlay");
        Transform grid = GameObject.Find("GridLevels").transform;
        // The grid has 52 entries, the same count GetNbLevels gives. Entry 0 is drawn as a video,
        // entry 3 as an open button labelled 3, and entries 4 to 51 as locked with an empty label.
        Assert.Equal(52, grid.childCount);
        string Label(int i) => grid.GetChild(i).GetComponentInChildren<Text>().text;
        string Art(int i) => grid.GetChild(i).GetComponent<Image>().sprite.name;
        Assert.Equal(("LevelVideo", ""), (Art(0), Label(0)));
        Assert.Equal(("LevelButton", "3"), (Art(3), Label(3)));
        Assert.Equal(("LevelLocked", ""), (Art(4), Label(4)));
        Assert.Equal(("LevelLocked", ""), (Art(51), Label(51)));
        Assert.True(grid.GetChild(2).Find("Tick").gameObject.activeSelf);
        Assert.False(grid.GetChild(1).Find("Tick").gameObject.activeSelf);

        // A locked entry doesn't react.
        Click(Centre(grid.GetChild(4).gameObject));
        // Clicking the locked entry 4 leaves the level list in place, and Escape then returns to
        // the start menu.
        Assert.Equal("Menu_Levels", World.SceneName);
        Do("key Escape");
        Assert.Equal("Menu_Start", World.SceneName);
    }

    [Fact]
    public void OptionsShowAndSaveTheLanguageOpenTheWebsiteAndChangeTheLocks()
    {
        // The saved code it must select Italian in the dropdown, and picking option 7 must save
        // ru.
        PlayerPrefs.SetString("Language", "it");
        Player.Start();
        Do("tap ButtonOptions");
        Assert.Equal("Menu_Options", World.SceneName);
        Dropdown dropdown = GameObject.Find("DropdownLanguage").GetComponent<Dropdown>();
        Assert.Equal("Italian", dropdown.options[dropdown.value].text);
        Do("pick DropdownLanguage 7");
        Assert.Equal("ru", PlayerPrefs.GetString("Language"));
        Assert.Contains("url: https://www.studio.example", Do("tap ButtonWebsite"));

        // Unlock all lands on the level list and saves the Ending lock key as 1. Lock all is
        // reached again through ButtonPlus from the start menu.
        Do("tap ButtonUnlockAll");
        Assert.Equal("Menu_Levels", World.SceneName);
        Assert.Equal(1, PlayerPrefs.GetInt("Ending_l"));
        Do("key Escape");
        Do("tap ButtonPlus");
        Do("tap ButtonLockAll");
        Assert.Equal("Menu_Levels", World.SceneName);
        // The defaults matter here. Ending_l defaults to 1, so reading 0 proves lock all wrote it.
        // Level_01_02_tuto_l passes whether unset or 1. Level_01_03_tuto_l must have been written
        // as 1.
        Assert.Equal(0, PlayerPrefs.GetInt("Ending_l", 1));
        Assert.Equal(1, PlayerPrefs.GetInt("Level_01_02_tuto_l", 1));
        Assert.Equal(1, PlayerPrefs.GetInt("Level_01_03_tuto_l", 0));
    }

    [Fact]
    public void EndingFromTheOptionsPlaysInTheGameFlow()
    {
        Player.Start();
        // ButtonPlus on the start menu leads to the ending button. The ending video returns to the
        // start menu during a wait of 5.
        Do("tap ButtonPlus");
        Assert.Contains("video: Ending", Do("tap ButtonEnding"));
        Assert.Contains("scene: Menu_Start", Do("wait 5"));
    }

    [Fact]
    public void EscapeSendsTheAppBackAndDeleteAllClearsEverySetting()
    {
        PlayerPrefs.SetInt("FirstTime", 0);
        PlayerPrefs.SetInt("Level_03_01_l", 1);
        PlayerPrefs.SetString("Language", "fr");
        Player.Start();
        // Escape on the start menu prints an Android call to move the task to the back, and the
        // scene does not change.
        Assert.Contains("android: moveTaskToBack(True)", Do("key Escape"));
        Assert.Equal("Menu_Start", World.SceneName);

        // Each check uses a default that differs from the value set above, so it passes only if
        // the key is gone. Play then shows the intro again, as on a first run.
        Do("tap ButtonDebugDeleteAllSettings");
        Assert.Equal(1, PlayerPrefs.GetInt("FirstTime", 1));
        Assert.Equal(0, PlayerPrefs.GetInt("Level_03_01_l", 0));
        Assert.Equal("system", PlayerPrefs.GetString("Language", "system"));
        Assert.Contains("video: Intro", Do("tap ButtonPlay"));
    }

    [Fact]
    public void ProgressLanguageAndSettingsLastToTheNextStart()
    {
        Player.Start();
        Do("tap ButtonSounds");
        Do("tap ButtonOptions");
        Do("pick DropdownLanguage 2");
        // The level to load is set by hand so that ticking and unlocking act relative to
        // Level_01_03, which is entry 3.
        CGlobalVar.m_LevelToLoad = "Level_01_03";
        CSceneController sc = GameObject.Find("SceneController").GetComponent<CSceneController>();
        sc.TickCurrentLevelAsSolved();
        sc.UnlockNextLevel();

        // Sounds are switched back on in memory and the string manager is rebuilt. The checks
        // after the second Start can then pass only by reading the saved sound setting and
        // language.
        CGlobalVar.EnableSounds(true);
        NewStringManager();
        Player.Start();
        Assert.Equal("SoundsOff", Sprite("ButtonSounds"));
        Do("tap ButtonOptions");
        Assert.Equal(2, GameObject.Find("DropdownLanguage").GetComponent<Dropdown>().value);
        Do("key Escape");
        Do("tap ButtonPlay");
        Do("wait 4");
        Transform grid = GameObject.Find("GridLevels").transform;
        // Entry 3 carries the tick. Entry 5 is open with label 5 because UnlockNextLevel opened
        // two entries past entry 3. Entry 6 stays locked.
        Assert.True(grid.GetChild(3).Find("Tick").gameObject.activeSelf);
        Assert.Equal("5", grid.GetChild(5).GetComponentInChildren<Text>().text);
        Assert.Equal("LevelLocked", grid.GetChild(6).GetComponent<Image>().sprite.name);
    }

    [Fact]
    public void AReplayedIntroReturnsToTheLevelListAfterItsLength()
    {
        PlayerPrefs.SetInt("FirstTime", 0);
        Player.Start();
        Do("tap ButtonPlay");
        // Entry 0 replays the intro. The video scene is still showing after a wait of 2, and the
        // level list loads during the next wait of 1.5.
        Click(Centre(GameObject.Find("GridLevels").transform.GetChild(0).gameObject));
        Assert.Equal("Menu_Video", World.SceneName);
        Do("wait 2");
        Assert.Equal("Menu_Video", World.SceneName);
        Assert.Contains("scene: Menu_Levels", Do("wait 1.5"));
    }
}
