/*
 * Static state shared by all objects: input and play modes, the level name to load, the current
 * level, the audio controllers, the next video and its context, and the canvas scale factor stored
 * by CCanvasGrid.Init. It also picks random directions, maps directions to angles, and keeps the
 * music and sound on/off flags.
 */
using UnityEngine;

public class CGlobalVar
{

    public enum EInputMode
    {
        DragNDrop,
        Selector
    };

    public enum EPlayMode
    {
        Normal,
        Help
    };

    public static EPlayMode     m_PlayMode;

    public enum EDirection
    {
        Top,
        Right,
        Down,
        Left
    };

    public enum EVideoContext
    {
        GameFlow,
        Bonus
    };

    public static  EInputMode        m_InputMode = EInputMode.Selector;
    /// <summary>
    /// Appended to "Levels/" by CCanvasGrid.InitFromXML to locate the level file.
    /// </summary>
    public static string             m_LevelToLoad = "Level_01_01_tuto";
    public static CLevel             m_Level;
    public static CMusicController   m_MusicController;
    public static CAudioController   m_AudioController;
    public static CMenuVideo.EVideo  m_NextVideoToPlay;
    public static EVideoContext      m_VideoContext;
    public static float              m_CanvasScaleFactor = 1;

    static public EDirection   GetRandomDirection()
    {
        // The integer Range excludes its upper bound, so r is 0 to 3 with equal chance, one value
        // per direction.
        int r = Random.Range(0, 4);

        switch (r)
        {
            case 0:
                return EDirection.Top;
            case 1:
                return EDirection.Right;
            case 2:
                return EDirection.Down;
            default:
                return EDirection.Left;
        }
    }

    /// <summary>
    /// Top gives 0, Right 90, Down 180 and Left 270, the same angles CCanvasGrid snaps XML
    /// rotations to.
    /// </summary>
    static public float         DirectionToAngle(EDirection dir)
    {
        float angleToGo = 0f;
        switch (dir)
        {
            case EDirection.Right:
                angleToGo = 90f;
                break;
            case EDirection.Down:
                angleToGo = 180f;
                break;
            case EDirection.Left:
                angleToGo = 270f;
                break;

            default:
                break;
        }

        return angleToGo;
    }

    /// <summary>
    /// The flags are held only in these static fields, and the Enable methods store the given
    /// value.
    /// </summary>
    static bool m_IsMusicEnabled = true;
    static bool m_AreSoundsEnabled = true;


    static public bool IsMusicEnabled()
    {
        return m_IsMusicEnabled;
    }
    static public void EnableMusic(bool OnOff)
    {
        if (OnOff == true)
        {
            m_IsMusicEnabled = true;
        }
        else
        {
            m_IsMusicEnabled = false;
        }
    }


    static public bool AreSoundsEnabled()
    {
        return m_AreSoundsEnabled;
    }

    static public void EnableSounds(bool OnOff)
    {
        if (OnOff == true)
        {
            m_AreSoundsEnabled = true;
        }
        else
        {
            m_AreSoundsEnabled = false;
        }

    }
}
