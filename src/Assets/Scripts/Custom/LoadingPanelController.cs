/*
 * Spins the assigned loader object while this panel is enabled and stops it when the panel is
 * disabled.
 */
using UnityEngine;

public class LoadingPanelController : MonoBehaviour
{

    public SpinningObject loaderObject;

    void OnEnable()
    {
        loaderObject.StartSpin();
    }

    void OnDisable()
    {
        loaderObject.StopSpin();
    }

}
