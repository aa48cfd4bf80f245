/*
 * Shows the home panel's device artwork. It shows or hides the controller area for the selected
 * device and swaps front and back sprites between the large main image and the small thumbnail.
 * Setup must run before SwitchSides, because only InitImages fills the four cached sprites.
 */
using UnityEngine;
using UnityEngine.UI;

public class HomePanelUIManager : BaseUIManager
{
    public GameObject controllerParent;
    public Image mainControllerImage;
    public Image thumbnailControllerImage;
    
    private BaseDeviceModel controller;

    private Sprite frontFullSprite;
    private Sprite backFullSprite;

    private Sprite frontThumbSprite;
    private Sprite backThumbSprite;

    private IHomePanelNavigation _homePanelNavigationDelegate;
    public IHomePanelNavigation HomePanelNavigationDelegate 
    {
        get { return _homePanelNavigationDelegate; }
        set { _homePanelNavigationDelegate = value; }
    }

    public override void Setup(BaseDeviceModel selectedController = null, string[] profileOptions = null, int selectedProfileIndex = 0, IProfileSelectionDropwdown profileSelectionDelegate = null) 
    {
        // Only selectedController is used; the profile parameters of the base signature are
        // ignored. A null device hides controllerParent and still requests images for a null
        // product code.
        controller = selectedController;
        RefreshControllerUI();

        InitImages(controller);
    }

    /// <summary>
    /// The thumbnail always shows the side opposite the main image; any other ImageSide value
    /// leaves both sprites unchanged.
    /// </summary>
    public void SwitchSides(ImageSide newSide)
    {
        if(newSide  == ImageSide.Front)
        {
            mainControllerImage.sprite = frontFullSprite;
            thumbnailControllerImage.sprite = backThumbSprite;
        }
        else if(newSide == ImageSide.Back)
        {
            mainControllerImage.sprite = backFullSprite;
            thumbnailControllerImage.sprite = frontThumbSprite;
        }
    }

    private void InitImages(BaseDeviceModel controller)
    {
        string controllerProduct = controller != null ? controller.ProductCode.ToString() : null;
        
        frontFullSprite = ImagesManager.instance.GetControllerImage(controllerProduct, ImageSide.Front, ImageSize.Big);
        backFullSprite = ImagesManager.instance.GetControllerImage(controllerProduct, ImageSide.Back, ImageSize.Big);
        frontThumbSprite = ImagesManager.instance.GetControllerImage(controllerProduct, ImageSide.Front, ImageSize.Small);
        backThumbSprite = ImagesManager.instance.GetControllerImage(controllerProduct, ImageSide.Back, ImageSize.Small);

        mainControllerImage.sprite = frontFullSprite;
        thumbnailControllerImage.sprite = backThumbSprite;
    }

    private void RefreshControllerUI()
    {
        bool controllerConnected = controller != null;

        controllerParent.gameObject.SetActive(controllerConnected);
    }
}
