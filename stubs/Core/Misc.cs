// Stand-in for the game host: small engine services (network flag, logging, feature flags, ids, collisions, units).
using System;
using SeltaVel.Core.Id;
using UnityEngine;

namespace SeltaVel.Core
{
	public static class Net
	{
		/// <summary>This process is the authority (single player or host).</summary>
		public static bool NotClient => true;
	}
}

namespace SeltaVel.Core.Logger
{
	[Flags]
	public enum LogOptions
	{
		None = 0,
		WriteToLog = 1,
		Verbose = 2,
		All = 4,
		Popup = 8,
		OnlyOnce = 16
	}

	public enum LogPriority
	{
		Low,
		Medium,
		High
	}

	/// <summary>Writes to standard error.</summary>
	public static class AdvLogger
	{
		public static void LogError(string message) => LogError(message, LogOptions.None);
		public static void LogError(string message, LogOptions options) => Console.Error.WriteLine("[error] " + message);
		public static void LogWarning(string message) => LogWarning(message, LogOptions.None);
		public static void LogWarning(string message, LogOptions options) => Console.Error.WriteLine("[warning] " + message);
		public static void Log(LogPriority priority, string message) => Console.Error.WriteLine("[" + priority + "] " + message);
		public static void LogException(string message, Exception e) => Console.Error.WriteLine("[exception] " + message + ": " + e);
	}
}

namespace SeltaVel.Core.HandyFlags
{
	public static class HandyFlag
	{
		public static bool CareAboutTerrainHeight { get; set; } = true;
	}
}

namespace SeltaVel.Core.Enumerations
{
	/// <summary>DoNotAvoid and Everyone are the names the settings window uses for None and AvoidAllObjects; FriendlyOnly avoids only friendly vehicles.</summary>
	public enum CollisionAvoidType
	{
		None = 0,
		DoNotAvoid = 0,
		AvoidAllObjects = 1,
		Everyone = 1,
		FriendlyOnly = 2
	}

	public enum ObservationState
	{
		Slot,
		FreeCamera
	}

	public enum UserInputModes
	{
		Playing,
		PlaningOrders
	}
}

namespace SeltaVel.Core.Handy.Collisions
{
	public class CollisionWarning
	{
		public CollisionWarning(ObjectId otherObjectTeam, float altitudeToMoveTo)
		{
			OtherObjectTeam = otherObjectTeam;
			AltitudeToMoveTo = altitudeToMoveTo;
		}

		public ObjectId OtherObjectTeam { get; }
		public float AltitudeToMoveTo { get; }
	}
}

namespace SeltaVel.Core.Gifs.Reader
{
	/// <summary>An animated help image; here a blank placeholder that keeps its path.</summary>
	public class GifReaderResources
	{
		public GifReaderResources(string path)
		{
			Path = path;
		}

		public string Path { get; }
	}
}

namespace SeltaVel.Core.Units
{
	public enum AngleUnit
	{
		Degrees,
		Radians
	}

	public struct Angle
	{
		private readonly double _degrees;

		public Angle(double value, AngleUnit unit)
		{
			_degrees = unit == AngleUnit.Degrees ? value : value * 180.0 / Math.PI;
		}

		public static Angle Zero => new Angle(0.0, AngleUnit.Degrees);
		public float FDeg => (float)_degrees;
		public Angle Minus180To180 => new Angle(SeltaVel.Core.Help.Angles.FixRot180To180((float)_degrees), AngleUnit.Degrees);
		public override string ToString() => FDeg.ToString("0.#") + "°";
	}

	public enum SpeedUnit
	{
		MetersPerSecond,
		KilometresPerHour
	}

	public struct Speed
	{
		private readonly float _metresPerSecond;

		public Speed(float value, SpeedUnit unit)
		{
			_metresPerSecond = unit == SpeedUnit.MetersPerSecond ? value : value / 3.6f;
		}

		public float FMetresPerSecond => _metresPerSecond;
		public override string ToString() => _metresPerSecond.ToString("0.#") + "m/s";
	}
}

namespace SeltaVel.Core.Returns
{
	public interface IPositionReturn
	{
	}

	public interface IUniversalTransformReturn
	{
		SeltaVel.Core.UniverseRepresentation.Positioning.Frames.Points.UniversalTransform Transform { get; }
	}
}

namespace SeltaVel.Environments.Specifications
{
	public interface IWind
	{
		Vector3 Direction { get; }
	}
}
