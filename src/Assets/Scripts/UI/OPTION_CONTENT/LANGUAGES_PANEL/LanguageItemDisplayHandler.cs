/// <summary>
/// Created on 2019-02-11
/// 
/// Control of language item component
/// </summary>

using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Holds the key of one language and shows its display name. The panel controller reads the key
/// back when this item is chosen.
/// </summary>
public class LanguageItemDisplayHandler : MonoBehaviour {
    public Text textComp;

    string key;
    string displayName;

    #region Public

    public void Setup(string displayName, string key) {
        this.key = key;
        this.displayName = displayName;

        RefreshUI();
    }

    #endregion

    #region Getters

    public string Key {
        get { return key; }
    }

    #endregion

    #region Utils

    void RefreshUI() {
        // This runs on every Setup, and textComp has to be assigned in the inspector.
        this.textComp.text = this.displayName;
    }

    #endregion
}
