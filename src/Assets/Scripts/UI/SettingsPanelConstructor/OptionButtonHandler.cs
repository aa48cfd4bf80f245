/// <summary>
/// Created on 2019-02-13
/// 
/// Identifies button that triggers option content display
/// </summary>

using UnityEngine;

public class OptionButtontHandler : MonoBehaviour {
    public OptionType type;
}
