using System;
using UnityStandIn;

/// <summary>
/// The start: registers the Resources assets and the scene "MainScene" with the engine stand-in, loads the
/// scene and plays the commands read from standard input.
/// </summary>
public static class Program
{
    public static void Main()
    {
        Start();
        Host.Run(Console.In);
    }

    public static void Start()
    {
        Host.Reset();
        MainScene.RegisterResources();
        Host.RegisterScene("MainScene", MainScene.Build);
        Host.LoadScene("MainScene");
        Host.Step();
    }
}
