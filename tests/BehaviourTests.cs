/*
 * Runs each behaviour against a target at a known place and reads what it asks of the vehicle.
 * Fight builds a Harness with the vehicle kind, position and heading, adds the Empty manoeuvre and
 * the behaviour, then switches the AI to automatic. After each run, the goal, yaw, pitch and the
 * behaviour's message are read from the last steer point the manoeuvre received. Calls to At are
 * chained on one Fight, so state such as charge or disengage, the chosen broadside side and the
 * timers carries from step to step. NoTarget and Reversing replace the target getter and the
 * adjustment to reach the targetless and reverse paths.
 */
using SeltaVel.Ai;
using SeltaVel.Ai.Interfaces;
using SeltaVel.Ai.Modules;
using SeltaVel.Ai.Modules.Adjustment;
using SeltaVel.Ai.Modules.Behaviour;
using SeltaVel.Ai.Modules.Behaviour.Examples;
using SeltaVel.Ai.Modules.Behaviour.Examples.Ftd;
using SeltaVel.Ai.Modules.Manoeuvre;
using SeltaVel.Ai.SeaSurfacePaths;
using SeltaVel.Ai.Targetting;
using SeltaVel.Core.Help;
using SeltaVel.Core.Timing;
using SeltaVel.Game;
using UnityEngine;
using Xunit;

namespace SeltaVel.Tests
{
	/// <summary>Each behaviour fighting a target at a known place, with the Empty manoeuvre so the vehicle stays put and the goal can be read.</summary>
	public class BehaviourTests
	{
		/// <summary>
		/// Both start points are 1000 m south of the origin, one on the water and one 200 m up;
		/// North measures from them along +z.
		/// </summary>
		private static readonly Vector3 Sea = new Vector3(0f, 0f, -1000f);
		private static readonly Vector3 Sky = new Vector3(0f, 200f, -1000f);

		/// <summary>
		/// T is the behaviour's type, so its settings can be set through B. A null behaviour name
		/// adds BehaviourDefault directly; any other name is looked up and added through UiOnly,
		/// and an unknown name fails in Harness.Behaviour.
		/// </summary>
		private class Fight<T> where T : class
		{
			public Fight(string behaviour, VehicleKind kind, Vector3 at, Vector3 target, float heading = 0f)
			{
				H = new Harness(kind, at, heading);
				H.Target.Position = target;
				M = (ManoeuvreAbstract)H.Ai.UiOnly.AddManoeuvre(Harness.Manoeuvre("Empty"));
				B = behaviour == null ? H.Ai.AddBehaviour(new BehaviourDefault()) as T : (T)H.Ai.UiOnly.AddBehaviour(Harness.Behaviour(behaviour));
				// Nothing runs here; the first step happens only in At or H.Run, so tests can
				// change settings on B first.
				H.Ai.SetAutomatic();
			}

			public Harness H { get; }
			public ManoeuvreAbstract M { get; }
			public T B { get; }
			/// <summary>
			/// Null when no steer point has reached the manoeuvre, which the tank test relies on
			/// when the vehicle holds still.
			/// </summary>
			public SteerPoint P => M.LastSteerPoint;
			public Vector3 Goal => M.LastSteerPoint.GamePos;
			public float Yaw => M.LastSteerPoint.RotationToEndOn.eulerAngles.y;
			/// <summary>
			/// eulerAngles.x runs from 0 to 360 with positive meaning nose down, so folding it to
			/// -180..180 makes a 10° climb read -10 rather than 350.
			/// </summary>
			public float Pitch => Angles.FixRot180To180(M.LastSteerPoint.RotationToEndOn.eulerAngles.x);
			/// <summary>
			/// Goes through object because T is only constrained to class and cannot be cast
			/// straight to AiBaseAbstract.
			/// </summary>
			public string Said => ((AiBaseAbstract)(object)B).Messenger.ToString();

			/// <summary>
			/// Moves the target before running, so each step sees the new position; returning this
			/// lets steps chain.
			/// </summary>
			public Fight<T> At(Vector3 target, int steps = 1)
			{
				H.Target.Position = target;
				H.Run(steps);
				return this;
			}
		}

		private class NoTarget : IAiTargetGetter
		{
			/// <summary>
			/// A default TargetPositionInfo gives the behaviour no target, so it declines and the
			/// order path steers instead.
			/// </summary>
			public TargetPositionInfo GetPrimaryTargetObjectForSteering() => default;
		}

		/// <summary>Stands in for an adjustment whose pathfinder has planned a reverse.</summary>
		private class Reversing : IAdjustment
		{
			/// <summary>
			/// Flags whatever steer point it is handed as reversing and returns the first weighted
			/// point unchanged, so pointWeights must hold at least one entry.
			/// </summary>
			public Vector3 Adjust(SteerPoint steerPoint, PointSeaSurfaceAdjustingData data, params PointWeight[] pointWeights)
			{
				steerPoint.Reverse = true;
				return pointWeights[0].Point;
			}

			public bool CheckPointSuitsDepth(Vector3 aimPoint) => true;
		}

		/// <summary>
		/// Tolerance is a distance in metres, 0.1 by default, and the message shows both vectors
		/// when it fails.
		/// </summary>
		private static void Near(Vector3 expected, Vector3 actual, float tolerance = 0.1f) =>
			Assert.True(Vector3.Distance(expected, actual) < tolerance, $"expected {expected}, got {actual}");

		private static Vector3 North(Vector3 from, float d, float up = 0f) => from + new Vector3(0f, up, d);

		[Fact]
		public void BroadsideAims100mAlongTheTurnedLineHeldInsideItsDistance()
		{
			// With the target 300 m north, the goal lies 100 m west of the ship and the end
			// rotation faces west (yaw 270), putting the target on the ship's side.
			var f = new Fight<BehaviourBroadside>("Broadside", VehicleKind.Ship, Sea, North(Sea, 300f)).At(North(Sea, 300f));
			Near(new Vector3(-100f, 0f, -1000f), f.Goal);
			Assert.Equal(270f, f.Yaw, 1);

			// With the target 900 m out, the goal ends exactly 500 m short of it rather than
			// beside the ship.
			f.At(North(Sea, 900f));
			Assert.Equal(500f, Vector3.Distance(f.Goal, f.H.Target.Position), 1);
		}

		[Fact]
		public void RamChargesDisengagesOnItsHeadingAndReengagesAboveEngageAbove()
		{
			// The ship heads east (90°), so the disengage goal can be told apart from the target
			// bearing, which is due north.
			var f = new Fight<BehaviourCharge>("Ram", VehicleKind.Ship, Sea, North(Sea, 100f), 90f).At(North(Sea, 100f));
			Near(North(Sea, 100f), f.Goal);
			Assert.Equal("Charging!", f.Said);
			Vector3 east = Sea + new Vector3(200f, 0f, 0f);

			f.At(North(Sea, 30f)).At(North(Sea, 40f));
			Near(North(Sea, 40f), f.Goal);
			// Having been within 18 m, it still charges at 22 m.
			f.At(North(Sea, 18f)).At(North(Sea, 22f));
			Near(North(Sea, 22f), f.Goal);
			// By 24 m it has disengaged, and the goal jumps 200 m along its 90° heading, due east.
			f.At(North(Sea, 24f));
			Near(east, f.Goal);
			// Still short of the 200 m re-engage distance, so it keeps running east.
			f.At(North(Sea, 150f));
			Near(east, f.Goal);
			Assert.Equal("Disengaged until distance (150) exceeds 200m", f.Said);
			f.At(North(Sea, 250f));
			Near(North(Sea, 250f), f.Goal);
			// Once re-engaged it keeps charging back inside 200 m, so 150 m alone does not
			// disengage it.
			f.At(North(Sea, 150f));
			Assert.Equal("Charging!", f.Said);
		}

		[Theory]
		[InlineData(LookOptions.AtThem, -11.31f)]
		[InlineData(LookOptions.Level, 0f)]
		public void PointAtLegacyStandsOffLookingAtTheTargetOrLevel(LookOptions look, float pitch)
		{
			var f = new Fight<BehaviourPointAndMaintainDistanceLegacy>("Point at (Legacy)", VehicleKind.Air, new Vector3(0f, 250f, 0f), new Vector3(150f, 300f, 0f));
			f.B.DistanceToMaintain.Us = 100f;
			f.B.LookDirection.Us = look;
			f.H.Ai.Adjustments.AltReferenceType.Us = AltRefType.Above;
			f.H.Ai.Adjustments.MaximumAltitude.Us = 280f;
			f.H.Run(1);
			// 100 m short of the target along x gives x = 50, and the 300 m target height is held
			// down to the 280 m maximum altitude.
			Near(new Vector3(50f, 280f, 0f), f.Goal);
			Assert.Equal(90f, f.Yaw, 1);
			// Looking at them from (50, 280) to (150, 300) climbs 20 m over 100 m, atan(0.2) =
			// 11.31°, which reads as -11.31 because nose up is negative.
			Assert.Equal(pitch, f.Pitch, 1);
		}

		[Fact]
		public void NavalClosesEntersBroadsideBelowTheLowerRangeAndLeavesAboveTheUpper()
		{
			// The target starts at 400 m, above both the 200 m entry and the 300 m exit distances,
			// so the ship closes.
			var f = new Fight<FtdNaval>("Naval", VehicleKind.Ship, Sea, North(Sea, 400f)).At(North(Sea, 400f));
			Assert.Equal("Closing on target", f.Said);
			Assert.True(f.Goal.z > Sea.z + 5f && Mathf.Abs(Angles.Azimuth(Vector3.forward, f.Goal - Sea)) < 20f, "closes on the target: " + f.Goal);
			// At 250 m it is between the two distances, so it keeps closing until it is below 200
			// m.
			Assert.Equal("Closing on target", f.At(North(Sea, 250f)).Said);
			Assert.Equal("Right broadside", f.At(North(Sea, 190f)).Said);
			// At 290 m it holds the broadside and only leaves it above 300 m.
			Assert.Equal("Right broadside", f.At(North(Sea, 290f)).Said);
			Assert.Equal("Closing on target", f.At(North(Sea, 310f)).Said);
		}

		[Theory]
		[InlineData(60f, "Left broadside", 1f)]
		[InlineData(-60f, "Right broadside", -1f)]
		public void NavalTakesItsFirstSideFromTheAzimuthAndAimsForAFiringAngleOnThatSide(float east, string side, float turn)
		{
			Vector3 target = Sea + new Vector3(east, 0f, 150f);
			// The target is 60 m east (left broadside) or 60 m west (right broadside) of the line
			// north; 25 steps let the goal settle.
			var f = new Fight<FtdNaval>("Naval", VehicleKind.Ship, Sea, target).At(target, 25);
			Assert.Equal(side, f.Said);
			var points = new System.Collections.Generic.List<PointWeight>();
			// Called directly with 75° signed by the side, and distances 100 and 200; it fills the
			// given list with the candidate points.
			f.B.StartAPathfindToAchieveFiringAngle(Sea, points, 75f * turn, f.H.Target.InfoFor(f.H.Vehicle), 100f, 200f, f.H.Ai.Adjustments);
			Assert.Equal(3, points.Count);
			foreach (PointWeight p in points)
			{
				// Right of the line to the target for a left broadside, left of it for a right one, and never inside the minimum distance.
				Assert.Equal(turn, Mathf.Sign(Angles.Azimuth(target - Sea, p.Point - Sea)));
				Assert.True(Vector3.Distance(p.Point, target) >= 100f);
			}
			// The goal the behaviour picked for itself lies on the same side as the candidates.
			Assert.Equal(turn, Mathf.Sign(Angles.Azimuth(target - Sea, f.Goal - Sea)));
		}

		[Fact]
		public void NavalChangesSideForFirepowerOnlyAfterTheLockouts()
		{
			Vector3 target = Sea + new Vector3(60f, 0f, 150f);
			// The target is east of north, so the first choice is the left broadside.
			var f = new Fight<FtdNaval>("Naval", VehicleKind.Ship, Sea, target).At(target);
			Assert.Equal("Left broadside", f.Said);
			// Together with the step above, 160 steps have run before the firepower changes.
			f.H.Run(159);
			// The right side now has more firepower, but the switch waits out the lockout: still
			// left after 5 more steps, right within the next 25.
			f.H.Vehicle.RightFirepower = 2f;
			// The first choice locks for 15 s, then each unchanged choice for 2 s.
			Assert.Equal("Left broadside", f.At(target, 5).Said);
			Assert.Equal("Right broadside", f.At(target, 25).Said);
			// Left now outweighs right, 4 to 2, yet right holds for 120 steps and switches back
			// only within the following 40.
			f.H.Vehicle.LeftFirepower = 4f;
			Assert.Equal("Right broadside", f.At(target, 120).Said);
			Assert.Equal("Left broadside", f.At(target, 40).Said);
		}

		[Fact]
		public void NavalWaypointFindsTheNearestSideThatSuitsTheWater()
		{
			// Heading south off the island with the target to the north-west, on our right: every left broadside waypoint lies on the island, so it takes the right.
			Vector3 at = new Vector3(0f, 0f, 250f);
			// 150 m out on a bearing of 304°, turned about +y from north.
			Vector3 target = at + Quaternion.Euler(0f, 304f, 0f) * Vector3.forward * 150f;
			var f = new Fight<FtdNaval>("Naval", VehicleKind.Ship, at, target, 180f).At(target);
			Assert.Equal("Right broadside", f.Said);
		}

		[Fact]
		public void BroadsideWaypointKeepsTheReverseTheAdjustmentPlanned()
		{
			// The target is 250 m south, behind the ship.
			var f = new Fight<FtdNaval>("Naval", VehicleKind.Ship, Sea, North(Sea, -250f));
			SteerPoint p = new SteerPoint(Sea, Quaternion.identity, Vector3.zero, false);
			// Move is called directly with the Reversing adjustment; p starts unflagged, so a
			// reverse on the manoeuvre's steer point can only come from the adjustment.
			Assert.True(f.B.Move(new Reversing(), f.M, p, f.H.Target.InfoFor(f.H.Vehicle), AiDisplayOptions.None));
			Assert.True(f.P.Reverse);
		}

		[Fact]
		public void TankBroadsideStopsInsideCeaseMovementBelowAndKeepsToLand()
		{
			// Starts on the terrain surface at z = 520, so the land vehicle begins on the ground.
			Vector3 at = new Vector3(0f, new World().TerrainHeight(new Vector3(0f, 0f, 520f)), 520f);
			var f = new Fight<FtdLand>("Tank broadside", VehicleKind.Land, at, North(at, 8f));
			f.H.Vehicle.Waypoints.OrdersFor = MovementType.Automatic;
			f.H.Vehicle.Waypoints.Points.Add(North(at, 50f));
			// With the target only 8 m away and an automatic order 50 m north, no steer point
			// reaches the manoeuvre.
			f.At(North(at, 8f));
			Assert.Null(f.P);

			// Target moved 150 m away; after 25 steps it runs one of its broadsides with a goal
			// the adjustment accepts as land.
			f.At(North(at, 150f), 25);
			Assert.EndsWith("broadside", f.Said);
			Assert.True(f.H.Ai.Adjustments.CheckPointSuitsDepth(f.Goal), "on land: " + f.Goal);
		}

		[Fact]
		public void AerialBombingFliesAtTheTargetThenAwayOnItsHeadingUntilTheBracketOrTheTimeRunsOut()
		{
			var f = new Fight<FtdAerial>("Aerial bombing", VehicleKind.Air, Sky, North(Sky, 400f), 90f);
			f.B.FlyoverHeight.Us = 30f;
			f.H.Ai.Pack.ExternalMessage(MessageType.CombatAltitude, 150f);
			f.At(North(Sky, 400f));
			// The first goal is 100 m from the start toward a point 30 m above the target (the
			// flyover height).
			Near(Sky + (North(Sky, 400f, 30f) - Sky).normalized * 100f, f.Goal);

			Vector3 away = Sky + (new Vector3(250f, -50f, 0f)).normalized * 100f;
			// Passing within 40 m turns it away.
			f.At(North(Sky, 40f));
			Near(away, f.Goal);
			// At 240 m it still flies away; once the target is 260 m out it turns back within 2
			// steps.
			f.At(North(Sky, 240f));
			Near(away, f.Goal);
			f.At(North(Sky, 260f), 2);
			Assert.True(f.Goal.z > Sky.z + 90f, "towards again: " + f.Goal);

			// Close again, then held at 200 m, inside the distance that would turn it back, so
			// only the timer can end the run away.
			f.At(North(Sky, 40f)).At(North(Sky, 200f), 149);
			Near(away, f.Goal);
			f.H.Run(3);
			Assert.True(f.Goal.z > Sky.z + 90f, "towards after EngageOverrideTime: " + f.Goal);
		}

		[Fact]
		public void BombingRunBreaksOffReengagesByDistanceOrTimeAndAbortsOnItsTimer()
		{
			// Ground targets sit at y = 100, 200 m below the plane, which starts at y = 300.
			Vector3 Ground(float d) => new Vector3(0f, 100f, Sky.z + d);
			var f = new Fight<BehaviourBombingRun>("Bombing run", VehicleKind.Air, Sky + Vector3.up * 100f, Ground(1500f));
			f.B.AbortTimeStartDistance.Us = 1000f;
			f.B.AbortTime.Us = 2f;
			// At 1500 m it flies at the target, due north.
			Assert.Equal(0f, f.At(Ground(1500f)).Yaw, 1);
			// Inside the breakoff distance it turns about, yaw 180.
			Assert.Equal(180f, f.At(Ground(300f)).Yaw, 1);
			Assert.Equal(180f, f.At(Ground(600f), 145).Yaw, 1);
			// After 155 steps at 600 m it has re-engaged by time and points north again.
			Assert.Equal(0f, f.At(Ground(600f), 10).Yaw, 1);
			// Inside PitchDistance and dead ahead it pitches down at the target.
			Assert.Equal(18.4f, f.Pitch, 1);
			Assert.True(f.P.PitchLocked);
			// The abort timer set above (2 s, started inside 1000 m) sends it away again within 25
			// steps.
			Assert.Equal(180f, f.At(Ground(600f), 25).Yaw, 1);
		}

		[Theory]
		[InlineData(900f, 0f, SideOptions.Both, 112.5f)]
		[InlineData(900f, 350f, SideOptions.Both, 247.5f)]
		[InlineData(900f, 0f, SideOptions.Right, 247.5f)]
		[InlineData(1300f, 0f, SideOptions.Left, 45f)]
		public void CircleApproachAngleComesFromTheDistanceErrorAndSide(float distance, float heading, SideOptions side, float yaw)
		{
			var f = new Fight<BehaviourCircleAtDistance>("Circle", VehicleKind.Air, Sky, North(Sky, distance), heading);
			f.B.PreferredSide.Us = side;
			f.H.Run(1);
			// The target is due north: 112.5 and 247.5 are 22.5° south of east and west, turning
			// away at 900 m, while 45 leans toward it at 1300 m. A heading of 350 tips Both to the
			// western side, and Right alone also gives the western side.
			Assert.Equal(yaw, f.Yaw, 1);
			Assert.False(f.P.RollLocked);
		}

		[Theory]
		[InlineData(200f, false)]
		[InlineData(140f, true)]
		public void CircleRollsItsSideToTheTargetAndEvadesVertically(float altitude, bool up)
		{
			Vector3 at = new Vector3(0f, altitude, -1000f);
			// The target is 900 m north and 500 m or more above, which puts it off to the plane's
			// left while it heads east.
			var f = new Fight<BehaviourCircleAtDistance>("Circle", VehicleKind.Air, at, new Vector3(0f, 700f, -100f), 90f);
			f.B.EvasionTopOffset.Us = 50f;
			f.B.EvasionBottomOffset.Us = 50f;
			f.H.Ai.Adjustments.AltReferenceType.Us = AltRefType.Above;
			f.H.Run(1);
			Assert.True(f.P.RollLocked);
			Assert.Equal(-15f, Angles.FixRot180To180(f.P.RotationToEndOn.eulerAngles.z), 1);
			// With 50 m evasion offsets either way, the goal goes down from 200 m and up from 140
			// m.
			Assert.Equal(up, f.Goal.y > altitude);
		}

		[Theory]
		[InlineData(450f, false, -950f)]
		[InlineData(600f, false, -1100f)]
		[InlineData(600f, true, -1000f)]
		public void PointAtHoldsItsDistanceOrLessWhenNotRetreating(float distance, bool dontRetreat, float z)
		{
			var f = new Fight<BehaviourPointAndMaintainDistance>("Point at", VehicleKind.Air, Sky, North(Sky, 500f));
			f.H.Ai.Pack.ExternalMessage(MessageType.EnagagementRange, distance);
			f.B.UseCurrentDistanceIfLower.Us = dontRetreat;
			f.H.Run(1);
			// At a range of 450 the goal sits 450 m short of the target (z = -950). At 600 it
			// backs off to z = -1100, unless using the current distance when lower keeps it at its
			// present 500 m.
			Near(new Vector3(0f, 200f, z), f.Goal);
		}

		[Theory]
		[InlineData(300f, 0f, -10f)]
		[InlineData(220f, 0f, -2.29f)]
		[InlineData(300f, 30f, 0f)]
		public void PointAtPitchIsLimitedAndZeroedOutsideItsAzimuth(float height, float heading, float pitch)
		{
			var f = new Fight<BehaviourPointAndMaintainDistance>("Point at", VehicleKind.Air, Sky, new Vector3(0f, height, -500f), heading);
			f.H.Run(1);
			// The target is 500 m ahead: 100 m up is about 11.3° and is limited to a 10° climb
			// (-10), 20 m up gives atan(0.04) = 2.29°, and a 30° heading puts the target outside
			// the azimuth, so pitch is zero.
			Assert.Equal(pitch, f.Pitch, 1);
			Assert.True(f.P.PitchLocked);
		}

		[Fact]
		public void PointAtEvadesLeftThenRightByTime()
		{
			var f = new Fight<BehaviourPointAndMaintainDistance>("Point at", VehicleKind.Air, Sky, North(Sky, 500f));
			f.B.DistanceToMaintain.Us = 450f;
			f.B.LeftEvasionTime.Us = 2f;
			f.B.RightEvasionTime.Us = 3f;
			for (int i = 0; i < 50; i++)
			{
				f.H.Run(1);
				// A 2 s left plus 3 s right evasion makes a 5 s cycle, so left holds while game
				// time mod 5 is under 2, with the goal 100 m to that side, 450 m short of the
				// target.
				bool left = GameTimer.Instance.TimeCache % 5f < 2f;
				Near(new Vector3(left ? -100f : 100f, 200f, -950f), f.Goal);
			}
		}

		[Fact]
		public void HoverAboveSitsOverTheTargetFacingItsTravel()
		{
			var f = new Fight<BehaviourSitAboveOrBelow>("Hover above/below", VehicleKind.Air, Sky, North(Sky, 200f));
			// The target moves west, so facing its travel gives yaw 270.
			f.H.Target.Velocity = new Vector3(-5f, 0f, 0f);
			f.At(North(Sky, 200f));
			// The goal sits 200 m above the target; a combat altitude of -50 then puts it 50 m
			// below.
			Near(North(Sky, 200f, 200f), f.Goal);
			Assert.Equal(270f, f.Yaw, 1);
			f.H.Ai.Pack.ExternalMessage(MessageType.CombatAltitude, -50f);
			Near(North(Sky, 200f, -50f), f.At(North(Sky, 200f)).Goal);
		}

		[Theory]
		[InlineData(null, true)]
		[InlineData("Broadside", false)]
		[InlineData("Ram", false)]
		[InlineData("Point at (Legacy)", false)]
		[InlineData("Naval", false)]
		[InlineData("Tank broadside", false)]
		[InlineData("Aerial bombing", false)]
		[InlineData("Bombing run", false)]
		[InlineData("Circle", false)]
		[InlineData("Point at", false)]
		[InlineData("Hover above/below", false)]
		public void DefaultOrTargetlessBehaviourDeclinesAndOrdersAreFollowed(string behaviour, bool withTarget)
		{
			// The default behaviour keeps the target, and every named behaviour loses it, so in
			// each case the order point steers.
			var f = new Fight<IAiBase>(behaviour, VehicleKind.Air, Sky, North(Sky, 400f));
			if (!withTarget)
			{
				f.H.Ai.TargetGetter = new NoTarget();
			}
			f.H.Vehicle.Waypoints.OrdersFor = MovementType.Automatic;
			f.H.Vehicle.Waypoints.Points.Add(Sky + new Vector3(50f, 0f, 50f));
			f.H.Run(1);
			// The order path reports the ground distance to the order point; behaviours report their own.
			Assert.Equal(70.71f, f.P.ActualImpliedTravelDistance, 1);
		}

		[Theory]
		[InlineData("Broadside", AltRefType.Unset, 0f, 50f)]
		[InlineData("Ram", AltRefType.Unset, 0f, 50f)]
		[InlineData("Point at (Legacy)", AltRefType.Unset, 0f, 50f)]
		[InlineData("Hover above/below", AltRefType.Unset, 0f, 50f)]
		[InlineData("Naval", AltRefType.OnWater, 10f, 50f)]
		[InlineData("Tank broadside", AltRefType.OnLand, 50f, 50f)]
		[InlineData("Aerial bombing", AltRefType.Above, 50f, 20f)]
		[InlineData("Bombing run", AltRefType.Above, 50f, 200f)]
		[InlineData("Circle", AltRefType.Above, 50f, 200f)]
		[InlineData("Point at", AltRefType.Above, 50f, 200f)]
		public void BehaviourDefaultAdjustmentsApplyWhileTheTypeIsUnset(string behaviour, AltRefType type, float depth, float aboveWater)
		{
			// A fresh harness leaves the altitude reference unset, so one step applies the
			// behaviour's own defaults, which the tuple compares together.
			var f = new Fight<IAiBase>(behaviour, VehicleKind.Air, Sky, North(Sky, 400f));
			f.H.Run(1);
			Adjustment a = f.H.Ai.Adjustments;
			Assert.Equal((type, depth, aboveWater), (a.AltReferenceType.Us, a.WaterDepthRequired.Us, a.MinimumAltitudeAboveWater.Us));
		}
	}
}
