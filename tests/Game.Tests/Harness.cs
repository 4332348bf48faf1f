using System;
using System.IO;
using System.Reflection;
using Assets.Scripts.com.dravazo.framework.core.kernel;
using Assets.Scripts.com.dravazo.framewok.components.scene;
using Assets.Scripts.com.dravazo.framewok.core;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Game.Tests
{
    /// <summary>Boots a level the way the host does, with a fresh runtime and save folder per test.</summary>
    public static class Harness
    {
        public static readonly string[] Levels = { "TV_Loader", "TV_Login", "TV_Metamap", "TV_LevelSelect", "TV_TriviaGame", "TV_Profile_Phase3", "PW_Transition", "TV_Test" };

        public static string Boot(string level, Action<string> beforeScene = null)
        {
            Player.Reset();
            Player.EchoLog = false;
            Player.Log.Clear();
            typeof(NAppRuntime).GetField("M_AppRuntime", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
            typeof(WrapperReference).GetField("M_AppRT", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
            string folder = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));
            Player.PersistentDataPath = folder;
            Player.BuildList = Levels;
            Player.LevelHook = name =>
            {
                beforeScene?.Invoke(name);
                new GameObject(name).AddComponent<NUnityScene>();
            };
            Player.Start(level);
            return folder;
        }

        public static void Frames(int count, float dt = 1f / 30f)
        {
            for (int i = 0; i < count; i++) Player.Step(dt);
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
