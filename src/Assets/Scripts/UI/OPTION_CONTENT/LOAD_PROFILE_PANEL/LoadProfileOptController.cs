/// <summary>
/// Created on 2019-02-11
/// 
/// Control of load profile option panel
/// </summary>

using UnityEngine;

public class LoadProfileOptController : BaseOptionContent {
        protected override OptionType GetOptionType() {
                return OptionType.LoadProfile;
        }

        protected override void ShowContent() {
        }

        protected override void HideContent() {
        }
}
