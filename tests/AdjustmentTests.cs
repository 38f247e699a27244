/*
 * Tests how the AI adjusts its aim point for air, ship and land vehicles around the world's
 * island. Two tests drive a whole patrol through ShipOrTank and Drive, stepping the AI and then
 * the vehicle, and measure the terrain crossed. Most others call Adjust on the harness's
 * Adjustment directly, with a steer point built by SteerPointOf. The rest cover
 * PointSeaSurfaceAdjustingData.Place on a newly installed World,
 * FiringAngleCalculator.TestFiringAngle, migration, default setting and the tab texts. One test
 * changes static GameEvents input settings and restores them in a finally block.
 */
using System;
using System.Linq;
using SeltaVel.Ai.Interfaces;
using SeltaVel.Ai.Modules;
using SeltaVel.Ai.Modules.Adjustment;
using SeltaVel.Ai.Modules.Manoeuvre;
using SeltaVel.Ai.SeaSurfacePaths;
using SeltaVel.Blocks.Ai.Cards.AiRoutines;
using SeltaVel.Core.Drawing;
using SeltaVel.Core.Enumerations;
using SeltaVel.Core.Handy.Collisions;
using SeltaVel.Core.Id;
using SeltaVel.Core.Timing;
using SeltaVel.Game;
using UnityEngine;
using Xunit;

namespace SeltaVel.Tests
{
	/// <summary>Adjustment of the aim point; the world's island is centred at (0, 0, 600), shore radius 200, peak 60, sea floor -40.</summary>
	public class AdjustmentTests
	{
		/// <summary>
		/// Adds the waypoints before SetPatrol is called. Callers change altitude settings after
		/// this returns but before the first step.
		/// </summary>
		private static Harness ShipOrTank(VehicleKind kind, Vector3 start, params Vector3[] waypoints)
		{
			Harness h = new Harness(kind, start);
			h.Ai.UiOnly.AddManoeuvre(Harness.Manoeuvre("Ship or tank"));
			h.Vehicle.Waypoints.Points.AddRange(waypoints);
			h.Ai.SetPatrol();
			return h;
		}

		/// <summary>Runs until the vehicle is within reach of the last waypoint; returns the highest terrain it passed over and whether it got there.</summary>
		private static (float highest, bool reached) Drive(Harness h, int steps, float reach)
		{
			// MinValue makes the first sampled terrain height the highest so far, whatever it is.
			float highest = float.MinValue;
			Vector3 last = h.Vehicle.Waypoints.Points.Last();
			// Each step runs the AI once, samples the terrain under the vehicle, tests reach and
			// only then moves the vehicle by Dt. A vehicle that arrives therefore returns without
			// a further move, and after steps iterations the result is false.
			for (int i = 0; i < steps; i++)
			{
				h.Run(1);
				highest = Math.Max(highest, h.World.TerrainHeight(h.Vehicle.Position));
				// Reach is measured on the horizontal plane only, so the height difference to the
				// waypoint does not count.
				if (Vectors2D(h.Vehicle.Position - last) < reach)
				{
					return (highest, true);
				}
				h.Vehicle.Step(Harness.Dt);
			}
			return (highest, false);
		}

		/// <summary>
		/// Drops y before taking the length, so (3, 50, 4) gives 5.
		/// </summary>
		private static float Vectors2D(Vector3 v) => new Vector3(v.x, 0f, v.z).magnitude;

		/// <summary>
		/// Reverse starts false, so any true value after Adjust comes from the adjustment.
		/// </summary>
		private static SteerPoint SteerPointOf(Vehicle v) => new SteerPoint(v.CentreOfMass, v.SafeRotation, v.Velocity, false);

		[Fact]
		public void ShipOrTankOnWaterSailsRoundTheIslandToAWaypointBeyondIt()
		{
			// Starts 400 m south of the island's centre with the waypoint 400 m north, so the
			// straight course crosses the island.
			Harness h = ShipOrTank(VehicleKind.Ship, new Vector3(0f, 0f, 200f), new Vector3(0f, 0f, 1000f));

			var (highest, reached) = Drive(h, 800, 40f);

			// The type is never set in this test, so this pins the reference type the run ends
			// with for a ship.
			Assert.Equal(AltRefType.OnWater, h.Ai.Adjustments.AltReferenceType.Us);
			Assert.True(reached);
			// The manoeuvre's defaults ask for 30m of water: the ship keeps well off the shore.
			Assert.True(highest < -20f, "highest terrain " + highest);
		}

		[Fact]
		public void ShipOrTankOnLandDrivesRoundAPeakAboveItsMaximumHeight()
		{
			// The start and the waypoint are each 160 m from the centre, where the terrain is 60 *
			// (1 - 160/200) = 12 m. The next line sets the start height to that terrain.
			Harness h = ShipOrTank(VehicleKind.Land, new Vector3(0f, 0f, 440f), new Vector3(0f, 0f, 760f));
			h.Vehicle.Position = new Vector3(0f, h.World.TerrainHeight(h.Vehicle.Position), 440f);
			// OnLand and the 40 m maximum are set after SetPatrol but before the first step.
			h.Ai.Adjustments.AltReferenceType.Us = AltRefType.OnLand;
			h.Ai.Adjustments.MaximumAltitude.Us = 40f;

			var (highest, reached) = Drive(h, 800, 25f);

			// The terrain reaches 45 m where 60 * (1 - d/200) = 45, that is d = 50. Every sampled
			// position must therefore stay more than 50 m from the centre; the 40 m limit itself
			// lies at about 67 m.
			Assert.True(reached);
			// The straight line crosses the 60m peak.
			Assert.True(highest < 45f, "highest terrain " + highest);
		}

		/// <summary>
		/// Paths are drawn in planning mode for the player's team, and in playing mode with a
		/// ViewPathsCounter above zero even for another team. Planning for another team, or playing
		/// with a zero counter, draws nothing.
		/// </summary>
		[Theory]
		[InlineData(UserInputModes.PlaningOrders, true, 0f, true)]
		[InlineData(UserInputModes.PlaningOrders, false, 0f, false)]
		[InlineData(UserInputModes.Playing, true, 0f, false)]
		[InlineData(UserInputModes.Playing, false, 3f, true)]
		public void PathsAreDrawnOnlyWhenShown(UserInputModes mode, bool playerTeam, float viewPathsCounter, bool drawn)
		{
			// Two waypoints make two order legs, which the magenta counts below rely on.
			Harness h = ShipOrTank(VehicleKind.Ship, new Vector3(0f, 0f, 200f), new Vector3(0f, 0f, 1000f), new Vector3(300f, 0f, 1100f));
			h.Vehicle.PlayerTeam = playerTeam;
			h.Ai.ViewPathsCounter = viewPathsCounter;
			// These settings are static and shared with other tests, so the finally block resets
			// them even if Run throws.
			GameEvents.UserInputInterface.Mode = mode;
			GameEvents.UserInputInterface.DrawPaths = true;
			// The drawn list is shared as well, so only lines added after the count in before are
			// examined.
			var lines = VectorLines.i.Current.Drawn;
			int before = lines.Count;
			try
			{
				h.Run(1);
			}
			finally
			{
				GameEvents.UserInputInterface.Mode = UserInputModes.Playing;
				GameEvents.UserInputInterface.DrawPaths = false;
			}

			var made = lines.Skip(before).ToList();
			// Matches a line by its leading kind and colour name, so "line magenta ..." counts for
			// line and Color.magenta. The colour text comes from the stub's Color.ToString.
			int Count(string kind, Color c) => made.Count(l => l.StartsWith(kind + " " + c + " "));
			if (!drawn)
			{
				Assert.Empty(made);
				return;
			}
			// Order legs: one line, an arrow for the last leg, a stick at each leg's end.
			Assert.Equal(new[] { 1, 1, 2 }, new[] { Count("line", Color.magenta), Count("arrow", Color.magenta), Count("stick", Color.magenta) });
			// The aim line, the node path and the spline, with its aim circle and end arrow head.
			Assert.True(Count("line", Color.green) > 20);
			// Only the circle and the arrow head are counted exactly; the green lines are only
			// checked to number more than twenty.
			Assert.Equal(new[] { 1, 1 }, new[] { Count("circle", Color.green), Count("arrowhead", Color.green) });
		}

		[Fact]
		public void UnsetAimsAtTheFirstPointUnchanged()
		{
			// The reference type is left Unset for this vehicle.
			Harness h = new Harness(VehicleKind.Air, new Vector3(0f, 100f, 0f));
			SteerPoint p = SteerPointOf(h.Vehicle);
			// Reverse is set beforehand, so the assertion shows that Adjust clears it.
			p.Reverse = true;
			Vector3 underground = new Vector3(0f, -100f, 600f);

			// The first point is 100 m underground and the second is ignored. Unset returns the
			// first point as it is.
			Vector3 aim = h.Ai.Adjustments.Adjust(p, null, new PointWeight(underground), new PointWeight(new Vector3(5f, 5f, 5f)));

			// == compares within a squared distance of 1E-10, so float noise does not fail it; the
			// message shows the aim when it does fail.
			Assert.True(aim == underground, "aim " + aim);
			Assert.False(p.Reverse);
		}

		[Fact]
		public void AboveCapsThePointAtAHundredMetres()
		{
			Harness h = new Harness(VehicleKind.Air, new Vector3(0f, 100f, -600f));
			h.Ai.Adjustments.AltReferenceType.Us = AltRefType.Above;

			// The point is 600 m ahead at the same height: from (0, 100, -600), the point (0, 100,
			// 0) becomes (0, 100, -500), 100 m along the line.
			Vector3 aim = h.Ai.Adjustments.Adjust(SteerPointOf(h.Vehicle), null, new PointWeight(new Vector3(0f, 100f, 0f)));

			Assert.True(aim == new Vector3(0f, 100f, -500f), "aim " + aim);
		}

		/// <summary>The vehicle is over the island's slope (terrain 15m); the point is 50m ahead at pointY; the land clearance is 50m.</summary>
		[Theory]
		[InlineData(0f, 400f, 50f, -1, CollisionAvoidType.AvoidAllObjects, 120f, 120f)]
		[InlineData(0f, 110f, 50f, -1, CollisionAvoidType.AvoidAllObjects, 120f, 110f)]
		[InlineData(50f, 400f, 50f, -1, CollisionAvoidType.AvoidAllObjects, 70f, 95f)]
		[InlineData(-50f, 400f, 50f, -1, CollisionAvoidType.AvoidAllObjects, 60f, 65f)]
		[InlineData(0f, 400f, 100f, -1, CollisionAvoidType.AvoidAllObjects, 70f, 100f)]
		[InlineData(0f, 400f, 50f, (int)TeamRelationship.Hostile, CollisionAvoidType.FriendlyOnly, 120f, 120f)]
		[InlineData(0f, 400f, 50f, (int)TeamRelationship.Friendly, CollisionAvoidType.FriendlyOnly, 120f, 150f)]
		[InlineData(0f, 400f, 50f, (int)TeamRelationship.Friendly, CollisionAvoidType.AvoidAllObjects, 120f, 150f)]
		[InlineData(0f, 400f, 50f, (int)TeamRelationship.Hostile, CollisionAvoidType.None, 120f, 120f)]
		public void AboveClampsTheHeight(float velocityZ, float maximum, float waterClearance, int warningFrom, CollisionAvoidType avoid, float pointY, float expectedY)
		{
			// The point at z 500 is 100 m from the centre, where the terrain is 60 * (1 - 100/200)
			// = 30 m. Rows vary the maximum (110 caps 120 to 110), the water clearance (100 lifts
			// 70 to 100), the forward velocity and a collision warning. Friendly-warning rows
			// under FriendlyOnly or AvoidAllObjects expect 150, the value given to
			// CollisionWarning; the hostile rows keep 120.
			Harness h = new Harness(VehicleKind.Air, new Vector3(0f, 100f, 450f));
			h.Vehicle.Velocity = new Vector3(0f, 0f, velocityZ);
			Adjustment a = h.Ai.Adjustments;
			a.AltReferenceType.Us = AltRefType.Above;
			a.MaximumAltitude.Us = maximum;
			a.MinimumAltitudeAboveWater.Us = waterClearance;
			a.CollisionAvoidSettings.Us = avoid;
			// A warningFrom of -1 means no warning: the relationship and CollisionWarning stay as
			// the harness made them.
			if (warningFrom >= 0)
			{
				h.Vehicle.RelationshipToOthers = (TeamRelationship)warningFrom;
				a.CollisionWarning = new CollisionWarning(new ObjectId(7), 150f);
			}

			Vector3 aim = a.Adjust(SteerPointOf(h.Vehicle), null, new PointWeight(new Vector3(0f, pointY, 500f)));

			// Compared to three decimal places.
			Assert.Equal(expectedY, aim.y, 3);
		}

		[Fact]
		public void OnWaterMovesPointsOffTheIslandAndAimsAlongAWaterPath()
		{
			// The ship is 400 m south of the centre. The first point sits on the peak and the
			// second 100 m north of it on 30 m ground, so both fail the 30 m depth.
			Harness h = new Harness(VehicleKind.Ship, new Vector3(0f, 0f, 200f));
			Adjustment a = h.Ai.Adjustments;
			a.AltReferenceType.Us = AltRefType.OnWater;
			a.WaterDepthRequired.Us = 30f;
			a.MinimumAltitudeAboveLand.Us = 0f;
			a.MinimumAltitudeAboveWater.Us = 0f;
			PointWeight[] points = { new PointWeight(new Vector3(0f, 10f, 600f)), new PointWeight(new Vector3(0f, 30f, 700f)) };

			Vector3 aim = a.Adjust(SteerPointOf(h.Vehicle), new PointSeaSurfaceAdjustingData(AdjustmentOfSteerPointMethod.BetweenSteerPointAndUs), points);

			// Both points are changed in place: each ends in water deeper than 30 m and is marked
			// with the strategy given.
			Assert.All(points, p => Assert.True(h.World.TerrainHeight(p.Point) < -30f && p.AdjustedWith == AdjustmentOfSteerPointMethod.BetweenSteerPointAndUs));
			// Splitting on Moved and skipping the first piece counts occurrences, so the text
			// names Moved exactly once although two points moved.
			Assert.Single(a.Messenger.ToString().Split("Moved").Skip(1));
			// The aim keeps y = 20, the mean of 10 and 30, while the terrain under it is below
			// -30.
			Assert.True(h.World.TerrainHeight(aim) < -30f, "aim " + aim);
			// Ships keep the mean height of the points.
			Assert.Equal(20f, aim.y, 3);
		}

		[Fact]
		public void OnLandMovesAPointAtSeaOntoLandAndAimsOverLand()
		{
			// At z 520 the vehicle is 80 m from the centre, where the terrain is 60 * (1 - 80/200)
			// = 36, its height here.
			Harness h = new Harness(VehicleKind.Land, new Vector3(0f, 36f, 520f));
			Adjustment a = h.Ai.Adjustments;
			a.AltReferenceType.Us = AltRefType.OnLand;
			a.LandHeightRequired.Us = 10f;
			// z 1000 is 400 m from the centre, past the 200 m shore, so this point is at sea.
			PointWeight atSea = new PointWeight(new Vector3(0f, 0f, 1000f));

			Vector3 aim = a.Adjust(SteerPointOf(h.Vehicle), new PointSeaSurfaceAdjustingData(AdjustmentOfSteerPointMethod.ExtendAwayFromUs, AdjustmentOfSteerPointMethod.BetweenSteerPointAndUs), atSea);

			// The asserted strategy is the second constructor argument, not the first.
			Assert.Equal(AdjustmentOfSteerPointMethod.BetweenSteerPointAndUs, atSea.AdjustedWith);
			Assert.True(h.World.TerrainHeight(atSea.Point) > 10f, "moved to " + atSea.Point);
			// The aim must also lie over land higher than 10 m, north of the vehicle.
			Assert.True(h.World.TerrainHeight(aim) > 10f && aim.z > 520f, "aim " + aim);
		}

		/// <summary>A ship far out at sea heading north, aiming at a point behind it within (or beyond) its 50m turning circle.</summary>
		[Theory]
		[InlineData(40f, true, true)]
		[InlineData(40f, false, false)]
		[InlineData(400f, true, false)]
		public void ReverseComesFromThePlannedPath(float behind, bool allowReverse, bool reverse)
		{
			// The point lies straight behind at 40 or 400 m, so the rows differ only in distance
			// and AllowReverse.
			Harness h = new Harness(VehicleKind.Ship, new Vector3(0f, 0f, -600f));
			Adjustment a = h.Ai.Adjustments;
			a.AltReferenceType.Us = AltRefType.OnWater;
			a.AllowReverse.Us = allowReverse;
			SteerPoint p = SteerPointOf(h.Vehicle);

			a.Adjust(p, null, new PointWeight(new Vector3(0f, 0f, -600f - behind)));

			// Reverse comes out true only for the near point with reverse allowed.
			Assert.Equal(reverse, p.Reverse);
		}

		/// <summary>Water of any depth is wanted; the point is on the island 20m north of its centre, we are 400m south of the centre and they 400m north.</summary>
		[Theory]
		[InlineData(AdjustmentOfSteerPointMethod.BetweenSteerPointAndUs, 0f, 368f)]
		[InlineData(AdjustmentOfSteerPointMethod.BetweenSteerPointAndThem, 0f, 810f)]
		[InlineData(AdjustmentOfSteerPointMethod.ExtendAwayFromUs, 0f, 820f)]
		[InlineData(AdjustmentOfSteerPointMethod.ChangeBearingAroundUs, 240.90f, 544.04f)]
		[InlineData(AdjustmentOfSteerPointMethod.ChangeBearingAroundThem, -217.96f, 688.72f)]
		public void PlaceMovesAFailingPointByEachStrategy(AdjustmentOfSteerPointMethod method, float x, float z)
		{
			// Place is called without a Harness, so a World is installed directly.
			new World().Install();
			PointSeaSurfaceAdjustingData data = new PointSeaSurfaceAdjustingData(method, new Vector3(0f, 0f, 1000f));
			data.Configure(PointSeaSurfaceAdjustingData.Mode.Water, 0f);
			AiMessenger messenger = new AiMessenger();

			// Between us gives z 368, 232 m south of the centre; between them gives z 810 and
			// extending away z 820, 210 and 220 m north. ChangeBearingAroundUs keeps the 420 m
			// range from us: the offset (240.90, 344.04) has length 420.0. ChangeBearingAroundThem
			// keeps 380 m from them: (-217.96, -311.28) has length 380.0.
			PointWeight moved = data.Place(new Vector3(0f, 0f, 200f), new PointWeight(new Vector3(0f, 7f, 620f)), messenger);

			Assert.Equal(method, moved.AdjustedWith);
			Assert.Equal(x, moved.Point.x, 1);
			// Every strategy keeps the height of 7 exactly.
			Assert.Equal(7f, moved.Point.y);
			Assert.Equal(z, moved.Point.z, 1);
			// The depth in the message is the one given to Configure.
			Assert.Contains("find water of depth 0m", messenger.ToString());
		}

		[Fact]
		public void PlaceLeavesAPassingPointAndNeedsConfiguring()
		{
			new World().Install();
			PointSeaSurfaceAdjustingData data = new PointSeaSurfaceAdjustingData(AdjustmentOfSteerPointMethod.BetweenSteerPointAndUs);
			PointWeight atSea = new PointWeight(new Vector3(0f, 0f, 1000f));
			// Place before Configure throws. ThrowsAny accepts any exception type, so the type is
			// not fixed.
			Assert.ThrowsAny<Exception>(() => data.Place(Vector3.zero, new[] { atSea }));
			data.Configure(PointSeaSurfaceAdjustingData.Mode.Water, 30f);
			AiMessenger messenger = new AiMessenger();

			data.Place(new Vector3(0f, 0f, 200f), atSea, messenger);

			// At z 1000 the sea floor is at -40, deep enough for 30 m, so the point stays where it
			// was, is marked None and nothing is reported as moved.
			Assert.True(atSea.Point == new Vector3(0f, 0f, 1000f));
			Assert.Equal(AdjustmentOfSteerPointMethod.None, atSea.AdjustedWith);
			Assert.DoesNotContain("Moved", messenger.ToString());
		}

		/// <summary>
		/// The rows give a Them strategy once as the sea method and once as the land method; one
		/// row combines two flags with OR.
		/// </summary>
		[Theory]
		[InlineData(AdjustmentOfSteerPointMethod.BetweenSteerPointAndThem, AdjustmentOfSteerPointMethod.None)]
		[InlineData(AdjustmentOfSteerPointMethod.None, AdjustmentOfSteerPointMethod.ChangeBearingAroundThem | AdjustmentOfSteerPointMethod.ChangeBearingAroundUs)]
		public void TheirMethodsNeedTheirPosition(AdjustmentOfSteerPointMethod sea, AdjustmentOfSteerPointMethod land)
		{
			// A Them strategy without a position throws ArgumentException, whether passed as
			// separate sea and land methods or combined into one. The third line shows that any
			// position, even zero, is enough.
			Assert.Throws<ArgumentException>(() => new PointSeaSurfaceAdjustingData(sea, land));
			Assert.Throws<ArgumentException>(() => new PointSeaSurfaceAdjustingData(sea | land));
			Assert.NotNull(new PointSeaSurfaceAdjustingData(sea, land, Vector3.zero));
		}

		/// <summary>The points lie north of the island's centre at distance d, where the terrain is 60 * (1 - d / 200).</summary>
		[Theory]
		[InlineData(AltRefType.OnWater, 5f, 220f, true)]
		[InlineData(AltRefType.OnWater, 5f, 212f, false)]
		[InlineData(AltRefType.OnLand, 10f, 160f, true)]
		[InlineData(AltRefType.OnLand, 10f, 170f, false)]
		[InlineData(AltRefType.OnLand, -2f, 205f, true)]
		[InlineData(AltRefType.Above, 100f, 0f, true)]
		[InlineData(AltRefType.Unset, 100f, 500f, true)]
		public void CheckPointSuitsDepthKeepsToTheTypesRule(AltRefType type, float required, float distance, bool suits)
		{
			// The ship stands at the origin, and the tested point is at z 600 + distance, straight
			// north of the centre.
			Harness h = new Harness(VehicleKind.Ship, Vector3.zero);
			Adjustment a = h.Ai.Adjustments;
			a.AltReferenceType.Us = type;
			a.WaterDepthRequired.Us = required;
			a.LandHeightRequired.Us = required;

			// On water, 220 m gives terrain -6, 6 m of water over the 5 needed, while 212 m gives
			// -3.6, too shallow. On land, 160 m gives 12, over 10, and 170 m gives 9. A
			// requirement of -2 accepts 205 m, 1.5 m under water. Above and Unset accept even the
			// 60 m peak.
			Assert.Equal(suits, a.CheckPointSuitsDepth(new Vector3(0f, 0f, 600f + distance)));
		}

		/// <summary>We are 400m west of the island's centre, the target 500m north of us; +90 turns toward the island, -90 away from it.</summary>
		[Theory]
		[InlineData(90f, true, 0f, 0f)]
		[InlineData(90f, false, 53.93f, 325f)]
		[InlineData(-90f, true, -53.93f, 325f)]
		[InlineData(0f, true, 0f, 325f)]
		public void FiringAngleWaypointsKeepToDeepWater(float angle, bool checkDepth, float bearing, float range)
		{
			Harness h = new Harness(VehicleKind.Ship, new Vector3(-400f, 0f, 600f));
			Adjustment a = h.Ai.Adjustments;
			a.AltReferenceType.Us = AltRefType.OnWater;
			a.WaterDepthRequired.Us = 30f;
			Vector3 us = h.Vehicle.Position;
			// With null in place of the Adjustment, the +90 row yields a waypoint instead of none.
			FiringAngleCalculator calculator = new FiringAngleCalculator(checkDepth ? a : null, h.Vehicle, us, us + new Vector3(0f, 0f, 500f), 100f, 500f);

			Vector3 waypoint = calculator.TestFiringAngle(Vector3.forward, angle);

			// A range of 0 marks the row that expects no waypoint, given as Vector3.zero.
			if (range == 0f)
			{
				// Assert.Equal uses Vector3.Equals, which compares each component exactly, unlike
				// ==.
				Assert.Equal(Vector3.zero, waypoint);
				return;
			}
			Vector3 offset = waypoint - us;
			Assert.Equal(range, offset.magnitude, 1);
			// Atan2(x, z) gives the bearing clockwise from north (+z) toward east (+x). The rows
			// at +53.93 and -53.93 mirror each other at the same 325 m range.
			Assert.Equal(bearing, Mathf.Atan2(offset.x, offset.z) * Mathf.Rad2Deg, 1);
		}

		[Fact]
		public void FiringAngleWaypointTooNearTheTargetIsPushedOut()
		{
			Harness h = new Harness(VehicleKind.Ship, new Vector3(0f, 0f, -600f));
			Vector3 us = h.Vehicle.Position;
			// The target is only 40 m ahead; 100 and 500 are the same arguments as in the test
			// above.
			FiringAngleCalculator calculator = new FiringAngleCalculator(h.Ai.Adjustments, h.Vehicle, us, us + new Vector3(0f, 0f, 40f), 100f, 500f);

			// 25m ahead is 15m from the target: pushed to 100m beyond it, 60m behind us, then carried 300m further.
			Vector3 waypoint = calculator.TestFiringAngle(Vector3.forward, 0f);
			// Within 1 cm of the point 360 m behind us.
			Assert.True(Vector3.Distance(waypoint, new Vector3(0f, 0f, -960f)) < 0.01f, "waypoint " + waypoint);
		}

		[Fact]
		public void MigrateFillsWhatIsGivenAndKeepsAChosenType()
		{
			Harness h = new Harness(VehicleKind.Ship, Vector3.zero);
			Adjustment a = h.Ai.Adjustments;
			// A null pack is accepted and changes none of the values checked below.
			a.Migrate(null);
			// Fields left out or null keep their defaults: LandHeightRequired stays 0 and
			// MinimumAltitudeAboveLand stays 50. DisableReverse true becomes AllowReverse false.
			a.Migrate(new MigratePack(AltRefType.OnWater) { DepthOfWater = 12f, HeightOfLand = null, TurningCircle = 80f, DisableReverse = true, MaximumAltitude = 70f });

			Assert.Equal(AltRefType.OnWater, a.AltReferenceType.Us);
			Assert.Equal(12f, a.WaterDepthRequired.Us);
			Assert.Equal(0f, a.LandHeightRequired.Us);
			Assert.Equal(80f, a.TurningCircle.Us);
			Assert.False(a.AllowReverse.Us);
			Assert.Equal(70f, a.MaximumAltitude.Us);
			Assert.Equal(50f, a.MinimumAltitudeAboveLand.Us);

			// Once a type is set, neither a later pack with Above nor SetDefault replaces OnWater.
			a.Migrate(new MigratePack(AltRefType.Above));
			a.SetDefault(AltRefType.OnLand);
			Assert.Equal(AltRefType.OnWater, a.AltReferenceType.Us);
		}

		[Theory]
		[InlineData(AltRefType.Unset, AltRefType.Unset)]
		[InlineData(AltRefType.Above, AltRefType.Above)]
		[InlineData(AltRefType.OnLand, AltRefType.OnLand)]
		[InlineData(AltRefType.OnWater, AltRefType.OnWater)]
		public void SetDefaultChoosesOnlyWhileUnset(AltRefType given, AltRefType result)
		{
			// A fresh harness leaves the type Unset, so SetDefault takes whatever it is given, and
			// Unset stays Unset.
			Adjustment a = new Harness(VehicleKind.Ship, Vector3.zero).Ai.Adjustments;

			a.SetDefault(given);

			Assert.Equal(result, a.AltReferenceType.Us);
		}

		[Theory]
		[InlineData(AltRefType.Above, -20f, "Waypoints have their altitude <<limited to 400m>>. Following this they are adjusted so that they are <<at least 50m above land>> and finally adjusted so that they are <<20m below the wave level>>.")]
		[InlineData(AltRefType.OnWater, 20f, "<<Waypoints are converted to ocean/terrain height due to surface pathfinding>>. Waypoints then have their altitude <<limited to 400m>>. Following this they are adjusted so that they are <<at least 50m above land>> and finally adjusted so that they are <<20m above the wave level>>.")]
		public void DescribeAltitudeClampingAsTheTabShowsIt(AltRefType type, float waterClearance, string text)
		{
			Adjustment a = new Harness(VehicleKind.Ship, Vector3.zero).Ai.Adjustments;
			a.AltReferenceType.Us = type;
			a.MinimumAltitudeAboveWater.Us = waterClearance;

			// A negative water clearance reads as below the wave level, and only OnWater adds the
			// sentence about surface pathfinding.
			Assert.Equal(text, a.DescribeAltitudeClamping());
		}

		[Theory]
		[InlineData(AltRefType.OnLand, 3f, "Tank will stay on land with a height above water greater than 3m.")]
		[InlineData(AltRefType.OnLand, -2f, "Tank can travel on land <<and in water no deeper than 2m>>.")]
		[InlineData(AltRefType.OnWater, 3f, "Ship will stay on water with a depth greater than 3m.")]
		[InlineData(AltRefType.OnWater, -2f, "Ship will stay on water <<and land no deeper than 2m>>.")]
		[InlineData(AltRefType.Above, 3f, "")]
		public void DescribePathingHeightsAndDepthsAsTheTabShowsIt(AltRefType type, float required, string text)
		{
			Adjustment a = new Harness(VehicleKind.Ship, Vector3.zero).Ai.Adjustments;
			a.AltReferenceType.Us = type;
			a.WaterDepthRequired.Us = required;
			a.LandHeightRequired.Us = required;

			// A negative requirement becomes a depth the vehicle may enter, 2 m in both rows.
			// Above gives an empty text.
			Assert.Equal(text, a.DescribePathingHeightsAndDepths());
		}

		[Theory]
		[InlineData(100f, "Vehicle has a turning circle of 100 meters. It will use a pathfinding grid size of 50m which equates to a step size on the full resolution grid of 5 elements.")]
		[InlineData(25f, "Vehicle has a turning circle of 25 meters. It will use a pathfinding grid size of 10m which equates to a step size on the full resolution grid of 1 elements.")]
		public void DescribeTurningCircleGivesTheGrid(float turningCircle, string text)
		{
			Adjustment a = new Harness(VehicleKind.Ship, Vector3.zero).Ai.Adjustments;
			a.TurningCircle.Us = turningCircle;

			// Both rows work out to 10 m per full-resolution element: 50 m over 5 elements and 10
			// m over 1.
			Assert.Equal(text, a.DescribeTurningCircle());
		}

		[Fact]
		public void ExternalMessageSetsTheAltitudeLimits()
		{
			Adjustment a = new Harness(VehicleKind.Air, Vector3.zero).Ai.Adjustments;

			a.ExternalMessage(MessageType.MinimumAltitudeOverLand, 11f);
			a.ExternalMessage(MessageType.MinimumAltitudeOverWater, -12f);
			a.ExternalMessage(MessageType.MaximumAltitude, 13f);
			a.ExternalMessage(MessageType.CombatAltitude, 14f);

			// CombatAltitude sets none of the three limits, and the negative water minimum is
			// stored as given.
			Assert.Equal(new[] { 11f, -12f, 13f }, new[] { a.MinimumAltitudeAboveLand.Us, a.MinimumAltitudeAboveWater.Us, a.MaximumAltitude.Us });
		}
	}
}
