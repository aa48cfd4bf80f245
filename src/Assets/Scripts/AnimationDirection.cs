/// <summary>
/// Axis (or axes) along which a panel is animated or scrolled
/// </summary>
public enum AnimationDirection
{
    /// <summary>
    /// Both means the two axes together.
    /// </summary>
    Vertical,
    Horizontal,
    Both
}
