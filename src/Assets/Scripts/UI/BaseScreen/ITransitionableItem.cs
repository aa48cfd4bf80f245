/// <summary>
/// A screen asked whether it may be left (the callback receives true to continue the transition)
/// </summary>
public interface ITransitionableItem {
}
