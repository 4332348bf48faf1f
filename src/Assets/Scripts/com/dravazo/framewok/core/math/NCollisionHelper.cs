/*
 * Extension method that measures how far two axis-aligned rectangles overlap by comparing the
 * distance between their centers with the sums of their half sizes.
 */
using System;

using UnityEngine;

namespace Assets.Scripts.com.dravazo.framewok.core.math
{
	public static class NCollisionHelper
	{
		public static Vector2 GetRectIntersectionDepth(this Rect rectA, Rect rectB)
		{
			float halfWidthA = rectA.width/2;
			float halfHeightA = rectA.height/2;
			float halfWidthB = rectB.width/2;
			float halfHeightB = rectB.height/2;
			
			Vector2 centerA = new Vector2(rectA.xMin + halfWidthA, rectA.yMin + halfHeightA);
			Vector2 centerB = new Vector2(rectB.xMin + halfWidthB, rectB.yMin + halfHeightB);

			float distanceX = centerA.x - centerB.x;
			float distanceY = centerA.y - centerB.y;

			float minDistanceX = halfWidthA + halfWidthB;
			float minDistanceY = halfHeightA + halfHeightB;
			
			// Rects that only touch at an edge count as apart and give Vector2.zero.
			if(Math.Abs(distanceX) >= minDistanceX || Math.Abs(distanceY) >= minDistanceY)
				return Vector2.zero;

			// Each depth is signed to push A away from B. Example: A at (0,0) and B at (1,0), both
			// 2x2: the centers differ by -1 in x and 0 in y, so depthX = -2-(-1) = -1 and depthY =
			// -2-0 = -2.
			float depthX = distanceX > 0 ? minDistanceX - distanceX : -minDistanceX - distanceX;
			float depthY = distanceY > 0 ? minDistanceY - distanceY : -minDistanceY - distanceY;
			
			return new Vector2(depthX, depthY);
		}
	}
}
