/*
 * Static front for one NAppRuntime. Once SetApplicationRuntime has stored the runtime, the members
 * forward to its resource, module, scene, callback timer, updatable persistence, storage, frame
 * rate and debug console services. Apart from the AppRuntime getter, the log methods are the only
 * members that check whether a runtime is set. Every other member dereferences it directly, so
 * SetApplicationRuntime must be called before them. The three log methods format their arguments
 * in one shared static buffer. They write the result to the Unity console and, when present, the
 * in-game console.
 */
using System;
using System.Text;

using Assets.Scripts.com.dravazo.framework.core.kernel;
using Assets.Scripts.com.dravazo.framework.core.input.touch;
using Assets.Scripts.com.dravazo.framework.modules;

using Assets.Scripts.com.dravazo.framewok.core.kernel;
using Assets.Scripts.com.dravazo.framewok.core.kernel.resources;
using Assets.Scripts.com.dravazo.framewok.core.kernel.sceneManager.data;
using Assets.Scripts.com.dravazo.framewok.core.system.storage;
using Assets.Scripts.com.dravazo.framework.utils.system.callbackTimer;
using Assets.Scripts.com.dravazo.framewok.core.events;

using Assets.Scripts.com.dravazo.framewok.utils.updatablePersistence;
using Assets.Scripts.com.dravazo.framewok.utils;

using Assets.Scripts.com.game.scenes.data;

using UnityEngine;

namespace Assets.Scripts.com.dravazo.framewok.core {
    public class WrapperReference {

        #region APPLICATION

        /// <summary>
        /// Written only through SetApplicationRuntime. Every forwarding member reads its services
        /// from here.
        /// </summary>
        static NAppRuntime M_AppRT;

        /// <summary>
        /// Shared by Log, LogWarning and LogError. Each appends its arguments, takes the text, then
        /// empties the buffer so the next call starts blank.
        /// </summary>
        static StringBuilder M_LogStringBuilder = new StringBuilder();

        /// <summary>
        /// Keeps the first non-null runtime. A later call while one is stored is ignored, so the
        /// runtime cannot be swapped. Passing null leaves it unset, and a later call can still set
        /// it.
        /// </summary>
        internal static void SetApplicationRuntime(NAppRuntime pointer){
            if(M_AppRT == null)
                M_AppRT = pointer;
        }

        /// <summary>
        /// Returns null until a runtime is stored. This getter does not dereference it, unlike the
        /// service properties below.
        /// </summary>
        public static NAppRuntime AppRuntime {
            get{
                return M_AppRT;
            }
        }

        /// <summary>
        /// Needs the runtime set first, like every member that goes through M_AppRT.
        /// </summary>
        public static NResourceManager ResourceManager {
            get {
                return M_AppRT.ResourceManager;
            }
        }

        public static NModuleManager ModuleManager {
            get {
                return M_AppRT.ModuleManager;
            }
        }

        /// <summary>
        /// Touches are reached through the scene manager, not the runtime itself.
        /// </summary>
        public static NTouchCollection TouchCollection{
            get{
                return M_AppRT.SceneManager.TouchCollection;
            }
        }

        #endregion

        public static void CreateCoroutine(){
        }

        /// <summary>
        /// The timer methods forward to the runtime's callback timer manager and return its
        /// INCBTimer unchanged.
        /// </summary>
        public static INCBTimer CreateCallbackTimer(int timeInMS, Action callback) {
            return M_AppRT.CallbackTimerManager.CreateCallbackTimer(timeInMS, callback);
        }

        /// <summary>
        /// The callback receives the NIntervalEvent together with the parameters value given here.
        /// </summary>
        public static INCBTimer CreateCallbackTimer <T>(int timeInMS, Action <NIntervalEvent, T> callback, T parameters) {
            return M_AppRT.CallbackTimerManager.CreateCallbackTimer <T> (timeInMS, callback, parameters);
        }

        /// <summary>
        /// Same as above, with a loops count handed straight to the manager.
        /// </summary>
        public static INCBTimer CreateCallbackTimer <T> (int timeInMS, int loops, Action <NIntervalEvent, T> callback, T parameters) {
            return M_AppRT.CallbackTimerManager.CreateCallbackTimer <T> (timeInMS, loops, callback, parameters);
        }

        /// <summary>
        /// Timers can be removed by integer identifier or by the node itself. ClearCallbackTimers
        /// hands over to the manager's Clear.
        /// </summary>
        public static void RemoveCallbackTimer(int identifier) {
            M_AppRT.CallbackTimerManager.RemoveCallbackTimer(identifier);
        }

        public static void RemoveCallbackTimer <T>(NCBTimerNode <T> timer) {
            M_AppRT.CallbackTimerManager.RemoveCallbackTimer <T> (timer);
        }

        public static void ClearCallbackTimers() {
            M_AppRT.CallbackTimerManager.Clear();
        }

        /// <summary>
        /// Adds only when the identifier is absent. A duplicate identifier is ignored without
        /// notice, keeping the earlier variables and callback.
        /// </summary>
        public static void AddIterativeUpdatablePersistenceObject <V1, V2>(string identifier, V1 variable_1, V2 variable_2, Func <NUPOIterative <V1, V2>, bool> update_iterative_callback) {
            bool lExists = AppRuntime.UpdatablePersistenceManager.Exists(identifier);
            if (!lExists) {
                AppRuntime.UpdatablePersistenceManager.AddIterativeUpdate <V1, V2>(identifier, variable_1, variable_2, update_iterative_callback);
            }
        }

        /// <summary>
        /// No existence check here, so a duplicate identifier is handled however the manager's Add
        /// handles it. The overload below reports it instead.
        /// </summary>
        public static void AddUpdatablePersistenceObject<T>(string identifier, T persistenceObject)
            where T: INUpdatablePersistenceObject {
            AppRuntime.UpdatablePersistenceManager.Add <T> (identifier, persistenceObject);
        }

        /// <summary>
        /// exists becomes true when the identifier was already registered, and in that case
        /// persistenceObject is not added.
        /// </summary>
        public static void AddUpdatablePersistenceObject <T>(string identifier, T persistenceObject, out bool exists)
            where T: INUpdatablePersistenceObject {
            exists = AppRuntime.UpdatablePersistenceManager.Exists(identifier);
            if (!exists) {
                AppRuntime.UpdatablePersistenceManager.Add <T> (identifier, persistenceObject);
            }
        }

        /// <summary>
        /// Asks the manager for the entry as T; a missing identifier or a different stored type is
        /// handled by the manager's Get.
        /// </summary>
        public static T GetUpdatablePersistenceObject<T>(string identifier)
            where T: INUpdatablePersistenceObject {
            return AppRuntime.UpdatablePersistenceManager.Get <T> (identifier);
        }

        /// <summary>
        /// An unknown identifier is a no-op because of the Exists check.
        /// </summary>
        public static void RemoveUpdatablePersistenceObject(string identifier) {
            bool lExists = AppRuntime.UpdatablePersistenceManager.Exists(identifier);
            if (lExists) {
                AppRuntime.UpdatablePersistenceManager.Remove(identifier);
            }
        }        

        /// <summary>
        /// The shorter ChangeScene overloads fill in the Normal load type and no onLoaded callback.
        /// The cast binds the bare null to the Action-typed parameter.
        /// </summary>
        public static void ChangeScene(NEnumScenes sceneIndex){
            M_AppRT.SceneManager.ChangeScene(sceneIndex, EnumNSceneLoadType.Normal, (Action)null);
        }

        public static void ChangeScene(NEnumScenes sceneIndex, NDynamicObject parameters){
            M_AppRT.SceneManager.ChangeScene(sceneIndex, EnumNSceneLoadType.Normal, null, parameters);
        }

        public static void ChangeScene(NEnumScenes sceneIndex, NDynamicObject parameters, Action onLoaded){
            M_AppRT.SceneManager.ChangeScene(sceneIndex, EnumNSceneLoadType.Normal, onLoaded, parameters);
        }

        /// <summary>
        /// Without parameters, the manager's three-argument ChangeScene is used.
        /// </summary>
        public static void ChangeScene(NEnumScenes sceneIndex, EnumNSceneLoadType loadType, Action onLoaded){
            M_AppRT.SceneManager.ChangeScene(sceneIndex, loadType, onLoaded);
        }

        public static void ChangeScene(NEnumScenes sceneIndex, EnumNSceneLoadType loadType, NDynamicObject parameters, Action onLoaded){
            M_AppRT.SceneManager.ChangeScene(sceneIndex, loadType, onLoaded, parameters);
        }

        public static void ChangeSceneAsync(NEnumScenes sceneIndex){
            M_AppRT.SceneManager.ChangeSceneAsync(sceneIndex, EnumNSceneLoadType.Normal, (Action)null);
        }

        public static void ChangeSceneAsync(NEnumScenes sceneIndex, NDynamicObject parameters){
            M_AppRT.SceneManager.ChangeSceneAsync(sceneIndex, EnumNSceneLoadType.Normal, null, parameters);
        }

        /// <summary>
        /// onLoaded comes before parameters here, the opposite order to ChangeScene(sceneIndex,
        /// parameters, onLoaded).
        /// </summary>
        public static void ChangeSceneAsync(NEnumScenes sceneIndex, Action onLoaded, NDynamicObject parameters){
            M_AppRT.SceneManager.ChangeSceneAsync(sceneIndex, EnumNSceneLoadType.Normal, onLoaded, parameters);
        }

        public static void ChangeSceneAsync(NEnumScenes sceneIndex, EnumNSceneLoadType loadType, Action onLoaded){
            M_AppRT.SceneManager.ChangeSceneAsync(sceneIndex, loadType, onLoaded);
        }

        /// <summary>
        /// Both loader variants forward to the manager with the target scene and the loader scene.
        /// The longer one also passes separate parameters for each.
        /// </summary>
        public static void ChangeSceneAsyncWithLoader(NEnumScenes sceneIndex, NEnumScenes loaderScene, Action onLoaded){
            M_AppRT.SceneManager.ChangeSceneAsyncWithLoader(sceneIndex, loaderScene, onLoaded);
        }

        public static void ChangeSceneAsyncWithLoader(NEnumScenes sceneIndex, NEnumScenes loaderScene, Action onLoaded, NDynamicObject parameters, NDynamicObject loader_parameters){
            M_AppRT.SceneManager.ChangeSceneAsyncWithLoader(sceneIndex, loaderScene, onLoaded, parameters, loader_parameters);
        }

        /// <summary>
        /// Loads the prefab through the resource manager and returns the instance made by
        /// NUnityUtils.Instantiate, not the loaded asset.
        /// </summary>
        public static GameObject InstantiatePreFab(string path){
            GameObject lObject = M_AppRT.ResourceManager.LoadPreFab(path);
            return NUnityUtils.Instantiate <GameObject> (lObject);
        }

        public static GameObject InstantiatePreFab(string path, string parentGameObject){
            // GameObject.Find returns null when no object of that name is active; the copy then
            // stays at the root, as the engine's Instantiate does for a null parent.
            GameObject lParent = GameObject.Find(parentGameObject);
            GameObject lObject = M_AppRT.ResourceManager.LoadPreFab(path);
            if (lParent == null) return NUnityUtils.Instantiate <GameObject> (lObject);
            GameObject lGO = NUnityUtils.Instantiate <GameObject> (lObject, lParent);
            lGO.transform.parent = lParent.transform;
            return lGO;
        }

        /// <summary>
        /// The parent goes straight to Instantiate, with no null check and no later transform
        /// assignment as in the string overload.
        /// </summary>
        public static GameObject InstantiatePreFab(string path, GameObject parentGameObject){
            GameObject lObject = M_AppRT.ResourceManager.LoadPreFab(path);
            GameObject lGO = NUnityUtils.Instantiate <GameObject> (lObject, parentGameObject);
            return lGO;
        }

        /// <summary>
        /// The position, and in the next overload the rotation, are handed to
        /// NUnityUtils.Instantiate.
        /// </summary>
        public static GameObject InstantiatePreFab(string path, Vector3 position){
            GameObject lObject = M_AppRT.ResourceManager.LoadPreFab(path);
            return NUnityUtils.Instantiate <GameObject> (lObject, position);
        }

        public static GameObject InstantiatePreFab(string path, Vector3 position, Quaternion rotation){
            GameObject lObject = M_AppRT.ResourceManager.LoadPreFab(path);
            return NUnityUtils.Instantiate <GameObject> (lObject, position, rotation);
        }

        /// <summary>
        /// Passes 0 for width and height and a null camera. The current scene's CaptureScreenshot
        /// decides what those values mean.
        /// </summary>
        public static void CaptureScreenshot(Action <Texture2D> callback){
            AppRuntime.SceneManager.CurrentScene.CaptureScreenshot(0, 0, null, callback);
        }

        public static void CaptureScreenshot(Camera camera, Action <Texture2D> callback){
            AppRuntime.SceneManager.CurrentScene.CaptureScreenshot(0, 0, camera, callback);
        }

        public static void CaptureScreenshot(int width, int height, Camera camera, Action <Texture2D> callback){
            AppRuntime.SceneManager.CurrentScene.CaptureScreenshot(width, height, camera, callback);
        }

        #region STORAGE UTILITY

        /// <summary>
        /// Storage operations forward by file name to the runtime's storage controller. The async
        /// variants hand their callback to the controller.
        /// </summary>
        public static NStorageFile CreateStorageFile(string fileName){
            return M_AppRT.StorageController.CreateFile(fileName);
        }

        public static void SaveStorageFile(string fileName){
            M_AppRT.StorageController.SaveFile(fileName);
        }

        public static void SaveAllStorageFiles(){
            M_AppRT.StorageController.SaveAllFiles();
        }

        public static void SaveStorageFileAsync(string fileName, Action onFinishSavingDataCallback){
            M_AppRT.StorageController.SaveFileAsync (fileName, onFinishSavingDataCallback);
        }

        public static void SaveAllStorageFilesAsync(Action onFinishSavingDataCallback){
            M_AppRT.StorageController.SaveAllFilesAsync (onFinishSavingDataCallback);
        }

        public static void OpenStorageFile(string fileName){
            M_AppRT.StorageController.OpenFile(fileName);
        }

        public static void EraseAllStorageData(){
            M_AppRT.StorageController.EraseAllSaveData();
        }

        #endregion

        /// <summary>
        /// Forwards to the runtime; this sets nothing here.
        /// </summary>
        public static void ChangeFrameRate(int targetFrameRate){
            M_AppRT.ChangeFrameRate(targetFrameRate);
        }

        #region DEBUG CONSOLE
        /// <summary>
        /// Each argument is appended followed by one space, so Log("Speed:", 2) yields "Speed: 2 "
        /// with a trailing space. The Unity console copy carries a bold "Log: " rich-text prefix.
        /// </summary>
        public static void Log(params object[] args){
            for(int lIt = 0; lIt < args.Length; ++lIt){
                M_LogStringBuilder.Append(args[lIt]).Append(" ");
            }

            string lText = M_LogStringBuilder.ToString();
            string lTextToDebugConsole = "<b>Log: </b>" + lText;

            // Like LogWarning and LogError, Log writes to the Unity console and the in-game console.
            UnityEngine.Debug.Log(lTextToDebugConsole);

            // The in-game console is optional. Without a runtime or a console, output reaches only
            // the Unity console. DebugConsole.Log gets both the plain and the prefixed text.
            if (M_AppRT != null && M_AppRT.DebugConsole != null) {
                M_AppRT.DebugConsole.Log(lText, lTextToDebugConsole);
            }

            // Empties the shared buffer so the next message does not start with this one's text.
            if (M_LogStringBuilder.Length > 0) {
                M_LogStringBuilder.Remove(0, M_LogStringBuilder.Length);
            }
        }

        /// <summary>
        /// Same flow as Log, with a yellow "Warning: " prefix, written through Debug.Log.
        /// </summary>
        public static void LogWarning(params object[] args) {
            for (int lIt = 0; lIt < args.Length; ++lIt) {
                M_LogStringBuilder.Append(args [lIt]).Append(" ");
            }

            string lText = M_LogStringBuilder.ToString();
            string lTextToDebugConsole = "<b><color=yellow>Warning: </color></b>" + lText;

            UnityEngine.Debug.Log(lTextToDebugConsole);

            if (M_AppRT != null) {
                if (M_AppRT.DebugConsole != null) {
                    M_AppRT.DebugConsole.Log(lText, lTextToDebugConsole);
                }
            }

            if (M_LogStringBuilder.Length > 0) {
                M_LogStringBuilder.Remove(0, M_LogStringBuilder.Length);
            }
        }

        /// <summary>
        /// Same flow as Log, with a red "Error: " prefix, also written through Debug.Log.
        /// </summary>
        public static void LogError(params object[] args) {
            for (int lIt = 0; lIt < args.Length; ++lIt) {
                M_LogStringBuilder.Append(args [lIt]).Append(" ");
            }

            string lText = M_LogStringBuilder.ToString();
            string lTextToDebugConsole = "<b><color=red>Error: </color></b>" + lText;

            UnityEngine.Debug.Log(lTextToDebugConsole);

            if (M_AppRT != null && M_AppRT.DebugConsole != null) {
                M_AppRT.DebugConsole.Log(lText, lTextToDebugConsole);
            }

            if (M_LogStringBuilder.Length > 0) {
                M_LogStringBuilder.Remove(0, M_LogStringBuilder.Length);
            }
        }

        #endregion
    }
}
