/*
 * Produces an element's display text: a LocalizationKey textString is resolved through
 * LocalizationManager, passing the caps flag, while any other textString is returned directly,
 * upper-cased when useAllCaps is set.
 */
using UnityEngine;

public class LocalizedItemHandler : MonoBehaviour
{
    public TextTypeEnum textType;
    public string textString;

    public bool useAllCaps;

    public string LocalizedText
    {
        get
        {
            if (textType == TextTypeEnum.LocalizationKey)
            {
                return LocalizationManager.GetLocalizedValue(textString, useAllCaps);
            }
            else if (useAllCaps)
            {
                return textString.ToUpper();
            }

            return textString;
        }
    }
}
