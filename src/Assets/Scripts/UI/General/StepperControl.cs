/*
 * An integer input field with increase and decrease buttons whose value is always clamped to a
 * range supplied by its delegate. Button presses and valid edits report the new value through the
 * delegate. Setup and external refreshes pass false so the value updates silently.
 */
using UnityEngine;
using UnityEngine.UI;


public class StepperControl : MonoBehaviour
{
    public InputField inputField;
    public Text postfixText;

    private IStepperControl eventDelegate;
    private string postfixString;

    public int Value { get; private set; }
    public int ControlID { get; private set; }

    public void Setup(int controlID, int value, IStepperControl eventDelegate, bool percentage = true)
    {
        ControlID = controlID;
        this.eventDelegate = eventDelegate;

        postfixString = percentage ? "%" : null;

        UpdateFixTexts();
        UpdateValue(value, false);
    }

    public void UpdateValue(int newValue, bool reportValueChange = true)
    {
        // With a range of (0, 100), typing 150 stores 100. With no delegate the range is zero, so
        // Value becomes 0.
        Value = (int)Mathf.Clamp(newValue, Range.x, Range.y);
        inputField.text = Value.ToString();

        if (reportValueChange)
        {
            eventDelegate?.StepperControlDidChangeValue(ControlID, Value);
        }
    }

    private Vector2 Range { 
        get {
            if (eventDelegate != null)
            {
                eventDelegate.GetStepperRange(ControlID, out Vector2 range);
                return range;
            }

            return Vector2.zero;
        } 
    }

    private void UpdateFixTexts()
    {
        // The postfix label is shown only when a postfix is set, which here happens only in
        // percentage mode.
        postfixText.gameObject.SetActive(!string.IsNullOrEmpty(postfixString));

        if (postfixText.gameObject.activeSelf)
        {
            postfixText.text = postfixString;
        }
    }

    // ---

    public void OnIncreaseButtonAction()
    {
        UpdateValue(Value + 1, true);
    }

    public void OnDecreaseButtonAction()
    {
        UpdateValue(Value - 1, true);
    }

    public void OnEndEditing()
    {
        if (int.TryParse(inputField.text, out int result))
        {
            UpdateValue(result, true);
        }
        else
        {
            // Unparsable text is replaced by the previous value without notifying the delegate.
            UpdateValue(Value, false);
        }
    }
}
