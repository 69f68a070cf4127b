using System;
using System.IO;
using System.Linq;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// A game started the way the start program starts it, with its own data folder; Run carries out
/// command lines and returns what the game printed meanwhile.
/// </summary>
public class Play : IDisposable
{
    public readonly string DataDir = Path.Combine(Path.GetTempPath(), "shunting-tests-" + Guid.NewGuid().ToString("N"));
    public Host Host;
    readonly bool _debug;
    readonly bool _android;

    public static GameState State { get { return GameManager.GetState(); } }

    /// <summary>
    /// Whether the last frame drew an enabled control with that text or style, of that kind if given.
    /// </summary>
    public static bool Drawn(string text, string kind = null)
    {
        return UnityEngine.GUI.lastDrawn.Any(control => (kind == null || control.kind == kind) && (control.text == text || control.style == text) && control.enabled);
    }

    public Play(bool debug = false, bool android = false)
    {
        _debug = debug;
        _android = android;
        Restart();
    }

    public string Restart()
    {
        if (Host != null)
        {
            Host.Quit();
        }
        return Capture(() => Host = new Host(_debug, _android, DataDir));
    }

    public string Run(params string[] lines)
    {
        return Capture(() => Array.ForEach(lines, Host.Execute));
    }

    /// <summary>
    /// From the intro, opens campaign level N through the menus and closes its tutorial.
    /// </summary>
    public string Open(int level)
    {
        string output = Run("press Play", "press Play", "press " + level);
        if (GameManager.GetState().CurrentGameMenu == GameMenu.TutorialDialog)
        {
            output += Run("press closeButtonStyle");
        }
        return output;
    }

    /// <summary>
    /// Pushes the lever fully up (forward) or down, holds it for the frames, then lets go.
    /// </summary>
    public string Drive(bool forward, int frames)
    {
        string move = forward ? "move 0 60" : "move 0 -60";
        return Run("hold throttle", "frames 1", move, move, "frames " + frames, "release");
    }

    /// <summary>
    /// A command line, or "uncouple A B": a tap on the coupling between those two cars, whose own id
    /// is only made while the game runs.
    /// </summary>
    public string Step(string line)
    {
        var words = line.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
        if (words.Length == 3 && words[0] == "uncouple")
        {
            var cars = new[] { int.Parse(words[1]), int.Parse(words[2]) };
            var coupling = UnityEngine.Object.FindObjectsOfType<CarConnection>()
                .First(candidate => cars.Contains(candidate.firstCar.GetId()) && cars.Contains(candidate.secondCar.GetId()));
            line = "tap " + coupling.GetId();
        }
        return Run(line);
    }

    static string Capture(Action action)
    {
        var previous = Console.Out;
        var output = new StringWriter();
        Console.SetOut(output);
        try
        {
            action();
        }
        finally
        {
            Console.SetOut(previous);
        }
        return output.ToString();
    }

    public void Dispose()
    {
        if (Directory.Exists(DataDir))
        {
            Directory.Delete(DataDir, true);
        }
    }
}
