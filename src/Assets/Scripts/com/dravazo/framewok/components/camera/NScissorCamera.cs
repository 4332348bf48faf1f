using Assets.Scripts.com.dravazo.framewok.core.math;
using Assets.Scripts.com.dravazo.framewok.utils;
using UnityEngine;

namespace Assets.Scripts.com.dravazo.framewok.components.camera
{
/// <summary>
/// Adds a second camera whose viewport matches this sprite's on-screen area and that draws only the
/// UI layer. It also removes that layer from every other camera.
/// </summary>
public class NScissorCamera : MonoBehaviour {

	public GameObject GO_MainCamera;

	public const string DefaultLayerMask 		= "UI";
	public const string DefaultScissorCameraName = "ScissorCamera_";
	private Transform mTransform;
	private SpriteRenderer mSpriteRenderer;
	private GameObject mGO_Camera;
	private Camera mScissorCamera;
	private Camera mMainCamera;
	private Vector2 mInitPosition;
	private Vector4 mRenderSize;
	private const float DepthOffset = 0.1f;

	// Use this for initialization
	void Start () {
	
		mSpriteRenderer		= GetComponent<SpriteRenderer>();
		mTransform 			= mSpriteRenderer.transform;
		mMainCamera 		= GO_MainCamera.GetComponent<Camera>();

		int layerIndex  	= LayerMask.NameToLayer(DefaultLayerMask);
		float maxDepth 		= NUnityUtils.GetMaxDepthFromCameras();
		NUnityUtils.GetRealSizeOfOrthographicCamera(mMainCamera, out mInitPosition, out mRenderSize);

		//Get size & position from target
		Bounds size 	= mSpriteRenderer.bounds;
		Vector3 cPos 	= size.center;
		Vector3 fSize	= size.size;
		Rect mRect		= Rect.MinMaxRect(0,0,0,0);

		// The viewport share is the sprite size over the full render extent: a 4 unit wide sprite
		// in a view from -5 to 5 gives a width of 0.4.
		mRect.width 	= fSize.x / (NMath.Abs(mRenderSize.x) + NMath.Abs(mRenderSize.z));
		mRect.height 	= fSize.y / (NMath.Abs(mRenderSize.y) + NMath.Abs(mRenderSize.w));
		// Centres the viewport, then shifts it by the local position over the same render extent.
		// With a width of 0.4 in a view from -5 to 5 and x = 1, that is 0.3 + 0.1 = 0.4.
		mRect.x 		= (1 - mRect.width) / 2 + (gameObject.transform.localPosition.x / (NMath.Abs(mRenderSize.x) + NMath.Abs(mRenderSize.z)));
		mRect.y 		= (1 - mRect.height) / 2 + (gameObject.transform.localPosition.y / (NMath.Abs(mRenderSize.y) + NMath.Abs(mRenderSize.w)));

		mGO_Camera								= new GameObject();
		mGO_Camera.name							= DefaultScissorCameraName + gameObject.name;
		mGO_Camera.transform.localPosition 		= mMainCamera.transform.localPosition;
		mGO_Camera.transform.parent 			= gameObject.transform.parent;

		mScissorCamera 							= mGO_Camera.gameObject.AddComponent<Camera>();
		mScissorCamera.orthographic				= true;
		mScissorCamera.orthographicSize			= mMainCamera.orthographicSize;
		mScissorCamera.farClipPlane				= mMainCamera.farClipPlane;
		mScissorCamera.nearClipPlane			= mMainCamera.nearClipPlane;
		mScissorCamera.rect 					= mRect;
		mScissorCamera.depth					= maxDepth + DepthOffset; //Draw in front of the layers
		// Clearing only depth lets whatever the lower cameras drew show through.
		mScissorCamera.clearFlags 				= CameraClearFlags.Depth; //Because I need the alpha values for this to works
		mScissorCamera.cullingMask				= 1 << layerIndex;
		mScissorCamera.backgroundColor			= mMainCamera.backgroundColor;

		gameObject.layer 						= layerIndex; //Draw only layer UI

		//Desactive from the others cameras the view of this layer
		foreach(var camera in Camera.allCameras)
		{
			if(camera != mScissorCamera)
			{
				// XOR here only ever turns the layer off, because it runs only when the bit is
				// already set.
				if((camera.cullingMask & (1 << layerIndex)) == (1 << layerIndex))
				{
					camera.cullingMask ^= (1 << layerIndex); //Desactive Layer UI
				}
			}
		}

		//Modify sizes as camera size
		Vector3 targetScale 					= mTransform.localScale;
		// The sprite is doubled and moved to the local origin after the viewport is computed, so
		// the numbers above use the original size and position.
		targetScale.x 							*= 2; 
		targetScale.y 							*= 2;
		mTransform.localScale 					= targetScale;
		Vector3 targetPosition 					= mTransform.localPosition;
		targetPosition.x 						= 0;
		targetPosition.y 						= 0;
		mTransform.localPosition 				= targetPosition;
	}

	// Update is called once per frame
	void Update () {
	
	}
}
}
