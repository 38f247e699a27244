/*
 * Tests the additional routines that run beside a vehicle's movement. Each test builds a harness
 * through With, adds one routine by its display name and runs a number of steps. It then checks
 * what the vehicle recorded: control requests, custom tag requests and method calls. The sailing
 * rows compare the string from Tags, the water-start tests also read the routine's own
 * DeployState, and the mode test adds a hover manoeuvre to tell movement output from the
 * routine's.
 */
using System.IO;
using System.Linq;
using SeltaVel.Ai.Interfaces;
using SeltaVel.Ai.Modules.Additional;
using SeltaVel.Ai.Modules.Additional.Examples;
using SeltaVel.Ai.Modules.Manoeuvre.Examples.Ftd;
using SeltaVel.Core.JsonPlus;
using SeltaVel.Core.Serialisation.Parameters.Prototypes;
using SeltaVel.Game;
using SeltaVel.Pathfinding.Agents;
using UnityEngine;
using Xunit;
using static SeltaVel.Ai.Modules.Additional.Examples.FtdWaterStart;

namespace SeltaVel.Tests
{
	public class AdditionalTests
	{
		/// <summary>A vehicle 5 m above the water with four balloons, the additional routine added as the game adds it.</summary>
		private static (Harness h, T routine) With<T>(string name, Quaternion rotation) where T : class
		{
			// The vehicle sits at (0, 5, -500), and the rotation and balloon count are set before
			// the routine is added. Tests that change BalloonsToDeploy later do so before their
			// first Run.
			Harness h = new Harness(VehicleKind.Air, new Vector3(0f, 5f, -500f));
			h.Vehicle.Rotation = rotation;
			h.Vehicle.BalloonsToDeploy = 4;
			// The as cast yields null when the added routine is not a T, so a mismatched name only
			// shows up as a null routine, which DefaultDoesNothing checks with NotNull.
			return (h, h.Ai.UiOnly.AddAdditional(Harness.Additional(name)) as T);
		}

		/// <summary>
		/// Lists each custom tag request in order as its tag and its value to two decimals, so a
		/// sailposition of -0.5 gives "sailposition -0.50". A small negative value that rounds to
		/// zero prints as -0.00, which one sailing row expects.
		/// </summary>
		private static string Tags(Vehicle v) => string.Join(" ", v.CustomTagRequests.Select(t => t.tag + " " + t.value.ToString("0.00")));

		[Fact]
		public void DefaultDoesNothing()
		{
			var (h, routine) = With<AiVehicleAdditionalRoutineDefault>("Default", Quaternion.identity);
			h.Run(20);

			Assert.NotNull(routine);
			Assert.Empty(h.Vehicle.Requests);
			Assert.Empty(h.Vehicle.CustomTagRequests);
			Assert.Empty(h.Vehicle.Calls);
		}

		[Fact]
		public void ThrusterBalancingBalancesOnceASecondForcedOnlyTheFirstTime()
		{
			var (h, _) = With<AdditionalThrusterBalance>("Thruster balancing", Quaternion.identity);
			h.Run(25);

			// Twenty-five steps must give exactly three calls, the first forced and the later ones
			// not. A fourth call or a second forced one fails the sequence match.
			Assert.Equal(new[] { "BalanceThrusters(forced)", "BalanceThrusters(not forced)", "BalanceThrusters(not forced)" }, h.Vehicle.Calls);
		}

		/// <summary>Heading north; wind blowing along x as the world's wind is, or turned by the row.</summary>
		[Theory]
		[InlineData(1f, 0f, 10f, "sailposition -0.50 sailhaul 0.50 sailroll 0.78 roll 0.11")]
		[InlineData(-0.5f, 1f, 0f, "sailposition 0.60 sailhaul 0.40 sailroll 1.00 roll 0.00")]
		[InlineData(0.1f, 1f, -30f, "sailposition -1.00 sailhaul 0.00 sailroll 0.33 roll -0.33")]
		[InlineData(0f, -1f, 50f, "sailposition -0.00 sailhaul 1.00 sailroll 0.05 roll 0.56")]
		public void SailingSetsTheSailsFromTheWindAndRoll(float windX, float windZ, float roll, string tags)
		{
			// Euler(0, 0, roll) rolls about the forward axis only, so the nose stays level and
			// points along +z, north.
			var (h, _) = With<AiVehicleAdditionalRoutineSailing>("Sailing", Quaternion.Euler(0f, 0f, roll));
			// The wind is set after the routine is added but before the single Run. The rows turn
			// it from along +x to along +z and -z and vary the roll from -30 to 50 degrees.
			h.World.WindDirection = new Vector3(windX, 0f, windZ);
			h.Run(1);

			Assert.Equal(tags, Tags(h.Vehicle));
		}

		/// <summary>Low over the water it deploys the balloons, thrusts nose up and levels its roll, then severs them above the upper limit.</summary>
		[Fact]
		public void WaterStartDeploysClimbsOutAndSevers()
		{
			// Pitch -30 puts the nose up: rotating forward (0, 0, 1) by -30 degrees about x gives
			// y = sin 30 = 0.5. The 10 degree roll is what the RollRight request must correct.
			var (h, routine) = With<FtdWaterStart>("FTD Water Start", Quaternion.Euler(-30f, 0f, 10f));
			h.Run(2);

			Assert.Equal(DeploymentState.Deployed, routine.DeployState.Us);
			Assert.True(h.Vehicle.BalloonsDeployed);
			Assert.Equal(1f, h.Vehicle.GetRequest(AiControlType.ThrustForward));
			Assert.True(h.Vehicle.GetRequest(AiControlType.RollRight) > 0f);

			// Forty more steps must carry it above 15 m, where the state is back to Idle. The call
			// list must hold exactly one deploy and one sever, in that order.
			h.Run(40);
			Assert.True(h.Vehicle.Position.y > 15f);
			Assert.Equal(DeploymentState.Idle, routine.DeployState.Us);
			Assert.Equal(new[] { "DeployAllBalloons", "SeverAllBalloons" }, h.Vehicle.Calls);
			Assert.False(h.Vehicle.BalloonsDeployed);
		}

		/// <summary>Deployed, it thrusts only nose up past 25° and levels roll only under 40° of pitch.</summary>
		[Theory]
		[InlineData(-30f, 1f, true)]
		[InlineData(30f, 0f, true)]
		[InlineData(-20f, 0f, true)]
		[InlineData(-45f, 1f, false)]
		public void WaterStartThrustsNoseUpAndLevelsWhenNotSteep(float pitch, float thrust, bool levels)
		{
			// Row by row: -30 gives thrust and levelling; 30, nose down, gives levelling only;
			// -20, nose up but not past 25, gives levelling only; -45 gives thrust with no roll
			// request in either direction.
			var (h, routine) = With<FtdWaterStart>("FTD Water Start", Quaternion.Euler(pitch, 0f, 10f));
			h.Run(2);

			Assert.Equal(thrust, h.Vehicle.GetRequest(AiControlType.ThrustForward));
			Assert.Equal(levels, h.Vehicle.Requests.Any(r => r.type == AiControlType.RollRight || r.type == AiControlType.RollLeft));
		}

		/// <summary>Additional routines run in every mode, also with no manoeuvre, movement off or the player overriding; a disabled one does not.</summary>
		[Theory]
		[InlineData("on", true)]
		[InlineData("off", true)]
		[InlineData("override", true)]
		[InlineData("disabled", false)]
		public void AdditionalRoutinesRunWhateverTheMovementUnlessDisabled(string mode, bool runs)
		{
			var (h, routine) = With<AiVehicleAdditionalRoutineSailing>("Sailing", Quaternion.identity);
			// The hover manoeuvre and a waypoint give movement something to request, so Requests
			// separates movement output from the routine's tags.
			h.Ai.UiOnly.AddManoeuvre(Harness.Manoeuvre("Hover movement"));
			h.Vehicle.Waypoints.Points.Add(new Vector3(0f, 50f, 0f));
			h.Ai.SetPatrol();
			if (mode == "off")
			{
				h.Ai.SetOff();
			}
			// Overriding is set on every row, and is true only for the override row.
			h.Vehicle.PlayerOverriding = mode == "override";
			// Only the disabled row turns the routine off. The patrol is still on there.
			routine.Enabled.Us = mode != "disabled";
			h.Run(3);

			// After three steps, a count of exactly four tag requests is taken as the routine
			// having run.
			Assert.Equal(runs, h.Vehicle.CustomTagRequests.Count == 4);
			// Movement requests appear only in the on and disabled rows, where the patrol is on
			// and the player is not overriding.
			Assert.Equal(mode == "on" || mode == "disabled", h.Vehicle.Requests.Count > 0);
		}

		[Fact]
		public void WaterStartNeedsBalloonsAndATypeAndGoesIdleWhenDisabled()
		{
			// Each stage runs two steps and then checks the state. With no balloons, or with no
			// water-start type, it stays Undetermined; only balloons with the balloon type reach
			// Deployed.
			var (h, routine) = With<FtdWaterStart>("FTD Water Start", Quaternion.identity);
			h.Vehicle.BalloonsToDeploy = 0;
			h.Run(2);
			Assert.Equal(DeploymentState.Undetermined, routine.DeployState.Us);

			h.Vehicle.BalloonsToDeploy = 4;
			routine.Type = enumWaterStartType.none;
			h.Run(2);
			Assert.Equal(DeploymentState.Undetermined, routine.DeployState.Us);

			routine.Type = enumWaterStartType.balloon;
			h.Run(2);
			Assert.Equal(DeploymentState.Deployed, routine.DeployState.Us);
			// Disabling takes effect with no Run in between: the state already reads Idle and the
			// sever call is already recorded.
			routine.Enabled.Us = false;
			Assert.Equal(DeploymentState.Idle, routine.DeployState.Us);
			Assert.Equal(new[] { "DeployAllBalloons", "SeverAllBalloons" }, h.Vehicle.Calls);
		}

		/// <summary>The state is not saved; a state read from a save severs the balloons and goes idle.</summary>
		[Fact]
		public void WaterStartStateReadFromASaveSeversAndGoesIdle()
		{
			var (h, routine) = With<FtdWaterStart>("FTD Water Start", Quaternion.identity);
			h.Run(2);
			// Writes a Var holding Deployed, then rewinds so Read starts at the first byte.
			MemoryStream bytes = new MemoryStream();
			new Var<DeploymentState>(DeploymentState.Deployed).Write(new BinaryWriter(bytes));
			bytes.Position = 0;
			// Clearing the calls first leaves only what Read itself triggers.
			h.Vehicle.Calls.Clear();
			routine.DeployState.Read(new BinaryReader(bytes));

			Assert.Equal(DeploymentState.Idle, routine.DeployState.Us);
			// Distinct().Single() lets the sever call repeat but fails on any other call, or on
			// none.
			Assert.Equal("SeverAllBalloons", h.Vehicle.Calls.Distinct().Single());
			Assert.False(h.Vehicle.BalloonsDeployed);
		}
	}
}
