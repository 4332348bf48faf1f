/*
 * Keeps one module per module type and fans application events out to them. Focus, pause, quit and
 * per-frame Update are called from outside, while scene changes arrive through a listener the
 * constructor registers on the scene manager. Modules are called in the dictionary's key order,
 * and null entries are skipped.
 */
using System.Linq; 
using System.Collections.Generic;
using System;
using Assets.Scripts.com.dravazo.framework.core.kernel;
using Assets.Scripts.com.dravazo.framewok.core.events;
using Assets.Scripts.com.dravazo.framewok.core.kernel.sceneManager;
using Assets.Scripts.com.dravazo.framewok.core.kernel.sceneManager.data;
using Assets.Scripts.com.dravazo.framewok.utils;
using UnityEngine;

namespace Assets.Scripts.com.dravazo.framework.modules
{
	public class NModuleManager
	{
		private NAppRuntime mAppRuntime;
		private Dictionary<EnumNModuleType, IModule> mModules;

		public NModuleManager( NAppRuntime appRuntime)
		{
			mAppRuntime = appRuntime;

			mModules = new Dictionary<EnumNModuleType, IModule>();
			// Only OnPreChangedScene is subscribed; other scene events do not reach modules
			// through this class.
			mAppRuntime.SceneManager.AddEventListener( EnumNSceneEvents.OnPreChangedScene, OnChangeScene );
		}

		public TModuleClass InitializeModule<TModuleClass>( EnumNModuleType moduleType, params object[] args ) where TModuleClass : IModule
		{
			Type moduleClassType = typeof(TModuleClass);
			bool hasParameterLessConstructor = false, hasConstructor = false;
			NCommon.HasParameterConstructor( moduleClassType, out hasConstructor, out hasParameterLessConstructor );
			// Activator picks the constructor whose parameters fit args, for example a single
			// string for the Google package; if none fits it throws and nothing is registered.
			TModuleClass moduleCreated = (TModuleClass)Activator.CreateInstance( moduleClassType, args );
			moduleCreated.Initialize( moduleType );
			// Initialize has already run at this point, so a module whose Initialize throws is
			// never stored; registering a type again replaces the earlier module without calling
			// its Free.
			mModules[ moduleType ] = moduleCreated;
			return moduleCreated;
		}

		internal void OnApplicationFocus( NApplicationFocusEvent focusStatus )
		{
			for ( int i = 0; i < mModules.Keys.Count; i++)
			{
				var module = mModules[ mModules.Keys.ElementAt( i ) ];
				if ( module != null )
					module.OnApplicationFocus( focusStatus );
			}
		}

		internal void OnApplicationPause( NApplicationPauseEvent pauseStatus )
		{
			for ( int i = 0; i < mModules.Keys.Count; i++)
			{
				var module = mModules[ mModules.Keys.ElementAt( i ) ];
				if ( module != null )
					module.OnApplicationPause( pauseStatus );
			}
		}

		internal void OnApplicationQuit()
		{
			for ( int i = 0; i < mModules.Keys.Count; i++)
			{
				var module = mModules[ mModules.Keys.ElementAt( i ) ];
				if ( module != null )
					module.OnApplicationQuit();
			}
		}

		internal void OnChangeScene( EnumNSceneEvents sceneEvents, dtSceneManagerArguments arguments )
		{
			for ( int i = 0; i < mModules.Keys.Count; i++)
			{
				var module = mModules[ mModules.Keys.ElementAt( i ) ];
				if ( module != null )
					module.OnChangeScene( sceneEvents, arguments );
			}
		}

		public void Update( float dt )
		{
			// Same walk as the event methods above: the key count is read on each pass and each
			// module is fetched by position.
			for ( int i = 0; i < mModules.Keys.Count; i++)
			{
				var module = mModules[ mModules.Keys.ElementAt( i ) ];
				if ( module != null )
					module.Update( dt );
			}
		}
	}
}
