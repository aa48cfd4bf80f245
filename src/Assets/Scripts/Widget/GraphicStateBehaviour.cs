/// <summary>
/// What a CustomGraphic changes when its state changes
/// </summary>
public enum GraphicStateBehaviour
{
    /// <summary>
    /// ChangeColor is 0, so newly allocated behaviour arrays contain it.
    /// </summary>
    ChangeColor,
    ChangeSprite,
    Scale
}
