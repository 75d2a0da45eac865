// Stand-in for the Unity player's scene files: one builder a scene, making the objects, components, inspector
// values, prefabs and button wiring that the scripts expect, with blank placeholder art.
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using UnityEngine.Video;

public static class Scenes
{
    public static readonly string[] LanguageNames = { "English", "French", "German", "Italian", "Spanish", "Portuguese", "Chinese", "Russian" };
    static readonly string[] SoundNames = { "LevelSuccess", "SheepJump", "SheepBreakWood", "SheepShoot", "SheepWater", "SheepHole", "SheepShotByFarmer", "FarmerDeath1", "FarmerDeath2", "FarmerDeath3", "HostageRescued", "OrderPut", "OrderRemove", "OrderSelect", "Hint" };

    /// <summary>Builds the named scene; false when the game has no such scene.</summary>
    public static bool Build(string name)
    {
        switch (name)
        {
            case "Menu_Start": MenuStart(); return true;
            case "Menu_Levels": MenuLevels(); return true;
            case "Menu_Help": MenuHelp(); return true;
            case "Menu_Plus":
            case "Menu_Options": MenuPlus(); return true;
            case "Menu_Video": MenuVideo(); return true;
            case "Level": Level(); return true;
            default: return false;
        }
    }

    //__________________________________________________________________________ helpers
    static Sprite Art(string name, float width = 100, float height = 100) => new Sprite(name, width, height);

    /// <summary>An object centred at (x, y) from its parent's centre, w by h pixels.</summary>
    static GameObject Make(string name, GameObject parent, float x, float y, float w, float h, bool active = true)
    {
        GameObject go = new GameObject(name);
        if (parent != null)
            go.transform.SetParent(parent.transform, false);
        // In Unity a GameObject made with new carries a plain Transform, so this cast would throw
        // there. The builders here count on the stub's objects giving a RectTransform.
        RectTransform rt = (RectTransform)go.transform;
        rt.anchoredPosition = new Vector2(x, y);
        rt.sizeDelta = new Vector2(w, h);
        go.SetActive(active);
        return go;
    }

    static Image AddImage(GameObject go, string sprite, float w = 100, float h = 100)
    {
        Image image = go.AddComponent<Image>();
        // Unity makes sprites only through Sprite.Create or import, not through a public
        // constructor. Art instead uses the stub's constructor, which takes a name and a size.
        image.sprite = Art(sprite, w, h);
        return image;
    }

    static Text AddText(GameObject parent, string name, string text, float x, float y, float w, float h)
    {
        Text t = Make(name, parent, x, y, w, h).AddComponent<Text>();
        t.text = text;
        return t;
    }

    static Button MakeButton(string name, GameObject parent, float x, float y, float w, float h, UnityAction onClick, string label = null, bool active = true)
    {
        GameObject go = Make(name, parent, x, y, w, h, active);
        AddImage(go, name, w, h);
        Button b = go.AddComponent<Button>();
        if (onClick != null)
            b.onClick.AddListener(onClick);
        if (label != null)
            AddText(go, "Text", label, 0, 0, w, h);
        return b;
    }

    static GameObject Prefab(string name, string sprite = null, float w = 100, float h = 100)
    {
        GameObject go = World.MakePrefab(new GameObject(name));
        ((RectTransform)go.transform).sizeDelta = new Vector2(w, h);
        if (sprite != null)
            AddImage(go, sprite, w, h);
        return go;
    }

    static Animator AddAnimator(GameObject go, params (string name, float length)[] clips)
    {
        Animator a = go.AddComponent<Animator>();
        // Unity's Animator has no settable clips list, since its clips come from an assigned
        // controller. Here each (name, length) pair becomes a clip set straight on the component.
        a.clips = System.Array.ConvertAll(clips, c => new AnimationClip(c.name, c.length));
        return a;
    }

    static CSceneController SceneController() => new GameObject("SceneController").AddComponent<CSceneController>();

    static GameObject Canvas() => Make("Canvas", null, 960, 540, 1920, 1080);

    //__________________________________________________________________________ menus
    static void MenuStart()
    {
        GameObject music = new GameObject("MusicController");
        CMusicController mc = music.AddComponent<CMusicController>();
        music.AddComponent<AudioSource>();
        // Unity's AudioClip has no public constructor, and clips come from imported assets or
        // AudioClip.Create. The stub builds one from a name and a number.
        mc.m_MusicMenu = new AudioClip("Menu", 120);
        mc.m_MusicEditMode = new AudioClip("EditMode", 120);
        mc.m_MusicRunMode = new AudioClip("RunMode", 120);
        CSceneController sc = SceneController();

        GameObject canvas = Canvas();
        AddImage(Make("Title", canvas, 0, 300, 1000, 300), "Title", 1000, 300);
        CMenuMain menu = Make("MenuMain", canvas, 0, 0, 0, 0).AddComponent<CMenuMain>();
        menu.m_SpriteMusicOn = Art("MusicOn");
        menu.m_SpriteMusicOff = Art("MusicOff");
        menu.m_SpriteSoundsOn = Art("SoundsOn");
        menu.m_SpriteSoundsOff = Art("SoundsOff");
        MakeButton("ButtonPlay", canvas, 0, 0, 400, 150, sc.MainMenuPlay, "Play");
        menu.m_ButtonMusic = MakeButton("ButtonMusic", canvas, -300, -300, 120, 120, menu.OnMusicOnOff);
        menu.m_ButtonMusic.GetComponent<Image>().sprite = menu.m_SpriteMusicOn;
        menu.m_ButtonSounds = MakeButton("ButtonSounds", canvas, -150, -300, 120, 120, menu.OnSoundsOnOff);
        menu.m_ButtonSounds.GetComponent<Image>().sprite = menu.m_SpriteSoundsOn;
        MakeButton("ButtonHelp", canvas, 0, -300, 120, 120, sc.LoadMenuHelp);
        MakeButton("ButtonOptions", canvas, 150, -300, 120, 120, sc.LoadMenuOptions);
        MakeButton("ButtonPlus", canvas, 300, -300, 120, 120, sc.LoadMenuPlus);
        MakeButton("ButtonDebugDeleteAllSettings", canvas, 760, -480, 360, 80, menu.OnDebugDeleteAllSettings, "Debug: delete all settings");
    }

    static void MenuLevels()
    {
        CSceneController sc = SceneController();
        GameObject canvas = Canvas();
        Make("MenuLevels", canvas, 0, 0, 0, 0).AddComponent<CMenuLevels>();

        GameObject buttonLevel = Prefab("ButtonLevel", "LevelButton", 120, 120);
        buttonLevel.AddComponent<Button>();
        buttonLevel.AddComponent<CButtonLevel>();
        AddText(buttonLevel, "Text", "", 0, 0, 120, 120);
        AddImage(Make("Tick", buttonLevel, 40, -40, 40, 40), "Tick", 40, 40);

        GameObject grid = Make("GridLevels", canvas, 0, 0, 1800, 600);
        GridLayoutGroup layout = grid.AddComponent<GridLayoutGroup>();
        layout.cellSize = new Vector2(120, 120);
        layout.spacing = new Vector2(15, 15);
        layout.constraintCount = 13;
        CGridLevelsContent content = grid.AddComponent<CGridLevelsContent>();
        content.m_PrefabButtonLevel = buttonLevel;
        content.m_PrefabButtonLevelLocked = Prefab("ButtonLevelLocked", "LevelLocked", 120, 120);
        content.m_SceneController = sc;
        content.m_SpriteLevelLocked = Art("LevelLocked");
        content.m_SpriteLevelVideo = Art("LevelVideo");
        content.numberToCreate = sc.GetNbLevels();

        MakeButton("ButtonBack", canvas, -800, -460, 200, 100, sc.LoadMenuMain, "Back");
    }

    /// <summary>The ten tutorials, in the order of the scene controller's level list.</summary>
    public static string TutorialName(int i) => "Level_0" + (i < 5 ? 1 : 2) + "_0" + (i % 5 + 1) + "_tuto";

    static void MenuHelp()
    {
        CSceneController sc = SceneController();
        GameObject canvas = Canvas();
        Make("MenuHelp", canvas, 0, 0, 0, 0).AddComponent<CMenuHelp>();
        for (int i = 0; i < 10; i++)
        {
            string level = TutorialName(i);
            MakeButton("ButtonTuto" + (i + 1), canvas, -600 + (i % 5) * 300, i < 5 ? 150 : -150, 200, 200, () => sc.LoadLevelHelp(level), (i + 1).ToString());
        }
        MakeButton("ButtonBack", canvas, -800, -460, 200, 100, sc.LoadMenuMain, "Back");
    }

    static void MenuPlus()
    {
        CSceneController sc = SceneController();
        GameObject canvas = Canvas();
        CMenuPlus menu = Make("MenuPlus", canvas, 0, 0, 0, 0).AddComponent<CMenuPlus>();
        GameObject dropdownObject = Make("DropdownLanguage", canvas, 0, 300, 500, 100);
        AddImage(dropdownObject, "Dropdown", 500, 100);
        Dropdown dropdown = dropdownObject.AddComponent<Dropdown>();
        foreach (string language in LanguageNames)
            dropdown.options.Add(new Dropdown.OptionData(language));
        dropdown.onValueChanged.AddListener(_ => menu.OnDropdownLanguageChanged());
        menu.m_DropdownLanguage = dropdown;
        MakeButton("ButtonWebsite", canvas, 0, 120, 400, 100, sc.OpenTorreMexWebsite, "Website");
        MakeButton("ButtonUnlockAll", canvas, -250, -40, 400, 100, sc.DebugUnlockAllLevels, "Unlock all");
        MakeButton("ButtonLockAll", canvas, 250, -40, 400, 100, sc.DebugLockAllLevels, "Lock all");
        MakeButton("ButtonRandomLevel", canvas, -250, -200, 400, 100, sc.LoadRandomLevel, "Random level");
        MakeButton("ButtonEnding", canvas, 250, -200, 400, 100, sc.PlayVideoEndingNormal, "Ending");
        MakeButton("ButtonBack", canvas, -800, -460, 200, 100, sc.LoadMenuMain, "Back");
    }

    static void MenuVideo()
    {
        SceneController();
        GameObject canvas = Canvas();
        GameObject go = Make("MenuVideo", canvas, 0, 0, 1920, 1080);
        AddImage(go, "VideoScreen", 1920, 1080);
        CMenuVideo menu = go.AddComponent<CMenuVideo>();
        menu.m_VideoPlayer = go.AddComponent<VideoPlayer>();
        // Unity's VideoClip likewise comes only from imported assets and has no public
        // constructor. The stub takes a name and a number here.
        menu.m_VideoIntro = new VideoClip("Intro", 3);
        menu.m_VideoEnding = new VideoClip("Ending", 4);
    }

    //__________________________________________________________________________ level
    static GameObject Piece<T>(string name, float w = 100, float h = 100) where T : Component, new()
    {
        GameObject go = Prefab(name, name, w, h);
        go.AddComponent<T>();
        return go;
    }

    static void Level()
    {
        GameObject audio = new GameObject("AudioController");
        CAudioController ac = audio.AddComponent<CAudioController>();
        audio.AddComponent<AudioSource>();
        foreach (string sound in SoundNames)
            typeof(CAudioController).GetField("m_Sound" + sound).SetValue(ac, new AudioClip(sound, 1));
        CSceneController sc = SceneController();

        GameObject main = Canvas();
        main.name = "CanvasMain";
        CLevel level = Make("Level", main, 0, 0, 0, 0).AddComponent<CLevel>();
        level.m_UICanvasMain = main;

        // prefabs
        level.m_PrefabSheepGreen = Piece<CSheep>("SheepGreen");
        level.m_PrefabSheepBlue = Piece<CSheep>("SheepBlue");
        level.m_PrefabSheepRed = Piece<CSheep>("SheepRed");
        foreach (GameObject sheep in new[] { level.m_PrefabSheepGreen, level.m_PrefabSheepBlue, level.m_PrefabSheepRed })
            AddAnimator(sheep, ("Idle", 1));
        level.m_PrefabSheepShadow = Piece<CSheepShadow>("SheepShadow");
        level.m_PrefabOrderArrowWhite = Piece<COrder>("ArrowWhite");
        level.m_PrefabOrderArrowGreen = Piece<COrder>("ArrowGreen");
        level.m_PrefabOrderArrowBlue = Piece<COrder>("ArrowBlue");
        level.m_PrefabOrderArrowRed = Piece<COrder>("ArrowRed");
        level.m_PrefabOrderArrowBlueJump = Piece<COrder>("ArrowBlueJump");
        level.m_PrefabOrderArrowZebra = Piece<COrder>("Zebra");
        level.m_PrefabOrderShoot = Piece<COrder>("Shoot");
        level.m_PrefabHostage = Piece<CAsset>("Hostage", 100, 120);
        AddAnimator(level.m_PrefabHostage, ("HostageWait", 1), ("HostageDeath", 1));
        level.m_PrefabBadGuy = Piece<CAsset>("BadGuy", 100, 120);
        AddAnimator(level.m_PrefabBadGuy, ("BadGuyIdleUp", 1), ("BadGuyIdleDown", 1), ("BadGuyShootUp", 0.5f), ("BadGuyExplode", 0.8f));
        AddImage(Make("Icon", level.m_PrefabBadGuy, 0, 0, 100, 250), "FarmerSight", 100, 250);
        level.m_PrefabHole = Piece<CAsset>("Hole");
        level.m_PrefabWater1 = Piece<CAsset>("Water1");
        level.m_PrefabWater2 = Piece<CAsset>("Water2");
        level.m_PrefabWater3 = Piece<CAsset>("Water3");
        level.m_PrefabWater4 = Piece<CAsset>("Water4");
        level.m_PrefabWall = Piece<CAssetWall>("Fence", 100, 20);
        CAssetWall wall = level.m_PrefabWall.GetComponent<CAssetWall>();
        wall.m_SpriteDefault = level.m_PrefabWall.GetComponent<Image>().sprite;
        wall.m_SpriteBroken = Art("FenceBroken", 100, 20);
        level.m_PrefabBullet = Piece<CAssetBullet>("Bullet", 20, 20);
        level.m_PrefabFxExplosion = Prefab("FxExplosion", "FxExplosion");
        AddAnimator(level.m_PrefabFxExplosion, ("Explosion", 0.5f));
        level.m_PrefabFxSplash = Prefab("FxSplash", "FxSplash");
        AddAnimator(level.m_PrefabFxSplash, ("Splash", 0.5f));
        level.m_PrefabDecorationItems = new[] { Prefab("Flower", "Flower"), Prefab("Grass1", "Grass1"), Prefab("Grass2", "Grass2"), Prefab("Grass3", "Grass3"), Prefab("Grass4", "Grass4") };

        // grid
        AddImage(Make("ImageBehindGrid", main, -300, 0, 1240, 840), "ImageBehindGrid", 1240, 840);
        GameObject gridObject = Make("CanvasGrid", main, -300, 0, 1200, 800);
        gridObject.AddComponent<Canvas>();
        CCanvasGrid grid = gridObject.AddComponent<CCanvasGrid>();
        grid.m_PrefabCell = Prefab("Cell", "Cell");
        grid.m_PrefabCellExitDeco = Prefab("ExitBarn", "ExitBarn");
        grid.m_PrefabCellExitDecoOver = Prefab("ExitBarnRoof", "ExitBarnRoof");
        grid.m_Level = level;
        level.m_UICanvasGrid = grid;
        level.m_LayerDecorations = Make("LayerDecorations", gridObject, 0, 0, 1500, 1000);
        level.m_LayerFloor = Make("LayerFloor", gridObject, 0, 0, 1200, 800);
        level.m_LayerAssetsFloor = Make("LayerAssetsFloor", gridObject, 0, 0, 1200, 800);
        level.m_LayerShadows = Make("LayerShadows", gridObject, 0, 0, 1200, 800);
        level.m_LayerAssets = Make("LayerAssets", gridObject, 0, 0, 1200, 800);
        level.m_LayerSheep = Make("LayerSheep", gridObject, 0, 0, 1200, 800);
        Make("CanvasTutorialGridPosition", main, 0, 120, 1000, 640);

        // right panel
        GameObject right = Make("CanvasRightSide", main, 660, 0, 560, 1080);
        level.m_BankContainers = new GameObject[6];
        for (int i = 0; i < 6; i++)
        {
            GameObject bank = Make("Bank" + i, right, i % 2 == 0 ? -85 : 85, 300 - (i / 2) * 170, 150, 150);
            AddImage(bank, "Bank", 150, 150);
            AddImage(Make("ImageNumber", bank, 50, -50, 50, 50, false), "Text_X", 50, 50);
            level.m_BankContainers[i] = bank;
        }
        level.m_ButtonRun = MakeButton("ButtonRun", right, 0, -230, 300, 100, level.OnButtonRun, "Run");
        level.m_ButtonStop = MakeButton("ButtonStop", right, 0, -230, 300, 100, level.OnButtonStop, "Stop", false);
        level.m_ButtonHint = MakeButton("ButtonHint", right, 0, -370, 150, 100, level.OnShowHint);
        level.m_SpriteButtonHint = Art("Hint");
        level.m_SpriteButtonHintGrayed = Art("HintGrayed");
        level.m_ButtonHint.GetComponent<Image>().sprite = level.m_SpriteButtonHintGrayed;
        level.m_TextDebugLevelName = AddText(right, "TextLevelNumber", "", 0, 470, 300, 80);
        level.m_TextNbHostagesFound = AddText(right, "TextHostagesFound", "", -60, -480, 100, 60);
        level.m_TextNbHostagesTotal = AddText(right, "TextHostagesTotal", "", 60, -480, 100, 60);

        level.m_Selector = Make("Selector", main, 0, 0, 160, 160);
        AddImage(level.m_Selector, "Selector", 160, 160);
        MakeButton("ButtonDebugInputMode", main, -760, 500, 400, 60, level.OnChangeInputMode, "Debug: Change Input mode to Drag&Drop");

        GameObject hand = Make("TutorialHand", main, 660, -100, 100, 100, false);
        AddImage(hand, "Hand");
        AddAnimator(hand, ("HandTouch", 0.5f));
        level.m_TutorialHand = hand.AddComponent<CTutorialHand>();

        GameObject tutorial = Make("ImageTutorialBkgnd", main, 0, -400, 1800, 260);
        AddImage(tutorial, "TutorialBkgnd", 1800, 260);
        AddText(tutorial, "TutorialText", "", 0, 40, 1600, 120);
        level.m_ButtonTutorialContinue = MakeButton("ButtonTutorialContinue", tutorial, 650, -80, 300, 80, sc.OnButtonTutorialModeContinue, "Continue");
        level.m_ButtonTutorialBack = MakeButton("ButtonTutorialBack", tutorial, -650, -80, 300, 80, sc.LoadMenuHelp, "Back");

        GameObject congratulation = Make("CanvasCongratulation", main, 0, 0, 1920, 1080, false);
        level.m_CanvasCongratulation = congratulation.AddComponent<CCanvasCongratulation>();
        GameObject panel = Make("ImageCongratulation", congratulation, 0, 1200, 800, 600);
        AddImage(panel, "Congratulation", 800, 600);
        level.m_CanvasCongratulation.m_UIImage = panel;
        MakeButton("ButtonLevels", panel, -250, -200, 200, 80, sc.LoadMenuSelectLevel, "Levels");
        MakeButton("ButtonRetry", panel, 0, -200, 200, 80, level.OnButtonRetryDEBUG, "Retry");
        MakeButton("ButtonNext", panel, 250, -200, 200, 80, sc.LoadNextLevel, "Next");
    }
}
