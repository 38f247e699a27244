// Stand-in for the game host: the engine's float maths.
using System;

namespace UnityEngine
{
	public static class Mathf
	{
		public const float Deg2Rad = 0.017453292f;
		public const float Rad2Deg = 57.29578f;

		public static float Abs(float f) => Math.Abs(f);
		public static float Min(float a, float b) => a < b ? a : b;
		public static int Min(int a, int b) => a < b ? a : b;

		public static float Min(params float[] values)
		{
			// An empty array throws IndexOutOfRangeException here, unlike Unity, which returns 0.
			float m = values[0];
			foreach (float v in values)
			{
				m = v < m ? v : m;
			}
			return m;
		}

		public static float Max(float a, float b) => a > b ? a : b;
		public static float Clamp(float value, float min, float max) => value < min ? min : (value > max ? max : value);
		public static float Lerp(float a, float b, float t) => a + (b - a) * Clamp(t, 0f, 1f);
		public static float Sign(float f) => f >= 0f ? 1f : -1f;
		public static int FloorToInt(float f) => (int)Math.Floor(f);
		public static int CeilToInt(float f) => (int)Math.Ceiling(f);
		public static float Atan2(float y, float x) => (float)Math.Atan2(y, x);
	}
}
