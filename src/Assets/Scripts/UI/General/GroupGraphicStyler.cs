using UnityEngine;
using UnityEngine.UI;

/*
 A class that allows to parametrize multiple graphical objects using custom graphic stylers and allow for easy handling of multiple states
 */
public class GroupGraphicStyler : MonoBehaviour
{
    public int startStyleID = -2;
    private int currentStyleID = -1;    // Not set as -1

    public CustomGraphicStyler[] graphicStyler;

    // Start is called before the first frame update
    void Start()
    {
        if (startStyleID != -1 && currentStyleID == -1)
        {
            ChangeToStyle(startStyleID);
        }
    }

    public void ChangeToStyle(int styleID)
    {
        if (graphicStyler == null)
        {
            return;
        }

        currentStyleID = styleID;

        for (int i = 0; i < graphicStyler.Length; i++)
        {
            graphicStyler[i].ChangeStyle(styleID);
        }
    }
}
