/*
 * Carries one scene functionality event together with a touch ID, a touch state and a GameObject
 * parameter. Because it is a struct, Empty hands out a copy of a default instance whose fields are
 * zero, default enum values and null; only the defining assembly can set them.
 */
using UnityEngine;

using Assets.Scripts.com.dravazo.framework.core.input.touch;

namespace Assets.Scripts.com.dravazo.framewok.core.kernel.sceneManager.data
{
	public struct dtNSceneArguments
	{
		private static dtNSceneArguments M_Empty = new dtNSceneArguments();

		private EnumNSceneFunctionalities mEvent;
		private int mTouchID;
		private NTouchLocationState mTouchState;
		private GameObject mParameter;

		public static dtNSceneArguments Empty{ get{ return M_Empty; } }
		public EnumNSceneFunctionalities SceneFunctionality{ get{ return mEvent; } internal set{ mEvent = value; } }
		public int TouchID{ get{ return mTouchID; } internal set{ mTouchID = value; } }
		public NTouchLocationState TouchState{ get{ return mTouchState; } internal set{ mTouchState = value; } }
		public GameObject Parameter{ get{ return mParameter; } internal set{ mParameter = value; } }
	}
}
