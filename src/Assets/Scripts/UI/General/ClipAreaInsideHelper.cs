/*
 * Writes _MinX, _MaxX, _MinY and _MaxY float properties on an Image's material to describe a
 * rectangle along the top or bottom border strip of its texture. Start gives the image its own
 * material copy. ClipHorizontalBorder then turns a fraction and a corner into normalized bounds
 * that skip the fixed border pixels, and RemoveClipping sets all four bounds to zero.
 */
using UnityEngine;
using UnityEngine.UI;


public class ClipAreaInsideHelper : MonoBehaviour
{
    public Image targetImage;
    public Shader clipAreaInsideShader;

    private const string kShaderPropertyNameMinX = "_MinX";
    private const string kShaderPropertyNameMaxX = "_MaxX";
    private const string kShaderPropertyNameMinY = "_MinY";
    private const string kShaderPropertyNameMaxY = "_MaxY";

    public const int kTextureHorizontalBorderSize = 3;
    public const int kTextureVerticalBorderSize = 4;

    void Start()
    {
        if (targetImage == null || targetImage.material == null)
        {
            return;
        }

        // Copying the material means the properties set later affect only this image, not other
        // graphics sharing the original material.
        targetImage.material = Instantiate(targetImage.material);
    }

    public void ClipHorizontalBorder(float areaToClip, SpecificPosition position)
    {
        // Nothing is written unless the image's current material uses the shader assigned to
        // clipAreaInsideShader, compared by name.
        if (targetImage == null || clipAreaInsideShader?.name != targetImage?.material?.shader.name)
        {
            return;
        }

        float defaultValue = 0.0f;

        float maxY = defaultValue;
        float minY = defaultValue;
        float minX = defaultValue;
        float maxX = defaultValue;

        int width = targetImage.mainTexture.width;
        int height = targetImage.mainTexture.height;

        float normalizedBorderV = (float)kTextureHorizontalBorderSize / width; 
        // Example: a 100-pixel-wide texture gives a border of 0.03 and a usable width of 0.94
        // between the left and right borders.
        float normalizedOffset = (1 - 2 * normalizedBorderV);

        float normalizedBorderH = (float)kTextureVerticalBorderSize / height;

        bool isLeft = true;     // Position.Left by default or in any not handled case
        bool isTop = true;      // Position.Top by default or in any not handled case
        
        switch (position)
        {
            case SpecificPosition.TopLeft:
                isLeft = true;
                isTop = true;
                break;

            case SpecificPosition.TopRight:
                isLeft = false;
                isTop = true;
                break;

            case SpecificPosition.BottomLeft:
                isLeft = true;
                isTop = false;
                break;

            case SpecificPosition.BottomRight:
                isLeft = false;
                isTop = false;
                break;
        }

        if (isLeft)
        {
            minX = normalizedBorderV;
            // With areaToClip 0.5 and that texture, left yields minX 0.03 and maxX 0.5, while
            // right yields maxX 0.97 and minX 0.5.
            maxX = minX + normalizedOffset * areaToClip; 
        }
        else
        {
            maxX = 1 - normalizedBorderV;
            minX = maxX - normalizedOffset * areaToClip;
        }

        if (isTop)
        {
            maxY = 1 - normalizedBorderH;
            minY = 1;
        }
        else
        {
            maxY = 0;
            minY = normalizedBorderH;
        }

        // The local maxY goes into the shader's _MinY and minY into _MaxY, so with a
        // 100-pixel-high texture, top yields 0.96 to 1 and bottom yields 0 to 0.04.
        ClipAreaInside(minX, maxX, maxY, minY);
    }

    public void RemoveClipping()
    {
        ClipAreaInside(0, 0, 0, 0);
    }

    private void ClipAreaInside(float minX, float maxX, float minY, float maxY)
    {
        Material material = targetImage?.material;
        if (material == null)
        {
            return;
        }

        material.SetFloat(kShaderPropertyNameMinX, minX);
        material.SetFloat(kShaderPropertyNameMaxX, maxX);
        material.SetFloat(kShaderPropertyNameMinY, minY);
        material.SetFloat(kShaderPropertyNameMaxY, maxY);
    }
}
