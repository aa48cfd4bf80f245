using Utils;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Resizes the target's underlying Rect Transform because it has various mechanisms for aspect ratio fitting, 
/// but not to resize the media inside (rotate or stretch), which are the only use cases that we might require.
/// Fills a given <see cref="RawImage"/>'s rect transform according to the specified <see cref="FillModeEnum"/>,
/// retaining the RawImage texture's aspect ratio.
/// </summary>
[RequireComponent(typeof(Image))]
public class ImageFitterHandler : MonoBehaviour
{
    #region Fields

    private Image imageComp;

    #endregion

    #region UI Fields

    public ViewUtils.FillModeEnum fillMode;

    #endregion

    #region MonoBehaviour

    private void Awake()
    {
        imageComp = GetComponent<Image>();
    }

    private void Start()
    {
        // Runs in Start so Awake has already cached imageComp. The size is computed only once, so
        // a later texture change is not refit.
        RefreshSize();
    }

    #endregion

    #region Private Methods

    private void RefreshSize()
    {
        // NORMAL leaves the rect as it is.
        if (fillMode == ViewUtils.FillModeEnum.NORMAL)
        {
            return;
        }

        var rTransform = GetComponent<RectTransform>();
        // The current size is the area passed to ComputeResizing, together with the texture's
        // pixel size.
        var currentSize = rTransform.sizeDelta;
        var texture = imageComp.mainTexture;
        rTransform.sizeDelta = ViewUtils.ComputeResizing(currentSize,
                                                         new Vector2(texture.width, texture.height), fillMode);
    }

    #endregion
}
