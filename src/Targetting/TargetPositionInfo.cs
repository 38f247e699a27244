/*
 * Captures where a target is relative to our vehicle at one instant. The constructor computes
 * offset, range, azimuth and elevation once, logging any NaN input and replacing it with zero.
 * Elevation fields stay writable; everything else is read-only.
 */
using SeltaVel.Core.Help;
using SeltaVel.Core.Logger;
using UnityEngine;

namespace SeltaVel.Ai.Targetting
{
	[System.Serializable]
	public struct TargetPositionInfo
	{
		public float Elevation;

		public float ElevationForAltitudeComponentOnly;

		/// <summary>
		/// True only when built through the constructor; a default struct reports false.
		/// </summary>
		public bool Valid { get; }

		public float Range { get; }

		public Vector3 Direction { get; }

		/// <summary>
		/// Ground distance and altitude are derived on each read from Direction and Position.
		/// </summary>
		public float GroundDistance => Vectors.GroundDistance(Direction);

		public Vector3 Position { get; }

		public Vector3 Velocity { get; }

		public float Azimuth { get; }

		/// <summary>
		/// Altitude is the raw y of the target position.
		/// </summary>
		public float AltitudeAboveSeaLevel => Position.y;

		public TargetPositionInfo(Vector3 pos, Vector3 ourPos, Vector3 ourForward, Vector3 ourRight, Vector3 velocity)
		{
			Valid = true;
			if (pos.HasNan())
			{
				AdvLogger.LogError(string.Format("There is a nan in the enemy position in {0} | {1} (ourPos = {2}) (velocity = {3}). Setting to 0.", "TargetPositionInfo", pos, ourPos, velocity));
				pos = Vector3.zero;
			}
			if (ourPos.HasNan())
			{
				AdvLogger.LogError(string.Format("There is a nan in the our position in {0} | {1} (pos = {2}) (velocity = {3}). Setting to 0.", "TargetPositionInfo", ourPos, pos, velocity));
				ourPos = Vector3.zero;
			}
			if (velocity.HasNan())
			{
				AdvLogger.LogError(string.Format("There is a nan in the velocity in {0} | {1} (pos = {2}) (ourPos = {3}). Setting to 0.", "TargetPositionInfo", velocity, pos, ourPos));
				velocity = Vector3.zero;
			}
			Position = pos;
			Direction = pos - ourPos;
			Range = Direction.magnitude;
			Azimuth = Angles.Azimuth(ourForward, Direction.normalized);
			Elevation = Angles.SignedAngleInPlane(Direction.normalized, ourForward, ourRight);
			// A point straight ahead at the same range but lifted to the target's height. Its
			// angle measures only the height difference, so a target directly to the side at our
			// height gives 0 here even if its true elevation differs.
			Vector3 levelAhead = ourPos + ourForward * Range;
			levelAhead.y = pos.y;
			Vector3 normalized = (levelAhead - ourPos).normalized;
			ElevationForAltitudeComponentOnly = Angles.SignedAngleInPlane(normalized, ourForward, ourRight);
			Velocity = velocity;
		}
	}
}
