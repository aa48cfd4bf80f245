/// <summary>
/// Actions of the vibrations panel
/// </summary>
public interface IVibrationsPanActions
{
    void DidChangeLeftVibrationIntensity(float intensity);
    void DidChangeRightVibrationIntensity(float intensity);
}
