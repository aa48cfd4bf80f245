/*
 * Drives a two-handle range slider. The handles, RangeSliderHandleHandler instances, hold
 * positions as percentages of the track, and this component converts between those percentages and
 * values from minimumValue to maximumValue. Setup pushes the start positions and the minimum gap
 * into both handles, then lays out the highlighted selection and the labels. Handles call
 * DidChangeValue through IRangeSliderHandle when they move, which redraws the UI and raises
 * onValueChangedEvent.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;



public class RangeSliderHandler : MonoBehaviour, IRangeSliderHandle
{
    public RangeSliderHandleHandler leftHandleHandler;
    public RangeSliderHandleHandler rightHandleHandler;
    public RectTransform rTransf;
    public RectTransform selectionRTransf;

    [Space]

    public float minimumSelection = 10;

    public float minimumValue = 0;
    public float maximumValue = 100;

    private float initialStart;
    private float initialEnd = 100;

    [Space]

    public RectTransform leftLimitRTransf;
    public RectTransform rightLimitRTransf;
    public Text leftLimitText;
    public Text rightLimitText;

    [Space]

    public RectTransform leftHandleRTransf;
    public RectTransform rightHandleRTransf;
    public Text leftHandleText;
    public Text rightHandleText;
    
    [Space]

    public UnityEvent onValueChangedEvent;

    [Space]

    private float leftLimitXPos;
    private float rightLimitXPos;

    /// <summary>
    /// Converts the minimum gap from value units into percent of the range: 10 over a range of 0 to
    /// 200 gives 5.
    /// </summary>
    private float MinSelectionPercent { get { return minimumSelection / (maximumValue - minimumValue) * 100; } }

    // Use this for initialization
    void Start()
    {
        Setup();
    }

    /// <summary>
    /// Overwrites the inspector values and reruns Setup, so it also applies after Start has already
    /// run.
    /// </summary>
    public void Initialize(float rangeStartVal, float rangeEndVal, float initialStart, float initialEnd, float minimumSelection)
    {
        minimumValue = rangeStartVal;
        this.maximumValue = rangeEndVal;
        this.initialStart = initialStart;
        this.initialEnd = initialEnd;
        this.minimumSelection = minimumSelection;

        Setup();
    }

    public Vector2 GetSelectedRange()
    {
        float start = leftHandleHandler.GetPosition();
        float end = rightHandleHandler.GetPosition();

        // Maps handle percentages back into value units: with range 0 to 200, a handle at 25 gives
        // 200 * 0.25 + 0 = 50.
        float normalizedStartValue = ((maximumValue - minimumValue) * (start / 100f)) + minimumValue;
        float normalizedEndValue = ((maximumValue - minimumValue) * (end / 100f)) + minimumValue;

        return new Vector2(normalizedStartValue, normalizedEndValue);
    }

    private void Setup()
    {
        // Converts the initial values into percentages: over 0 to 200, initialStart 50 gives 25. A
        // value equal to minimumValue goes straight to 0.
        float initStart = initialStart == minimumValue ? 0 : (initialStart - minimumValue) / (maximumValue - minimumValue) * 100;
        float initEnd = initialEnd == minimumValue ? 0 : (initialEnd - minimumValue) / (maximumValue - minimumValue) * 100;
        
        leftHandleHandler.Initialize(this, MinSelectionPercent, initStart);
        rightHandleHandler.Initialize(this, MinSelectionPercent, initEnd);

        SetupDefaultTextValues();
        RefreshUI();
    }

    private void SetupDefaultTextValues()
    {
        // Limit markers anchored at the left or right edge get x positions of minus or plus half
        // the slider width, measured from its center, for the overlap checks in
        // RefreshTextsVisibility.
        float offsetValue = (rTransf.rect.width / 2);
        leftLimitXPos = leftLimitRTransf.anchoredPosition.x;
        rightLimitXPos = rightLimitRTransf.anchoredPosition.x;

        if (leftLimitRTransf.anchorMin.x < 0.1f && leftLimitRTransf.anchorMax.x < 0.1f)
        {
            leftLimitXPos = -offsetValue;
        }

        if (rightLimitRTransf.anchorMin.x > 0.9f && rightLimitRTransf.anchorMax.x > 0.9f)
        {
            rightLimitXPos = offsetValue;
        }
    }

    private void RefreshUI()
    {
        float translatedStartValue = leftHandleHandler.GetPosition();
        float translatedEndValue = rightHandleHandler.GetPosition();

        // Converts percentages into track pixels: 25 and 75 on a 400-wide track give 100 and 300,
        // so the selection is 200 wide.
        float startValue = (rTransf.rect.width) * translatedStartValue / 100;
        float endValue = (rTransf.rect.width) * translatedEndValue / 100;

        // Resize and Move the selected range (between the handlers)
        selectionRTransf.sizeDelta = new Vector2(endValue - startValue, selectionRTransf.sizeDelta.y);
        selectionRTransf.position = new Vector3(leftHandleHandler.transform.position.x, selectionRTransf.position.y, selectionRTransf.position.z);

        // The labels show rounded handle percentages, not the values that GetSelectedRange
        // returns.
        leftHandleText.text = string.Format("{0}%", Mathf.RoundToInt(translatedStartValue));
        rightHandleText.text = string.Format("{0}%", Mathf.RoundToInt(translatedEndValue));

        RefreshTextsVisibility();
    }

    private void RefreshTextsVisibility()
    {
        float leftLimitExtratWidth = leftLimitText.rectTransform.rect.width / 2;
        float rightLimitExtratWidth = rightLimitText.rectTransform.rect.width / 2;

        float leftHandleExtraWidth = leftHandleText.rectTransform.rect.width / 2;
        float rightHandleExtraWidth = rightHandleText.rectTransform.rect.width / 2;

        // A limit label is hidden once the facing edge of a handle's label reaches the limit
        // label's inner edge, so the two labels never overlap.
        bool shouldHideLeftLimitText = (leftHandleRTransf.anchoredPosition.x - leftHandleExtraWidth) <= (leftLimitXPos + leftLimitExtratWidth);
        bool shouldHideRightLimitText = (rightHandleRTransf.anchoredPosition.x + rightHandleExtraWidth) >= (rightLimitXPos - rightLimitExtratWidth);

        leftLimitText.gameObject.SetActive(!shouldHideLeftLimitText);
        rightLimitText.gameObject.SetActive(!shouldHideRightLimitText);
    }

    // IRangeSliderHandle
    public void DidChangeValue()
    {
        RefreshUI();
        // The layout is refreshed before listeners run, so they see the current positions.
        onValueChangedEvent.Invoke();
    }
}
