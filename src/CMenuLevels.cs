/*
 * Starts the menu music when the component wakes, without forcing a restart, so a menu track that
 * is already playing carries on. On Escape, it asks the CSceneController on the SceneController
 * object to load the main menu.
 */
using UnityEngine;

public class CMenuLevels : MonoBehaviour
{
    //__________________________________________________________________________
    void Awake()
    {
        if (null != CGlobalVar.m_MusicController)
        {
            // we launch the menu music
            CGlobalVar.m_MusicController.PlayMusic(CMusicController.EMusic.Menu, false);
        }
    }

    //__________________________________________________________________________
    void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            // we return to the Main Menu
            CSceneController SceneController = GameObject.Find("SceneController").GetComponent<CSceneController>();
            if (null != SceneController)
                SceneController.LoadMenuMain();
        }
    }
}
