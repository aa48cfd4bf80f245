/// <summary>
/// Receives the events of the MappingManager
/// </summary>
public interface IMappingManager
{
    void OnMappingManagerInitFailed();
    void OnControlDidChange(GarbenixEGMapper.TM_NOTIFICATION_CONTROL_CHANGE notification);
    void OnGeographyDidChange();
}
