using UnityEngine;

/// <summary>
/// Receives the value changes of a SteppersHandler and gives the steppers' ranges
/// </summary>
public interface ISteppersHandler
{
    void GetStepperRange(int controlID, int index, out Vector2 range);
    void SteppersValueDidChange(int id, int value);
}
