using UnityEngine;

/// <summary>
/// Helper class to switch on/off a component
/// </summary>
public class ComponentEnabler : MonoBehaviour
{
    public bool initiallyEnabled;
    public MonoBehaviour targetComponent;

    void Start()
    {
        targetComponent.enabled = initiallyEnabled;
    }

    public void SwitchState()
    {
        targetComponent.enabled = !targetComponent.enabled;
    }

    public void Disable()
    {
        targetComponent.enabled = false;
    }
}
