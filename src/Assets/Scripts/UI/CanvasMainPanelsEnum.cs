/// <summary>
/// The main panels shown by the CanvasUIManager
/// </summary>
public enum CanvasMainPanelsEnum
{
    None,
    LoadingPanel,
    HomePanel,
    MappingPanel,
    MinisticksPanel,
    TriggersPanel,
    VibrationsPanel,
    SettingsPanel
}
