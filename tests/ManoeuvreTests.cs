/*
 * Checks each manoeuvre and the shared steering helpers on a vehicle built like the game builds
 * it. Most tests go through Follow, which places one waypoint relative to the start, adds a single
 * manoeuvre, switches to patrol and runs fixed updates. The requests checked afterwards are those
 * of the last update. Other tests drive single pieces directly with hand-picked numbers and assert
 * each outcome case by case: the idle-distance and wander modules, SteerPoint's readings in the
 * vehicle's frame, the compliance check and the direction store.
 */
using System;
using System.Linq;
using SeltaVel.Ai;
using SeltaVel.Ai.Common;
using SeltaVel.Ai.Interfaces;
using SeltaVel.Ai.Modules.Adjustment;
using SeltaVel.Ai.Modules.Manoeuvre;
using SeltaVel.Core.Timing;
using SeltaVel.Core.Units;
using SeltaVel.Game;
using UnityEngine;
using Xunit;

namespace SeltaVel.Tests
{
	public class ManoeuvreTests
	{
		/// <summary>
		/// Builds a harness with one manoeuvre and one waypoint at start + offset, sets patrol and
		/// runs the given number of steps. Roll is about z, so a positive value rolls left in
		/// Unity's convention.
		/// </summary>
		private static Harness Follow(string manoeuvre, VehicleKind kind, Vector3 offset, int steps, float roll = 0f)
		{
			// Air vehicles start 50 m up and ships at zero height. Because the waypoint is placed
			// relative to this start, a zero y offset keeps it level with the vehicle.
			Vector3 start = new Vector3(0f, kind == VehicleKind.Air ? 50f : 0f, -500f);
			Harness h = new Harness(kind, start);
			// Replaces the whole rotation, so the vehicle faces +z with only the chosen roll.
			// Every waypoint with a positive z offset therefore starts ahead of the nose.
			h.Vehicle.Rotation = Quaternion.Euler(0f, 0f, roll);
			h.Ai.UiOnly.AddManoeuvre(Harness.Manoeuvre(manoeuvre));
			if (kind == VehicleKind.Ship)
			{
				// Ships get the Above altitude reference before the first update runs.
				h.Ai.Adjustments.AltReferenceType.Us = AltRefType.Above;
			}
			h.Vehicle.Waypoints.Points.Add(start + offset);
			// No manoeuvre is selected here, so the AI uses the first one added, which is the only
			// one.
			h.Ai.SetPatrol();
			h.Run(steps);
			return h;
		}

		/// <summary>The first requests for a waypoint ahead, to the right and above, then the vehicle closes on it.</summary>
		[Theory]
		[InlineData("Airplane movement", 0, 0, 1000, "ThrustForward", "ThrustBackward", "")]
		[InlineData("Airplane movement", 1000, 0, 0, "ThrustForward YawRight", "YawLeft", "Yawing right")]
		[InlineData("Airplane movement", 0, 200, 1000, "HoverUp PitchUp", "PitchDown", "Pitching up")]
		[InlineData("Hover movement", 0, 0, 400, "ThrustForward", "ThrustBackward", "")]
		[InlineData("Hover movement", 400, 0, 0, "YawRight", "YawLeft StrafeRight StrafeLeft", "")]
		[InlineData("Hover movement", 0, 200, 400, "HoverUp ThrustForward", "HoverDown", "")]
		[InlineData("PID Tuning", 0, 0, 400, "ThrustForward", "ThrustBackward", "")]
		[InlineData("PID Tuning", 400, 0, 0, "ThrustForward", "YawRight YawLeft", "", false)]
		[InlineData("PID Tuning", 0, 200, 400, "HoverUp PitchUp", "HoverDown PitchDown", "")]
		[InlineData("Six axis", 0, 0, 400, "ThrustForward", "ThrustBackward", "")]
		[InlineData("Six axis", 400, 0, 0, "StrafeRight YawRight", "StrafeLeft YawLeft", "")]
		[InlineData("Six axis", 0, 200, 400, "HoverUp PitchUp", "HoverDown PitchDown", "")]
		[InlineData("Plane", 0, 0, 400, "ThrustForward", "ThrustBackward", "")]
		[InlineData("Plane", 400, 0, 0, "ThrustForward RollRight", "RollLeft", "Rolling to 100° for right turn")]
		[InlineData("Plane", 0, 200, 400, "HoverUp PitchUp", "PitchDown", "Nose up to hit waypoint")]
		public void EachManoeuvreStartsTowardsTheWaypointAndClosesOnIt(string manoeuvre, float x, float y, float z, string asked, string notAsked, string message, bool closes = true)
		{
			// Runs a single step, so the requests checked below are those of the very first fixed
			// update.
			Harness h = Follow(manoeuvre, VehicleKind.Air, new Vector3(x, y, z), 1);
			Vector3 waypoint = h.Vehicle.Waypoints.Points[0];

			// Each space-separated control name must be requested with a positive value.
			// Enum.Parse would reject an empty name, so every row lists at least one control in
			// asked and in notAsked.
			foreach (string control in asked.Split(' '))
			{
				Assert.True(h.Vehicle.GetRequest(Enum.Parse<AiControlType>(control)) > 0f, control + " in " + h.Vehicle.DescribeRequests());
			}
			foreach (string control in notAsked.Split(' '))
			{
				Assert.True(h.Vehicle.GetRequest(Enum.Parse<AiControlType>(control)) == 0f, control + " in " + h.Vehicle.DescribeRequests());
			}
			// An empty message always matches, so rows without one check only the requests.
			Assert.Contains(message, h.Ai.Pack.Packages[0].Messenger.ToString());
			float closest = float.MaxValue;
			// 300 iterations cover 30 s of game time, and the closest distance reached is kept.
			for (int i = 0; i < 300; i++)
			{
				// Run(1) skips Vehicle.Step on its first pass, so this call is the only move in
				// each iteration. It applies the requests left by the previous update.
				h.Vehicle.Step(Harness.Dt);
				h.Run(1);
				closest = Math.Min(closest, Vector3.Distance(h.Vehicle.Position, waypoint));
			}
			// Closing means getting within half the initial offset at some point. For (0, 200,
			// 1000) the offset is about 1020 m, so the bound is about 510 m. PID Tuning with the
			// waypoint straight to the right is expected not to get that close.
			Assert.Equal(closes, closest < 0.5f * new Vector3(x, y, z).magnitude);
		}

		/// <summary>Rolled past 45° (Unity: positive z rolls left), the airplane strafes along its wing axis towards a goal above.</summary>
		[Theory]
		[InlineData(60f, AiControlType.StrafeRight)]
		[InlineData(-60f, AiControlType.StrafeLeft)]
		public void AirplaneRolledPast45StrafesUpwards(float roll, AiControlType upwards)
		{
			// A positive roll lifts the right wing, so a goal above lies towards StrafeRight. A
			// negative roll puts it towards StrafeLeft.
			Harness h = Follow("Airplane movement", VehicleKind.Air, new Vector3(0f, 200f, 1000f), 1, roll);

			Assert.True(h.Vehicle.GetRequest(upwards) > 0f, h.Vehicle.DescribeRequests());
		}

		/// <summary>Rolled past 60° either way, the plane steers its pitch with yaw.</summary>
		[Theory]
		[InlineData(70f)]
		[InlineData(-70f)]
		public void PlaneRolledPast60SteersPitchWithYaw(float roll)
		{
			Harness h = Follow("Plane", VehicleKind.Air, new Vector3(0f, 200f, 400f), 1, roll);

			Assert.Contains("Steady the nose during turn", h.Ai.Pack.Packages[0].Messenger.ToString());
		}

		[Fact]
		public void EmptyAsksNothing()
		{
			// Empty runs 20 updates with a waypoint off to the side. The vehicle asks nothing and
			// stays exactly at its start, since stepping with no requests moves nothing.
			Harness h = Follow("Empty", VehicleKind.Air, new Vector3(300f, 100f, 300f), 20);

			Assert.Empty(h.Vehicle.Requests);
			Assert.Equal(new Vector3(0f, 50f, -500f), h.Vehicle.Position);
		}

		/// <summary>A ship at rest turns with TurnTo180; once under way it turns towards the point and reaches it.</summary>
		[Fact]
		public void ShipOrTankDrivesToAPointOnItsRight()
		{
			// From rest, the first update asks for forward thrust and exactly full YawLeft,
			// although the point lies to the right.
			Harness h = Follow("Ship or tank", VehicleKind.Ship, new Vector3(300f, 0f, 100f), 1);
			Assert.True(h.Vehicle.GetRequest(AiControlType.ThrustForward) > 0f);
			Assert.Equal(1f, h.Vehicle.GetRequest(AiControlType.YawLeft));

			// Ten updates later the ship is under way and the request has flipped to YawRight,
			// towards the point.
			h.Run(10);
			Assert.True(h.Vehicle.GetRequest(AiControlType.YawRight) > 0f, h.Vehicle.DescribeRequests());
			// The point starts about 316 m away (300 right, 100 ahead). 300 more updates, 30 s,
			// must bring the ship within 60 m.
			h.Run(300);
			Assert.True(Vector3.Distance(h.Vehicle.Position, h.Vehicle.Waypoints.Points[0]) < 60f, h.Vehicle.Position.ToString());
		}

		/// <summary>The shared helpers turn towards their goal in Unity's convention (yaw right clockwise, positive pitch nose down, positive z roll left).</summary>
		[Fact]
		public void CommonHelpersTurnTowardsTheirGoal()
		{
			// This world is not installed; the vehicle only collects the requests the helpers
			// make.
			Vehicle v = new Vehicle(new World(), VehicleKind.Air, Vector3.zero);
			// Clears earlier requests and runs one helper with fresh common variables on a steer
			// point at the origin with the given rotation. It returns the request types in order,
			// joined by spaces, or an empty string when none were made.
			string Asked(Quaternion rotation, Action<AiVehicleManoeuvreCommonVariables, SteerPoint> act)
			{
				v.Requests.Clear();
				act(new AiVehicleManoeuvreCommonVariables(0) { PlatformInterface = v }, new SteerPoint(Vector3.zero, rotation, Vector3.zero, false));
				return string.Join(" ", v.Requests.Select(r => r.type));
			}

			// A heading of 350° aiming for 10° is 20° clockwise across north, so the helper yaws
			// right. The reverse pair yaws left.
			Assert.Equal("YawRight", Asked(Quaternion.Euler(0f, 350f, 0f), (c, p) => c.YawToWorldAngle(p, 10f)));
			Assert.Equal("YawLeft", Asked(Quaternion.Euler(0f, 10f, 0f), (c, p) => c.YawToWorldAngle(p, 350f)));
			Assert.Equal("YawRight", Asked(Quaternion.identity, (c, p) => c.CancelYawToTarget(new Angle(30f, AngleUnit.Degrees))));
			// A positive z rotation of 10° is rolled left, so levelling asks RollRight. A positive
			// x rotation of 10° is nose down, so levelling asks PitchUp.
			Assert.Equal("RollRight", Asked(Quaternion.Euler(0f, 0f, 10f), (c, p) => c.RollPlatformToThisPlatformRollAngle(Angle.Zero, p, 0f)));
			Assert.Equal("PitchUp", Asked(Quaternion.Euler(10f, 0f, 0f), (c, p) => c.PitchPlatformToThisPitchAngle(Angle.Zero, p, 0f)));
			// Across ±180° the short way round: 170° to -170° is 20° on.
			Assert.Equal("RollLeft", Asked(Quaternion.Euler(0f, 0f, 170f), (c, p) => c.RollPlatformToThisPlatformRollAngle(new Angle(170f, AngleUnit.Degrees), p, 0f)));
			// From 80° nose down, a target of -170° is 110° further on through 180° but 250° back,
			// so the short way keeps pitching down.
			Assert.Equal("PitchDown", Asked(Quaternion.Euler(80f, 0f, 0f), (c, p) => c.PitchPlatformToThisPitchAngle(new Angle(-170f, AngleUnit.Degrees), p, 0f)));
			// A negative value asks PitchUp. This matches the negative elevation SteerPoint
			// reports for a goal above the nose.
			Assert.Equal("PitchUp", Asked(Quaternion.identity, (c, p) => c.ChangePitchToHitTarget(p, -10f)));
			Assert.Equal("HoverUp", Asked(Quaternion.identity, (c, p) => c.HoverToAltitude(p, 100f)));
			// Level, HoverToAltitude asks HoverUp; pitched 80° nose down, it asks nothing.
			Assert.Equal("", Asked(Quaternion.Euler(80f, 0f, 0f), (c, p) => c.HoverToAltitude(p, 100f)));
		}

		[Fact]
		public void IdlingStartsOnceTheDistanceInsideTheIdleRangeStopsShrinking()
		{
			IdleDistanceModule idle = new IdleDistanceModule();
			// With a range of 50: 40 and 30 are inside but still shrinking, and the repeated 30
			// starts idling. 60 lies outside, and 45 and 44 shrink again. 49, larger than 44,
			// idles.
			bool[] seen = new[] { 40f, 30f, 30f, 60f, 45f, 44f, 49f }.Select(d => idle.RunLogic(d, 50f)).ToArray();

			Assert.Equal(new[] { false, false, true, false, false, false, true }, seen);
		}

		[Fact]
		public void WanderingAimsPastThePointThenTurnsBack()
		{
			WanderPoint wander = new WanderPoint();
			Vector3 target = new Vector3(0f, 10f, 100f);

			Vector3 p = target;
			// A wander distance of zero leaves the point alone. From the origin, 100 m short, a 50
			// m distance does too.
			Assert.False(wander.AdjustPoint(ref p, Vector3.zero, 0f));
			Assert.False(wander.AdjustPoint(ref p, Vector3.zero, 50f));
			Assert.Equal(target, p);

			// Within 50 m and short of the point, the point is moved 100 m further along z and
			// keeps its height.
			Assert.True(wander.AdjustPoint(ref p, new Vector3(0f, 0f, 60f), 50f));
			Assert.Equal(new Vector3(0f, 10f, 200f), p);

			p = target;
			// With the vehicle 100 m past the point, the point is moved 100 m back to z = 0.
			Assert.True(wander.AdjustPoint(ref p, new Vector3(0f, 0f, 200f), 50f));
			Assert.Equal(new Vector3(0f, 10f, 0f), p);

			p = target + Vector3.right;
			// A point one metre to the side is not adjusted from this same position, though the
			// unshifted one was.
			Assert.False(wander.AdjustPoint(ref p, new Vector3(0f, 0f, 200f), 50f));
		}

		[Fact]
		public void SteerPointReadsTheGoalInTheVehiclesFrame()
		{
			// Heading east, rolled 20° right, nose 10° down.
			SteerPoint p = new SteerPoint(Vector3.zero, Quaternion.Euler(10f, 90f, -20f), Vector3.zero, false);
			p.SetGoal(new Vector3(0f, 100f, -1000f), 1000f);

			// A z rotation of -20° reads as roll 20, so positive means rolled right here. A 10°
			// nose-down pitch reads as 10.
			Assert.Equal(20f, p.PlatformRollAngle, 1);
			Assert.Equal(10f, p.PlatformPitchAngle, 1);
			Assert.True(p.IsNosingDown(5f) && !p.IsNosingUp() && !p.IsRollLevel(15f));
			Assert.Equal(90f, p.Azimuth, 1);
			// Facing east puts -z on the vehicle's right, so the goal lies far to that side.
			Assert.True(p.LocalLateralShift > 800f);
			// The goal lies 5.7° above the horizon and the nose 10° below it: 15.7° above the nose, whatever the bearing.
			Assert.Equal(-15.7f, p.ElevationForAltitudeComponentOnly, 1);
			// The yaw of 180 is the bearing from the vehicle to the goal, which lies towards -z.
			Assert.Equal(180f, p.RotationToEndOn.eulerAngles.y, 1);

			SteerPoint level = new SteerPoint(Vector3.zero, Quaternion.identity, Vector3.zero, false);
			level.SetGoal(new Vector3(0f, 0f, 100f), 100f, Quaternion.Euler(0f, 90f, 0f));
			// With an end rotation facing east, the point 100 m beyond the goal is (100, 0, 100).
			// From the origin that is 45° to the right and level.
			Vector2 azEl = level.AzElOfPointAfterEndPoint(100f);
			Assert.Equal(45f, azEl.x, 1);
			Assert.Equal(0f, azEl.y, 1);
			Assert.Equal(0f, level.Elevation, 1);
		}

		/// <summary>Pushed away from a far goal at speed, the vehicle is judged out of control once the leniency runs out, unless something excuses it.</summary>
		[Theory]
		[InlineData(-30f, 1000f, false, true)]
		[InlineData(30f, 1000f, false, false)]
		[InlineData(-30f, 200f, false, false)]
		[InlineData(-30f, 1000f, true, false)]
		[InlineData(-6f, 1000f, false, false)]
		public void ComplianceJudgesTheHeadingAgainstTheGoal(float speed, float distance, bool external, bool outOfControl)
		{
			// Rows cover moving 30 m/s away from a goal 1000 m off (out of control), moving
			// towards it, a goal only 200 m off, an external excuse, and a slow 6 m/s drift. Only
			// the first should be judged out of control.
			ComplianceCheck check = new ComplianceCheck();
			Vector3 goal = new Vector3(0f, 0f, distance);
			// Before any measurement the check reads false. ModesTests expects the accumulator to
			// run down only once OutOfControl has been asked.
			Assert.False(check.OutOfControl(out _));
			for (int i = 0; i < 300; i++)
			{
				GameTimer.Instance.Advance(0.2f);
				// Velocity and facing both point along ±z with the goal on +z. 300 measurements at
				// 0.2 s give 60 s of game time.
				check.NewMeasurement(new Vector3(0f, 0f, speed), new Vector3(0f, 0f, Math.Sign(speed)), goal, distance, 0f, external);
			}

			Assert.Equal(outOfControl, check.OutOfControl(out float time));
			// The time out parameter is positive exactly when the check reports out of control.
			Assert.Equal(outOfControl, time > 0f);
		}

		[Fact]
		public void ADirectionAskedForRecentlyStillCounts()
		{
			// With room for 3, the store is expected to keep right, zero and forward, so right
			// scores a dot of 1.
			DirectionStore store = new DirectionStore(3);
			store.AddDirection(Vector3.right);
			store.AddDirection(Vector3.zero);
			store.AddDirection(Vector3.forward);

			Assert.Equal(1f, store.GetBestDot(Vector3.right, -Vector3.right, -Vector3.forward), 3);
			// Two more forwards are expected to push out right and zero. Right against forward
			// then gives a dot of 0.
			store.AddDirection(Vector3.forward);
			store.AddDirection(Vector3.forward);
			Assert.Equal(0f, store.GetBestDot(Vector3.right, -Vector3.right, -Vector3.forward), 3);
			// A zero query scores 1 even with only forward stored.
			Assert.Equal(1f, store.GetBestDot(Vector3.zero, -Vector3.right, -Vector3.forward), 3);
		}

		/// <summary>GoHere feeds the compliance check, except for Empty, which never steers.</summary>
		[Theory]
		[InlineData("Six axis", true)]
		[InlineData("Empty", false)]
		public void GoHereFeedsTheComplianceCheck(string manoeuvre, bool outOfControl)
		{
			// Facing away (heading 180) with no turn rate and no top speed, the vehicle cannot
			// respond to its requests.
			Harness h = new Harness(VehicleKind.Air, new Vector3(0f, 50f, -500f), 180f);
			h.Vehicle.TurnRate = 0f;
			h.Vehicle.TopSpeed = 0f;
			h.Ai.UiOnly.AddManoeuvre(Harness.Manoeuvre(manoeuvre));
			h.Vehicle.Waypoints.Points.Add(new Vector3(0f, 50f, 1000f));
			h.Ai.SetPatrol();
			// Asking once before the loop starts the check counting.
			h.Ai.Common.Compliance.OutOfControl(out _);
			for (int i = 0; i < 600; i++)
			{
				// Each update forces 30 m/s away from the waypoint. The waypoint starts 1500 m
				// off, and over 600 updates (60 s) the gap keeps growing.
				h.Vehicle.Velocity = new Vector3(0f, 0f, -30f);
				h.Vehicle.Step(Harness.Dt);
				h.Run(1);
			}

			Assert.Equal(outOfControl, h.Ai.Common.Compliance.OutOfControl(out _));
		}
	}
}
