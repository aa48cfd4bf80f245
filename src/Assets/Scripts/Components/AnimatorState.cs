/// <summary>
/// State of a PanelExpandAnimator
/// </summary>
public enum AnimatorState
{
    InactiveState,
    ActiveState,
    IsAnimatingIn,
    IsAnimatingOut,

    Active = ActiveState    // name read by the panels' UI managers
}
