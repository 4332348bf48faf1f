/*
 * Serves as a base scene object that subclasses extend through empty lifecycle, application and
 * key hooks, while the base handles collider touch dispatch and deferred screenshots itself.
 * Listeners are registered per touch kind through AddEventListener and RemoveEventListener, which
 * keep the mSceneFuncs bit mask in step with the five private events. On each Update call the mask
 * decides whether the touch collection is read at all. Each touch whose state has a flagged kind
 * is raycast, and a hit raises the matching event with the hit object. CaptureScreenshot only
 * stores a request, which the next LateUpdate call carries out and then clears.
 */
#region Namepsace Directives

using System;
using UnityEngine;
using Assets.Scripts.com.dravazo.framewok.utils;
using Assets.Scripts.com.game.scenes.data;
using Assets.Scripts.com.dravazo.framework.core.input.touch;
using Assets.Scripts.com.dravazo.framework.core.input.keyboard;
using Assets.Scripts.com.dravazo.framewok.core.events;
using Assets.Scripts.com.dravazo.framewok.components.scene;
using Assets.Scripts.com.dravazo.framewok.core.kernel.sceneManager.data;

#endregion

namespace Assets.Scripts.com.dravazo.framewok.core.kernel.sceneManager
{
/// <summary>
/// Has no base class, so none of its methods are driven by Unity directly; it is tied to a
/// Unity-side NUnityScene through SetUnityScene, and Update, LateUpdate and the hooks run only when
/// outside code calls them.
/// </summary>
public class NBaseScene
{
	#region Fields

	protected NUnityScene mUnityScene;

	protected NEnumScenes mSceneType;

	/// <summary>
	/// Bit mask of touch kinds that have been given a listener; it starts at None, so Update skips
	/// the touch collection until AddEventListener sets a bit.
	/// </summary>
	protected EnumNSceneFunctionalities mSceneFuncs = EnumNSceneFunctionalities.None;

	protected NBaseScene mPopup;
	/// <summary>
	/// Pending screenshot request: a non-null mCameraToTakeScreenshot marks a request as waiting,
	/// and these four fields are read and cleared together in LateUpdate.
	/// </summary>
	private	Action<Texture2D> mCaptureScreenshotCallback;
	private Camera mCameraToTakeScreenshot;
	private int mTakeScreenshotWidth;
	private int mTakeScreenshotHeight;
	#endregion

	#region SceneCallbacks

	/// <summary>
	/// Shared signature for all five events; the functionality argument tells a listener which kind
	/// fired, so one handler can be registered for several kinds.
	/// </summary>
	public delegate void CallbackFunction(EnumNSceneFunctionalities functionality, dtNSceneArguments parameter);

	private event CallbackFunction mOnTouchCollider_Pressed;
	private event CallbackFunction mOnTouchCollider_Moved;
	private event CallbackFunction mOnTouchCollider_Stationary;
	private event CallbackFunction mOnTouchCollider_Release;
	private event CallbackFunction mOnTouchCollider_Invalid;

	#endregion

	#region Properties

	public NEnumScenes SceneType
	{
		get { return mSceneType; }
	}

	public NUnityScene UnityScene
	{
		get { return mUnityScene; }
	}

	#endregion

	#region Methods

	/// <summary>
	/// Used internally to provide the callback function
	/// </summary>
	internal void AddEventListener(EnumNSceneFunctionalities functionality, CallbackFunction target)
	{
		// Sets the kind's bit along with the listener so Update starts reading touches of that
		// state. A value outside the five kinds matches no case and registers nothing. Adding the
		// same target twice adds it twice, so it is invoked twice per touch.
		switch (functionality)
		{
			case EnumNSceneFunctionalities.OnTouchCollider_Pressed:
			{
				mOnTouchCollider_Pressed += target;
				mSceneFuncs |= EnumNSceneFunctionalities.OnTouchCollider_Pressed;
				break;
			}

			case EnumNSceneFunctionalities.OnTouchCollider_Moved:
			{
				mOnTouchCollider_Moved += target;
				mSceneFuncs |= EnumNSceneFunctionalities.OnTouchCollider_Moved;
				break;
			}

			case EnumNSceneFunctionalities.OnTouchCollider_Stationary:
			{
				mOnTouchCollider_Stationary += target;
				mSceneFuncs |= EnumNSceneFunctionalities.OnTouchCollider_Stationary;
				break;
			}

			case EnumNSceneFunctionalities.OnTouchCollider_Release:
			{
				mOnTouchCollider_Release += target;
				mSceneFuncs |= EnumNSceneFunctionalities.OnTouchCollider_Release;
				break;
			}

			case EnumNSceneFunctionalities.OnTouchCollider_Invalid:
			{
				mOnTouchCollider_Invalid += target;
				mSceneFuncs |= EnumNSceneFunctionalities.OnTouchCollider_Invalid;
				break;
			}
		}
	}

	/// <summary>
	/// Used to remove the callback function from being registered
	/// </summary>
	internal void RemoveEventListener(EnumNSceneFunctionalities functionality, CallbackFunction target)
	{
		// Removing a target that was never added leaves the event as it was; if the same target
		// was added twice, one removal leaves one copy, so the kind stays flagged.
		switch (functionality)
		{
			// Only the event changes here; the flags are rebuilt below.
			case EnumNSceneFunctionalities.OnTouchCollider_Pressed:
			{
				mOnTouchCollider_Pressed -= target;
				break;
			}

			case EnumNSceneFunctionalities.OnTouchCollider_Moved:
			{
				mOnTouchCollider_Moved -= target;
				break;
			}

			case EnumNSceneFunctionalities.OnTouchCollider_Stationary:
			{
				mOnTouchCollider_Stationary -= target;
				break;
			}

			case EnumNSceneFunctionalities.OnTouchCollider_Release:
			{
				mOnTouchCollider_Release -= target;
				break;
			}

			case EnumNSceneFunctionalities.OnTouchCollider_Invalid:
			{
				mOnTouchCollider_Invalid -= target;
				break;
			}
		}

		// A kind stays on while it has a listener left. Kinds share bits (Stationary = Pressed |
		// Moved), so every kind with listeners sets its bits again.
		mSceneFuncs = EnumNSceneFunctionalities.None;
		if (mOnTouchCollider_Pressed != null) mSceneFuncs |= EnumNSceneFunctionalities.OnTouchCollider_Pressed;
		if (mOnTouchCollider_Moved != null) mSceneFuncs |= EnumNSceneFunctionalities.OnTouchCollider_Moved;
		if (mOnTouchCollider_Stationary != null) mSceneFuncs |= EnumNSceneFunctionalities.OnTouchCollider_Stationary;
		if (mOnTouchCollider_Release != null) mSceneFuncs |= EnumNSceneFunctionalities.OnTouchCollider_Release;
		if (mOnTouchCollider_Invalid != null) mSceneFuncs |= EnumNSceneFunctionalities.OnTouchCollider_Invalid;
	}

	/// <summary>
	/// The empty virtual hooks in this class let a subclass override only what it needs; the base
	/// does no work in them.
	/// </summary>
	public virtual void Initialize()
	{
	}

	public virtual void OnPreExecutionOnce()
	{
	}

	/// <summary>
	/// Used internally to register a scene in the framework.
	/// </summary>
	internal virtual void SetUnityScene(NUnityScene scene, NEnumScenes sceneType)
	{
		// Links both ways so the Unity-side scene can reach this instance; scene must not be null,
		// or setting Internal_SceneInstance throws a NullReferenceException.
		mUnityScene = scene;
		mUnityScene.Internal_SceneInstance = this;
		mSceneType = sceneType;
	}

	public virtual void OnApplicationFocus(NApplicationFocusEvent focusStatus)
	{
	}

	public virtual void OnApplicationPause(NApplicationPauseEvent pauseStatus)
	{
	}

	public virtual void OnApplicationQuit()
	{
	}

	public virtual void OnKeyPressed(NTouchEvent tEvent, EnumNKeyCode keyCode)
	{
	}

	public virtual void OnKeyPressing(NTouchEvent tEvent, EnumNKeyCode keyCode)
	{
	}

	public virtual void OnKeyRelease(NTouchEvent tEvent, EnumNKeyCode keyCode)
	{
	}

	/// <summary>
	/// Captures the current screeny in the frame.
	/// </summary>
	/// <param name="width">The screenshot image's width.</param>
	/// <param name="height">The screenshot image's height.</param>
	/// <param name="cameraToTakeScreenshot">The camera component to use for taking a screenshot of the screen.</param>
	public void CaptureScreenshot(int width, int height, Camera cameraToTakeScreenshot, Action<Texture2D> callback)
	{
		// Only one request waits at a time: while one is pending, a further call is ignored and
		// its callback is never invoked.
		if(mCameraToTakeScreenshot ==  null)
		{
			mCaptureScreenshotCallback = callback;
			// A null camera falls back to Camera.main; if that is also null,
			// mCameraToTakeScreenshot stays null, so LateUpdate captures nothing for this request.
			mCameraToTakeScreenshot = cameraToTakeScreenshot == null ? Camera.main : cameraToTakeScreenshot;
			mTakeScreenshotWidth = width;
			mTakeScreenshotHeight = height;
		}

	}
	public virtual void Update(float dt)
	{
		// Each test requires every bit of the kind's value to be set in the mask, not just any one
		// of them.
		bool isPressed = (mSceneFuncs & EnumNSceneFunctionalities.OnTouchCollider_Pressed) == EnumNSceneFunctionalities.OnTouchCollider_Pressed;
		bool isMoved = (mSceneFuncs & EnumNSceneFunctionalities.OnTouchCollider_Moved) == EnumNSceneFunctionalities.OnTouchCollider_Moved;
		bool isStationary = (mSceneFuncs & EnumNSceneFunctionalities.OnTouchCollider_Stationary) == EnumNSceneFunctionalities.OnTouchCollider_Stationary;
		bool isReleased = (mSceneFuncs & EnumNSceneFunctionalities.OnTouchCollider_Release) == EnumNSceneFunctionalities.OnTouchCollider_Release;
		bool isInvalid = (mSceneFuncs & EnumNSceneFunctionalities.OnTouchCollider_Invalid) == EnumNSceneFunctionalities.OnTouchCollider_Invalid;

		// With no kind flagged, the touch collection is not read at all.
		if (isPressed || isMoved || isStationary || isReleased || isInvalid)
		{
			NTouchCollection tc = WrapperReference.TouchCollection;

			if (tc.Count > 0)
			{
				for (int i = 0; i < tc.Count; ++i)
				{
					NTouchLocation tl = tc[i];

					bool isDefined = false;
					EnumNSceneFunctionalities func = EnumNSceneFunctionalities.None;

					// Maps the touch state to its kind and to whether that kind is flagged; a
					// state outside these five leaves isDefined false and the touch is skipped.
					switch (tl.State)
					{
						case NTouchLocationState.Pressed:
						{
							isDefined = isPressed;
							func = EnumNSceneFunctionalities.OnTouchCollider_Pressed;
							break;
						}

						case NTouchLocationState.Moved:
						{
							isDefined = isMoved;
							func = EnumNSceneFunctionalities.OnTouchCollider_Moved;
							break;
						}

						case NTouchLocationState.Stationary:
						{
							isDefined = isStationary;
							func = EnumNSceneFunctionalities.OnTouchCollider_Stationary;
							break;
						}

						case NTouchLocationState.Released:
						{
							isDefined = isReleased;
							func = EnumNSceneFunctionalities.OnTouchCollider_Release;
							break;
						}

						case NTouchLocationState.Invalid:
						{
							isDefined = isInvalid;
							func = EnumNSceneFunctionalities.OnTouchCollider_Invalid;
							break;
						}
					}

					// For example, with only a Pressed listener registered, a touch in state Moved
					// gets isMoved false and is skipped before any raycast, while a Pressed touch
					// goes on to be raycast.
					if (isDefined)
					{
						GameObject hitObject = null;

						// The screen point takes x and y from the touch and z from the mouse
						// position.
						Vector3 vec = Vector3.zero;
						vec.x = tl.Position.x;
						vec.y = tl.Position.y;
						vec.z = Input.mousePosition.z;

						// Listeners run only when the raycast reports a hit; the hit object
						// reaches them as Parameter, along with the touch's state, id and kind.
						if (NUnityUtils.DoRaycastOnGameObject(true, vec, out hitObject))
						{
							dtNSceneArguments arg = dtNSceneArguments.Empty;
							arg.TouchState = tl.State;
							arg.TouchID = tl.Id;
							arg.SceneFunctionality = func;
							arg.Parameter = hitObject;

							switch (tl.State)
							{
								case NTouchLocationState.Pressed:
								{
									// The mask only filters; each event is checked again before it
									// is raised, so a kind that is flagged without a listener of
									// its own raises nothing.
									if (mOnTouchCollider_Pressed != null)
									{
										mOnTouchCollider_Pressed(EnumNSceneFunctionalities.OnTouchCollider_Pressed, arg);
									}
									
									break;
								}

								case NTouchLocationState.Moved:
								{
									if (mOnTouchCollider_Moved != null)
									{
										mOnTouchCollider_Moved(EnumNSceneFunctionalities.OnTouchCollider_Moved, arg);
									}
									
									break;
								}

								case NTouchLocationState.Stationary:
								{
									if (mOnTouchCollider_Stationary != null)
									{
										mOnTouchCollider_Stationary(EnumNSceneFunctionalities.OnTouchCollider_Stationary, arg);
									}
									
									break;
								}

								case NTouchLocationState.Released:
								{
									if (mOnTouchCollider_Release != null)
									{
										mOnTouchCollider_Release(EnumNSceneFunctionalities.OnTouchCollider_Release, arg);
									}
									
									break;
								}

								case NTouchLocationState.Invalid:
								{
									if (mOnTouchCollider_Invalid != null)
									{
										mOnTouchCollider_Invalid(EnumNSceneFunctionalities.OnTouchCollider_Invalid, arg);
									}
									
									break;
								}
							}
						}
					}
				}
			}
		}
	}

	public virtual void LateUpdate(float dt)
	{
		// Carries out a request stored by CaptureScreenshot: captures at the stored size with the
		// stored camera, hands the texture to the callback if one was given, then clears the
		// camera and callback so the capture happens once and a new request can be accepted.
		if(mCameraToTakeScreenshot != null)
		{
		Texture2D texture =	NCommon.CaptureScreenshot(mTakeScreenshotWidth, mTakeScreenshotHeight, mCameraToTakeScreenshot);
			if(mCaptureScreenshotCallback != null)
			mCaptureScreenshotCallback(texture);
			mCameraToTakeScreenshot = null;
			mCaptureScreenshotCallback = null;
		}
	}

	/// <summary>
	/// Free is public and DestroyScene internal, so code outside this assembly can reach only Free;
	/// both are empty in this base.
	/// </summary>
	public virtual void Free()
	{
	}

	internal virtual void DestroyScene()
	{
	}

	#endregion
}
}
