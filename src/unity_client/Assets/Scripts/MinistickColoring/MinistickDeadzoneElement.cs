/*
 * Scales and toggles three discs to picture a ministick's center and outer deadzones, both given
 * as percentages.
 */
using UnityEngine;

//==============================================================================
public class MinistickDeadzoneElement : MonoBehaviour
{
    public GameObject centerDeadzoneDisc;
    public GameObject outerDeadzoneDisc;
    public GameObject outerDeadzoneFillDisc;

    //--------------------------------------------------------------------------
    public void UpdateDeadzones(int centerDeadzone, int outerDeadzone)
    {
        var centerDeadzoneScale = centerDeadzone / 100f;
        // An outerDeadzone of 20 gives a fill scale of 0.8, and 0 gives 1, a full-size fill.
        var outerDeadzoneFillScale = 1f - outerDeadzone / 100f;

        centerDeadzoneDisc.transform.localScale = new Vector3(centerDeadzoneScale, centerDeadzoneScale, 1f);
        outerDeadzoneFillDisc.transform.localScale = new Vector3(outerDeadzoneFillScale, outerDeadzoneFillScale, 1);

        centerDeadzoneDisc.SetActive(centerDeadzoneScale > 0);
        // A fill scale of 1 means no outer deadzone, so both outer discs hide, with the fill disc
        // copying the outer disc's state.
        outerDeadzoneDisc.SetActive(outerDeadzoneFillScale < 1f);
        outerDeadzoneFillDisc.SetActive(outerDeadzoneDisc.activeSelf);
    }
}
