/// <summary>
/// Receives the value changes of a GraphControlsHandler
/// </summary>
public interface IGraphControls
{
    /// <summary>
    /// Called after the handler's values change; read the new values from the handler passed in.
    /// </summary>
    void GraphControlsDidChangeValues(GraphControlsHandler handler);
}
