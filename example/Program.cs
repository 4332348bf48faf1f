// The host's part: what the Unity player does for this game, on the engine stand-in.
// Usage: dotnet run --project example -- [level] [steps]
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Threading;
using Assets.Scripts.com.dravazo.framewok.components.scene;
using UnityEngine;
using UnityEngine.StandIn;

/// <summary>
/// Runs the game from the console: it sets up the player, then steps it one frame at a time until
/// the step count is reached or Ctrl+C is pressed.
/// </summary>
static class Program
{
    static readonly string[] Levels = { "TV_Loader", "TV_Login", "TV_Metamap", "TV_LevelSelect", "TV_TriviaGame", "TV_Profile_Phase3", "PW_Transition", "TV_Test" };

    static void Main(string[] args)
    {
        // With no arguments the first build entry starts and steps is int.MaxValue, so only Ctrl+C
        // ends the loop.
        string first = args.Length > 0 ? args[0] : Levels[0];
        int steps = args.Length > 1 ? int.Parse(args[1]) : int.MaxValue;

        var typed = new ConcurrentQueue<string>();
        // A background thread queues console lines, so the frame loop never waits on input.
        new Thread(() => { string line; while ((line = Console.In.ReadLine()) != null) typed.Enqueue(line); }) { IsBackground = true }.Start();

        Player.BuildList = Levels;
        Player.PersistentDataPath = Path.Combine(Directory.GetCurrentDirectory(), "persistent");
        Player.LevelHook = level =>
        {
            Console.WriteLine("[player] level loaded: " + level);
            new GameObject("NUnityScene").AddComponent<NUnityScene>();
        };
        // Setting steps to 0 ends the loop after the current frame, so Quit still runs.
        Console.CancelKeyPress += (s, e) => { e.Cancel = true; steps = 0; };

        Player.Start(first);
        int frame = 0;
        for (; frame < steps; frame++)
        {
            TouchScreenKeyboard keyboard = Player.OpenKeyboard;
            // A typed line is handed over only while a keyboard is open; other lines wait in the
            // queue, one per frame.
            if (keyboard != null && typed.TryDequeue(out string line)) Player.TypeIntoKeyboard(line);
            Player.Step(1f / 30f);
            Thread.Sleep(33);
        }
        Player.Quit();
        Console.WriteLine("[player] stopped after " + frame + " frames");
    }
}
