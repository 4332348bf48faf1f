// Stand-in for the Unity engine (UnityEngine): Application, levels, Time and Debug.
using System;
using System.IO;
using UnityEngine.StandIn;

namespace UnityEngine
{
    public static class Application
    {
        public static int loadedLevel => Player.sLoadedLevel;

        public static string loadedLevelName => Player.sLoadedLevelName;

        public static string persistentDataPath
        {
            get
            {
                // Without a host path this is a "persistent" folder under the working directory,
                // where Unity uses a per-user folder chosen by platform.
                string path = Player.PersistentDataPath ?? Path.Combine(Directory.GetCurrentDirectory(), "persistent");
                Directory.CreateDirectory(path);
                return path;
            }
        }

        public static RuntimePlatform platform => Player.Platform;

        public static int targetFrameRate { get; set; } = -1;

        public static void LoadLevel(int index) => Player.QueueLevel(Player.LevelName(index), false);

        public static void LoadLevel(string name) => Player.QueueLevel(name, false);

        public static void LoadLevelAdditive(int index) => Player.QueueLevel(Player.LevelName(index), true);

        public static void LoadLevelAdditive(string name) => Player.QueueLevel(name, true);

        public static AsyncOperation LoadLevelAsync(int index) => Player.QueueLevel(Player.LevelName(index), false);

        public static AsyncOperation LoadLevelAsync(string levelName) => Player.QueueLevel(levelName, false);

        public static AsyncOperation LoadLevelAdditiveAsync(int index) => Player.QueueLevel(Player.LevelName(index), true);

        public static AsyncOperation LoadLevelAdditiveAsync(string levelName) => Player.QueueLevel(levelName, true);
    }

    public class AsyncOperation
    {
        public bool isDone { get; internal set; }
    }

    public static class Time
    {
        public static float deltaTime { get; internal set; }

        public static float time { get; internal set; }
    }

    public static class Debug
    {
        public static void Log(object message) => Player.Write("", message);

        public static void LogWarning(object message) => Player.Write("Warning: ", message);

        public static void LogError(object message) => Player.Write("Error: ", message);

        public static void LogException(Exception exception) => Player.Write("Exception: ", exception);
    }
}
