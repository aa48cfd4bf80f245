/// <summary>
/// Created on 2019-02-08
/// 
/// Entry point for option models (features of the app present at the right part of canvas)
/// </summary>

using UnityEngine;

public class OptionContentUIManager : MonoBehaviour {
    public GameObject defaultText;

    public void Setup() {
        ShowDefaultContent(true);
    }

    public void ShowDefaultContent(bool show) {
        defaultText.SetActive(show);
    }
}
