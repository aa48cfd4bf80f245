// Starts the program as Unity's player would: loads the main scene, then runs frames until quit
// (Application.Quit, or Ctrl+C), printing the log; it says which controller Home shows after
// init, or the no-driver popup's title.
using System;
using UnityEngine;

public static class Program
{
    public static void Main()
    {
        Console.CancelKeyPress += (sender, e) => { e.Cancel = true; Application.Quit(); };
        ExampleScene.Build();
        MasterController.onInitFinishedEvent += () =>
        {
            BaseDeviceModel controller = ((HomePanelController)UnityEngine.Object.FindObjectOfType(typeof(HomePanelController))).Controller;
            Debug.Log(controller == null ? "Home screen shown, no controller" : string.Format("Home screen shown for {0} (product code {1}, serial number {2})", controller.FriendlyName, controller.ProductCode, controller.SerialNumber));
        };
        MasterController.onInitErrorEvent += () =>
            Debug.Log("Shown: " + ((NoDriverPanController)UnityEngine.Object.FindObjectOfType(typeof(NoDriverPanController))).popupHandler.titleText.text);
        PlayerLoopHost.Run();
    }
}
