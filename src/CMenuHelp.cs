/*
 * Each frame it checks for Escape and, when pressed, asks the CSceneController on the object named
 * SceneController to load the main menu scene.
 */
using UnityEngine;
using UnityEngine.UI;

public class CMenuHelp : MonoBehaviour
{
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
