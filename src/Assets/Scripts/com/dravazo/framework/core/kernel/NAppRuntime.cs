/*
 * Central runtime that creates and links the kernel subsystems and forwards application events to
 * them. Init is called with a Unity scene: the first call builds the single instance, records the
 * scene and creates the subsystems, ending with the scene manager's own initialization; later
 * calls only hand the new scene to the scene manager. Update and LateUpdate drive the subsystems
 * each frame in a fixed order, each guarded by a null check so calls made before creation or after
 * Free skip it. Static helpers force garbage collection and log memory use.
 */
namespace Assets.Scripts.com.dravazo.framework.core.kernel
{
    using Assets.Scripts.com.dravazo.framework.modules;
    using Assets.Scripts.com.dravazo.framework.utils.system.callbackTimer;
    using Assets.Scripts.com.dravazo.framewok.components.scene;
    using Assets.Scripts.com.dravazo.framewok.core;
    using Assets.Scripts.com.dravazo.framewok.core.events;
    using Assets.Scripts.com.dravazo.framewok.core.kernel.resources;
    using Assets.Scripts.com.dravazo.framewok.core.kernel.sceneManager;
    using Assets.Scripts.com.dravazo.framewok.core.kernel.sceneManager.data;
    using Assets.Scripts.com.dravazo.framewok.core.system.console;
    using Assets.Scripts.com.dravazo.framewok.core.system.storage;
    using Assets.Scripts.com.dravazo.framewok.utils.updatablePersistence;
    using System;

    using UnityEngine;
    using com.dravazo.framework.core.kernel.sound;

    /// <summary>
    /// Clase de Runtime de aplicación que enlaza las instancias conocidas
    /// </summary>
    public sealed class NAppRuntime
    {
        /// <summary>
        /// Set by the private constructor and read through AppRuntime; stays null until the first
        /// Init call.
        /// </summary>
        private static NAppRuntime M_AppRuntime = null;

        private NUnityScene mMainAppScene;

        private NCallbackTimerManager mCallbackManager;

        private NSceneManager mSceneManager;

        private NModuleManager mModuleManager;

        private NResourceManager mResourceManager;

        private NStorageController mStorageController;

        private NMainSoundManager mMainSoundManager;

        private NUpdatablePersistenceManager mUpdatablePersistenceManager;

        private NDebugConsole mDebugConsole;

        /// <summary>
        /// Registers the instance with WrapperReference as well, so that helper can reach the
        /// runtime.
        /// </summary>
        private NAppRuntime()
        {
            NAppRuntime.M_AppRuntime = this;
            WrapperReference.SetApplicationRuntime(this);
        }

        public static NAppRuntime AppRuntime
        {
            get { return M_AppRuntime; }
        }

        internal NCallbackTimerManager CallbackTimerManager
        {
            get { return this.mCallbackManager; }
        }

        internal NSceneManager SceneManager
        {
            get { return this.mSceneManager; }
        }

        internal NModuleManager ModuleManager
        {
            get { return this.mModuleManager; }
        }

        internal NResourceManager ResourceManager
        {
            get { return this.mResourceManager; }
        }

        internal NStorageController StorageController
        {
            get { return this.mStorageController; }
        }

        internal NMainSoundManager MainSoundManager
        {
            get { return this.mMainSoundManager; }
        }

        internal NUpdatablePersistenceManager UpdatablePersistenceManager
        {
            get { return this.mUpdatablePersistenceManager; }
        }

        internal NDebugConsole DebugConsole
        {
            get { return this.mDebugConsole; }
        }

        public NUnityScene MainAppScene
        {
            get { return this.mMainAppScene; }
            internal set { this.mMainAppScene = value; }
        }

        internal static void Init(NUnityScene mainAppScene)
        {
            // A non-null instance means the app is already running, so a second Init is treated as
            // a scene change and does not rebuild the subsystems.
            NEnumSceneState stateScene = M_AppRuntime != null ? NEnumSceneState.ChangedScene : NEnumSceneState.Init;

            switch (stateScene)
            {
                case NEnumSceneState.Init:
                    {
                        NAppRuntime.M_AppRuntime = new NAppRuntime();
                        NAppRuntime.M_AppRuntime.ChangedAppScene(mainAppScene, true);
                    }
                    break;

                case NEnumSceneState.ChangedScene:
                    {
                        NAppRuntime.M_AppRuntime.ChangedAppScene(mainAppScene, false);
                    }
                    break;
            }
        }

        /// <summary>
        /// The scene manager is initialized last, so every other subsystem already exists when it
        /// runs. The resource manager only reads the current scene when an asset is loaded, so
        /// creating it before the scene manager is fine.
        /// </summary>
        private void Initialize()
        {
            this.mCallbackManager = new NCallbackTimerManager();
            this.mResourceManager = new NResourceManager(this);
            this.mStorageController = new NStorageController(this);
            this.mSceneManager = new NSceneManager(this);
            this.mDebugConsole = new NDebugConsole(this);

            this.mModuleManager = new NModuleManager(this);

            this.mMainSoundManager = new NMainSoundManager(this);
            this.mUpdatablePersistenceManager = new NUpdatablePersistenceManager(this);
            this.mSceneManager.Initialize();
        }

        private void ChangedAppScene(NUnityScene mas, bool initApp)
        {
            // The scene is recorded before Initialize or the scene manager runs, so both see the
            // new main scene.
            NAppRuntime.M_AppRuntime.MainAppScene = mas;

            if (initApp == true)
            {
                this.Initialize();
            }
            else
            {
                this.mSceneManager.ChangedAppScene(mas);
            }
        }

        /// <summary>
        /// Scene teardown goes only to the scene manager.
        /// </summary>
        internal void DestroyAppScene(NUnityScene mainAppScene)
        {
            this.mSceneManager.DestroyScene(mainAppScene);
        }

        /// <summary>
        /// Focus and pause events reach the scene manager before the module manager.
        /// </summary>
        internal void OnApplicationFocus(NApplicationFocusEvent focusStatus)
        {
            this.mSceneManager.OnApplicationFocus(focusStatus);
            this.mModuleManager.OnApplicationFocus(focusStatus);
        }

        internal void OnApplicationPause(NApplicationPauseEvent pauseStatus)
        {
            this.mSceneManager.OnApplicationPause(pauseStatus);
            this.mModuleManager.OnApplicationPause(pauseStatus);
        }

        internal void OnApplicationQuit()
        {
            this.mSceneManager.OnApplicationQuit();
            this.mModuleManager.OnApplicationQuit();
        }

        internal void ChangeFrameRate(int targetFrameRate)
        {
            Application.targetFrameRate = targetFrameRate;
        }

        /// <summary>
        /// The resource manager runs before the scene manager, so XML nodes flagged during an
        /// earlier frame are freed before scene logic runs.
        /// </summary>
        internal void Update(float dt)
        {
            if (this.mUpdatablePersistenceManager != null)
            {
                this.mUpdatablePersistenceManager.Update(dt);
            }

            if (this.mMainSoundManager != null)
            {
                this.mMainSoundManager.Update(dt);
            }

            if (this.mCallbackManager != null)
            {
                this.mCallbackManager.Update(dt);
            }

            if (this.mModuleManager != null)
            {
                this.mModuleManager.Update(dt);
            }

            if (this.mResourceManager != null)
            {
                this.mResourceManager.Update(dt);
            }

            if (this.mSceneManager != null)
            {
                this.mSceneManager.Update(dt);
            }

            if (this.mDebugConsole != null)
            {
                this.mDebugConsole.Update(dt);
            }
        }

        internal void LateUpdate(float dt)
        {
            if (this.mSceneManager != null)
            {
                this.mSceneManager.LateUpdate(dt);
            }
        }

        /// <summary>
        /// Subsystems are freed in the order persistence, sound, timers, scenes, console. The four
        /// fields cleared at the end make later Update and LateUpdate calls skip those subsystems.
        /// </summary>
        internal void Free()
        {
            if (this.mUpdatablePersistenceManager != null)
            {
                this.mUpdatablePersistenceManager.Free();
            }

            if (this.mMainSoundManager != null)
            {
                this.mMainSoundManager.Free();
            }

            if (this.mCallbackManager != null)
            {
                this.mCallbackManager.Free();
            }

            if (this.mSceneManager != null)
            {
                this.mSceneManager.Free();
            }

            if (this.mDebugConsole != null)
            {
                this.mDebugConsole.Free();
            }

            this.mUpdatablePersistenceManager = null;
            this.mCallbackManager = null;
            this.mSceneManager = null;
            this.mDebugConsole = null;
        }

        /// <summary>
        /// Collects, waits for finalizers, then collects again, so objects that finalizers released
        /// are reclaimed in the same call.
        /// </summary>
        internal static void DoMajorGarbageCollector()
        {
            GC.Collect(GC.MaxGeneration);
            GC.WaitForPendingFinalizers();
            GC.Collect(GC.MaxGeneration);

            WrapperReference.Log(new object[] { "NAppRuntime::DoMajorGarbageCollector" });
        }

        internal static void DoMinorGarbageCollector()
        {
            // Collects only generation 0, the youngest objects.
            GC.Collect(0);

            WrapperReference.Log(new object[] { "NAppRuntime::DoMinorGarbageCollector" });
        }

        internal static void ShowMemoryUsageInLog()
        {
            // Passing true forces a collection before measuring. Bytes are converted to megabytes,
            // e.g. 3145728 / 1024 / 1024 = 3.
            long memory = GC.GetTotalMemory(true);
            float finalMemory = memory / 1024.0f / 1024.0f;

            WrapperReference.Log(new object[] { "Memory Usage: " + finalMemory });
        }
    }
}
