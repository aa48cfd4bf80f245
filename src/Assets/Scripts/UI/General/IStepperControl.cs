using UnityEngine;

/// <summary>
/// Receives the value changes of a StepperControl and gives its range
/// </summary>
public interface IStepperControl
{
    void GetStepperRange(int identifier, out Vector2 range);
    void StepperControlDidChangeValue(int controlID, int value);
}
