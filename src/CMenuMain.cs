/*
 * Drives the main screen. Start restores the music and sound settings from PlayerPrefs into
 * CGlobalVar, shows Off icons where needed and starts the menu music. The two button handlers
 * toggle a setting by changing the CGlobalVar flag, the button sprite, the music playback and the
 * stored preference together, so the next Start shows the same state. Escape sends the app to the
 * background instead of loading another scene.
 */
using UnityEngine;
using UnityEngine.UI;

public class CMenuMain : MonoBehaviour
{
    /// <summary>
    /// Buttons whose Image sprite is swapped between the matching On and Off sprites below to show
    /// each setting's state.
    /// </summary>
    public Button m_ButtonMusic;
    public Button m_ButtonSounds;

    public Sprite m_SpriteMusicOn;
    public Sprite m_SpriteMusicOff;
    public Sprite m_SpriteSoundsOn;
    public Sprite m_SpriteSoundsOff;

    //__________________________________________________________________________
    void Start()
    {
        // we retrieve the settings from last play session
        int valMusicOnOff = PlayerPrefs.GetInt("SettingMusicOnOff", 1);
        // Any stored value other than 1 counts as off; a missing key defaults to 1, so both
        // settings start on in a first session.
        CGlobalVar.EnableMusic(valMusicOnOff == 1 ? true : false);
        // The On sprite is never assigned here, so while a setting is on the button keeps the
        // sprite it has in the scene.
        if (CGlobalVar.IsMusicEnabled() == false)
            SetMusicIcon(false);

        int valSoundsOnOff = PlayerPrefs.GetInt("SettingSoundsOnOff", 1);
        CGlobalVar.EnableSounds(valSoundsOnOff == 1 ? true : false);
        if (CGlobalVar.AreSoundsEnabled() == false)
            SetSoundsIcon(false);

        // If music was restored as off, PlayMusic returns without playing because it checks the
        // global flag first.
        if (null != CGlobalVar.m_MusicController)
        {
            // we start menu music
            CGlobalVar.m_MusicController.PlayMusic(CMusicController.EMusic.Menu, false);
        }
    }

    //__________________________________________________________________________
    void SetMusicIcon(bool OnOff)
    {
        Image imageButton = m_ButtonMusic.gameObject.GetComponent<Image>();
        if(OnOff)
            imageButton.sprite = m_SpriteMusicOn;
        else
            imageButton.sprite = m_SpriteMusicOff;
    }

    //__________________________________________________________________________
    void SetSoundsIcon(bool OnOff)
    {
        Image imageButton = m_ButtonSounds.gameObject.GetComponent<Image>();
        if (OnOff)
            imageButton.sprite = m_SpriteSoundsOn;
        else
            imageButton.sprite = m_SpriteSoundsOff;
    }

    //__________________________________________________________________________
    public void OnMusicOnOff()
    {
        // Turning music on restarts the menu track even though PlayMusic is not forced: Stop had
        // reset the controller's current track to None, so the same-track check does not match.
        if (CGlobalVar.IsMusicEnabled() == true)
        {
            CGlobalVar.EnableMusic(false);
            SetMusicIcon(false);
            if (null != CGlobalVar.m_MusicController)
                CGlobalVar.m_MusicController.Stop();
            PlayerPrefs.SetInt("SettingMusicOnOff", 0);
        }
        else
        {
            // EnableMusic(true) must come before PlayMusic, which returns at once while music is
            // disabled.
            CGlobalVar.EnableMusic(true);
            SetMusicIcon(true);
            if (null != CGlobalVar.m_MusicController)
                CGlobalVar.m_MusicController.PlayMusic(CMusicController.EMusic.Menu, false);
            PlayerPrefs.SetInt("SettingMusicOnOff", 1);
        }
    }

    //__________________________________________________________________________
    public void OnSoundsOnOff()
    {
        // Sounds have no player to stop here; only the flag, the icon and the stored value change.
        if (CGlobalVar.AreSoundsEnabled() == true)
        {
            CGlobalVar.EnableSounds(false);
            SetSoundsIcon(false);
            PlayerPrefs.SetInt("SettingSoundsOnOff", 0);
        }
        else
        {
            CGlobalVar.EnableSounds(true);
            SetSoundsIcon(true);
            PlayerPrefs.SetInt("SettingSoundsOnOff", 1);
        }
    }

    //__________________________________________________________________________
    public void OnDebugDeleteAllSettings()
    {
        // Removes every PlayerPrefs key, including these settings and the level _l and _s keys and
        // FirstTime used by CSceneController; the flags already loaded into CGlobalVar and
        // CSceneController's arrays keep their values.
        PlayerPrefs.DeleteAll();
    }

    //__________________________________________________________________________
    void Update()
    {
        // Calls moveTaskToBack on the current Android activity through JNI; the using declarations
        // dispose both Java references when the block ends.
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            // this call sends the app to the background
            using var unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
            using AndroidJavaObject activity = unityPlayer.GetStatic<AndroidJavaObject>("currentActivity");
            activity.Call<bool>("moveTaskToBack", true);
        }
    }
}
