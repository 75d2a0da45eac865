/*
 * Acts as the single persistent music player. The first instance to wake registers itself in
 * CGlobalVar and survives scene loads, and later copies destroy themselves. PlayMusic maps an
 * EMusic value to one of three clips and plays it on the object's AudioSource. It remembers which
 * track is playing, so repeated requests for the same track leave it untouched. PlayMusic does
 * nothing while the global music flag is off.
 */
using UnityEngine;

public class CMusicController : MonoBehaviour
{
    //__________________________________________________________________________
    public enum EMusic
    {
        /// <summary>
        /// None marks that nothing is playing; it is also the field default, so the first PlayMusic
        /// call never matches it for a real track.
        /// </summary>
        None,
        Menu,
        EditMode,
        RunMode
    };

    //__________________________________________________________________________

    private AudioSource m_AudioSource;

    public AudioClip    m_MusicMenu;
    public AudioClip    m_MusicEditMode;
    public AudioClip    m_MusicRunMode;

    /// <summary>
    /// PlayMusic compares against this value to skip a restart, and both Stop and PlayMusic reset
    /// it to None.
    /// </summary>
    private EMusic      m_CurrentMusic;

    //__________________________________________________________________________
    void Awake()
    {
        // singleton pattern
        if (null != CGlobalVar.m_MusicController)
        {
            // instance already exists ! destroy me
            GameObject.Destroy(this.gameObject);
            // Destroy takes effect at the end of the frame, so the return keeps this duplicate
            // from registering itself or touching the AudioSource.
            return;
        }
        else
        {
            // i am the singleton instance
            CGlobalVar.m_MusicController = this;
            m_AudioSource = this.gameObject.GetComponent<AudioSource>();
            // Keeps the object alive across the Single scene loads made by CSceneController, so
            // music continues from menu to menu.
            DontDestroyOnLoad(this);
            DontDestroyOnLoad(m_AudioSource);
        }
    }

    //__________________________________________________________________________
    public void PlayMusic(EMusic Music, bool ForceRestartIfAlreadyPlaying)
    {
        AudioClip musicToPlay = null;
        
        // Returning before the Stop below means a disabled flag leaves any current playback alone;
        // OnMusicOnOff calls Stop itself when turning music off.
        if (CGlobalVar.IsMusicEnabled() == false)
            return;

        // Example: PlayMusic(Menu, false) while Menu plays returns here, so moving between menus
        // does not restart the track, whereas passing true restarts it from the beginning.
        if ((Music == m_CurrentMusic) && !ForceRestartIfAlreadyPlaying)
            return; // music already playing

        // we transform the Music enum into the AudioClip
        switch (Music)
        {
            case EMusic.Menu:
                musicToPlay = m_MusicMenu; break;

            case EMusic.EditMode:
                musicToPlay = m_MusicEditMode; break;

            case EMusic.RunMode:
                musicToPlay = m_MusicRunMode; break;

            default:
                // None yields a null clip, so the call only stops playback, like Stop, but only
                // while music is enabled.
                musicToPlay = null; break;
        }

        // we stop currently playing music
        if (null != m_AudioSource)
            m_AudioSource.Stop();
        m_CurrentMusic = EMusic.None;

        // m_CurrentMusic names a track only when its clip really starts.
        if ((null != musicToPlay) && (null != m_AudioSource))
        {
            // we give new music to AudioSource and play it
            m_AudioSource.clip = musicToPlay;
            m_AudioSource.Play();
            m_CurrentMusic = Music;
        }
    }

    //__________________________________________________________________________
    public void Stop()
    {
        if (null != m_AudioSource)
            m_AudioSource.Stop();

        m_CurrentMusic = EMusic.None;
    }
}
