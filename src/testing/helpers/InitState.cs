/// <summary>
/// Initialization state of the driver library
/// </summary>
public enum InitState
{
    Uninitialized,
    Initialized,
    Failed
}
