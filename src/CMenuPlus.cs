/*
 * Keeps a language dropdown in step with the CStringManager singleton. Start selects the entry for
 * the current language, and OnDropdownLanguageChanged sets the language chosen by the dropdown
 * index. Both methods depend on the same fixed order of dropdown options, from English first to
 * Russian last, so adding or reordering an option means changing both switches. Escape loads the
 * main menu through the scene controller.
 */
using UnityEngine;
using UnityEngine.UI;

public class CMenuPlus : MonoBehaviour
{
    /// <summary>
    /// Its option order must match the index mapping in both switches: 0 English, 1 French, 2
    /// German, 3 Italian, 4 Spanish, 5 Portuguese, 6 Chinese, 7 Russian.
    /// </summary>
    public Dropdown m_DropdownLanguage;

    //__________________________________________________________________________
    void Start()
    {
        int LanguageIndex = 0;

        // Maps the current language to its dropdown index, for example French to 1; a language not
        // listed falls back to 0, the English entry.
        switch (Localization.CStringManager.Instance.GetLanguage())
        {
            case Localization.CStringManager.Lng.English:
                LanguageIndex = 0;
                break;

            case Localization.CStringManager.Lng.French:
                LanguageIndex = 1;
                break;

            case Localization.CStringManager.Lng.German:
                LanguageIndex = 2;
                break;

            case Localization.CStringManager.Lng.Italian:
                LanguageIndex = 3;
                break;

            case Localization.CStringManager.Lng.Spanish:
                LanguageIndex = 4;
                break;

            case Localization.CStringManager.Lng.Portuguese:
                LanguageIndex = 5;
                break;

            case Localization.CStringManager.Lng.Chinese:
                LanguageIndex = 6;
                break;

            case Localization.CStringManager.Lng.Russian:
                LanguageIndex = 7;
                break;

            default:
                LanguageIndex = 0;
                break;
        }

        // The Dropdown value setter fires onValueChanged only when the new index differs from the
        // one already shown.
        m_DropdownLanguage.value = LanguageIndex;
    }

    //__________________________________________________________________________
    public void OnDropdownLanguageChanged()
    {
        // Inverse of the mapping in Start; any index outside 0 to 7 selects English, matching
        // Start's default.
        switch (m_DropdownLanguage.value)
        {
            case 0:
                Localization.CStringManager.Instance.SetLanguage(Localization.CStringManager.Lng.English);
                break;

            case 1:
                Localization.CStringManager.Instance.SetLanguage(Localization.CStringManager.Lng.French);
                break;

            case 2:
                Localization.CStringManager.Instance.SetLanguage(Localization.CStringManager.Lng.German);
                break;

            case 3:
                Localization.CStringManager.Instance.SetLanguage(Localization.CStringManager.Lng.Italian);
                break;

            case 4:
                Localization.CStringManager.Instance.SetLanguage(Localization.CStringManager.Lng.Spanish);
                break;

            case 5:
                Localization.CStringManager.Instance.SetLanguage(Localization.CStringManager.Lng.Portuguese);
                break;

            case 6:
                Localization.CStringManager.Instance.SetLanguage(Localization.CStringManager.Lng.Chinese);
                break;

            case 7:
                Localization.CStringManager.Instance.SetLanguage(Localization.CStringManager.Lng.Russian);
                break;

            default:
                Localization.CStringManager.Instance.SetLanguage(Localization.CStringManager.Lng.English);
                break;
        }
    }

    //__________________________________________________________________________
    void Update()
    {
        // Same Escape handling as the other menu screens: look up the scene controller by object
        // name and load the main menu.
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            // we return to the Main Menu
            CSceneController SceneController = GameObject.Find("SceneController").GetComponent<CSceneController>();
            if (null != SceneController)
                SceneController.LoadMenuMain();
        }
    }
}
