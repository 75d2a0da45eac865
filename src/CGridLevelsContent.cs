/*
 * Fills the level-select grid with numberToCreate slots. Slots below the scene controller's level
 * count get a level button whose sprite, click handler and tick reflect its locked, solved and
 * video state. The remaining slots get a locked placeholder. The first and last levels count as
 * video levels.
 */
using UnityEngine;
using UnityEngine.UI;

public class CGridLevelsContent : MonoBehaviour
{
    public GameObject           m_PrefabButtonLevel;
    public GameObject           m_PrefabButtonLevelLocked;
    public CSceneController     m_SceneController;
    public Sprite               m_SpriteLevelLocked;
    public Sprite               m_SpriteLevelVideo;

    public int numberToCreate;

    void Start()
    {
        Populate();
    }

    // Update is called once per frame
    void Update()
    {

    }

    void Populate()
    {
        for (int i = 0; i < numberToCreate; i++)
        {
            if (i < m_SceneController.GetNbLevels())
            {
                bool IsLevelVideo = false;

                if (i == 0 || m_SceneController.GetNbLevels() - 1 == i)
                {
                    IsLevelVideo = true;
                }

                GameObject buttonObject = Instantiate(m_PrefabButtonLevel, transform);

                bool IsLevelLocked = m_SceneController.IsLevelLocked(i);

                CButtonLevel button = buttonObject.GetComponent<CButtonLevel>();

                // The button receives the index minus one, so index 0 passes -1 and index 1 passes
                // 0.
                button.SetLevelNum(i - 1, IsLevelLocked, IsLevelVideo);

                Button unityButton = buttonObject.GetComponent<Button>();


                // Copied on each pass so every listener keeps its own index. A lambda capturing
                // the for variable would see its final value instead.
                int LevelNum = i;

                // Locked buttons get no listener, so clicking them loads nothing.
                if (!IsLevelLocked)
                {
                    unityButton.onClick.AddListener(() => OnButtonClick(LevelNum));
                }

                if (IsLevelLocked)
                {
                    if (m_SpriteLevelLocked)
                    {
                        Image ImageContainer = unityButton.gameObject.GetComponent<Image>();
                        ImageContainer.sprite = m_SpriteLevelLocked;
                    }
                }

                // The video sprite goes only on unlocked video levels. A locked one keeps the
                // locked sprite.
                if (IsLevelVideo && !IsLevelLocked)
                {
                    Image ImageContainer = unityButton.gameObject.GetComponent<Image>();
                    ImageContainer.sprite = m_SpriteLevelVideo;
                }

                Transform tickTransform = buttonObject.transform.Find("Tick");

                // The tick stays visible only on solved levels that are not video levels.
                if (tickTransform && tickTransform.gameObject && !m_SceneController.IsLevelSolved(i))
                {
                    tickTransform.gameObject.SetActive(false);
                }

                if(tickTransform && IsLevelVideo)
                {
                    tickTransform.gameObject.SetActive(false);
                }
            }
            else
            {
                // Slots past the last level are placeholders, with no listener or level data.
                Instantiate(m_PrefabButtonLevelLocked, transform);
            }
        }
    }

    void OnButtonClick(int LevelNum)
    {
        m_SceneController.LoadLevel(LevelNum);
    }
}
