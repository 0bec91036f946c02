// The start: does the engine's part. It builds the scene of a mode in code, as the engine would load
// it, then reads typed commands, one a line, from standard input or a file (UTF-8):
//   frames N | seconds S | click Script.Method [arg] | type Script.field text | set Script.field value
//   key KeyCode | gui Label | mouse X Y [BUTTON] | open object | touch OBJECT [TRIANGLE] | show [object] | quit
//   (a line starting with # is a comment)
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using UnityEngine;
using UnityEngine.SceneManagement;

public static class Program
{
    public static int Main(string[] args)
    {
        if (args.Length < 2)
        {
            Console.Error.WriteLine("usage: play MODE DATA_DIR [COMMAND_FILE]   (MODE: " + string.Join(", ", Scenes.Modes) + ")");
            return 2;
        }
        // The player's culture: the environment variable CW_CULTURE (e.g. de-DE), else the invariant one.
        Thread.CurrentThread.CurrentCulture = CultureInfo.GetCultureInfo(Environment.GetEnvironmentVariable("CW_CULTURE") ?? "");
        string mode = args[0];
        string dataDir = Path.GetFullPath(args[1]);
        Directory.CreateDirectory(dataDir);
        string home = AppDomain.CurrentDomain.BaseDirectory.TrimEnd('/');
        Application.HostSetPaths(home, dataDir, home + "/StreamingAssets");

        int? sceneRequest = null;
        SceneManager.HostLoadRequested = n => sceneRequest = n;
        if (!Scenes.Build(mode, dataDir))
        {
            Console.Error.WriteLine("unknown mode: " + mode);
            return 2;
        }
        TextReader input = new StreamReader(args.Length > 2 ? File.OpenRead(args[2]) : Console.OpenStandardInput());
        var commands = new Commands();
        string line;
        while ((line = input.ReadLine()) != null)
        {
            line = line.Trim();
            if (line.Length == 0 || line.StartsWith("#"))
                continue;
            Console.WriteLine("> " + line);
            try
            {
                if (!commands.Run(line))
                    break;
            }
            catch (Exception e)
            {
                Console.WriteLine("error: " + (e is TargetInvocationException ? e.InnerException : e));
            }
            if (sceneRequest.HasValue)
            {
                // Scene 0 is the title, scene 1 the game (the scripts load 1 by number).
                int n = sceneRequest.Value;
                sceneRequest = null;
                EngineHost.UnloadScene();
                Server.CWHost_DropCallbacks();
                Scenes.Build(n == 0 ? "title" : "game", dataDir);
            }
            if (Application.HostQuitRequested)
                break;
        }
        return 0;
    }
}
