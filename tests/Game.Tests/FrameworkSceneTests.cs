/*
 * Scene manager tests, plus the helpers they share. Fw builds the objects the TV_Test and
 * PW_Transition levels look up, and it reaches the runtime's non-public SceneManager and methods
 * through reflection. It also swaps the class the scene table builds for a scene. ProbeScene and
 * ProbeLoader keep their constructor parameters, so tests can check what the manager passed. The
 * tests cover runtime startup, scene changes with their events and callbacks, the loader
 * transition, frame pacing while a loader lives, and touch listeners.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using Assets.Scripts.com.dravazo.framework.core.kernel;
using Assets.Scripts.com.dravazo.framewok.components.scene;
using Assets.Scripts.com.dravazo.framewok.core;
using Assets.Scripts.com.dravazo.framewok.core.kernel.sceneManager;
using Assets.Scripts.com.dravazo.framewok.core.kernel.sceneManager.data;
using Assets.Scripts.com.dravazo.framewok.utils;
using Assets.Scripts.com.game.scenes;
using Assets.Scripts.com.game.scenes.data;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

namespace Game.Tests
{
    /// <summary>What the unwritten scenes hold that the framework's scene code looks up, and ways into its internal members.</summary>
    static class Fw
    {
        /// <summary>TV_Test's drop-down (NScene_Test initializes it); use as Boot's beforeScene.</summary>
        public static void TestLevel(string level)
        {
            // Other levels are left alone, so this can be passed to any Boot.
            if (level != "TV_Test") return;
            var menu = new GameObject("dropdownmenu");
            menu.AddComponent<DropDownMenuClass>();
            // Each named child gets a TextMesh and is parented under the menu.
            foreach (string name in new[] { "RowFormat", "Content", "ContentBg", "DownActive", "Header" })
                new GameObject(name).AddComponent<TextMesh>().transform.parent = menu.transform;
        }

        /// <summary>Boots TV_Test; PW_Transition, when loaded, gets its camera and black mask under its root.</summary>
        public static void BootWithLoader()
        {
            Harness.Boot("TV_Test", TestLevel);
            // The hook already installed is captured and called first, so this wrapper adds to it
            // rather than replacing it.
            Action<string> hook = Player.LevelHook;
            Player.LevelHook = level =>
            {
                hook(level);
                if (level != "PW_Transition") return;
                Transform root = NAppRuntime.AppRuntime.MainAppScene.transform;
                new GameObject("LoaderCamera").AddComponent<Camera>().transform.parent = root;
                var parent = new GameObject("GOP_Parent_Loader");
                parent.transform.parent = root;
                // The mask starts on layer 4, so the test can see the loader move it to layer 1.
                new GameObject("spBlackMask_Loader") { layer = 4 }.AddComponent<SpriteRenderer>().transform.parent = parent.transform;
            };
        }

        /// <summary>
        /// Read fresh from NAppRuntime.AppRuntime on each access, so it follows the runtime of the
        /// latest boot.
        /// </summary>
        public static NSceneManager Scenes => (NSceneManager)typeof(NAppRuntime).GetProperty("SceneManager", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(NAppRuntime.AppRuntime);

        /// <summary>
        /// Looks the method up by name only, so it must not be overloaded among non-public instance
        /// methods, or GetMethod throws.
        /// </summary>
        public static object Call(object target, string method, params object[] args) =>
            target.GetType().GetMethod(method, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(target, args);

        /// <summary>Makes the scene table build the given class for a scene until the returned action restores it.</summary>
        public static Action UseSceneClass(NEnumScenes scene, Type type)
        {
            // The static, non-public node table NSceneList builds scenes from.
            var nodes = (Array)typeof(NSceneList).GetField("M_SCENES_NODES", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
            for (int i = 0; i < nodes.Length; i++)
            {
                // old is the value the restore action writes back at the same index.
                object old = nodes.GetValue(i), node = nodes.GetValue(i);
                if ((NEnumScenes)node.GetType().GetField("Scene", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(node) != scene) continue;
                node.GetType().GetField("SceneType", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(node, type);
                nodes.SetValue(node, i);
                // The index is copied so the restore lambda keeps this slot.
                int index = i;
                return () => nodes.SetValue(old, index);
            }
            // A scene with no node in the table throws, naming the scene.
            throw new ArgumentException(scene.ToString());
        }
    }

    /// <summary>Scene classes that keep the parameters the scene manager built them with.</summary>
    public class ProbeScene : NScene_Test
    {
        public readonly NDynamicObject Parameters;
        public ProbeScene(NDynamicObject parameters) { Parameters = parameters; }
    }

    public class ProbeLoader : NScene_Transition
    {
        public readonly NDynamicObject Parameters;
        public ProbeLoader(NDynamicObject parameters) { Parameters = parameters; }
    }

    public class FrameworkSceneTests
    {
        [Fact]
        public void AppSceneInLevel_StartsRuntimeWithManagersAndTheLevelsScene()
        {
            Harness.Boot("TV_Test", Fw.TestLevel);
            Assert.NotNull(WrapperReference.AppRuntime);
            Assert.NotNull(WrapperReference.ResourceManager);
            Assert.NotNull(WrapperReference.ModuleManager);
            Assert.NotNull(WrapperReference.TouchCollection);
            Assert.IsType<NScene_Test>(NAppRuntime.AppRuntime.MainAppScene.SceneInstance);
            // Logged by the runtime once the level's scene is active.
            Assert.Contains("<b>Log: </b><b>The UnityScene(0): Test is now Active.</b> ", Player.Log);
        }

        [Fact]
        public void ChangeScene_RepeatedRequestChangesOnce_SceneGetsParametersAndEventsFire()
        {
            // The restore runs in finally, so later tests see the normal table.
            Action restore = Fw.UseSceneClass(NEnumScenes.Test, typeof(ProbeScene));
            try
            {
                Harness.Boot("TV_Test", Fw.TestLevel);
                var events = new List<EnumNSceneEvents>();
                // Listeners are added by reflection because AddEventListener is not public.
                NSceneManager.CallbackFunction listener = (e, args) => events.Add(e);
                Fw.Call(Fw.Scenes, "AddEventListener", EnumNSceneEvents.OnPreChangedScene, listener);
                Fw.Call(Fw.Scenes, "AddEventListener", EnumNSceneEvents.OnChangedScene, listener);
                int loaded = 0;
                var first = new NDynamicObject();
                WrapperReference.ChangeScene(NEnumScenes.Test, first, () => loaded++);
                // The same request again while the first is pending gives one change: one callback
                // and one pair of events.
                WrapperReference.ChangeScene(NEnumScenes.Test, first, () => loaded++);
                Harness.Frames(3);
                Assert.Same(first, ((ProbeScene)Fw.Scenes.CurrentScene).Parameters);
                Assert.Equal(1, loaded);
                Assert.Equal(new[] { EnumNSceneEvents.OnPreChangedScene, EnumNSceneEvents.OnChangedScene }, events);

                var second = new NDynamicObject();
                // The async overload takes the callback before the parameters.
                WrapperReference.ChangeSceneAsync(NEnumScenes.Test, () => loaded++, second);
                Harness.Frames(3);
                Assert.Same(second, ((ProbeScene)Fw.Scenes.CurrentScene).Parameters);
                Assert.Equal(2, loaded);
                // The second change adds another pre/post pair, 4 events in all.
                Assert.Equal(4, events.Count);
            }
            finally { restore(); }
        }

        [Fact]
        public void ChangeSceneAsyncWithLoader_TransitionCoversTheLoadThenGoes()
        {
            Fw.BootWithLoader();
            NBaseScene before = Fw.Scenes.CurrentScene;
            var loadedIn = new List<NBaseScene>();
            WrapperReference.ChangeSceneAsyncWithLoader(NEnumScenes.Test, NEnumScenes.Transition, () => loadedIn.Add(Fw.Scenes.CurrentScene));
            Assert.True(Harness.Until(() => Fw.Scenes.CurrentLoaderScene is NScene_Transition));
            // The loader's objects move to the layer its camera renders, from any layer.
            Assert.Equal(1, GameObject.Find("spBlackMask_Loader").layer);
            Assert.True(Harness.Until(() => Fw.Scenes.CurrentScene != before));
            Assert.IsType<NScene_Test>(Fw.Scenes.CurrentScene);
            // The callback runs once, and by then the current scene is already the new one.
            Assert.Same(Fw.Scenes.CurrentScene, Assert.Single(loadedIn));
            Assert.NotNull(Fw.Scenes.CurrentLoaderScene);
            // The loader still exists right after the switch. Once changing ends and a frame
            // passes, only one NUnityScene is left.
            Assert.True(Harness.Until(() => !Fw.Scenes.IsChangingScene));
            Harness.Frames(1);
            Assert.Single(UnityEngine.Object.FindObjectsOfType<NUnityScene>());
        }

        [Fact]
        public void LoaderScene_GetsItsParametersWhenTheMainSceneHasNone()
        {
            Action restore = Fw.UseSceneClass(NEnumScenes.Transition, typeof(ProbeLoader));
            try
            {
                Fw.BootWithLoader();
                var loaderParameters = new NDynamicObject();
                // The main scene gets null parameters, and the loader's parameters go last.
                WrapperReference.ChangeSceneAsyncWithLoader(NEnumScenes.Test, NEnumScenes.Transition, null, null, loaderParameters);
                Assert.True(Harness.Until(() => Fw.Scenes.CurrentLoaderScene != null));
                Assert.Same(loaderParameters, ((ProbeLoader)Fw.Scenes.CurrentLoaderScene).Parameters);
            }
            finally { restore(); }
        }

        [Fact]
        public void WhileLoaderSceneLives_RuntimeAdvancesOncePerFrame()
        {
            Fw.BootWithLoader();
            WrapperReference.ChangeSceneAsyncWithLoader(NEnumScenes.Test, NEnumScenes.Transition, null);
            // Two NUnityScene objects mean the loader and the main scene are alive together.
            Assert.True(Harness.Until(() => UnityEngine.Object.FindObjectsOfType<NUnityScene>().Length == 2));
            bool fired = false;
            WrapperReference.CreateCallbackTimer(1000, () => fired = true);
            Harness.Frames(20);
            // 1000 ms have not passed after 20 frames but have after 35. So the timer advances
            // once per frame while both scenes live, at about 30 frames a second.
            Assert.False(fired);
            Harness.Frames(15);
            Assert.True(fired);
        }

        [Fact]
        public void TouchListeners_GetTheHitCollider_RemovingOneKeepsTheOther()
        {
            Harness.Boot("TV_Test", Fw.TestLevel);
            Harness.Frames(1);
            var target = new GameObject("probe");
            // A 100-unit box at the origin, so a press at the screen centre hits it.
            target.AddComponent<BoxCollider>().size = Vector3.one * 100;
            NBaseScene scene = Fw.Scenes.CurrentScene;
            int a = 0, b = 0;
            GameObject hit = null;
            NBaseScene.CallbackFunction first = (f, args) => a++, second = (f, args) => { b++; hit = args.Parameter; };
            Fw.Call(scene, "AddEventListener", EnumNSceneFunctionalities.OnTouchCollider_Pressed, first);
            Fw.Call(scene, "AddEventListener", EnumNSceneFunctionalities.OnTouchCollider_Pressed, second);
            Press();
            // Each listener is called once per press. The second gets the hit object as
            // args.Parameter.
            Assert.Equal((1, 1), (a, b));
            Assert.Same(target, hit);

            Fw.Call(scene, "RemoveEventListener", EnumNSceneFunctionalities.OnTouchCollider_Pressed, first);
            Press();
            // After the first listener is removed, only the second keeps counting.
            Assert.Equal((1, 2), (a, b));
        }

        /// <summary>
        /// Presses at the screen centre for one frame, releases, then lets two frames pass for the
        /// listeners to run.
        /// </summary>
        static void Press()
        {
            Player.MousePosition = new Vector3(Screen.width / 2, Screen.height / 2, 0);
            Player.SetMouseButton(0, true);
            Harness.Frames(1);
            Player.SetMouseButton(0, false);
            Harness.Frames(2);
        }
    }
}
