// Stand-in for the game host: coordinate frames, orders, velocities, drawing and main-thread callbacks.
using System;
using System.Collections.Generic;
using SeltaVel.Core.Help;
using SeltaVel.Core.Returns;
using SeltaVel.Core.UniverseRepresentation.Positioning.Frames;
using SeltaVel.Core.UniverseRepresentation.Positioning.Frames.Points;
using UnityEngine;

namespace SeltaVel.Core.UniverseRepresentation.Positioning.Frames
{
	/// <summary>A double-precision universal position.</summary>
	public struct Vector3d
	{
		public double x;
		public double y;
		public double z;

		public Vector3d(double x, double y, double z)
		{
			this.x = x;
			this.y = y;
			this.z = z;
		}

		public Vector3 ToSingle() => new Vector3((float)x, (float)y, (float)z);
	}

	/// <summary>A universal rotation.</summary>
	public struct QuaternionD
	{
		public QuaternionD(Quaternion rotation)
		{
			Rotation = rotation;
		}

		public Quaternion Rotation { get; }
	}

	/// <summary>A frame of reference placed at Origin in universal space, without rotation.</summary>
	public class UniversalFrame
	{
		public UniversalFrame(Vector3d origin)
		{
			Origin = origin;
		}

		public Vector3d Origin { get; }

		public Vector3 UniversalPositionToFramePosition(Vector3d universalPosition) =>
			new Vector3((float)(universalPosition.x - Origin.x), (float)(universalPosition.y - Origin.y), (float)(universalPosition.z - Origin.z));

		public Quaternion UniversalRotationToFrameRotation(QuaternionD universalRotation) => universalRotation.Rotation;

		public Vector3d FramePositionToUniversalPosition(Vector3 framePosition) =>
			new Vector3d(framePosition.x + Origin.x, framePosition.y + Origin.y, framePosition.z + Origin.z);
	}
}

namespace SeltaVel.Core.UniverseRepresentation.Positioning.Frames.Points
{
	public class UniversalTransform
	{
		public UniversalTransform(Vector3d position, QuaternionD rotation)
		{
			UniversalPosition = position;
			UniversalRotation = rotation;
		}

		public Vector3d UniversalPosition { get; }
		public QuaternionD UniversalRotation { get; }
	}
}

namespace SeltaVel.Core.UniverseRepresentation
{
	public interface IVelocities
	{
		Vector3 VelocityVector { get; }
		float ForwardVelocity { get; }
	}

	public static class PlanetList
	{
		public static UniversalFrame MainFrame { get; set; } = new UniversalFrame(new Vector3d(0, 0, 0));
	}
}

namespace SeltaVel.Core.UniverseRepresentation.Orders
{
	public enum OrderValidity
	{
		NoOrder,
		BaseOrder,
		Order
	}

	public interface IOrderInterface
	{
		IEnumerable<Pack<UniversalTransform>> EnumeratePoints();
		OrderValidity GetPoint(ref IUniversalTransformReturn ret);
		bool MultipleOrders { get; }
	}
}

namespace SeltaVel.Core.Drawing
{
	/// <summary>The renderer is not rebuilt: drawn shapes are recorded so a run can count them.</summary>
	public class VectorLines
	{
		public static VectorLines i { get; } = new VectorLines();

		public VectorLineDrawer Current { get; } = new VectorLineDrawer();
	}

	public class VectorLineDrawer
	{
		public List<string> Drawn { get; } = new List<string>();

		public int Count(string kind) => Drawn.FindAll(d => d.StartsWith(kind + " ")).Count;

		public void Line(Vector3 a, Vector3 b, Color c, float width, bool combineBefore = false) => Drawn.Add($"line {c} {a} {b}");

		public void Arrow(Vector3 a, Vector3 b, Color c, float width, bool combineBefore, float headSize) => Drawn.Add($"arrow {c} {a} {b}");

		public void AltitudeStick(Vector3 p, Color c, float width, float a, float b) => Drawn.Add($"stick {c} {p}");

		public void Circle(Vector3 centre, float radius, Color c) => Drawn.Add($"circle {c} {centre} r{radius}");

		public void ArrowHead(Vector3 p, Quaternion r, float size, Color c) => Drawn.Add($"arrowhead {c} {p}");
	}
}

namespace SeltaVel.Core.Threading.Callbacks
{
	public interface ICallback
	{
		void Do();
	}

	/// <summary>Runs ApplyTo on the main thread with the enqueued arguments.</summary>
	public abstract class CallbackJustObjects<T1, T2> : ICallback
	{
		private readonly Queue<(T1, T2)> _queued = new Queue<(T1, T2)>();

		protected abstract void ApplyTo(T1 toApply, T2 toApply2);

		public void Enqueue(T1 a, T2 b)
		{
			lock (_queued)
			{
				_queued.Enqueue((a, b));
			}
			SeltaVel.Core.Timing.GameEvents.Callbacks.DispatchToMainThread(this);
		}

		public void Do()
		{
			lock (_queued)
			{
				while (_queued.Count > 0)
				{
					var (a, b) = _queued.Dequeue();
					ApplyTo(a, b);
				}
			}
		}
	}

	public abstract class CallbackWithObject<TObj, TArg> : ICallback
	{
		protected TObj _obj;
		private readonly Queue<TArg> _queued = new Queue<TArg>();

		protected CallbackWithObject(TObj obj)
		{
			_obj = obj;
		}

		protected abstract void ApplyTo(TObj obj, TArg arg);

		public void Enqueue(TArg arg)
		{
			lock (_queued)
			{
				_queued.Enqueue(arg);
			}
			SeltaVel.Core.Timing.GameEvents.Callbacks.DispatchToMainThread(this);
		}

		public void Do()
		{
			lock (_queued)
			{
				while (_queued.Count > 0)
				{
					ApplyTo(_obj, _queued.Dequeue());
				}
			}
		}
	}
}
