using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A widget that represents a measure of relative intensity as a variable number of images.
/// Each subimage is hidden or shown to represent the intensity, ie 25% intensity in 4 subimages
/// results in 1 subimage shown and 3 subimages hidden.
/// </summary>
public class ImageIntensityVisualizer : MonoBehaviour
{
    #region UI Fields

    public Image[] images;

    public Color inactiveColor = Color.white;
    public Color activeColor = Color.blue;

    #endregion

    #region Public Methods

    public void UpdateIntensity(float intensity)
    {
        var imgsCount = images.Length;
        for (int i = 0; i < imgsCount; i++)
        {
            // Image i is lit when i/count is below intensity. With 4 images, 0.25 lights index 0
            // only, 0 lights none, and any value above 0 lights at least one.
            var isActive = (float) i / imgsCount < intensity;
            // Every image stays visible, and the state is shown by color alone.
            images[i].gameObject.SetActive(true);
            images[i].color = isActive ? activeColor : inactiveColor;
        }
    }

    #endregion
}
