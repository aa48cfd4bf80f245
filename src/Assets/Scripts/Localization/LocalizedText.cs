/*
 * Keeps a Text component in sync with the string resolved by the sibling LocalizedItemHandler,
 * rewriting it on enable and whenever LocalizationManager raises its language-change event.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(LocalizedItemHandler))]
public class LocalizedText : MonoBehaviour, ILocalizableItem
{
    public bool isButton = false;

    LocalizedItemHandler localizationHandler;

    /// <summary>
    /// Subscribe before refreshing so the text is current now and also follows later language
    /// changes; OnDisable removes the handler so disabled objects are not updated.
    /// </summary>
    private void OnEnable()
    {
        ListenLanguageChangeEvent();
        RefreshText();
    }

    private void OnDisable()
    {
        UnlistenLanguageChangeEvent();
    }

    private void RefreshText()
    {
        Text textComponent = null;

        if (isButton)
        {
            // A button's label sits on a child object, so children are searched instead of this
            // object.
            textComponent = transform.GetComponentInChildren<Text>();
        }
        else
        {
            textComponent = GetComponent<Text>();
        }

        if(textComponent != null)
        {
            textComponent.text = LocalizedString();
        }
    }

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
}
