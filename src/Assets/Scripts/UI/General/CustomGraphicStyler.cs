using UnityEngine;
using UnityEngine.UI;

/*
 A Custom Styler usually targets one of the graphical aspects whth a fixed predefined different states.
 Used in conjunctions with a GroupGraphicStyler may be useful to allow for more standardized styling.
 Example: ImageButton styles for handler toggled or not.
 */
public class CustomGraphicStyler : MonoBehaviour
{
    public Graphic targetGraphic;
    public GraphicStyle[] styles;

    public void ChangeStyle(int styleID)
    {
        if (targetGraphic == null || styles == null)
        {
            return;
        }

        for (int i = 0; i < styles.Length; i++)
        {
            if (styles[i].styleID == styleID)
            {
                targetGraphic.color = styles[i].color;
            }
        }
    }
}
