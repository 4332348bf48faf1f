/*
 * Abstract base for modules driven by application callbacks: Initialize records the module's type,
 * exposed through ModuleType, and each subclass supplies focus, pause, quit, scene-change,
 * time-step update and release handling.
 */
using Assets.Scripts.com.dravazo.framewok.core.events;
using Assets.Scripts.com.dravazo.framewok.core.kernel.sceneManager;
using Assets.Scripts.com.dravazo.framewok.core.kernel.sceneManager.data;
namespace Assets.Scripts.com.dravazo.framework.modules
{
	public abstract class IModule
	{
		protected EnumNModuleType mModuleType;
		
		public EnumNModuleType  ModuleType{get{return mModuleType;}}
		
		/// <summary>
		/// The arguments are neither read nor stored here, and ModuleType keeps its default value
		/// until Initialize runs.
		/// </summary>
		public IModule(params object[] args)
		{
			
		}
		
		public virtual void Initialize(EnumNModuleType moduleType)
		{
			mModuleType = moduleType;
		}
		
		public abstract void OnApplicationFocus(NApplicationFocusEvent focusStatus);
		public abstract void OnApplicationPause(NApplicationPauseEvent pauseStatus);
		public abstract void OnApplicationQuit();
		public abstract void OnChangeScene(EnumNSceneEvents sceneEvents, dtSceneManagerArguments arguments);		
		public abstract void Update(float dt);
		
		public abstract void Free();
	}
}
