using System;
using System.IO;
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
