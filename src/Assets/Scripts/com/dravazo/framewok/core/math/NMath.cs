using System;

namespace Assets.Scripts.com.dravazo.framewok.core.math
{
	/// <summary>
	/// Math helpers. Random(int, int) excludes max, as an index range does; RandomClamp includes it.
	/// </summary>
	public static class NMath
	{
		private static System.Random M_Random = new System.Random();

		/// <summary>
		/// t is not clamped.
		/// </summary>
		public static float Lerp(float from, float to, float t)
		{
			return from + (to - from) * t;
		}

		public static float Abs(float value)
		{
			return Math.Abs(value);
		}

		public static int Random(int min, int max)
		{
			return M_Random.Next(min, max);
		}

		public static float Random(float min, float max)
		{
			return min + (float)M_Random.NextDouble() * (max - min);
		}

		public static int RandomClamp(int min, int max)
		{
			return M_Random.Next(min, max + 1);
		}
	}
}
