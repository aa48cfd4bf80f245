/// <summary>
/// Actions of the options list buttons
/// </summary>
public interface IOptionsListActions {
    void OnButtonAction(OptionType buttonType);
}
