/*
 * Picks which of two option handlers is shown, left or center, and refreshes only that one. Any
 * other position hides both and refreshes neither.
 */
using UnityEngine;

public class FeatureSpecificPanelUIManager : MonoBehaviour
{
    public FeatureOptionsHandler position0Handler;
    public FeatureOptionsHandler position1Handler;

    public void Setup(FeatureOption[] availableOptions)
    {
        RefreshState(false, Position.None, availableOptions, true); // shouldnt be active until specified
    }

    public void RefreshState(bool shouldEnable, Position position, FeatureOption[] availableOptions, bool hideUnavailableOptions)
    {
        position0Handler.gameObject.SetActive(position == Position.Left);
        position1Handler.gameObject.SetActive(position == Position.Center);

        // A hidden handler is not refreshed, so its buttons keep the state they last had.
        if (position == Position.Left)
        {
            position0Handler.RefreshState(shouldEnable, availableOptions, hideUnavailableOptions);
        }
        else if (position == Position.Center)
        {
            position1Handler.RefreshState(shouldEnable, availableOptions, hideUnavailableOptions);
        }
    }
}
