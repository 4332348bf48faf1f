using System;
using System.IO;
using System.Reflection;
using Assets.Scripts.com.dravazo.framework.core.kernel;
using Assets.Scripts.com.dravazo.framewok.components.scene;
using Assets.Scripts.com.dravazo.framewok.core;
using Scripts.com.game.rentevel.data;
using Scripts.com.game.rentevel.database;
using Scripts.com.game.trivia_engine.configuration;
using Scripts.com.game.rentevel.persistence;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Game.Tests
{
    /// <summary>Boots a level the way the host does (each level's root object "NUnityScene" carries NUnityScene), with a fresh runtime and save folder per test.</summary>
    public static class Harness
    {
        public static readonly string[] Levels = { "TV_Loader", "TV_Login", "TV_Metamap", "TV_LevelSelect", "TV_TriviaGame", "TV_Profile_Phase3", "PW_Transition", "TV_Test" };

        /// <summary>Boots a level on a fresh save folder, or on the given one; returns the folder.</summary>
        public static string Boot(string level, Action<string> beforeScene = null, string folder = null)
        {
            Player.Reset();
            Player.EchoLog = false;
            Player.Log.Clear();
            typeof(NAppRuntime).GetField("M_AppRuntime", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
            typeof(WrapperReference).GetField("M_AppRT", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
            typeof(TV_Database).GetField("M_Instance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
            typeof(NPersistence_Manager).GetField("M_Instance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
            TV_StaticSettings.ConnectionStatus = EnumTV_ConnectionStatus.Online;
            folder ??= Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));
            Player.PersistentDataPath = folder;
            // The storage controller keeps persistentDataPath from its first use; give it this test's folder.
            typeof(Assets.Scripts.com.dravazo.framewok.core.system.storage.NStorageController).GetField("PersistancePath", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, folder);
            Player.BuildList = Levels;
            Player.LevelHook = name =>
            {
                beforeScene?.Invoke(name);
                new GameObject("NUnityScene").AddComponent<NUnityScene>();
            };
            Player.Start(level);
            return folder;
        }

        public static void Frames(int count, float dt = 1f / 30f)
        {
            for (int i = 0; i < count; i++) Player.Step(dt);
        }

        /// <summary>
        /// Starts the web-service stand-in on a free loopback port over a copy of its sample sheets, and points the
        /// game's settings file (a copy of the resources) at it. Dispose to stop it.
        /// </summary>
        public static IDisposable StartService(out string sheets)
        {
            string root = Path.Combine(Path.GetTempPath(), "game-service-" + Guid.NewGuid().ToString("N"));
            sheets = Path.Combine(root, "data");
            Copy(Path.Combine(AppContext.BaseDirectory, "data"), sheets);
            var server = WebServiceStandIn.Server.Start(0, sheets, "tv-sheet", "tv-pass");
            string resources = Path.Combine(root, "Resources");
            Copy(Path.Combine(AppContext.BaseDirectory, "Assets", "Resources"), resources);
            string settings = Path.Combine(resources, "settings", "tv_database.xml");
            File.WriteAllText(settings, File.ReadAllText(settings).Replace("http://127.0.0.1:8787/", server.Url));
            Player.ResourcesRoot = resources;
            return server;
        }

        static void Copy(string from, string to)
        {
            foreach (string file in Directory.GetFiles(from, "*", SearchOption.AllDirectories))
            {
                string target = Path.Combine(to, Path.GetRelativePath(from, file));
                Directory.CreateDirectory(Path.GetDirectoryName(target));
                File.Copy(file, target);
            }
        }

        /// <summary>Steps frames until the condition holds (real time passes, for HTTP replies).</summary>
        public static bool Until(Func<bool> condition, int maxFrames = 600)
        {
            for (int i = 0; i < maxFrames && !condition(); i++)
            {
                Player.Step(1f / 30f);
                System.Threading.Thread.Sleep(5);
            }
            return condition();
        }
    }
}
