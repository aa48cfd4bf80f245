/// <summary>
/// Created on 2019-02-22
/// 
/// Defines basic ui elements
/// </summary>

using UnityEngine;

/// <summary>
/// Subclasses override Setup for screen-specific work; the base version only refreshes the profile
/// dropdown.
/// </summary>
public class BaseUIManager : MonoBehaviour {
        public ProfileSelectionDropwdown profileDropdown;

        public virtual void Setup(BaseDeviceModel selectedController = null, string[] profileOptions = null,
                int selectedProfileIndex = 0, IProfileSelectionDropwdown profileSelectionDelegate = null) {
                // General Setup
                RefreshProfileDropdown(profileOptions, selectedProfileIndex, profileSelectionDelegate);
        }

        /// <summary>
        /// The dropdown is filled and shown only when there is at least one option, so a null or
        /// empty array clears and hides it. Each call uses ?., so a manager with no dropdown
        /// assigned does nothing here.
        /// </summary>
        protected void RefreshProfileDropdown(string[] profileOptions, int selectedProfileIndex, IProfileSelectionDropwdown profileSelectionDelegate) {
                bool isActive = profileOptions != null && profileOptions.Length > 0;

                if (isActive) {
                        profileDropdown?.Setup(profileOptions, profileSelectionDelegate, selectedProfileIndex);
                } else {
                        profileDropdown?.Clear();
                }

                profileDropdown?.gameObject.SetActive(isActive);
        }
}
