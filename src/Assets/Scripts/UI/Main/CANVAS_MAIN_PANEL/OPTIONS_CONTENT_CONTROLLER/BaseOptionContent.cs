/// <summary>
/// Base of every option content panel, shown only while its option is the current one
/// </summary>

using UnityEngine;

public class BaseOptionContent : MonoBehaviour {
        public void RefreshContent(OptionType currentOption) {
                bool isCurrentOption = currentOption == GetOptionType();

                if (isCurrentOption) {
                        ShowContent();
                } else {
                        HideContent();
                }

                gameObject.SetActive(isCurrentOption);
        }

        protected virtual OptionType GetOptionType() {
                return OptionType.Unassigned;
        }

        protected virtual void ShowContent() {
        }

        protected virtual void HideContent() {
        }
}
