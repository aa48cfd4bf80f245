/*
 * Keeps a dropdown in step with the app language. Once MasterController finishes init, the
 * dropdown shows Romanian if that is the stored preference, and each dropdown change switches the
 * language to Romanian or English.
 */
using UnityEngine;
using UnityEngine.UI;

public class LocalizationTest : MonoBehaviour 
{
    public Dropdown dropdownComp;

    void Awake()
    {
        MasterController.onInitFinishedEvent += Setup;
    }

    void Setup()
    {
        if(PreferencesManager.GetLanguage().key.Equals("romanian"))
        {
            dropdownComp.value = (int)Language.ROMANIAN;
        }
    }

	public void ChangeLanguage()
    {
        LanguageItem newLanguage = default;
	    // Any dropdown value other than the Romanian index falls back to English.
	    if(dropdownComp.value == (int)Language.ROMANIAN)
	    {
            newLanguage = LanguageManager.AvailableLanguages[(int)Language.ROMANIAN];
	    }
        else
        {
            newLanguage = LanguageManager.AvailableLanguages[(int)Language.ENGLISH];
        }

        MasterController.ChangeLanguage(newLanguage);
    }
}
