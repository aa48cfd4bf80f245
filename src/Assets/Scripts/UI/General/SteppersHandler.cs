/*
 * Groups several StepperControls under one label and acts as their delegate. It passes their range
 * requests and value changes up to its own delegate, tagged with this handler's ControlID. Each
 * child's ControlID is its array index.
 */
using UnityEngine;
using UnityEngine.UI;



public class SteppersHandler : MonoBehaviour, IStepperControl
{
    public Text textLabel;
    public Image controllerSelected;

    public StepperControl[] stepperControls;

    private ISteppersHandler eventDelegate;

    public int ControlID { get; private set; }

    public void Setup(int controlID, string label, int[] initValues, ISteppersHandler eventDelegate)
    {
        ControlID = controlID;
        this.eventDelegate = eventDelegate;

        textLabel.text = label;

        // Only as many steppers as both arrays allow are set up; extra entries on either side are
        // left untouched.
        for (int i = 0; i < stepperControls.Length && i < initValues.Length; i++)
        {
            stepperControls[i].Setup(i, initValues[i], this);
        }
    }

    public void RefreshControls(int[] values)
    {
        for (int i = 0; i < stepperControls.Length && i < values.Length; i++)
        {
            stepperControls[i].UpdateValue(values[i], false);
        }
    }

    public int StepperValue(int controlID)
    {
        for (int i = 0; i < stepperControls.Length; i++)
        {
            if (stepperControls[i].ControlID == controlID)
            {
                return stepperControls[i].Value;
            }
        }

        // A return of -1 means no stepper has that ID.
        return -1;
    }

    // IStepperControl

    public void StepperControlDidChangeValue(int controlID, int value)
    {
        // The changing stepper's ID is not forwarded, only this handler's ID and the new value.
        eventDelegate?.SteppersValueDidChange(ControlID, value);
    }

    public void GetStepperRange(int identifier, out Vector2 range)
    {
        if (eventDelegate != null)
        {
            eventDelegate.GetStepperRange(ControlID, identifier, out range);
        }
        else
        {
            range = Vector2.zero;
        }
    }
}
