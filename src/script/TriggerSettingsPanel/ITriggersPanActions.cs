using UnityEngine;

/// <summary>
/// Actions of the triggers panel
/// </summary>
public interface ITriggersPanActions
{
    void DidChangeLeftTriggerActiveZone(Vector2 activeZone);
    void DidChangeRightTriggerActiveZone(Vector2 activeZone);
}
