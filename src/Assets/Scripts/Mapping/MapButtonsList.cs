/*
 * Shows a popup panel of child MappableButtons next to a caller element and passes the chosen
 * button type to a delegate. Setup stores the delegate and hides the panel. ShowOptions activates
 * only the requested button types, places the panel beside the caller (flipping left or up when it
 * would leave the canvas), applies clipping and pivot for that placement, then animates in.
 * HideOptions animates out, then resets the placement and deactivates the buttons.
 * CurrentClipPosition is the shared state that links positioning, clipping, pivot and vertical
 * offset.
 */
using UnityEngine;
using UnityEngine.UI;
using Utils;

[RequireComponent(typeof(GridLayoutGroup))]
public class MapButtonsList : MonoBehaviour
{

    public ClipAreaInsideHelper clipMaterialHelper;

    private PanelExpandAnimator panelAnimator;

    private RectTransform rectTransform;
    private Canvas canvasComponent;

    private GridLayoutGroup gridLayoutComponent;

    private MappableButton[] buttonOptions;

    private IMapButtonsList actionDelegate;

    /// <summary>
    /// Set by RefreshPosition and reset to Unspecified after hiding; RefreshPivot, GetYOffset and
    /// the clip helper all read it, so it must be set before they run.
    /// </summary>
    public SpecificPosition CurrentClipPosition { get; private set; }

    void Awake()
    {
        PopulateVariablesIfNeeded();
    }

    void Start()
    {
        panelAnimator.Setup(rectTransform, AnimationDirection.Vertical, 20.0f);
    }

    public void Setup(IMapButtonsList actionDelegate)
    {

        this.actionDelegate = actionDelegate;

        HideOptions(false);

    }

    public void Clear()
    {
        actionDelegate = null;
    }

    public void ShowOptions(ControllerButtonType[] buttonTypeOptions, RectTransform callerRTransf, DelegateUtils.CallbackBlock completion = null)
    {

        // The panel is shown only if there are cached child buttons and at least one requested
        // type; otherwise the grid object is deactivated and every button is turned off.
        bool show = buttonOptions != null && buttonOptions.Length != 0 && buttonTypeOptions != null && buttonTypeOptions.Length != 0;

        gridLayoutComponent.gameObject.SetActive(show);
        canvasComponent.overrideSorting = show;

        canvasComponent.sortingOrder = 2;

        if (show)
        {

            // A single requested type gets a constraint count of 1; any larger set gets 2.
            gridLayoutComponent.constraintCount = buttonTypeOptions.Length == 1 ? 1 : 2;

            RefreshAvailableOptions(buttonTypeOptions);
            RefreshPosition(callerRTransf);
            RefreshClipping();

        } else {
            RefreshAvailableOptions();
        }

        RefreshPivot();

        if (show)
        {
            panelAnimator?.StartAnimateIn(true, completion);
        }

    }

    public void HideOptions(bool animated, DelegateUtils.CallbackBlock completion = null)
    {

        // The reset runs inside the completion callback, so the buttons stay as they are until the
        // out animation finishes.
        panelAnimator?.StartAnimateOut(animated,
            delegate
            {

                CurrentClipPosition = SpecificPosition.Unspecified;

                RefreshAvailableOptions();
                RefreshPivot();

                completion?.Invoke();

            }
        );

    }

    public void OnButtonAction(MappableButton button)
    {
        actionDelegate?.DidSelectButton(button.buttonType);
    }

    void PopulateVariablesIfNeeded()
    {

        if (rectTransform == null)
        {
            rectTransform = gameObject.GetComponent<RectTransform>();
        }

        if (canvasComponent == null)
        {
            canvasComponent = gameObject.GetComponent<Canvas>();
        }

        if (gridLayoutComponent == null)
        {
            gridLayoutComponent = gameObject.GetComponent<GridLayoutGroup>();
        }

        if (panelAnimator == null)
        {
            panelAnimator = gameObject.GetComponent<PanelExpandAnimator>();
        }

        // The parameterless GetComponentsInChildren skips inactive objects, so the buttons are
        // cached here while still active; an empty result is retried on later calls.
        if (buttonOptions == null || buttonOptions.Length == 0)
        {
            buttonOptions = transform.GetComponentsInChildren<MappableButton>();
        }

    }

    //UI Positioning methods

    void RefreshAvailableOptions(ControllerButtonType[] buttonTypeOptions = null)
    {

        // If buttonOptions is null, the lifted comparison is false and the loop does nothing; a
        // null buttonTypeOptions leaves show false, so every button is deactivated.
        for (var i = 0; i < buttonOptions?.Length; i++)
        {

            MappableButton button = buttonOptions[i];

            bool show = false;

            for (var j = 0; j < buttonTypeOptions?.Length; j++)
            {
                if (buttonTypeOptions[j] == button.buttonType)
                {
                    show = true;
                    break;
                }
            }

            button.gameObject.SetActive(show);

        }

    }

    void RefreshPosition(RectTransform callerRTransf)
    {

        RectTransform canvasRTransf = canvasComponent.rootCanvas.GetComponent<RectTransform>();
        RectTransform parentRTransf = transform.parent.GetComponent<RectTransform>();

        float canvasWidth = canvasRTransf.rect.width;
        float canvasHeight = canvasRTransf.rect.height;
        Vector2 posInParent;

        Vector2 screenPoint = RectTransformUtility.WorldToScreenPoint(null, callerRTransf.position);

        RectTransformUtility.ScreenPointToLocalPointInRectangle(parentRTransf, screenPoint, null, out posInParent);

        CurrentClipPosition = SpecificPosition.TopLeft;

        // The default placement is TopLeft. Example: caller at x 0 and 40 wide, panel 100 wide
        // gives 0+50-60+2 = -8. If the right edge (-8+50 = 42) passes half the canvas width minus
        // 10, x becomes 0+(40-100)/2 = -30 and the placement is TopRight.
        float x = posInParent.x + rectTransform.sizeDelta.x / 2.0f + (callerRTransf.sizeDelta.x - rectTransform.sizeDelta.x) + 1 + 1;
        if (x + rectTransform.sizeDelta.x / 2.0f > (canvasWidth / 2.0f) - 10)
        {
            x = posInParent.x + (callerRTransf.sizeDelta.x - rectTransform.sizeDelta.x) / 2.0f;
            CurrentClipPosition = SpecificPosition.TopRight;
        }

        // Example: caller at y 0 and 30 high, panel 80 high gives 0-15-40+4 = -51. If the bottom
        // edge (-91) falls below -canvasHeight/2+10, the panel moves above the caller to 0+15+40-4
        // = 51, and the placement becomes Bottom.
        float y = posInParent.y - callerRTransf.sizeDelta.y / 2.0f - rectTransform.sizeDelta.y / 2.0f + 4;
        if (y - rectTransform.sizeDelta.y / 2.0f < (-canvasHeight / 2.0f) + 10)
        {

            y = posInParent.y + callerRTransf.sizeDelta.y / 2.0f + rectTransform.sizeDelta.y / 2.0f - 4;

            if (CurrentClipPosition == SpecificPosition.TopLeft)
            {
                CurrentClipPosition = SpecificPosition.BottomLeft;
            }
            else
            {
                CurrentClipPosition = SpecificPosition.BottomRight;
            }

        }

        // RefreshPivot later moves the pivot to the top or bottom edge, so y is shifted by half
        // the height to keep the same rectangle; for example, -51+40 = -11 is the top edge.
        y += GetYOffset();

        rectTransform.anchoredPosition = new Vector2(x, y);

    }

    void RefreshClipping()
    {
        // This is only reached when buttonOptions is non-empty. Example: a button 50 wide in a
        // panel 100 wide gives (50-1)/100 = 0.49.
        float horizontalBorderSize = (buttonOptions[0].GetComponent<RectTransform>().sizeDelta.x - 1) / rectTransform.sizeDelta.x;
        clipMaterialHelper?.ClipHorizontalBorder(horizontalBorderSize, CurrentClipPosition);
    }

    void RefreshPivot()
    {
        switch (CurrentClipPosition)
        {

            case SpecificPosition.TopRight:
            case SpecificPosition.TopLeft:
                rectTransform.pivot = new Vector2(0.5f, 1.0f);
                break;

            case SpecificPosition.BottomRight:
            case SpecificPosition.BottomLeft:
                rectTransform.pivot = new Vector2(0.5f, 0.0f);
                break;

            default:
                rectTransform.pivot = new Vector2(0.5f, 0.5f);
                break;

        }

    }

    float GetYOffset()
    {

        switch (CurrentClipPosition)
        {

            case SpecificPosition.TopRight:
            case SpecificPosition.TopLeft:
                return rectTransform.sizeDelta.y / 2.0f;

            case SpecificPosition.BottomRight:
            case SpecificPosition.BottomLeft:
                return -rectTransform.sizeDelta.y / 2.0f;

            default:
                return 0;

        }
    }

}
