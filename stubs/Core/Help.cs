// Stand-in for the game host: generic maths and helpers (angles in degrees, Unity's conventions).
using System;
using UnityEngine;

namespace SeltaVel.Core.Help
{
	public static class Angles
	{
		/// <summary>Wraps an angle into -180..180.</summary>
		public static float FixRot180To180(float angle)
		{
			angle %= 360f;
			if (angle > 180f)
			{
				angle -= 360f;
			}
			else if (angle < -180f)
			{
				angle += 360f;
			}
			return angle;
		}

		/// <summary>Moves the set point by whole turns so it lies within 180° of the measurement.</summary>
		public static void PrepareAnglesForPid(ref float setPoint, float measurement)
		{
			while (setPoint - measurement > 180f)
			{
				setPoint -= 360f;
			}
			while (setPoint - measurement < -180f)
			{
				setPoint += 360f;
			}
		}

		/// <summary>Angle from 'from' to 'to' after both are projected onto the plane; positive for a clockwise turn about the normal.</summary>
		public static float SignedAngleInPlane(Vector3 from, Vector3 to, Vector3 planeNormal)
		{
			Vector3 n = planeNormal.normalized;
			Vector3 a = from - n * Vector3.Dot(from, n);
			Vector3 b = to - n * Vector3.Dot(to, n);
			float angle = Vector3.Angle(a, b);
			return Vector3.Dot(Vector3.Cross(a, b), n) < 0f ? -angle : angle;
		}

		/// <summary>Bearing of direction from forward about world up; positive to the right.</summary>
		public static float Azimuth(Vector3 forward, Vector3 direction) => SignedAngleInPlane(forward, direction, Vector3.up);

		/// <summary>Angle of direction below the horizon less that of forward, whatever the bearing; positive below, as pitch is.</summary>
		public static float Elevation(Vector3 forward, Vector3 direction) => Below(direction) - Below(forward);

		private static float Below(Vector3 v) => v.sqrMagnitude < 1E-10f ? 0f : (float)(Math.Asin(Mathf.Clamp(-v.y / v.magnitude, -1f, 1f)) * 180.0 / Math.PI);

		/// <summary>Roll (z), pitch (x) and yaw (y) of the rotation, each in -180..180.</summary>
		public static void SanitiseRollPitchYaw(Quaternion rotation, out float roll, out float pitch, out float yaw)
		{
			Vector3 e = rotation.eulerAngles;
			roll = FixRot180To180(e.z);
			pitch = FixRot180To180(e.x);
			yaw = FixRot180To180(e.y);
		}
	}

	public static class Aux
	{
		public static bool IsDebugBuild() => false;
	}

	public static class Clamping
	{
		public static float Clamp(float value, float min, float max) => Mathf.Clamp(value, min, max);
		public static float Clamp01(float value) => Mathf.Clamp(value, 0f, 1f);
	}

	public static class Interp
	{
		/// <summary>Straight line through (x1, y1) and (x2, y2), read at x.</summary>
		public static float TwoPoints(float x1, float x2, float y1, float y2, float x)
		{
			if (Math.Abs(x2 - x1) < 1E-09f)
			{
				return y1;
			}
			return y1 + (y2 - y1) * (x - x1) / (x2 - x1);
		}

		public static float TwoPoints(Vector2 p1, Vector2 p2, float x) => TwoPoints(p1.x, p2.x, p1.y, p2.y, x);

		/// <summary>As TwoPoints, with the result kept between y1 and y2.</summary>
		public static float TwoPointsClamped(float x1, float x2, float y1, float y2, float x)
		{
			float y = TwoPoints(x1, x2, y1, y2, x);
			return Mathf.Clamp(y, Math.Min(y1, y2), Math.Max(y1, y2));
		}
	}

	/// <summary>A leg of an ordered sequence: where it starts, where it ends, and whether it is the final one.</summary>
	public class Pack<T>
	{
		public Pack(T last, T next, bool isLast)
		{
			Last = last;
			Next = next;
			IsLast = isLast;
		}

		public T Last { get; }
		public T Next { get; }
		public bool IsLast { get; }
	}

	public static class Rounding
	{
		public static float R0(float f) => (float)Math.Round(f, 0);
		public static float R1(float f) => (float)Math.Round(f, 1);
		public static float R2(float f) => (float)Math.Round(f, 2);

		public static string ToLargeReadable(this float f)
		{
			float a = Math.Abs(f);
			if (a >= 1000000f)
			{
				return (f / 1000000f).ToString("0.#") + "M";
			}
			if (a >= 1000f)
			{
				return (f / 1000f).ToString("0.#") + "k";
			}
			return f.ToString("0.#");
		}
	}

	public static class Transforms
	{
		public static Vector3 GlobalToLocal(Vector3 globalPoint, Vector3 origin, Quaternion rotation) =>
			Quaternion.Inverse(rotation) * (globalPoint - origin);
	}

	public static class Vectors
	{
		public static float GroundDistance(Vector3 v) => (float)Math.Sqrt(v.x * v.x + v.z * v.z);

		public static bool HasNan(this Vector3 v) => float.IsNaN(v.x) || float.IsNaN(v.y) || float.IsNaN(v.z);

		/// <summary>The point, pulled in along the line from 'from' so it is at most maxDistance away.</summary>
		public static Vector3 UpperLimitOnDistance(Vector3 point, Vector3 from, float maxDistance)
		{
			Vector3 d = point - from;
			float m = d.magnitude;
			return m > maxDistance ? from + d / m * maxDistance : point;
		}

		public static float sqrMagnitudeNoY(Vector3 v) => v.x * v.x + v.z * v.z;

		public static Vector3 NormaliseNoY(Vector3 v) => new Vector3(v.x, 0f, v.z).normalized;

		public static Vector3 GetDirectionAndDirectionWithoutVertical(Vector3 from, Vector3 to, out Vector3 directionNoVertical, out float distance, out float groundDistance)
		{
			Vector3 d = to - from;
			distance = d.magnitude;
			groundDistance = GroundDistance(d);
			directionNoVertical = NormaliseNoY(d);
			return d.normalized;
		}
	}
}

namespace SeltaVel.Core.Maths
{
	public static class QuaternionExtensions
	{
		public static Quaternion Euler(float x, float y, float z) => Quaternion.Euler(x, y, z);
	}

	/// <summary>A Catmull-Rom spline through its control points, sampled at a fixed number of points per segment.</summary>
	public class SplineCurve
	{
		private readonly int _resolution;

		public SplineCurve(int controlPointCount, int resolution)
		{
			_resolution = Math.Max(1, resolution);
			ControlPoints = new Vector3[controlPointCount];
			SplinePoints = new Vector3[(controlPointCount - 1) * _resolution + 1];
		}

		public Vector3[] ControlPoints { get; }
		public Vector3[] SplinePoints { get; }

		public void CreateSplineCurve()
		{
			int n = ControlPoints.Length;
			for (int i = 0; i < n - 1; i++)
			{
				Vector3 p0 = ControlPoints[Math.Max(i - 1, 0)];
				Vector3 p1 = ControlPoints[i];
				Vector3 p2 = ControlPoints[i + 1];
				Vector3 p3 = ControlPoints[Math.Min(i + 2, n - 1)];
				for (int j = 0; j < _resolution; j++)
				{
					float t = (float)j / _resolution;
					float t2 = t * t;
					float t3 = t2 * t;
					SplinePoints[i * _resolution + j] = 0.5f * (2f * p1 + (p2 - p0) * t + (2f * p0 - 5f * p1 + 4f * p2 - p3) * t2 + (3f * p1 - p0 - 3f * p2 + p3) * t3);
				}
			}
			SplinePoints[SplinePoints.Length - 1] = ControlPoints[n - 1];
		}
	}
}
