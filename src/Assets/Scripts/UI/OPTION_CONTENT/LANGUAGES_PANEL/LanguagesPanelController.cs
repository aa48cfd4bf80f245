/// <summary>
/// Created on 2019-08-03
/// 
/// Control of languages option panel
/// </summary>

using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(LanguagesPanelUIManager))]
public class LanguagesPanelController : BaseOptionContent {

        protected override OptionType GetOptionType() {
                return OptionType.ChangeLanguage;
        }

        protected override void ShowContent() {
                // Inactive children are included. Child i is paired with available language i by
                // index, so there must be at least as many languages as items.
                LanguageItemDisplayHandler[] items = GetComponentsInChildren<LanguageItemDisplayHandler>(true);
                for (int i = 0; i < items.Length; i++) {
                        items[i].Setup(LanguageManager.AvailableLanguages[i].value, LanguageManager.AvailableLanguages[i].key);
                }
        }

        protected override void HideContent() {

        }

        public void OnLanguageAction(LanguageItemDisplayHandler handler) {

                LanguageItem selectedLanguage = LanguageManager.GetItemForKey(handler.Key);
                LanguageItem currentLanguage = PreferencesManager.GetLanguage();

                // Languages are compared by key, and choosing the current language does nothing.
                // Any other choice is passed to MasterController.
                if (selectedLanguage.key == currentLanguage.key) {
                        return;
                }

                MasterController.ChangeLanguage(selectedLanguage);
        }

}
