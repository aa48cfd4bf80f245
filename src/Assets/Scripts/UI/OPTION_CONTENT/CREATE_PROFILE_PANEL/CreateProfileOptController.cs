/// <summary>
/// Created on 2019-02-11
/// 
/// Control of create profile option panel
/// </summary>

using UnityEngine;

public class CreateProfileOptController : BaseOptionContent {
        protected override OptionType GetOptionType() {
                return OptionType.CreateProfile;
        }

        protected override void ShowContent() {

        }

        protected override void HideContent() {
        
        }
}
