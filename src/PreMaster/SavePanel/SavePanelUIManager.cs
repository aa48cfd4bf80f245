/*
 * Controls the save options view. Setup attaches a PanelExpandAnimator to the options object and
 * starts it hidden. Show and hide calls then drive that animator and set the background and border
 * to match its state.
 */
using UnityEngine;

public class SavePanelUIManager : MonoBehaviour
{
    public GameObject saveOptionsGO;
    public CanvasGroup panelBGGroup;
    public GameObject panelBorderGO;
    public GameObject panelBGGO;

    PanelExpandAnimator panelAnimator;

    public void Setup()
    {
        SetupPanelAnimator();
        HideSaveOptions(false);
    }

    void SetupPanelAnimator()
    {
        panelAnimator = saveOptionsGO.AddComponent<PanelExpandAnimator>();

        RectTransform rectTransform = saveOptionsGO.GetComponent<RectTransform>();
        panelAnimator.Setup(rectTransform, AnimationDirection.Vertical, 20f);
    }

    /// <summary>
    /// A view animating in already counts as active, but one animating out counts as inactive.
    /// </summary>
    public bool IsViewActive
    { get { return (panelAnimator.State == AnimatorState.Active || panelAnimator.State == AnimatorState.IsAnimatingIn); } }

    public void ShowSaveOptions(bool animated = true)
    {
        if (panelAnimator != null)
            panelAnimator.StartAnimateIn(animated);

        UpdatePanelUI();
    }

    public void HideSaveOptions(bool animated = true)
    {
        if (panelAnimator != null)
            panelAnimator.StartAnimateOut(animated);
        
        UpdatePanelUI();
    }

    void UpdatePanelUI()
    {
        // The state is read after the animator call, so the background and border follow the state
        // that call left behind.
        bool isActive = IsViewActive;

        panelBGGroup.alpha = isActive ? 1f : 0f;
        panelBorderGO.SetActive(isActive);
        panelBGGO.SetActive(isActive);
    }
}
