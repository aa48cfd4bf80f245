/// <summary>
/// Created on 2019-02-11
/// 
/// Control of help option panel
/// </summary>

using UnityEngine;

public class HelpOptController : BaseOptionContent {
        protected override OptionType GetOptionType() {
                return OptionType.Help;
        }

        protected override void ShowContent() {

        }

        protected override void HideContent() {
        
        }
}
