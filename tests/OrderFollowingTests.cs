/*
 * Runs hover movement from 50 m up towards a waypoint 200 m ahead and 50 m higher. The first
 * update must ask for forward thrust and lift. After forty more updates the vehicle must be at
 * least 50 m closer and above 60 m.
 */
using System.Linq;
using SeltaVel.Ai.Interfaces;
using SeltaVel.Game;
using UnityEngine;
using Xunit;

namespace SeltaVel.Tests
{
	public class OrderFollowingTests
	{
		[Fact]
		public void HoverMovementClosesOnAWaypointAheadAndAbove()
		{
			Harness h = new Harness(VehicleKind.Air, new Vector3(0f, 50f, 0f));
			h.Ai.UiOnly.AddManoeuvre(Harness.Manoeuvre("Hover movement"));
			Vector3 waypoint = new Vector3(0f, 100f, 200f);
			h.Vehicle.Waypoints.Points.Add(waypoint);
			h.Ai.SetPatrol();
			float before = Vector3.Distance(h.Vehicle.Position, waypoint);

			h.Run(1);
			var first = h.Vehicle.Requests.Select(r => r.type).ToList();
			h.Run(40);

			Assert.Contains(AiControlType.ThrustForward, first);
			Assert.Contains(AiControlType.HoverUp, first);
			Assert.True(Vector3.Distance(h.Vehicle.Position, waypoint) < before - 50f);
			Assert.True(h.Vehicle.Position.y > 60f);
		}
	}
}
