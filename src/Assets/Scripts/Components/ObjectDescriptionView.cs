using UnityEngine;

/// <summary>
/// Controller that handles showing/hiding a description box above an UI object.
/// </summary>
[RequireComponent(typeof(LocalizedItemHandler))]
public class ObjectDescriptionView : MonoBehaviour, ILocalizableItem
{
    private LocalizedItemHandler localizationHandler;
    private GameObject descriptionPanel;
    
    /// <summary>
    /// Prepare for destruction
    /// </summary> 
    private void OnDestroy()
    {
        UnlistenLanguageChangeEvent();
    }
    
    /// <summary>
    /// Show description panel above this object
    /// </summary>
    public void ShowDescription()
    {
        LoadIfNeeded();

        if(descriptionPanel != null)
        {
            descriptionPanel.SetActive(true);
        }
    }
    /// <summary>
    /// Hide the description panel
    /// </summary>
    public void HideDescription()
    {
        if (descriptionPanel != null)
        {
            descriptionPanel.SetActive(false);
        }
    }
    
    /// <summary>
    /// Load description objects
    /// </summary>
    private void LoadIfNeeded()
    {
        if(descriptionPanel == null)
        {
            descriptionPanel = Instantiate(PrefabReferenceManager.instance.prefabObjectDescription) as GameObject;
            descriptionPanel.transform.SetParent(this.transform);
            descriptionPanel.transform.localScale = Vector3.one;

            RefreshText();

            // Place the description panel above this object
            RectTransform thisRTransf = this.GetComponent<RectTransform>();
            RectTransform descRTransf = descriptionPanel.GetComponent<RectTransform>();
            float yPos = (thisRTransf.sizeDelta.y / 2f) + (descRTransf.sizeDelta.y / 2f) + 20f; // 20dp spacing on top
            descRTransf.localPosition = new Vector2(0f, yPos);

            ListenLanguageChangeEvent();
        }
    }

    /// <summary>
    /// Refresh the description panel texts for all available languages
    /// </summary>
    private void RefreshText()
    {
        descriptionPanel.GetComponent<DescriptionPanelHandler>().SetText(LocalizedString());
    }

    #region Implementing ILocalizableItem
    public LocalizedItemHandler LocalizationHandler()
    {
        if(localizationHandler == null)
        {
            localizationHandler = GetComponent<LocalizedItemHandler>();
        }
        return localizationHandler;
    }
    public string LocalizedString()
    {
        return LocalizationHandler().LocalizedText;
    }
    public void ListenLanguageChangeEvent()
    {
        LocalizationManager.onLanguageChangedEvent += RefreshText;
    }
    public void UnlistenLanguageChangeEvent()
    {
        LocalizationManager.onLanguageChangedEvent -= RefreshText;
    }
    #endregion
}
