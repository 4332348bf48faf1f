/*
 * Holds one pending scene change and drives it through Unity's legacy level-loading calls. A Set
 * or SetAsync overload records the target scene, load type and callback. It also resolves each
 * scene from NSceneList into a build index or a name, plus a flag saying whether that scene is
 * already loaded. DoChangeScene then starts the change: blocking loads report to the scene manager
 * at once, async loads store an AsyncOperation, and a loader scene is loaded first when one was
 * given. SetSceneManagerPointer must run before DoChangeScene, and Update must then be called each
 * frame to start any deferred target load and report completion through OnLoadLevel.
 */
using System;

using Assets.Scripts.com.game.scenes.data;
using Assets.Scripts.com.dravazo.framewok.utils;

namespace Assets.Scripts.com.dravazo.framewok.core.kernel.sceneManager.data
{
	public class dtNScene
	{
		/// <summary>
		/// When true, Update does nothing, so an async change in progress is neither advanced nor
		/// reported; it is set from outside through IsWaitingForRemove.
		/// </summary>
		private bool mIsWaitingForRemove;
		private bool mIsLoadingScene;
		private bool mIsAsync;
		private bool mHasLoaderScene;
		private Action mOnLoadCallback;
		/// <summary>
		/// Set by ReadyToLoadNextScene and polled in Update; it is cleared once it allows the
		/// target load, so that load starts only once.
		/// </summary>
		private NBaseLoaderScene mLoaderScene;
		private NSceneManager mSceneManager;
		/// <summary>
		/// Non-null only while an async load started here is pending; Update reports completion
		/// when its isDone turns true.
		/// </summary>
		private UnityEngine.AsyncOperation mAsyncOperation;
		private NEnumScenes mSceneIndex;
		private NEnumScenes mLoaderSceneIndex;
		private EnumNSceneLoadType mSceneLoadType;
		private NDynamicObject mParameters;
		private NDynamicObject mLoaderParameters;

		private bool mIsCurrentLevel;
		/// <summary>
		/// Holds a boxed int build index when mSceneType is ByIndex, a string scene name when it is
		/// ByName, and null when it is None.
		/// </summary>
		private object mSceneIdentifier;
		private Type mScreenInstanceType;
		private EnumNSceneIdentifier mSceneType;

		/// <summary>
		/// The _Loader fields mirror the four above for the loader scene and are filled only by the
		/// SetAsync overload that takes a loader scene.
		/// </summary>
		private bool mIsCurrentLevel_Loader;
		private object mSceneIdentifier_Loader;
		private Type mScreenInstanceType_Loader;
		private EnumNSceneIdentifier mSceneType_Loader;

		public dtNScene()
		{
			mSceneIndex = NEnumScenes.None;
			mOnLoadCallback = null;
			mAsyncOperation = null;
			mSceneManager = null;
			mLoaderScene = null;

			mParameters = null;
			mLoaderParameters = null;

			mIsAsync = false;
			mIsLoadingScene = false;
			mIsWaitingForRemove = false;
			mHasLoaderScene = false;

			mLoaderSceneIndex = NEnumScenes.None;
			mSceneLoadType = EnumNSceneLoadType.Normal;

			mIsCurrentLevel_Loader = false;
			mSceneIdentifier_Loader = null;
			// Unresolved scenes report typeof(object) rather than null until Free runs.
			mScreenInstanceType_Loader = typeof(System.Object);
			mSceneType_Loader = EnumNSceneIdentifier.None;

			mIsCurrentLevel = false;
			mSceneIdentifier = null;
			mSceneType = EnumNSceneIdentifier.None;
			mScreenInstanceType = typeof(System.Object);
		}

		public NEnumScenes SceneIndex{ get { return mSceneIndex; } }
		public NEnumScenes LoaderSceneIndex{ get { return mLoaderSceneIndex; } }
		public bool IsAsync{ get { return mIsAsync; } }
		public bool IsLoadingScene { get { return mIsLoadingScene; } }
		public bool HasLoaderScene { get { return mHasLoaderScene; } }
		public Action OnLoadCallback { get { return mOnLoadCallback; } }
		public NDynamicObject Parameters { get { return mParameters; } }
		public NDynamicObject LoaderParameters { get { return mLoaderParameters; } }

		public bool IsCurrentLevel { get { return mIsCurrentLevel; } }
		public Type ScreenInstanceType { get { return mScreenInstanceType; } }

		public bool IsCurrentLevel_Loader { get { return mIsCurrentLevel_Loader; } }
		public Type ScreenInstanceType_Loader { get { return mScreenInstanceType_Loader; } }

		public bool IsWaitingForRemove{ get{ return mIsWaitingForRemove; } set{ mIsWaitingForRemove = value; } }

		internal void SetParameters(NDynamicObject parameters)
		{
			mParameters = parameters;
		}

		internal void SetParameters(NDynamicObject parameters, NDynamicObject loader_parameters)
		{
			mParameters = parameters;
			mLoaderParameters = loader_parameters;
		}

		internal void SetSceneManagerPointer(NSceneManager sceneManager)
		{
			mSceneManager = sceneManager;
		}

		/// <summary>
		/// Records a blocking load; the scene's identifier and current-level flag are resolved now,
		/// so they reflect the level loaded at this call, not at DoChangeScene time.
		/// </summary>
		internal void Set(NEnumScenes scene, EnumNSceneLoadType loadType, Action onLoadScene)
		{
			mSceneIndex = scene;
			mSceneLoadType = loadType;
			mOnLoadCallback = onLoadScene;
			mLoaderSceneIndex = NEnumScenes.None;

			dtSceneNode l_sceneData = NSceneList.GetScene(scene);
			GetProcessedLevelData(ref l_sceneData, out mIsCurrentLevel, out mSceneType, out mSceneIdentifier, out mScreenInstanceType);
		}

		internal void SetAsync(NEnumScenes scene, EnumNSceneLoadType loadType, Action onLoadScene)
		{
			mSceneIndex = scene;
			mIsAsync = true;
			mSceneLoadType = loadType;
			mOnLoadCallback = onLoadScene;
			mLoaderSceneIndex = NEnumScenes.None;

			dtSceneNode l_sceneData = NSceneList.GetScene(mSceneIndex);
			GetProcessedLevelData(ref l_sceneData, out mIsCurrentLevel, out mSceneType, out mSceneIdentifier, out mScreenInstanceType);
		}

		internal void SetAsync(NEnumScenes scene, EnumNSceneLoadType loadType, NEnumScenes loaderScene, Action onLoadScene)
		{
			mIsAsync = true;
			mSceneIndex = scene;
			mLoaderSceneIndex = loaderScene;
			mSceneLoadType = loadType;
			mOnLoadCallback = onLoadScene;
			// A loader scene counts only when it is not NEnumScenes.None; DoChangeScene and Update
			// branch on this flag.
			mHasLoaderScene = mLoaderSceneIndex != NEnumScenes.None;

			dtSceneNode l_sceneData = NSceneList.GetScene(mSceneIndex);
			GetProcessedLevelData(ref l_sceneData, out mIsCurrentLevel, out mSceneType, out mSceneIdentifier, out mScreenInstanceType);
			l_sceneData = NSceneList.GetScene(mLoaderSceneIndex);
			GetProcessedLevelData(ref l_sceneData, out mIsCurrentLevel_Loader, out mSceneType_Loader, out mSceneIdentifier_Loader, out mScreenInstanceType_Loader);
		}

		/// <summary>
		/// Must follow a Set or SetAsync call and SetSceneManagerPointer, because it reads the
		/// resolved identifier and calls into the manager.
		/// </summary>
		internal void DoChangeScene()
		{
			mIsLoadingScene = true;

			// If the target is already the loaded level, no Unity load is started for it.
			if(!mIsCurrentLevel)
			{
				switch(mSceneType)
				{
				case EnumNSceneIdentifier.ByIndex:
					// Async index loads ignore any loader scene and are finished by Update polling
					// mAsyncOperation.
					if(mIsAsync)
					{
						switch(mSceneLoadType)
						{
						case EnumNSceneLoadType.Normal:
							mAsyncOperation = UnityEngine.Application.LoadLevelAsync((int)mSceneIdentifier);
							break;
						case EnumNSceneLoadType.Additive:
							mAsyncOperation = UnityEngine.Application.LoadLevelAdditiveAsync((int)mSceneIdentifier);
							break;
						}
					}
					else
					{
						switch(mSceneLoadType)
						{
						case EnumNSceneLoadType.Normal:
							// Blocking loads are followed straight away by OnLoadLevel, so the
							// manager is told within this same call.
							UnityEngine.Application.LoadLevel((int)mSceneIdentifier);
							mSceneManager.OnLoadLevel(this);
							break;
						case EnumNSceneLoadType.Additive:
							UnityEngine.Application.LoadLevelAdditive((int)mSceneIdentifier);
							mSceneManager.OnLoadLevel(this);
							break;
						}
					}
					break;
				case EnumNSceneIdentifier.ByName:
					if(mIsAsync)
					{
						// With a loader scene, only the loader is loaded now, additively; the
						// target load waits in Update until the loader scene passed to
						// ReadyToLoadNextScene reports CanLoadNextScene.
						if(mHasLoaderScene)
						{
							// The cast requires the loader scene to have been resolved by name.
							UnityEngine.Application.LoadLevelAdditive((string)mSceneIdentifier_Loader);
							mSceneManager.OnLoadLoaderLevel(this);
						}
						else
						{
							switch(mSceneLoadType)
							{
							case EnumNSceneLoadType.Normal:
								mAsyncOperation = UnityEngine.Application.LoadLevelAsync((string)mSceneIdentifier);
								break;
							case EnumNSceneLoadType.Additive:
								mAsyncOperation = UnityEngine.Application.LoadLevelAdditiveAsync((string)mSceneIdentifier);
								break;
							}
						}
					}
					else
					{
						switch(mSceneLoadType)
						{
						case EnumNSceneLoadType.Normal:
							UnityEngine.Application.LoadLevel((string)mSceneIdentifier);
							mSceneManager.OnLoadLevel(this);
							break;
						case EnumNSceneLoadType.Additive:
							UnityEngine.Application.LoadLevelAdditive((string)mSceneIdentifier);
							mSceneManager.OnLoadLevel(this);
							break;
						}
					}
					break;
				}
			}
			else if(mHasLoaderScene)
			{
				// The target is already loaded, yet the loader is still shown, and Update can
				// later start the target load by name once the loader allows it.
				UnityEngine.Application.LoadLevelAdditive((string)mSceneIdentifier_Loader);
				mSceneManager.OnLoadLoaderLevel(this);
			}
			else
			{
				// There is nothing to load, so completion is reported at once.
				mSceneManager.OnLoadLevel(this);
			}
		}

		/// <summary>
		/// Hands over the loader scene whose CanLoadNextScene flag Update polls before starting the
		/// target load.
		/// </summary>
		internal void ReadyToLoadNextScene(NBaseLoaderScene loaderScene)
		{
			mLoaderScene = loaderScene;
		}

		internal void Update(float dt)
		{
			// Only async changes that DoChangeScene has started and that are not marked for
			// removal are advanced.
			if(mIsAsync && mIsLoadingScene && !mIsWaitingForRemove)
			{
				if(mLoaderScene != null && mLoaderScene.CanLoadNextScene)
				{
					mLoaderScene = null;
					switch(mSceneLoadType)
					{
					case EnumNSceneLoadType.Normal:
						// The deferred load is by name, matching the ByName loader branch of
						// DoChangeScene.
						mAsyncOperation = UnityEngine.Application.LoadLevelAsync((string)mSceneIdentifier);
						break;
					case EnumNSceneLoadType.Additive:
						mAsyncOperation = UnityEngine.Application.LoadLevelAdditiveAsync((string)mSceneIdentifier);
						break;
					}
				}

				if(mAsyncOperation != null)
				{
					if(mAsyncOperation.isDone)
					{
						mSceneManager.OnLoadLevel(this);
						// Clearing mIsAsync stops every later Update from doing work for this
						// change, so OnLoadLevel is reported once.
						mIsAsync = false;
						mAsyncOperation = null;
					}
				}
			}
		}

		/// <summary>
		/// Drops references so the scene manager, callback and loader scene can be released;
		/// ScreenInstanceType and its loader counterpart read null afterwards.
		/// </summary>
		internal void Free()
		{
			mAsyncOperation = null;
			mOnLoadCallback = null;
			mSceneManager = null;
			mLoaderScene = null;

			mSceneIdentifier = null;
			mSceneIdentifier_Loader = null;
			mScreenInstanceType = null;
			mScreenInstanceType_Loader = null;
		}

		/// <summary>
		/// Resolves a scene node into how to load it. Example: a WasInstanced node whose SceneName
		/// is the boxed int 3 gives ByIndex, identifier 3, and isCurrentLevel true only when
		/// Unity's loadedLevel is 3; a node that is not WasInstanced leaves None, null and false.
		/// </summary>
		private static void GetProcessedLevelData(ref dtSceneNode sceneData, out bool isCurrentLevel, out EnumNSceneIdentifier sceneType, out object sceneIdentifier, out Type screenInstanceType)
		{
			sceneType = EnumNSceneIdentifier.None;
			sceneIdentifier = null;
			isCurrentLevel = false;
			screenInstanceType = sceneData.SceneType;

			int l_sceneIndex = -1;
			string l_sceneName = string.Empty;
			
			if(sceneData.WasInstanced)
			{
				object l_identifier = sceneData.SceneName;
				
				// An int SceneName means a build index; any other value is cast to string and used
				// as a scene name.
				if(l_identifier is int)
				{
					l_sceneIndex = (int)l_identifier;
					sceneType = EnumNSceneIdentifier.ByIndex;
				}
				else if(l_sceneName != null)
				{
					l_sceneName = (string)l_identifier;
					sceneType = EnumNSceneIdentifier.ByName;
				}
			}

			if(sceneType == EnumNSceneIdentifier.ByIndex)
			{
				sceneIdentifier = l_sceneIndex;
				isCurrentLevel = UnityEngine.Application.loadedLevel == l_sceneIndex;
			}
			else if(sceneType == EnumNSceneIdentifier.ByName)
			{
				sceneIdentifier = l_sceneName;
				isCurrentLevel = UnityEngine.Application.loadedLevelName == l_sceneName;
			}
		}
	}
}
