/*
 * Runs an on-screen debug log panel: a translucent black quad with a text field that slides down
 * into view and back up. It is toggled by holding three or more touches for an interval. The
 * constructor builds the objects and keeps them across scene loads. It subscribes to scene events
 * so the panel is detached before a scene change and re-parented and resized after it. Log keeps a
 * rolling window of recent lines. Update drives the toggle gesture, touch-drag scrolling while
 * shown, and the slide animation. The slide animation is what moves between the Hiding/Hide and
 * Showing/Show states.
 */
namespace Assets.Scripts.com.dravazo.framewok.core.system.console
{
	using Assets.Scripts.com.dravazo.framewok.core.events;
	using Assets.Scripts.com.dravazo.framewok.utils;
	using Assets.Scripts.com.dravazo.framework.core.input.keyboard;
	using Assets.Scripts.com.dravazo.framework.core.input.touch;
	using Assets.Scripts.com.dravazo.framework.core.kernel;
	using Assets.Scripts.com.dravazo.framework.utils.system.callbackTimer;
	using System;
	using System.Text;
	using UnityEngine;
	using Assets.Scripts.com.dravazo.framewok.gui_components;
	using Assets.Scripts.com.dravazo.framewok.core.kernel.sceneManager.data;
	using Assets.Scripts.com.dravazo.framewok.core.kernel.sceneManager;
    using Assets.Scripts.com.dravazo.framewok.core.math;
    
    public class NDebugConsole
    {
		private const float DebugAlpha = 0.6f;
		private const float DebugSpeed = 15.0f;
		/// <summary>
		/// Passed as the NInterval length that the multi-touch hold must last before the console
		/// toggles.
		/// </summary>
		private const int TimeToActivate = 1800;	
		private const int DepthOrder_Quad = 1000000;
		/// <summary>
		/// One above the quad's sorting order, so the text draws on top of the dark background.
		/// </summary>
		private const int DepthOrder_Text = DepthOrder_Quad + 1;
		/// <summary>
		/// Log caps the visible text at one line fewer than this: when the count reaches 32 it
		/// drops back to 31 by removing the oldest line.
		/// </summary>
		private const int LimitLinesInConsole = 32;
		private const int MaxTouchesToActivate = 3;
       	static Vector3 DebugTextPosition = new Vector3(0, 0, -0.001f);

		private GameObject mGO_Parent;
		private GameObject mGO_Quad;
		private GameObject mGO_Container_Text;
		private NTextfield mDebugTextfield;
		private NAppRuntime mAppRuntime;
		private float mTextBaseSize;
		private Vector2 mCurrentTextSize;
		
	 	// Mouse actions
		private Vector2 mInitMousePosition;
		private Vector2 mCameraInitPosition;
		private Vector3 mContainerTextPosition;
		
		private Vector4 mRenderSize;
		private int mLinesInDebugLog;
        private StringBuilder mSB_Logger;
        private StringBuilder mSB_OutLogger;
        private bool mEnabled;
        private float mSize;
        
		private EnumNDebugConsoleState mCurrentState;
		private NInterval<bool> mIActivateLogger;
		
		#region =============================> Properties Methods
		/// <summary>
		/// mEnabled is stored on every set, but a state change happens only when it is needed:
		/// enabling from Hide or Hiding starts Showing, and disabling from Show or Showing starts
		/// Hiding.
		/// </summary>
		internal bool Enable
		{
			get { return mEnabled; }
			set
			{
				mEnabled = value;
				if(value)
				{
					switch(mCurrentState)
					{
						case EnumNDebugConsoleState.Hide:
						case EnumNDebugConsoleState.Hiding:
						
							CurrentState = EnumNDebugConsoleState.Showing;						
							break;
					}
				}
				else
				{
					switch(mCurrentState)
					{
						case EnumNDebugConsoleState.Show:
						case EnumNDebugConsoleState.Showing:

							CurrentState = EnumNDebugConsoleState.Hiding;
							break;
					}
				}
			}
		}
		
		/// <summary>
		/// Only Hide and Showing change object activation; Show and Hiding keep the objects active
		/// so the slide stays visible.
		/// </summary>
		private EnumNDebugConsoleState CurrentState
		{
			get { return mCurrentState; }
			set
			{
				mCurrentState = value;
				switch(mCurrentState)
				{
					case EnumNDebugConsoleState.Hide:
						SetActiveGameObjectState(false);
						break;
					
					case EnumNDebugConsoleState.Showing:
						SetActiveGameObjectState(true);
						break;
				
				}
			}
		}
		#endregion 
		
		internal NDebugConsole(NAppRuntime runtime)
		{
			mAppRuntime = runtime;
			mSB_Logger = new StringBuilder();
			mSB_OutLogger = new StringBuilder();
			mCurrentState = EnumNDebugConsoleState.Hide;

			Vector3 pmin, pmax;
			// Needs at least one camera at construction time, since it indexes
			// Camera.allCameras[0].
			NUnityUtils.ComputeResponsiveScreenPoints(Camera.allCameras[0], out pmin, out pmax);
			mDebugTextfield = new NTextfield ("GO_DC_Text", "This a debug console test", "Arial", 48, 0.032f);
			mDebugTextfield.MeshRenderer.sortingOrder = DepthOrder_Text;
			// Wraps text at 1.9 times |pmin.x|; for example, pmin.x = -5 gives 10 - 0.5 = 9.5.
			mDebugTextfield.WrapTextOffset = (NMath.Abs(pmin.x * 2) - (NMath.Abs(pmin.x)/(float)10.0)); 
			
			mGO_Parent = new GameObject("GO_DebugConsoleParent[System]");
			mGO_Quad = GameObject.CreatePrimitive(PrimitiveType.Quad);
			mGO_Quad.name = "GO_DC_Quad";
			mGO_Container_Text = new GameObject("GO_Container_Text");
			
			MeshRenderer meshRenderer = mGO_Quad.GetComponent<MeshRenderer>();
			meshRenderer.sortingOrder = DepthOrder_Quad;
			meshRenderer.receiveShadows = false;
			meshRenderer.useLightProbes = false;
			meshRenderer.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
			meshRenderer.reflectionProbeUsage = UnityEngine.Rendering.ReflectionProbeUsage.Off;
			mGO_Quad.GetComponent<MeshCollider>().enabled = false;
			Material material = new Material(Shader.Find("Sprites/Default"));
			Color color = Color.black;
			color.a = DebugAlpha;
			material.name = "mtl_sprite";
			material.color = color;
			meshRenderer.material = material;

			// All four objects survive scene loads; OnChangedScene re-parents them into each new
			// scene.
			GameObject.DontDestroyOnLoad(mGO_Parent);
			GameObject.DontDestroyOnLoad(mGO_Quad);
			GameObject.DontDestroyOnLoad(mGO_Container_Text);
			GameObject.DontDestroyOnLoad(mDebugTextfield.GameObject);

			ComputeSize();

			// Fix positions
			Vector3 newPosition = mGO_Parent.transform.localPosition;
			// Places the parent one full quad height up, which equals mSize, the same resting
			// point the Hiding state slides to, so the console starts off screen.
			newPosition.y = mGO_Quad.transform.localScale.y;
			mGO_Parent.transform.localPosition = newPosition;
			
			mGO_Quad.transform.localPosition = Vector3.zero;

			mAppRuntime.SceneManager.AddEventListener(EnumNSceneEvents.OnChangedScene, OnChangedScene);
			// Both scene events share one handler, which branches on the event type.
			mAppRuntime.SceneManager.AddEventListener(EnumNSceneEvents.OnPreChangedScene, OnChangedScene);
			mAppRuntime.SceneManager.AddEventListener_Keyboard(NTouchEvent.Pressed, OnKeyboardHandler);
			SetActiveGameObjectState(false);
		}
		
		private void SetActiveGameObjectState(bool areActive)
		{
			mGO_Parent.SetActive(areActive);
			mGO_Quad.SetActive(areActive);
			mGO_Container_Text.SetActive(areActive);
			mDebugTextfield.SetActive(areActive);
		}

 		private void OnKeyboardHandler(NTouchEvent tEvent, EnumNKeyCode keyCode)
		{
			switch(keyCode)
			{
				case EnumNKeyCode.P:
					break;
			}
		}

		/// <summary>
		/// Before a change, the panel is detached to the root so the old scene's unload does not
		/// take it along; after the change, it is resized and parented under the new scene's
		/// object.
		/// </summary>
		internal void OnChangedScene(EnumNSceneEvents sceneEvents, dtSceneManagerArguments arguments)
		{
			switch(sceneEvents)
			{
				case EnumNSceneEvents.OnChangedScene:
					ComputeSize();
					UpdateRelatives(mAppRuntime.SceneManager.CurrentScene.UnityScene.gameObject);
					break;
				
				case EnumNSceneEvents.OnPreChangedScene:
					UpdateRelatives(null);
					break;
			}
		}
		
		private void ComputeSize()
		{
			// Refreshes the camera extents; the quad is then scaled to twice mRenderSize on both
			// axes, and mSize to twice its y.
			NUnityUtils.GetRealSizeOfOrthographicCamera(null, out mCameraInitPosition, out mRenderSize);
			var scene = WrapperReference.AppRuntime.SceneManager.CurrentScene;
            Vector3 myScale = mGO_Quad.transform.localScale;
            myScale.x = mRenderSize.x * 2;
            myScale.y = mRenderSize.y*2;
            myScale.z = 0f;
			mGO_Quad.transform.localScale = myScale;
		
			mDebugTextfield.Position = new Vector3(mRenderSize.x, mRenderSize.y,  -0.01f);
			mSize = mRenderSize.y * 2.0f;
		}
		
		private void UpdateRelatives(GameObject rootParent)
		{
			// Builds the hierarchy first and attaches the parent last. Passing null leaves the
			// panel at the scene root.
			NUnityUtils.SetGameobjectParent(mGO_Parent, mGO_Quad);
			NUnityUtils.SetGameobjectParent(mGO_Parent, mGO_Container_Text);
			NUnityUtils.SetGameobjectParent(mGO_Container_Text, mDebugTextfield.GameObject);
			NUnityUtils.SetGameobjectParent(rootParent, mGO_Parent);

			mGO_Quad.transform.localPosition = Vector3.zero;
			// Resetting the container also resets any scroll offset made by dragging.
			mGO_Container_Text.transform.localPosition = Vector3.zero;
			mDebugTextfield.Position = new Vector3(mRenderSize.x, mRenderSize.y,  -0.01f);
		}
				
		internal void Log(string message, string formattedMessage)
		{
			mLinesInDebugLog++;
			// Appends the new line, then measures the whole buffer; the text size read back
			// afterwards bounds how far the panel can scroll.
			string messageFormatted = mSB_Logger.Append(formattedMessage + "\n").ToString();
			
			if(mLinesInDebugLog >= LimitLinesInConsole)
			{
				mLinesInDebugLog--;
				// Drops the oldest line: everything up to the first newline is moved to
				// mSB_OutLogger, and the rest becomes the buffer.
				int firstIndexOfLine = messageFormatted.IndexOf('\n');
				
				string restOfTheText = messageFormatted.Substring(firstIndexOfLine+1, messageFormatted.Length-firstIndexOfLine-1);
				mSB_Logger.Remove(0, mSB_Logger.Length);
				mSB_Logger.Append(restOfTheText);
				mSB_OutLogger.Append(messageFormatted.Substring(0, firstIndexOfLine) + "\n");
				messageFormatted= restOfTheText;
			}
			
			mDebugTextfield.Text = messageFormatted;
			mCurrentTextSize = NUnityUtils.GetTextSize(mDebugTextfield, out mTextBaseSize);
		}
		
		
		internal void Update(float dt)
		{
			NTouchCollection touches = WrapperReference.TouchCollection;

			// The toggle needs three or more touches at once; dropping below three frees the
			// interval, so the hold restarts from zero.
			if(touches.Count >= MaxTouchesToActivate)
			{
				for(int i = 0; i < touches.Count; i++)	
				{
					bool processTouch = false;
					NTouchLocation touch = touches[i];
					NTouchLocationState state = touch.State;
					switch(state)
					{
						case NTouchLocationState.Pressed:
							processTouch = true;
							break;
					}
					
					if(processTouch)
					{
						// Only one interval exists at a time; extra Pressed touches while it runs
						// do not restart it.
						if(mIActivateLogger == null)
						{
							mIActivateLogger = new NInterval<bool>(TimeToActivate);
							mIActivateLogger.AddEventListener(NIntervalEvent.END_INTERVAL, 
								(iEvent, ArgumentException) => 
								{
									if(mIActivateLogger!= null)
									{
										mIActivateLogger.Free();
									}
									mIActivateLogger = null;
									// Flipping Enable starts Showing or Hiding through the Enable
									// setter.
									Enable = !Enable;
								} );
						}
						
						break;
					}
				}
			}
			else
			{
				if(mIActivateLogger != null)
				{
					mIActivateLogger.Free();
				}
				mIActivateLogger = null;
			}
			
			if(mIActivateLogger != null)
				mIActivateLogger.Update(dt);
			
			switch(mCurrentState)
			{
				// Translate the state to use moving mouse to scroll logger message.
				case EnumNDebugConsoleState.Show:

					// Scrolling uses only the first touch and needs Camera.main to convert screen
					// points to world points.
					if(touches.Count > 0)
					{
						NTouchLocation touch = touches[0];

						Vector3 touchVector = Vector3.zero;
						touchVector.x = touch.Position.x;
						touchVector.y = touch.Position.y;
						touchVector.z = 0.0f;

						Vector3 posInWorldCoords = Camera.main.ScreenToWorldPoint(touchVector);
						Vector2 currentMousePosition = Vector2.zero;
						currentMousePosition.x = posInWorldCoords.x;
						currentMousePosition.y = posInWorldCoords.y;
         
						switch (touch.State)
						{
							case NTouchLocationState.Pressed:
								mInitMousePosition = currentMousePosition;
								mContainerTextPosition = mGO_Container_Text.transform.localPosition;
								break;
							
							case NTouchLocationState.Moved:
								{
									float deltaPositionY = mInitMousePosition.y - currentMousePosition.y;
									float deltaTextY = mCurrentTextSize.y - mTextBaseSize;
	
									Vector3 newPosition = mGO_Container_Text.transform.localPosition;
									// Moves the text by the drag distance since Pressed. The
									// result is clamped to [0, text height minus base size]; for
									// example, a height of 10 and a base of 2 allow 0 to 8.
									newPosition.y = mContainerTextPosition.y - deltaPositionY;
	                        
									if(newPosition.y <= 0)
										newPosition.y = 0;
	
	                                if(newPosition.y >= deltaTextY)
										newPosition.y = deltaTextY;
				                	
									mGO_Container_Text.transform.localPosition = newPosition;
								}
								break;
							
							case NTouchLocationState.Released:
						   	 	break;
						}
					}
					break;
					
				default:
					break;
			}
			
			// Update to current status
			float deltaTime = DebugSpeed * dt;
			Vector3 pos = mGO_Parent.transform.localPosition;
			switch(mCurrentState)
			{
				// Move the cursor to top
				case EnumNDebugConsoleState.Hiding:
					// Stops exactly at mSize instead of overshooting, then switches to Hide, which
					// deactivates the objects.
					if(pos.y + deltaTime >= mSize)
					{
						pos.y = mSize;
						CurrentState = EnumNDebugConsoleState.Hide;
					}
					else
					{
						pos.y += deltaTime;	
					}
					break;
				
				case EnumNDebugConsoleState.Showing:
					// Clamps at y = 0, the fully shown position, and switches to Show, which
					// enables drag scrolling.
					if(pos.y - deltaTime <= 0)
					{
						pos.y = 0;
						CurrentState = EnumNDebugConsoleState.Show;
					}
					else
					{
						pos.y -= deltaTime;
					}
					break;
			}
			mGO_Parent.transform.localPosition = pos;
		}
		
		internal void Free()
		{
			
		}
	}
}
