/// <summary>
/// Actions of the save panel
/// </summary>
public interface ISaveActions
{
    void OnSaveNewAction();
    void OnSaveExistingAction();
}
