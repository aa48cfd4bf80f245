// Starts the program as Unity's player would: loads the main scene, then runs frames until quit
// (Application.Quit, or Ctrl+C), printing the log.
using System;
using UnityEngine;

public static class Program
{
    public static void Main()
    {
        Console.CancelKeyPress += (sender, e) => { e.Cancel = true; Application.Quit(); };
        ExampleScene.Build();
        PlayerLoopHost.Run();
    }
}
