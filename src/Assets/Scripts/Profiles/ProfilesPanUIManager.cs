/*
 * Builds and tracks the profiles panel entries: a fixed array of slot entries, plus custom profile
 * entries created as children of the scroll content. At most one entry is selected at a time, held
 * in SelectedHandler, and the previous one is deselected before another is chosen. Entries are
 * looked up by their main label. actionsDelegate is handed to each entry at load time, so changing
 * it later does not reach entries already loaded.
 */
using UnityEngine;
using UnityEngine.UI;

public class ProfilesPanUIManager : MonoBehaviour
{

    public ScrollRect scroll;
    public RectTransform presetsContainerRTransf;
    public ProfileElementHandler[] slots;
    public IProfileElementHandler actionsDelegate;

    public Button importProfileButton;
    public Text importButtonLabel;

    public ProfileElementHandler SelectedHandler { get; private set; }

    public void SetupSlots(string[] profileNames, string[] presetNames)
    {

        for (int i = 0; i < slots.Length; i++)
        {

            // Slots past the end of either array get null, e.g. 3 slots with 2 profile names leave
            // slot 2 with an empty main label.
            string presetName = i < (profileNames?.Length ?? 0) ? profileNames[i] : null;
            string presetContainerName = i < (presetNames?.Length ?? 0) ? presetNames[i] : null;

            if (presetContainerName?.Length > 0)
            {
                // A preset name X is shown as (X); null or empty names are left as they are, which
                // hides the additional label.
                presetContainerName = string.Format("({0})", presetContainerName);
            }

            slots[i].Load(presetName, presetContainerName, actionsDelegate, true);

        }

    }

    void Start()
    {

        // If language is Turkish, we should remove resize to fit constraint

        if (Application.systemLanguage == SystemLanguage.Turkish)
        {

            // Set best fit to false and use a fixed font size
            importButtonLabel = importProfileButton.GetComponentInChildren<Text>();
            importButtonLabel.fontSize = 22;
            importButtonLabel.resizeTextForBestFit = false;

        }

    }

    public void ReloadCustomProfiles(string[] profileNames)
    {

        // Clearing the selection first keeps SelectedHandler from pointing at an entry destroyed
        // below.
        DeselectElement(false);

        // Existing entries are reused in the order returned here, and their count decides how many
        // are destroyed or created.
        ProfileElementHandler[] customHandlers = scroll.content.transform.GetComponentsInChildren<ProfileElementHandler>();

        // destroy excess handlers
        for (int i = profileNames?.Length ?? 0; i < customHandlers?.Length; i++)
        {
            // With 5 existing entries and 3 names, entries 3 and 4 are destroyed; with null names
            // every entry is destroyed. Unity applies Destroy at the end of the frame.
            GameObject.Destroy(customHandlers[i].gameObject);
        }

        //generate exces and reload
        RectTransform newRTransf = PrefabReferenceManager.instance.prefabProfileElementHandler.GetComponent<RectTransform>();
        // Width follows the presets container, and height is the prefab's own height.
        Vector2 elementSize = new Vector2(presetsContainerRTransf.rect.width, newRTransf.sizeDelta.y);

        // With 3 names and 1 existing entry, entry 0 is reused and two entries are created; null
        // names skip the loop.
        for (int i = 0; i < profileNames?.Length; i++)
        {

            //Create new if needed
            ProfileElementHandler handler = i < customHandlers?.Length
                ? customHandlers[i] : CreateProfileHandler(elementSize);

            // Custom entries have no additional label and are marked as not slots.
            handler.Load(profileNames[i], null, actionsDelegate, false);

        }
    }

    public void SelectElement(string name, bool isSlot, bool activateSecondaryState)
    {

        if (SelectedHandler?.name != name || SelectedHandler.IsSlot != isSlot)
        {

            DeselectElement(false);
            // An unknown label leaves SelectedHandler null, so the calls below do nothing.
            SelectedHandler = isSlot ? GetSlotHandler(name) : GetCustomHandler(name);

        }

        SelectedHandler?.UpdateSelectState(true);

        if (activateSecondaryState)
        {

            SelectedHandler?.UpdateSideButtonIcon(true);

        }

    }

    /// <summary>
    /// With deactivateSecondaryStateOnly true, only the side-button flag is cleared and the entry
    /// stays selected.
    /// </summary>
    public void DeselectElement(bool deactivateSecondaryStateOnly)
    {

        SelectedHandler?.UpdateSideButtonIcon(false);

        if (!deactivateSecondaryStateOnly)
        {

            SelectedHandler?.UpdateSelectState(false);
            SelectedHandler = null;

        }

    }

    public bool IsSelected(string name)
    {
        return SelectedHandler != null &&
            SelectedHandler.MainLabelString == name &&
            SelectedHandler.MainSelected;
    }

    public bool IsSecondaryActive(string name)
    {
        return SelectedHandler != null &&
            SelectedHandler.MainLabelString == name &&
            SelectedHandler.SecondaryActive;
    }

    #region PRIVATE AUXILIARY METHODS

    //Utils

    ProfileElementHandler CreateProfileHandler(Vector2 elementSize)
    {

        // Instantiates the prefab, parents it to the scroll content and sizes it to elementSize.
        ProfileElementHandler newHandler = GameObject.Instantiate(
            PrefabReferenceManager.instance.prefabProfileElementHandler);

        newHandler.transform.SetParent(
            scroll.content.transform);

        // SetParent keeps the world transform by default, so scale and rotation are reset to the
        // prefab's local values.
        newHandler.transform.localScale = PrefabReferenceManager.instance.prefabProfileElementHandler.transform.localScale;
        newHandler.transform.localRotation = PrefabReferenceManager.instance.prefabProfileElementHandler.transform.localRotation;

        newHandler.GetComponent<RectTransform>().sizeDelta = elementSize;

        return newHandler;

    }

    /// <summary>
    /// Returns the first slot whose main label equals name, or null.
    /// </summary>
    ProfileElementHandler GetSlotHandler(string name)
    {

        for (int i = 0; i < slots?.Length; i++)
        {
            if (slots[i].MainLabelString == name)
            {
                return slots[i];
            }
        }

        return null;

    }

    ProfileElementHandler GetCustomHandler(string name)
    {

        // The scroll content is searched again on each call, so newly created entries are found.
        ProfileElementHandler[] handlers =
            scroll.content.transform.GetComponentsInChildren<ProfileElementHandler>();

        for (int i = 0; i < handlers?.Length; i++)
        {
            if (handlers[i].MainLabelString == name)
            {
                return handlers[i];
            }
        }

        return null;

    }


    #endregion

}
