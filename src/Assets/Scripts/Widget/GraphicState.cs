/// <summary>
/// State of a CustomGraphic
/// </summary>
public enum GraphicState
{
    /// <summary>
    /// Normal is 0, so it is the value of any unset GraphicState field.
    /// </summary>
    Normal,
    Hovered,
    Selected,
    Disabled
}
