using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityStandIn;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Starts the game as Program does, with PlayerPrefs in a file of the test's own, and plays it with the
/// typed commands.
/// </summary>
public abstract class GameTest : IDisposable
{
    protected readonly string PrefsFile = Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid() + ".prefs");
    protected readonly StringWriter Output = new StringWriter();

    protected GameTest()
    {
        Host.PlayerPrefsFile = PrefsFile;
        Host.Out = Output;
        Restart();
    }

    /// <summary>Starts the game again, as a new run of the program would, keeping the saved prefs.</summary>
    protected void Restart()
    {
        SaveDataManager.Initialized = false;
        Program.Start();
    }

    /// <summary>Plays the commands and returns what they printed.</summary>
    protected string Play(params string[] commands)
    {
        int start = Output.GetStringBuilder().Length;
        foreach (string c in commands) Host.Execute(c);
        return Output.ToString().Substring(start);
    }

    protected string Screen() => Play("screen");

    /// <summary>The screen's lines that start with that kind and name.</summary>
    protected static string[] Lines(string screen, string kind, string name) =>
        screen.Split('\n').Where(l => l.StartsWith(kind + " " + name + " ")).ToArray();

    /// <summary>What the screen shows in each text of that name.</summary>
    protected static string[] Texts(string screen, string name) =>
        Lines(screen, "text", name).Select(l => Regex.Match(l, @"#\d+ \(-?\d+, -?\d+\) (.*)$").Groups[1].Value.Trim()).ToArray();

    /// <summary>InputUIManager's buttons and the Move stick that the screen shows, in a fixed order.</summary>
    protected static string[] Controls(string screen) =>
        new[] { "Turn", "GetOff", "Aim", "Throw", "Attack", "Fire", "Left", "Right", "Accel", "Back", "Stop", "TankFire", "Move" }
            .Where(b => Lines(screen, "image", b).Length > 0).ToArray();

    protected static T Find<T>() where T : UnityEngine.Object => UnityEngine.Object.FindObjectOfType<T>();

    public void Dispose()
    {
        Assert.Equal(0, Host.Errors);
        Host.Out = Console.Out;
        File.Delete(PrefsFile);
    }
}
