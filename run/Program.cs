using System;
using System.IO;

/// <summary>
/// dotnet run --project run -- [--debug] [--android] [--data DIR] [FILE]
/// Starts the game and reads commands, one a line, from FILE or standard input; after the last one
/// the player quits.
/// </summary>
public static class Program
{
    public static int Main(string[] args)
    {
        bool debug = false, android = false;
        string dataDir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "ShuntingPuzzle");
        string file = null;
        for (int i = 0; i < args.Length; i++)
        {
            switch (args[i])
            {
                case "--debug":
                    debug = true;
                    break;
                case "--android":
                    android = true;
                    break;
                case "--data":
                    dataDir = args[++i];
                    break;
                default:
                    file = args[i];
                    break;
            }
        }
        var host = new Host(debug, android, dataDir);
        TextReader input = file == null ? Console.In : new StreamReader(file);
        string line;
        while (!host.QuitRequested && (line = input.ReadLine()) != null)
        {
            host.Execute(line);
        }
        host.Quit();
        return 0;
    }
}
