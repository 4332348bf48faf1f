/*
 * Queues scene-change requests, builds scene objects by reflection, and drives the active scene
 * and an optional loader scene each frame, forwarding keyboard, focus, pause and quit events to
 * both. A ChangeScene* call adds a dtNScene request to mSceneBuffer. Update starts the first
 * waiting request through InternalChangeScene, which calls DoChangeScene on it. OnLoadLevel or
 * OnLoadLoaderLevel store the request in mPersistenceSceneData and set loading flags, and
 * ChangedAppScene adds OnChangedAppScene. Once both kinds of flag are set, the next Update calls
 * CreateScreen, then clears the request and resets mSMCurrentState to None.
 */
namespace Assets.Scripts.com.dravazo.framewok.core.kernel.sceneManager {
	using System.Collections.Generic;
	using System;
	
	using com.game.scenes.data;
	using com.dravazo.framewok.components.scene;
	using com.dravazo.framewok.core.events;
	using com.dravazo.framewok.core.kernel.sceneManager.data;
	using com.dravazo.framework.core.input.keyboard;
	using com.dravazo.framework.core.input.touch;
	using com.dravazo.framework.core.kernel;
	using com.dravazo.framewok.core.kernel.sceneManager;
	using com.dravazo.framewok.utils;


	public sealed class NSceneManager {
		private NAppRuntime mAppRT;
		/// <summary>
		/// Pending requests in arrival order. The ChangeScene* methods skip an index that is
		/// already queued, so each scene index appears at most once. An entry leaves the list in
		/// Update once it reports IsWaitingForRemove.
		/// </summary>
		private List<dtNScene> mSceneBuffer;
		/// <summary>
		/// Counts creations for each scene index. The first creation stores 0, the second 1, and so
		/// on, so a count of 0 marks the first instance of that scene.
		/// </summary>
		private Dictionary<NEnumScenes, int> mScenesCreationsAnalizer;
		/// <summary>
		/// Becomes true when a buffered request starts and false when an entry is removed. While it
		/// is true, Update's buffer loop stops after the current entry, so later requests wait.
		/// </summary>
		private bool mInternalLoadingScene;
		/// <summary>
		/// Bit flags combined with |. Update tests them with &amp; and resets them to None after it
		/// creates a screen.
		/// </summary>
		private EnumNSceneManagerState mSMCurrentState;
		/// <summary>
		/// The request whose screen is about to be built. InmediatlyChangeScene, OnLoadLevel and
		/// OnLoadLoaderLevel set it, and Update consumes it.
		/// </summary>
		private dtNScene mPersistenceSceneData;
		private NBaseScene mCurrentScene;
		private NBaseLoaderScene mCurrentLoaderScene;
		private NKeyboardHandler mKeyboardHandler;
		private NTouchCollection mTouchCollection;

		/* Public Properties ------------------------------------------ */
		public NBaseScene CurrentScene {
			get{ return mCurrentScene; }
		}

		public NBaseLoaderScene CurrentLoaderScene {
			get{ return mCurrentLoaderScene; }
		}

		public NTouchCollection TouchCollection {
			get { return mTouchCollection; }
		}

		public bool IsChangingScene {
			// Reports a change in progress while any request is queued, any state flag is set, or
			// a loader scene is still alive.
			get { return (mSceneBuffer.Count != 0 || mSMCurrentState != EnumNSceneManagerState.None || mCurrentLoaderScene != null); }
		}






		public NSceneManager(NAppRuntime appRT) {
			this.mAppRT = appRT;
			this.mInternalLoadingScene = false;
			this.mSceneBuffer = new List<dtNScene>();
			this.mScenesCreationsAnalizer = new Dictionary<NEnumScenes, int>();

			this.mSMCurrentState = EnumNSceneManagerState.None;
			this.mKeyboardHandler = new NKeyboardHandler();
			// All three key events are routed to a single handler, which branches on the event
			// kind.
			this.mKeyboardHandler.AddEventListener(NTouchEvent.Pressed, this.OnKeyboardHandler);
			this.mKeyboardHandler.AddEventListener(NTouchEvent.Pressing, this.OnKeyboardHandler);
			this.mKeyboardHandler.AddEventListener(NTouchEvent.Release, this.OnKeyboardHandler);


			this.mTouchCollection = new NTouchCollection();
		}


		private event CallbackFunction mOnChangedScene;
		private event CallbackFunction mOnPreChangedScene;
		private event CallbackFunctionKeyboard mOnKeyboard_Press;
		private event CallbackFunctionKeyboard mOnKeyboard_Pressing;
		private event CallbackFunctionKeyboard mOnKeyboard_Release;







		/// <summary>
		/// Looks up the currently loaded Unity level by name and creates its screen at once. This
		/// skips the buffer, so no pre-change event is raised.
		/// </summary>
		internal void Initialize() {
			string path = UnityEngine.Application.loadedLevelName;
			NEnumScenes index = NSceneList.GetSceneEnumaratorByName(UnityEngine.Application.loadedLevelName);
			this.InmediatlyChangeScene(index, EnumNSceneLoadType.Normal, null);
		}



		/// <summary>
		/// Only the two scene events are handled; any other value is ignored.
		/// </summary>
		internal void AddEventListener(EnumNSceneEvents sceneEvents, CallbackFunction target) {
			switch(sceneEvents) {
				case EnumNSceneEvents.OnChangedScene:
					this.mOnChangedScene += target;
					break;
				case EnumNSceneEvents.OnPreChangedScene:
					this.mOnPreChangedScene += target;
					break;
			}
		}


		internal void RemoveEventListener(EnumNSceneEvents sceneEvents, CallbackFunction target) {
			switch(sceneEvents) {
				case EnumNSceneEvents.OnChangedScene:
					this.mOnChangedScene -= target;
					break;
				case EnumNSceneEvents.OnPreChangedScene:
					this.mOnPreChangedScene -= target;
					break;
			}
		}





		/// <summary>
		/// Any NTouchEvent other than Pressed, Pressing or Release is ignored.
		/// </summary>
		public void AddEventListener_Keyboard(NTouchEvent tEvent, CallbackFunctionKeyboard target) {
			switch(tEvent) {
				case NTouchEvent.Pressed:
					this.mOnKeyboard_Press += target;
					break;
				case NTouchEvent.Pressing:
					this.mOnKeyboard_Pressing += target;
					break;
				case NTouchEvent.Release:
					this.mOnKeyboard_Release += target;
					break;
			}
		}

		public void RemoveEventListener_Keyboard(NTouchEvent tEvent, CallbackFunctionKeyboard target) {
			switch(tEvent) {
				case NTouchEvent.Pressed:
					this.mOnKeyboard_Press -= target;
					break;
				case NTouchEvent.Pressing:
					this.mOnKeyboard_Pressing -= target;
					break;
				case NTouchEvent.Release:
					this.mOnKeyboard_Release -= target;
					break;
			}
		}

		/// <summary>
		/// Nothing is dispatched while there is no current scene, even if a loader scene exists.
		/// Otherwise the event goes to the scene, then the loader scene, then the subscribers.
		/// </summary>
		private void OnKeyboardHandler(NTouchEvent tEvent, EnumNKeyCode keyCode) {
			
			if(mCurrentScene != null) {
				switch(tEvent) {
					case NTouchEvent.Pressed:
						if(mCurrentScene != null) {
							this.mCurrentScene.OnKeyPressed(tEvent, keyCode);
						}

						if(mCurrentLoaderScene != null) {
							this.mCurrentLoaderScene.OnKeyPressed(tEvent, keyCode);
						}

						if(mOnKeyboard_Press != null) {
							this.mOnKeyboard_Press(tEvent, keyCode);
						}
						break;

					case NTouchEvent.Pressing:
						if(mCurrentScene != null) {
							this.mCurrentScene.OnKeyPressing(tEvent, keyCode);
						}

						if(mCurrentLoaderScene != null) {
							this.mCurrentLoaderScene.OnKeyPressing(tEvent, keyCode);
						}

						if(mOnKeyboard_Pressing != null) {
							this.mOnKeyboard_Pressing(tEvent, keyCode);
						}
						break;
					case NTouchEvent.Release:
						if(mCurrentScene != null) {
							this.mCurrentScene.OnKeyRelease(tEvent, keyCode);
						}

						if(mCurrentLoaderScene != null) {
							this.mCurrentLoaderScene.OnKeyRelease(tEvent, keyCode);
						}

						if(mOnKeyboard_Release != null) {
							this.mOnKeyboard_Release(tEvent, keyCode);
						}
						break;
				}
			}
		}

		/// <summary>
		/// Linear search that returns the first entry with a matching index, or null.
		/// </summary>
		private dtNScene GetSceneInBuffer(NEnumScenes sceneIndex) {
			dtNScene scene = null;

			for(int i = 0; i < mSceneBuffer.Count; i++) {
				dtNScene s = mSceneBuffer[i];

				if(s != null && s.SceneIndex == sceneIndex) {
					scene = s;
					break;
				}
			}

			return scene;
		}

		/// <summary>
		/// Adds OnChangedAppScene. Update needs this flag together with a loading flag before it
		/// builds the new screen.
		/// </summary>
		internal  void ChangedAppScene(NUnityScene mas) {
			mSMCurrentState = mSMCurrentState | EnumNSceneManagerState.OnChangedAppScene;
		}

		/// <summary>
		/// Builds a request and creates its screen within this call, without using the buffer or
		/// the state flags.
		/// </summary>
		internal void InmediatlyChangeScene(NEnumScenes sceneIndex, EnumNSceneLoadType loadType, Action onLoad) {
			dtNScene scene = new dtNScene();
			scene.Set(sceneIndex, loadType, onLoad);
			scene.SetSceneManagerPointer(this);
			this.mPersistenceSceneData = scene;
			this.CreateScreen(this.mPersistenceSceneData, false);
		}

		/// <summary>
		/// If a request for this index is already queued, the call does nothing, and the new onLoad
		/// is dropped.
		/// </summary>
		public void ChangeScene(NEnumScenes sceneIndex, EnumNSceneLoadType loadType, Action onLoad) {

			dtNScene scene = this.GetSceneInBuffer(sceneIndex);

			if(scene == null) {
				dtNScene _scene = new dtNScene();
				_scene.Set(sceneIndex, loadType, onLoad);
				_scene.SetSceneManagerPointer(this);
				this.mSceneBuffer.Add(_scene);
			}
		}


		public void ChangeScene(NEnumScenes sceneIndex, EnumNSceneLoadType loadType, Action onLoad, NDynamicObject parameters) {

			dtNScene scene = this.GetSceneInBuffer(sceneIndex);

			if(scene == null) {
				dtNScene _scene = new dtNScene();
				// These parameters are later passed to the scene's constructor in CreateScreen.
				_scene.SetParameters(parameters);
				_scene.Set(sceneIndex, loadType, onLoad);
				_scene.SetSceneManagerPointer(this);
				this.mSceneBuffer.Add(_scene);
			}
		}

		public void ChangeSceneAsync(NEnumScenes sceneIndex, EnumNSceneLoadType loadType, Action onLoad) {

			dtNScene scene = this.GetSceneInBuffer(sceneIndex);
			if(scene == null) {
				dtNScene _scene = new dtNScene();
				// Uses SetAsync in place of Set; otherwise the queuing and duplicate rule are the
				// same as ChangeScene.
				_scene.SetAsync(sceneIndex, loadType, onLoad);
				_scene.SetSceneManagerPointer(this);
				this.mSceneBuffer.Add(_scene);
			}
		}

		public void ChangeSceneAsync(NEnumScenes sceneIndex, EnumNSceneLoadType loadType, Action onLoad, NDynamicObject parameters) {
			dtNScene scene = this.GetSceneInBuffer(sceneIndex);

			if(scene == null) {
				dtNScene _scene = new dtNScene();
				_scene.SetParameters(parameters);
				_scene.SetAsync(sceneIndex, loadType, onLoad);
				_scene.SetSceneManagerPointer(this);
				this.mSceneBuffer.Add(_scene);
			}
		}

		/// <summary>
		/// The load type is always Normal. The loader scene is created first, through the
		/// OnLoadLoaderLevel path, before the target scene.
		/// </summary>
		public void ChangeSceneAsyncWithLoader(NEnumScenes sceneIndex, NEnumScenes loaderScene, Action onLoad) {

			dtNScene scene = this.GetSceneInBuffer(sceneIndex);

			if(scene == null) {
				dtNScene _scene = new dtNScene();
				_scene.SetAsync(sceneIndex, EnumNSceneLoadType.Normal, loaderScene, onLoad);
				_scene.SetSceneManagerPointer(this);
				this.mSceneBuffer.Add(_scene);
			}
		}

		public void ChangeSceneAsyncWithLoader(NEnumScenes sceneIndex, NEnumScenes loaderScene, Action onLoad, NDynamicObject parameters, NDynamicObject loader_parameters) {

			dtNScene scene = this.GetSceneInBuffer(sceneIndex);

			if(scene == null) {
				dtNScene _scene = new dtNScene();
				// loader_parameters go to the loader scene's constructor and parameters go to the
				// target scene's constructor.
				_scene.SetParameters(parameters, loader_parameters);
				_scene.SetAsync(sceneIndex, EnumNSceneLoadType.Normal, loaderScene, onLoad);
				_scene.SetSceneManagerPointer(this);
				this.mSceneBuffer.Add(_scene);
			}
		}



		private void InternalChangeScene(dtNScene scene) {
			// Set before the event so that Update's buffer loop stops after this entry. The
			// pre-change arguments carry the request but no scene.
			this.mInternalLoadingScene = true;

			if(mOnPreChangedScene != null) {
				dtSceneManagerArguments args;
				args.Scene = null;
				args.SceneData = scene;
				this.mOnPreChangedScene(EnumNSceneEvents.OnPreChangedScene, args);
			}
			scene.DoChangeScene();
		}

		/// <summary>
		/// Builds either the main screen or the loader screen from the request. The current scene
		/// is freed only when a main screen is built, so a loader can run beside the outgoing
		/// scene.
		/// </summary>
		private void CreateScreen(dtNScene scene, bool isLoaderScene) {
			Type st = isLoaderScene ? scene.ScreenInstanceType_Loader : scene.ScreenInstanceType;
			NEnumScenes sceneIndex =  isLoaderScene ? scene.LoaderSceneIndex : scene.SceneIndex;

			NBaseScene s = null;

			if(mCurrentScene != null && !isLoaderScene) {
				WrapperReference.Log("<b>The UnityScene: " + this.mCurrentScene.SceneType.ToString() + " is Releasing.</b>");
				this.mCurrentScene.Free();
				this.mCurrentScene = null;
			}

			int idx = 0;

			bool hasParaConstructor, isEmptyParaConstructor;
			NCommon.HasParameterConstructor(st, out isEmptyParaConstructor, out hasParaConstructor);

			NDynamicObject p = isLoaderScene ? scene.LoaderParameters : scene.Parameters;

			// Tests the parameters chosen for this screen, so a loader gets its LoaderParameters
			// whether or not the main scene has any.
			bool hasParameters = !(p == null);

			// Constructor choice: with no parameter constructor, the default one is used. When
			// parameters exist, they are passed as the single argument. Otherwise the default
			// constructor is used when the empty flag is set, and a single null is passed when it
			// is not.
			if(!hasParaConstructor) {
				s = InstanceScene(st, null);
			} else if(hasParameters) {
				s = InstanceScene(st, new object[] { p });
			} else {
				if(isEmptyParaConstructor) {
					s = InstanceScene(st, null);
				} else {
					s = InstanceScene(st, new object[] { null });
				}

			}

			if(isLoaderScene) {
				this.mCurrentLoaderScene = (NBaseLoaderScene)s;
			} else {
				this.mCurrentScene = s;
			}


			// Example: the first creation of a scene stores 0; building it again raises the count
			// to 1, so OnPreExecutionOnce is skipped.
			if(this.mScenesCreationsAnalizer.ContainsKey(sceneIndex)) {
				this.mScenesCreationsAnalizer[sceneIndex]++;	
			} else {
				this.mScenesCreationsAnalizer[sceneIndex] = 0;
			}

			idx = this.mScenesCreationsAnalizer[sceneIndex];
			string t = isLoaderScene ? "Loader " : string.Empty;
			WrapperReference.Log("<b>The " + t + "UnityScene(" + idx + "): " + sceneIndex.ToString() + " is now Active.</b>");

			// Every screen is bound to the runtime's MainAppScene under its own scene index.
			s.SetUnityScene(mAppRT.MainAppScene, sceneIndex);

			// OnPreExecutionOnce runs only on the first creation of each scene index for the life
			// of this manager; Initialize runs every time.
			if(idx == 0) {
				s.OnPreExecutionOnce();
			}
			s.Initialize();

			// Subscribers hear about main scenes only; building a loader raises no OnChangedScene.
			if(!isLoaderScene && mOnChangedScene != null) {
				dtSceneManagerArguments args;
				args.Scene = s;
				args.SceneData = null;
				this.mOnChangedScene(EnumNSceneEvents.OnChangedScene, args);
			}
		}

		/// <summary>
		/// Stores the request and flags a loader load. Update later builds the loader screen and
		/// passes it back through ReadyToLoadNextScene.
		/// </summary>
		internal void OnLoadLoaderLevel(dtNScene sceneData) {
			this.mPersistenceSceneData = sceneData;
			this.mSMCurrentState = mSMCurrentState | EnumNSceneManagerState.OnLevelLoaderLoading;
		}


		/// <summary>
		/// Both loading flags lead to the same creation path in Update. HasLoaderScene makes Update
		/// tell the loader once the new scene exists.
		/// </summary>
		internal void OnLoadLevel(dtNScene sceneData) {
			this.mPersistenceSceneData = sceneData;

			if(this.mPersistenceSceneData.IsCurrentLevel) {
				this.mSMCurrentState = mSMCurrentState | EnumNSceneManagerState.OnCurrentLevelLoading;
			} else {
				this.mSMCurrentState = mSMCurrentState | EnumNSceneManagerState.OnLevelLoading;
			}

			if(sceneData.HasLoaderScene) {
				this.mSMCurrentState = mSMCurrentState | EnumNSceneManagerState.HasLoaderScene;
			}
		}


		/* Callback Events */
		internal void OnApplicationFocus(NApplicationFocusEvent focusStatus) {
			// Focus, pause and quit are forwarded to whichever of the two scenes are present.
			if(mCurrentScene != null) {
				this.mCurrentScene.OnApplicationFocus(focusStatus);
			}

			if(mCurrentLoaderScene != null) {
				this.mCurrentLoaderScene.OnApplicationFocus(focusStatus);
			}
		}

		internal void OnApplicationPause(NApplicationPauseEvent pauseStatus) {
			if(mCurrentScene != null) {
				this.mCurrentScene.OnApplicationPause(pauseStatus);
			}

			if(mCurrentLoaderScene != null) {
				this.mCurrentLoaderScene.OnApplicationPause(pauseStatus);
			}
		}

		internal void OnApplicationQuit() {
			if(mCurrentScene != null) {
				this.mCurrentScene.OnApplicationQuit();
			}

			if(mCurrentLoaderScene != null) {
				this.mCurrentLoaderScene.OnApplicationQuit();
			}
		}

		internal void DestroyScene(NUnityScene mainAppScene) {
			// Only a scene object bound to the given Unity scene is destroyed.
			if(mCurrentScene != null && this.mCurrentScene.UnityScene == mainAppScene)
				this.mCurrentScene.DestroyScene();
			if(mCurrentLoaderScene != null && this.mCurrentLoaderScene.UnityScene == mainAppScene)
				this.mCurrentLoaderScene.DestroyScene();
		}


		/// <summary>
		/// Runs in a fixed order: input first, then the request buffer, then screen creation from
		/// the state flags, then the scene updates. A newly created scene therefore gets its first
		/// Update in the same frame.
		/// </summary>
		public void Update(float dt) {
			if(mTouchCollection != null) {
				this.mTouchCollection.Update(dt);
			}

			if(mKeyboardHandler != null) {
				this.mKeyboardHandler.Update(dt);
			}

			// Example: with buffer [A, B], A starts and the loop breaks, so B waits. In a later
			// frame A is removed: i goes back to -1 and the flag clears, so B, now at index 0,
			// starts in that same frame.
			for(int i = 0; i < this.mSceneBuffer.Count; i++) {
				dtNScene s = this.mSceneBuffer[i];

				if(s.SceneIndex != NEnumScenes.None) {
					if(!s.IsLoadingScene) {
						InternalChangeScene(s);
					} else {
						if(s.IsWaitingForRemove)  {
							s.Free();
							s = null;

							this.mSceneBuffer.RemoveAt(i);
							// Stepping back keeps the loop on the entry that moved into the
							// removed slot.
							i--;

							this.mInternalLoadingScene = false;
						} else {
							s.Update(dt);
						}
					}
				}
				if(this.mInternalLoadingScene) {
					break;
				}
			}

			/* Check if the scene has to change */
			if((mSMCurrentState & EnumNSceneManagerState.OnChangedAppScene) == EnumNSceneManagerState.OnChangedAppScene) {
				// Requires OnChangedAppScene as well as a loading flag, so the screen is built
				// only after both callbacks have arrived.
				if((mSMCurrentState & EnumNSceneManagerState.OnLevelLoading) == EnumNSceneManagerState.OnLevelLoading ||
				   (mSMCurrentState & EnumNSceneManagerState.OnCurrentLevelLoading) == EnumNSceneManagerState.OnCurrentLevelLoading) {
					// The order matters: build the screen, run onLoad, give the loader the new
					// scene, then mark the request for removal and free it.
					this.CreateScreen(this.mPersistenceSceneData, false);

					if(this.mPersistenceSceneData.OnLoadCallback != null) {
						this.mPersistenceSceneData.OnLoadCallback();
					}

					if((mSMCurrentState & EnumNSceneManagerState.HasLoaderScene) == EnumNSceneManagerState.HasLoaderScene) {
						if(this.mCurrentLoaderScene != null)
							this.mCurrentLoaderScene.OnLoadedScene(this.mCurrentScene, this.mPersistenceSceneData);
					}


					// Marking the request lets the buffer loop remove it, if it is the queued
					// entry, in a later frame.
					this.mPersistenceSceneData.IsWaitingForRemove = true;

					if(this.mPersistenceSceneData != null)
						this.mPersistenceSceneData.Free();
					this.mPersistenceSceneData = null;
					this.mSMCurrentState = EnumNSceneManagerState.None;
				} else if((mSMCurrentState & EnumNSceneManagerState.OnLevelLoaderLoading) == EnumNSceneManagerState.OnLevelLoaderLoading) {
					// Builds only the loader screen; the main scene stays in place until the
					// target level loads.
					this.CreateScreen(this.mPersistenceSceneData, true);

					this.mPersistenceSceneData.ReadyToLoadNextScene(mCurrentLoaderScene);
					this.mPersistenceSceneData = null;
					this.mSMCurrentState = EnumNSceneManagerState.None;
				}
			}


			/* Check if has to do changes in Next Scene */
			if(mCurrentScene != null) {
				this.mCurrentScene.Update(dt);
			}


			if(mCurrentLoaderScene != null) {
				// A loader that asks to be destroyed is freed here, and no longer gets Update or
				// LateUpdate calls.
				if(this.mCurrentLoaderScene.DestroyLoaderScene) {
					this.mCurrentLoaderScene.Free();
					this.mCurrentLoaderScene = null;
				} else {
					this.mCurrentLoaderScene.Update(dt);
				}
			}
		}

		public void LateUpdate(float dt) {
			// Runs after Update each frame for both scenes when present.
			if(mCurrentScene != null) {
				this.mCurrentScene.LateUpdate(dt);
			}

			if(mCurrentLoaderScene != null) {
				this.mCurrentLoaderScene.LateUpdate(dt);
			}
		}


		public void Free() {
			// Frees both scenes and drops the references to them, the runtime and the buffer.
			if(mCurrentScene != null) {
				this.mCurrentScene.Free();
			}
			if(mCurrentLoaderScene != null) {
				this.mCurrentLoaderScene.Free();
			}
			this.mCurrentScene = null;
			this.mCurrentLoaderScene = null;
			this.mAppRT = null;
			this.mSceneBuffer = null;
		}

		//  Private Members

		private static NBaseScene InstanceScene(Type type, object[] parameters) {
			// Null parameters select the parameterless constructor; otherwise the constructor
			// matching the arguments is used. On failure, the inner exception text, which holds a
			// constructor's own exception wrapped by reflection, is logged and rethrown in a new
			// Exception.
			NBaseScene scene = null;
			try {
				bool hasParameters = parameters != null;

				if(!hasParameters) {
					scene = (NBaseScene)Activator.CreateInstance(type);
				} else {
					scene = (NBaseScene)Activator.CreateInstance(type, parameters);
				}
			} catch(Exception e) {
				string ex = e.InnerException != null ? e.InnerException.ToString() : e.ToString();
				string ex2 = e.Message;
				WrapperReference.LogError(ex);
				throw new Exception("NSceneManager::InstanceScene> " + ex);
			}
			return scene;
		}

		/// <summary>
		/// Signatures used for scene-change subscribers and keyboard subscribers.
		/// </summary>
		public delegate void CallbackFunction(EnumNSceneEvents sceneEvents, dtSceneManagerArguments baseScene);
		public delegate void CallbackFunctionKeyboard(NTouchEvent tEvent, EnumNKeyCode keyCode);
	}
}
