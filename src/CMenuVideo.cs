using UnityEngine;
using UnityEngine.Video;

/// <summary>
/// Plays the clip chosen by CGlobalVar.m_NextVideoToPlay, then goes on by the video context: in the
/// game flow the intro leads to the level list and the ending to the main menu; a replay returns to
/// the level list.
/// </summary>
public class CMenuVideo : MonoBehaviour
{
    public enum EVideo
    {
        Intro,
        Ending
    };

    public VideoPlayer  m_VideoPlayer;
    public VideoClip    m_VideoIntro;
    public VideoClip    m_VideoEnding;

    //__________________________________________________________________________
    void Start()
    {
        m_VideoPlayer.clip = (CGlobalVar.m_NextVideoToPlay == EVideo.Intro) ? m_VideoIntro : m_VideoEnding;
        m_VideoPlayer.loopPointReached += OnVideoEnd;
        m_VideoPlayer.Play();
    }

    //__________________________________________________________________________
    void OnVideoEnd(VideoPlayer Source)
    {
        CSceneController SceneController = GameObject.Find("SceneController").GetComponent<CSceneController>();

        if (CGlobalVar.m_VideoContext == CGlobalVar.EVideoContext.GameFlow && CGlobalVar.m_NextVideoToPlay == EVideo.Ending)
        {
            SceneController.LoadMenuMain();
        }
        else
        {
            SceneController.LoadMenuSelectLevel();
        }
    }
}
