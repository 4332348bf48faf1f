/*
 * Keeps a registry of NSoundManager instances and passes volume, pause, resume and stop requests
 * to each of them, optionally filtered by category. It subscribes to the scene manager's
 * OnPreChangedScene and OnChangedScene events and forwards both, with the scene, to each
 * registered manager. Managers join through Internal_AddSoundManager and leave through
 * Internal_RemoveSoundManager. Transferable managers stay registered on removal and can be found
 * again by their TransferableTag.
 */
using System.Collections.Generic;

using UnityEngine;

using Assets.Scripts.com.dravazo.framewok.core;
using Assets.Scripts.com.dravazo.framewok.components.sound;
using Assets.Scripts.com.dravazo.framewok.core.kernel.sceneManager;
using Assets.Scripts.com.dravazo.framewok.core.kernel.sceneManager.data;

namespace Assets.Scripts.com.dravazo.framework.core.kernel.sound
{
	public class NMainSoundManager
	{
		/// <summary>
		/// Static, so IDs are unique across all instances of this class and keep rising; the shown
		/// code never resets it.
		/// </summary>
		private static int M_UniqueId_Counter = 0;

		private NAppRuntime mRuntime;
		private List<NSoundManager> mSoundManagers;

		public NMainSoundManager(NAppRuntime runtime)
		{
			mRuntime = runtime;

			mSoundManagers = new List<NSoundManager>();
			// Subscribes through WrapperReference.AppRuntime, which must already have its scene
			// manager when this constructor runs.
			WrapperReference.AppRuntime.SceneManager.AddEventListener(EnumNSceneEvents.OnChangedScene, OnSceneEvent);
			WrapperReference.AppRuntime.SceneManager.AddEventListener(EnumNSceneEvents.OnPreChangedScene, OnSceneEvent);
		}

		public int Count{ get { return mSoundManagers.Count; } }

		private void OnSceneEvent(EnumNSceneEvents sceneEvent, dtSceneManagerArguments arguments)
		{
			for(int i=0; i<mSoundManagers.Count; i++)
			{
				mSoundManagers[i].OnSceneEvent(sceneEvent, arguments.Scene);
			}
		}

		internal void Internal_AddSoundManager(NSoundManager soundManager)
		{
			// The post-increment gives the first manager ID 0, the next 1, and so on; adding the
			// same manager twice lists it twice with a new ID.
			soundManager.UniqueId = M_UniqueId_Counter++;

			mSoundManagers.Add(soundManager);
		}

		internal void Internal_RemoveSoundManager(NSoundManager soundManager)
		{
			// Transferable managers are kept, so they survive a removal request and can be fetched
			// later by tag.
			if(!soundManager.IsTransferable)
			{
				mSoundManagers.Remove(soundManager);
			}
		}

		/// <summary>
		/// Linear search that returns the first manager whose tag matches, or null when none does.
		/// </summary>
		internal NSoundManager Internal_GetSoundManagerWithTag(string tag)
		{
			NSoundManager l_return = null;

			for(int i=0; i<mSoundManagers.Count; i++)
			{
				if(mSoundManagers[i].TransferableTag == tag)
				{
					l_return = mSoundManagers[i];
					break;
				}
			}

			return l_return;
		}

		public void SetVolumeCategoryState(string category, float volume)
		{
			for(int i=0; i<mSoundManagers.Count; i++)
			{
				NSoundManager l_soundManager = mSoundManagers[i];
				// Null entries in the list are skipped here and in the other methods that pass
				// requests on.
				if(l_soundManager != null)
				{
					l_soundManager.SetVolumeCategoryState(category, volume);
				}
			}
		}

		public void PauseAll(string category)
		{
			for(int i=0; i<mSoundManagers.Count; i++)
			{
				NSoundManager l_soundManager = mSoundManagers[i];
				if(l_soundManager != null)
				{
					l_soundManager.PauseAll(category);
				}
			}
		}

		public void PauseAll()
		{
			for(int i=0; i<mSoundManagers.Count; i++)
			{
				NSoundManager l_soundManager = mSoundManagers[i];
				if(l_soundManager != null)
				{
					l_soundManager.PauseAll();
				}
			}
		}

		public void ResumeAll(string category)
		{
			for(int i=0; i<mSoundManagers.Count; i++)
			{
				NSoundManager l_soundManager = mSoundManagers[i];
				if(l_soundManager != null)
				{
					l_soundManager.ResumeAll(category);
				}
			}
		}

		public void ResumeAll()
		{
			for(int i=0; i<mSoundManagers.Count; i++)
			{
				NSoundManager l_soundManager = mSoundManagers[i];
				if(l_soundManager != null)
				{
					l_soundManager.ResumeAll();
				}
			}
		}

		public void StopAll(string category)
		{
			for(int i=0; i<mSoundManagers.Count; i++)
			{
				NSoundManager l_soundManager = mSoundManagers[i];
				if(l_soundManager != null)
				{
					l_soundManager.StopAll(category);
				}
			}
		}

		public void StopAll()
		{
			for(int i=0; i<mSoundManagers.Count; i++)
			{
				NSoundManager l_soundManager = mSoundManagers[i];
				if(l_soundManager != null)
				{
					l_soundManager.StopAll();
				}
			}
		}

		internal void Update(float dt)
		{

		}

		/// <summary>
		/// After this the list is null, so no other member should be called.
		/// </summary>
		internal void Free()
		{
			mRuntime = null;
			mSoundManagers = null;
		}
	}
}
