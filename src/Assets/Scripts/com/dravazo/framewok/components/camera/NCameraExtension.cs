/*
 * Draws four screen-space quads with the assigned material before this camera renders, whenever
 * the simulation flag is set, masking the screen around a stored rectangle. The rectangle's width
 * and height fields are read as the right edge and the lower edge measured from the top of the
 * screen, not as sizes. After each render the rectangle is zeroed, so it must be set again before
 * the next frame.
 */
using UnityEngine;

namespace Assets.Scripts.com.dravazo.framewok.components.camera
{
public class NCameraExtension : MonoBehaviour {

	//Don't work for now...
	public Material mat;
	private Rect mScissorRect;
	private bool mCanDoScissorSimulation;

	// Use this for initialization
	void Start () {
	
		mScissorRect.x = 100.0f;
		mScissorRect.y = 50.0f;
		mScissorRect.width = 400.0f;
		mScissorRect.height = 100.0f;
		mCanDoScissorSimulation = false; 
	}

	public void ScissorRect(Rect scissorRect)
	{
		mScissorRect = scissorRect;
	}

	/// <summary>
	/// The x1 and y1 values go straight into width and height because the quads treat those fields
	/// as edge coordinates, not sizes.
	/// </summary>
	public void ScissorRect(float x0, float y0, float x1, float y1)
	{
		mScissorRect.x 			= x0;
		mScissorRect.y 			= y0;
		mScissorRect.width 		= x1;
		mScissorRect.height		= y1;
	}

	/// <summary>
	/// Does the scissor.
	/// </summary>
	void OnPreRender()
	{
		if(mCanDoScissorSimulation)
		{
			if(!mat) 
			{
				Debug.LogError("Please Assign a material on the inspector");
				return;
			}
			
			// LoadPixelMatrix puts the origin at the bottom-left in pixels, hence the
			// "Screen.height - ..." terms. With the Start values on an 800x600 screen, the quads
			// leave x 100 to 400 and y 500 to 550 uncovered.
			GL.PushMatrix();
			mat.SetPass(0); 
			GL.LoadPixelMatrix();
			
			//First Mask
			GL.Begin(GL.QUADS);
			
			//OpenGL Code
			GL.Vertex3(0, 					Screen.height - mScissorRect.y, 0);
			GL.Vertex3(0, 					Screen.height, 0);
			GL.Vertex3(Screen.width, 		Screen.height, 0);
			GL.Vertex3(Screen.width, 		Screen.height - mScissorRect.y, 0);
			
			GL.End(); 
			
			//Second Mask
			GL.Begin(GL.QUADS);
			GL.Vertex3(0, 					0, 0);
			GL.Vertex3(0, 					Screen.height - mScissorRect.y, 0);
			GL.Vertex3(mScissorRect.x, 		Screen.height - mScissorRect.y, 0);
			GL.Vertex3(mScissorRect.x,		0, 0);
			GL.End();
			
			//Third Mask
			GL.Begin(GL.QUADS);
			GL.Vertex3( mScissorRect.x, 			0, 0);
			GL.Vertex3( mScissorRect.x, 			Screen.height - mScissorRect.height, 0);
			GL.Vertex3( mScissorRect.width, 		Screen.height - mScissorRect.height, 0);
			GL.Vertex3( mScissorRect.width, 		0, 0);
			GL.End();
			
			//Fourth
			GL.Begin(GL.QUADS);
			GL.Vertex3( mScissorRect.width, 		0, 0);
			GL.Vertex3( mScissorRect.width, 		Screen.height - mScissorRect.y, 0);
			GL.Vertex3( Screen.width, 				Screen.height - mScissorRect.y, 0);
			GL.Vertex3( Screen.width, 				0, 0);
			GL.End();
			
			GL.PopMatrix();
		}
	}

	void OnPostRender()
	{
		if(mCanDoScissorSimulation)
		{
			// With an all-zero rectangle, the fourth quad spans the whole screen on the next
			// pre-render unless ScissorRect is called first.
			ScissorRect(0.0f,0.0f,0.0f,0.0f);
		}
	}
	
	// Update is called once per frame
	void Update () {
	
	}

}
}
