using System;
using UnityEngine;

/// <summary>
/// Simplistic component to close a panel and launch an action after.
/// </summary>
public class ClosePanelButtonHandler : MonoBehaviour
{
    public GameObject panel;
    public Action closeAction;

    public void OnAction()
    {
        panel.SetActive(false);
        closeAction?.Invoke();
    }
}
