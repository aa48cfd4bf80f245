/*
 * Edits a ministick response curve through five integer steppers: centre and outer deadzone
 * percentages, and small, medium and large move percentages. Setup or UpdateResponseCurve derives
 * the stepper values from the curve via MinistickUtils. When a stepper changes, the move steppers
 * are rebalanced so that only the neighbouring share absorbs the change. The curve's bounds and
 * points are then rewritten from the displayed stepper values, the deadzone graphic is redrawn and
 * the delegate is notified. GetStepperRange tells each stepper its allowed bounds.
 */
using UnityEngine;

public class GraphControlsHandler : MonoBehaviour, ISteppersHandler
{
    /// <summary>
    /// Identifiers given to each stepper at Setup and handed back in SteppersValueDidChange and
    /// GetStepperRange to tell which control is meant.
    /// </summary>
    const int kSmallMovesID = 0;
    const int kMediumMovesID = 1;
    const int kLargeMovesID = 2;
    const int kCenterDeadzoneID = 3;
    const int kOuterDeadzoneID = 4;

    // subcomponents
    public SteppersHandler smallMovesStepperHandler;
    public SteppersHandler mediumMovesStepperHandler;
    public SteppersHandler largeMovesStepperHandler;
    public SteppersHandler centerStepperHandler;
    public SteppersHandler outerStepperHandler;
    public MinistickDeadzoneElement deadzoneElement;

    // callbacks
    public IGraphControls actionsDelegate;

    /// <summary>
    /// Passed by ref to the MinistickUtils calls below, which read it and write its lower, upper,
    /// pointA and pointB fields.
    /// </summary>
    MiniStickAxisCurve responseCurve;

    public MiniStickAxisCurve ResponseCurve
    {
        get
        {
            return responseCurve;
        }
    }

    // PUBLIC METHODS

    public void Setup(IGraphControls actionsDelegate, MiniStickAxisCurve responseCurve)
    {
        this.actionsDelegate = actionsDelegate;
        this.responseCurve = responseCurve;
        SetupControls();
    }

    public void UpdateResponseCurve(MiniStickAxisCurve responseCurve)
    {
        this.responseCurve = responseCurve;
        // RefreshControls only updates the shown values; IDs and labels from Setup stay as they
        // are.
        RefreshInputs();
    }

    // PRIVATE METHODS

    void SetupControls()
    {
        SetupDeadzoneInputs();
        SetupMoveInputs();
    }

    void SetupDeadzoneInputs()
    {
        int centerDeadzonePercentage;
        int outerDeadzonePercentage;
        // Percentages are always recomputed from the current curve rather than cached.
        MinistickUtils.ComputeDeadzonePercentages(ref responseCurve, out centerDeadzonePercentage, out outerDeadzonePercentage);

        // Deadzone labels are localised, while the move steppers use fixed single letters.
        string centerKey = LocalizationManager.GetLocalizedValue("Center", false);
        string outerKey = LocalizationManager.GetLocalizedValue("Outer", false);

        // Each stepper holds a single value, wrapped in a one-element array and read back later
        // with index 0.
        centerStepperHandler.Setup(kCenterDeadzoneID, centerKey, new int[] { centerDeadzonePercentage }, this);
        outerStepperHandler.Setup(kOuterDeadzoneID, outerKey, new int[] { outerDeadzonePercentage }, this);

        deadzoneElement.UpdateDeadzones(centerDeadzonePercentage, outerDeadzonePercentage);
    }

    void SetupMoveInputs()
    {
        int smallMovesPercentage;
        int mediumMovesPercentage;
        int largeMovesPercentage;

        MinistickUtils.ComputeMovesPercentages(ref responseCurve, out smallMovesPercentage, out mediumMovesPercentage, out largeMovesPercentage);
        smallMovesStepperHandler.Setup(kSmallMovesID, "S", new int[] { smallMovesPercentage }, this);
        mediumMovesStepperHandler.Setup(kMediumMovesID, "M", new int[] { mediumMovesPercentage }, this);
        largeMovesStepperHandler.Setup(kLargeMovesID, "L", new int[] { largeMovesPercentage }, this);
    }

    void RefreshInputs()
    {
        RefreshDeadzoneInputs();
        RefreshMoveInputs();
    }

    void RefreshDeadzoneInputs()
    {
        int centerDeadzonePercentage;
        int outerDeadzonePercentage;
        MinistickUtils.ComputeDeadzonePercentages(ref responseCurve, out centerDeadzonePercentage, out outerDeadzonePercentage);
        centerStepperHandler.RefreshControls(new int[] { centerDeadzonePercentage });
        outerStepperHandler.RefreshControls(new int[] { outerDeadzonePercentage });

        deadzoneElement.UpdateDeadzones(centerDeadzonePercentage, outerDeadzonePercentage);
    }

    void RefreshMoveInputs()
    {
        int smallMovesPercentage;
        int mediumMovesPercentage;
        int largeMovesPercentage;

        MinistickUtils.ComputeMovesPercentages(ref responseCurve, out smallMovesPercentage, out mediumMovesPercentage, out largeMovesPercentage);
        smallMovesStepperHandler.RefreshControls(new int[] { smallMovesPercentage });
        mediumMovesStepperHandler.RefreshControls(new int[] { mediumMovesPercentage });
        largeMovesStepperHandler.RefreshControls(new int[] { largeMovesPercentage });
    }

    void UpdateCurveValues()
    {
        // Deadzones are written first, so the point computation receives the curve with its new
        // lower and upper already set.
        UpdateCurveDeadzoneValues();
        UpdateCurvePointsValues();
    }

    void UpdateCurveDeadzoneValues()
    {
        int centerDeadzonePercentage = centerStepperHandler.StepperValue(0);
        int outerDeadzonePercentage = outerStepperHandler.StepperValue(0);

        MinistickUtils.ComputeCurveDeadzoneValues(ref responseCurve, ref centerDeadzonePercentage, ref outerDeadzonePercentage, out responseCurve.lower, out responseCurve.upper);
    }

    void UpdateCurvePointsValues()
    {
        int smallMovesPercentage = smallMovesStepperHandler.StepperValue(0);
        int largeMovesPercentage = largeMovesStepperHandler.StepperValue(0);

        // Only the small and large values are passed; the medium stepper's value is not read here.
        MinistickUtils.ComputeCurvePointValues(ref responseCurve, ref smallMovesPercentage, ref largeMovesPercentage, out responseCurve.pointA, out responseCurve.pointB);
    }

    void AdjustMoves(int id, int value)
    {
        int smallMovesPercentage;
        int mediumMovesPercentage;
        int largeMovesPercentage;

        // Starts from percentages of the curve before the change and moves the difference into one
        // neighbour. For example, with 20/50/30 and small set to 25, the difference is -5 and
        // medium becomes 45.
        MinistickUtils.ComputeMovesPercentages(ref responseCurve, out smallMovesPercentage, out mediumMovesPercentage, out largeMovesPercentage);

        int difference;
        if (id == kSmallMovesID)
        {
            difference = smallMovesPercentage - value;
            smallMovesPercentage = value;
            mediumMovesPercentage += difference;
        }
        else if(id == kMediumMovesID)
        {
            // For example, with 20/50/30 and medium set to 60, large becomes 20. If medium plus
            // small then exceeds 100, small is cut to 100 - medium.
            difference = mediumMovesPercentage - value;
            mediumMovesPercentage = value;
            largeMovesPercentage += difference;

            //if medium and small are too big, the small moves are reduced to 100 - mediumMovesPercentage
            if((mediumMovesPercentage + smallMovesPercentage) > 100)
            {
                smallMovesPercentage = 100 - mediumMovesPercentage;
            }
        }
        else if (id == kLargeMovesID)
        {
            difference = largeMovesPercentage - value;
            largeMovesPercentage = value;
            mediumMovesPercentage += difference;
        }


        // All three steppers are rewritten so the rebalanced values are visible before
        // UpdateCurveValues reads them back.
        smallMovesStepperHandler.RefreshControls(new int[] { smallMovesPercentage });
        mediumMovesStepperHandler.RefreshControls(new int[] { mediumMovesPercentage });
        largeMovesStepperHandler.RefreshControls(new int[] { largeMovesPercentage });
    }

    // ISteppersHandler interface

    public void SteppersValueDidChange(int id, int value)
    {
        // Deadzone changes skip rebalancing; the move steppers keep their values.
        if(id != kCenterDeadzoneID && id != kOuterDeadzoneID)
        {
            AdjustMoves(id, value);
        }

        // The curve is rebuilt from the displayed stepper values, which is why AdjustMoves must
        // run before this call.
        UpdateCurveValues();

        deadzoneElement.UpdateDeadzones(centerStepperHandler.StepperValue(0), outerStepperHandler.StepperValue(0));

        if (actionsDelegate != null)
        {
            actionsDelegate.GraphControlsDidChangeValues(this);
        }
    }

    // NOTE THESE RANGE VALUES DOES NOT TAKE INTO ACCOUNT ZERO ! THE USE OF CEILING OR FLOOR THE PERCENTAGES ARE SUPPOSED TO BE VALID TO MAKE UP FOR THIS IN THE `AdjustMoves` FUNCTIONS
    public void GetStepperRange(int controlID, int index, out Vector2 range)
    {
        // Only the group the control belongs to is computed, and the others stay 0.
        int centerDeadzonePercentage = 0;
        int outerDeadzonePercentage = 0;
        if (controlID == kCenterDeadzoneID || controlID == kOuterDeadzoneID)
        {
            MinistickUtils.ComputeDeadzonePercentages(ref responseCurve, out centerDeadzonePercentage, out outerDeadzonePercentage);
        }

        int smallMovesPercentage = 0;
        int mediumMovesPercentage = 0;
        int largeMovesPercentage = 0;
        if (controlID == kSmallMovesID || controlID == kMediumMovesID || controlID == kLargeMovesID)
        {
            MinistickUtils.ComputeMovesPercentages(ref responseCurve, out smallMovesPercentage, out mediumMovesPercentage, out largeMovesPercentage);
        }

        switch (controlID)
        {
            case kCenterDeadzoneID:
                {
                    // Keeps centre plus outer at 99 or less. For example, an outer value of 10
                    // allows a centre of 0..89, and the outer bound works the same way.
                    range = new Vector2(0, 100 - outerDeadzonePercentage - 1);
                    break;
                }
            case kOuterDeadzoneID:
                {
                    range = new Vector2(0, 100 - centerDeadzonePercentage - 1);
                    break;
                }
            case kSmallMovesID:
                {
                    // The upper bound is the current small plus medium, so small can take medium's
                    // whole share. Large is bounded the same way with medium.
                    range = new Vector2(0, smallMovesPercentage + mediumMovesPercentage);
                    break;
                }
            case kMediumMovesID:
                {
                    range = new Vector2(0, 99);
                    break;
                }
            case kLargeMovesID:
                {
                    range = new Vector2(0, mediumMovesPercentage + largeMovesPercentage);
                    break;
                }
            default:
                // An unknown ID gets a zero range.
                range = Vector2.zero;
                break;
        }
    }
}
