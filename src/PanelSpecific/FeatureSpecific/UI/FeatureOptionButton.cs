/*
 * Option button that, when unavailable, turns off its event handler and shows an overlay so it
 * stops taking input.
 */
using UnityEngine;
#pragma warning disable 0067

public class FeatureOptionButton : MonoBehaviour
{
    public GameObject unavailableOverlayGO;
    public CustomGraphicEvents eventsHandler;
    public GameObject selectedBorder;

    public void UpdateAvailableState(bool isAvailable)
    {
        eventsHandler.enabled = isAvailable;
        unavailableOverlayGO.SetActive(!isAvailable);
    }
}
