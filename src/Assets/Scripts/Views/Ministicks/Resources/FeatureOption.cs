/// <summary>
/// Options offered by the feature specific panel of a screen
/// </summary>
public enum FeatureOption
{
    Save,
    Duplicate,
    Reset,
    Rollback
}
