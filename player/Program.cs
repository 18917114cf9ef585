// The host's part that Unity plays, and no more: points the engine stand-in at this checkout's Assets/,
// creates the first scene's object with the start component, and runs frames (about 30 a second).
// Usage: Player <server URL, e.g. http://127.0.0.1:8080/> [frame count]
using System;
using System.IO;
using System.Threading;
using UnityEngine;

public static class Program
{
    private static volatile bool quit;

    public static void Main(string[] args)
    {
        string root = AppContext.BaseDirectory;
        while (!Directory.Exists(Path.Combine(root, "Assets")))
        {
            root = Path.GetDirectoryName(root.TrimEnd('/'));
        }
        // As Unity's editor does, the project folder is the working directory.
        Directory.SetCurrentDirectory(root);
        Application.dataPath = Path.Combine(root, "Assets");
        Application.persistentDataPath = Path.Combine(root, "player", "data");
        Directory.CreateDirectory(Application.persistentDataPath);

        string server = args[0].EndsWith("/") ? args[0] : args[0] + "/";
        GameStart start = new GameObject("Main").AddComponent<GameStart>();
        start.serverURL = server;
        start.configURL = server + "config.json?version={0}&time={1}";

        // Ctrl+C ends the frame loop, and the program exits normally, as Unity quits (PlayerPrefs are saved then).
        Console.CancelKeyPress += (sender, e) =>
        {
            e.Cancel = true;
            quit = true;
        };
        long frames = args.Length > 1 ? long.Parse(args[1]) : long.MaxValue;
        for (long i = 0; i < frames && !quit; i++)
        {
            Host.RunFrame();
            Thread.Sleep(33);
        }
    }
}
