/// <summary>
/// Controls the transitions between the main panels
/// </summary>
public interface ITransitionController
{
    CanvasMainPanelsEnum ActivePanel();
    bool ActivePanelIsFeature();
    FeatureOption[] AvailableOptions();
    bool IsLoading();
    void RequestTransition(Utils.DelegateUtils.CallbackBlock<bool> responseCallback);
    bool ShouldHideUnavailableOptions();
    void TransitionTriggered(CanvasMainPanelsEnum toPanelType);
}
