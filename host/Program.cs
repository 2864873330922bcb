using System;
using System.IO;
using UnityEngine;

namespace Host
{
    /// <summary>
    /// Starts the game as the engine would: sets the device up, loads the first scene and runs the loop.
    /// Usage: dotnet run --project host [frames]  (default 600 frames, ten seconds at 60 fps).
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            int frames = args.Length > 0 ? int.Parse(args[0]) : 600;
            string data = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create), "NavalBattle");
            Directory.CreateDirectory(data);
            EngineHost.Start(data);
            Debug.Log("Engine: data in " + Application.persistentDataPath + ", platform " + Application.platform);

            StartMenu menu = StartScene.Load();
            Debug.Log("Engine: scene StartMenu loaded; profile read, saved game " + (menu.Continuebutton.interactable ? "found (Continue enabled)" : "none (Continue disabled)"));

            EngineHost.Frames(frames);

            Debug.Log("Engine: " + frames + " frames run, quitting");
            EngineHost.Restart();
            return 0;
        }
    }
}
