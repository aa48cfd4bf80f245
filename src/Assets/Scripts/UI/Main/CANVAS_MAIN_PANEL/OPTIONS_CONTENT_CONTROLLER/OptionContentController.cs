/// <summary>
/// Created on 2019-02-08
/// 
/// Entry point for option models (features of the app present at the right part of canvas)
/// </summary>

using UnityEngine;

[RequireComponent(typeof(OptionContentUIManager))]
public class OptionContentController : MonoBehaviour {
        #region Public and inspector-only
        public OptionContentUIManager uiManager;

        public BaseOptionContent[] optionContent;
        #endregion

        #region Monobehaviour methods
        private void Start() {
                uiManager = GetComponent<OptionContentUIManager>();
        }
        #endregion

        #region Delegate methods

        public void Setup() {
                // Setup
                uiManager.Setup();

                ShowContentForOption(OptionType.Unassigned);
        }

        public void ShowContentForOption(OptionType optionType) {
                uiManager.ShowDefaultContent(optionType == OptionType.Unassigned);

                for (int x = 0; x < optionContent.Length; x++) {
                        optionContent[x].RefreshContent(optionType);
                }
        }

        #endregion
}
