// Stand-in for the game's side: the vehicle's orders, a list of waypoints followed in turn, and the enemy it fights.
using System;
using System.Collections.Generic;
using SeltaVel.Ai;
using SeltaVel.Ai.Interfaces;
using SeltaVel.Ai.Targetting;
using SeltaVel.Core.Help;
using SeltaVel.Core.Returns;
using SeltaVel.Core.UniverseRepresentation;
using SeltaVel.Core.UniverseRepresentation.Orders;
using SeltaVel.Core.UniverseRepresentation.Positioning.Frames;
using SeltaVel.Core.UniverseRepresentation.Positioning.Frames.Points;
using UnityEngine;

namespace SeltaVel.Game
{
	/// <summary>Waypoints for one movement type; the current one is dropped once the vehicle is within the order-reached distance.</summary>
	public class Waypoints : IOrderInterface
	{
		public List<Vector3> Points { get; } = new List<Vector3>();
		public MovementType OrdersFor { get; set; } = MovementType.Manual;
		public int Current { get; private set; }
		public Vector3 From { get; private set; }

		public void Update(Vehicle vehicle, MovementType type, float orderReachedDistance)
		{
			if (Current == 0)
			{
				From = vehicle.Position;
			}
			if (Current < Points.Count && Vector3.Distance(vehicle.Position, Points[Current]) < orderReachedDistance && Current < Points.Count - 1)
			{
				From = Points[Current];
				Current++;
			}
			_active = type == OrdersFor;
		}

		private bool _active = true;

		public bool MultipleOrders => _active && Points.Count - Current > 1;

		public OrderValidity GetPoint(ref IUniversalTransformReturn ret)
		{
			if (!_active || Current >= Points.Count)
			{
				return OrderValidity.NoOrder;
			}
			ret = new Order(Transform(From, Points[Current]));
			return OrderValidity.Order;
		}

		/// <summary>The legs still to go, from the vehicle's last point.</summary>
		public IEnumerable<Pack<UniversalTransform>> EnumeratePoints()
		{
			Vector3 last = From;
			for (int i = Current; i < Points.Count; i++)
			{
				yield return new Pack<UniversalTransform>(Transform(last, last), Transform(last, Points[i]), i == Points.Count - 1);
				last = Points[i];
			}
		}

		private static UniversalTransform Transform(Vector3 from, Vector3 to)
		{
			Vector3 d = to - from;
			Quaternion r = d.sqrMagnitude > 1E-06f ? Quaternion.LookRotation(new Vector3(d.x, 0f, d.z), Vector3.up) : Quaternion.identity;
			return new UniversalTransform(PlanetList.MainFrame.FramePositionToUniversalPosition(to), new QuaternionD(r));
		}

		private class Order : IUniversalTransformReturn
		{
			public Order(UniversalTransform transform)
			{
				Transform = transform;
			}

			public UniversalTransform Transform { get; }
		}
	}

	/// <summary>The enemy: a point moving at a constant velocity.</summary>
	public class Target : IAiTargetGetter
	{
		public Target(Vector3 position, Vector3 velocity)
		{
			Position = position;
			Velocity = velocity;
		}

		public Vector3 Position { get; set; }
		public Vector3 Velocity { get; set; }
		public Vehicle Observer { get; set; }

		public void Step(float dt) => Position += Velocity * dt;

		public TargetPositionInfo InfoFor(Vehicle v) =>
			new TargetPositionInfo(Position, v.Position, v.Forward, v.Rotation * Vector3.right, Velocity);

		public TargetPositionInfo GetPrimaryTargetObjectForSteering() => InfoFor(Observer);
	}

	public class TimeStep : SeltaVel.Core.Timing.ISectorTimeStep
	{
		public TimeStep(float deltaTime)
		{
			DeltaTime = deltaTime;
		}

		public float DeltaTime { get; }
	}
}
