using UnityEngine;
using Assets.Scripts.com.dravazo.framework.core.kernel;
using Assets.Scripts.com.dravazo.framewok.core.kernel.sceneManager;
using Assets.Scripts.com.dravazo.framewok.core.events;


namespace Assets.Scripts.com.dravazo.framewok.components.scene
{
    /// <summary>
    /// This class specify a pareent node in hierarchy for the rest of all NUnityComponent.
    /// NUnityComponent handed manage itself to this class and delegates all responsibility necessary to manage itselt in NAppRuntime.
    /// </summary>
    public class NUnityScene : MonoBehaviour
    {
        /// <summary>
        /// Set only by code inside this assembly through Internal_SceneInstance; stays null until
        /// then, so readers of SceneInstance must allow for null.
        /// </summary>
        private NBaseScene mSceneInstance;

        public NBaseScene SceneInstance
        {
            get
            {
                return mSceneInstance;
            }
        }

        internal NBaseScene Internal_SceneInstance
        {
            set
            {
                mSceneInstance = value;
            }
        }

        #region Unity_Methods
        

        private void Awake()
        {
            // Runtime setup is started from Awake, so it runs before any Update or LateUpdate of
            // this object; the calls below still check AppRuntime because it may not exist yet.
            NAppRuntime.Init(this);
        }

        /// <summary>
        /// Gets focus if focusStatus = true; if not, then lost focus.
        /// </summary>
        /// <param name="focusStatus"></param>
        void OnApplicationFocus(bool focusStatus)
        {        
            // Focus and pause events are mapped to enum values so the runtime gets one value per
            // event instead of a raw flag.
            NApplicationFocusEvent eApplication = NApplicationFocusEvent.None;
            eApplication = (focusStatus) ? NApplicationFocusEvent.InFocus : NApplicationFocusEvent.FocusOut;

            // Unity can send focus before the runtime exists, so the event is dropped rather than
            // dereferencing null.
            if (NAppRuntime.AppRuntime != null)
            {
                NAppRuntime.AppRuntime.OnApplicationFocus(eApplication);
            }
        }
        
        /// <summary>
        /// Application is on pause if pauseStatus = true; if not, then it is unpause.
        /// </summary>
        /// <param name="pauseStatus"></param>
        void OnApplicationPause(bool pauseStatus)
        {            
            NApplicationPauseEvent ePuse = NApplicationPauseEvent.None;
            ePuse = (pauseStatus) ? NApplicationPauseEvent.InPause : NApplicationPauseEvent.Playing;

            if (NAppRuntime.AppRuntime != null)
            {
                NAppRuntime.AppRuntime.OnApplicationPause(ePuse);
            }
        }

        /// <summary>
        /// Application is quiting.
        /// </summary>
        void OnApplicationQuit()
        {
            if (NAppRuntime.AppRuntime != null)
            {
                NAppRuntime.AppRuntime.OnApplicationQuit();
            }
        }

        void Update()
        {
            // Only the runtime's main app scene drives it, so a loader scene's own root does not
            // advance it a second time in the same frame.
            if (NAppRuntime.AppRuntime != null && NAppRuntime.AppRuntime.MainAppScene == this)
            {
                // Frame time is passed on so the runtime never reads Time itself.
                NAppRuntime.AppRuntime.Update(Time.deltaTime);
            }
        }

        void LateUpdate()
        {
            if (NAppRuntime.AppRuntime != null && NAppRuntime.AppRuntime.MainAppScene == this)
            {
                NAppRuntime.AppRuntime.LateUpdate(Time.deltaTime);
            }
        }

        /// <summary>
        /// Destroys all children in the current scene.
        /// </summary>
        void OnDestroy()
        {
            if (NAppRuntime.AppRuntime != null)
            {
                // The runtime is told which scene root is going away so it can tear down what
                // hangs under it.
                NAppRuntime.AppRuntime.DestroyAppScene(this);
            }
        }

        #endregion
    }
}
