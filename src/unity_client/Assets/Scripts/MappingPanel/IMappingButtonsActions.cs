using UnityEngine;

/// <summary>
/// Receives the selection changes of the mapping buttons panel
/// </summary>
public interface IMappingButtonsActions
{
    /// <summary>
    /// senderRTransf is the RectTransform of the sender, passed alongside the two button types and
    /// the new selection state.
    /// </summary>
    void OnDidChangeButtonState(
        ControllerButtonType physicalButtonType,
        ControllerButtonType currentLogicalButtonType,
        bool selectionState,
        RectTransform senderRTransf);

    void OnDidChangeOptionalState(ControllerButtonType optionalType, bool selectionState);
}
