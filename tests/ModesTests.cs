/*
 * Exercises the AI's movement and firing modes, and how routines are added, selected and removed
 * through its pack and the slots they take. Full adds the usual set of one manoeuvre, two
 * behaviours and one additional routine through UiOnly, which looks each definition up by name.
 * Tests then switch modes, send messages or run updates. They assert the mode pair, the selection,
 * the requests left on the vehicle and the calls it recorded. Behaviours and additionals each take
 * a slot while manoeuvres take none. The last tests check routine text lasting ten frames and a
 * compliance check that only counts once asked.
 */
using System;
using SeltaVel.Ai;
using SeltaVel.Ai.Interfaces;
using SeltaVel.Ai.Modules;
using SeltaVel.Ai.Modules.Additional.Examples;
using SeltaVel.Ai.Modules.Behaviour;
using SeltaVel.Ai.Modules.Behaviour.Examples;
using SeltaVel.Ai.Modules.Manoeuvre;
using SeltaVel.Core.Id;
using SeltaVel.Core.JsonPlus;
using SeltaVel.Core.Modding;
using SeltaVel.Core.Timing;
using SeltaVel.Game;
using UnityEngine;
using Xunit;

namespace SeltaVel.Tests
{
	public class ModesTests
	{
		/// <summary>
		/// Starts 100 m up facing +z, with no routines added.
		/// </summary>
		private static Harness Air() => new Harness(VehicleKind.Air, new Vector3(0f, 100f, 0f));

		/// <summary>Hover movement, Circle, Broadside and Thruster balancing, added as the game adds them.</summary>
		private static (Harness h, IManoeuvre hover, IBehaviour circle, IBehaviour broadside) Full()
		{
			Harness h = Air();
			IManoeuvre hover = h.Ai.UiOnly.AddManoeuvre(Harness.Manoeuvre("Hover movement"));
			IBehaviour circle = h.Ai.UiOnly.AddBehaviour(Harness.Behaviour("Circle"));
			IBehaviour broadside = h.Ai.UiOnly.AddBehaviour(Harness.Behaviour("Broadside"));
			h.Ai.UiOnly.AddAdditional(Harness.Additional("Thruster balancing"));
			return (h, hover, circle, broadside);
		}

		[Fact]
		public void SetAutomaticSelectsABehaviourAndSteers()
		{
			var (h, _, circle, _) = Full();
			h.Ai.SetOff();
			// Going through SetOff first shows that SetAutomatic also turns firing back on.
			h.Ai.SetAutomatic();
			h.Run(1);

			Assert.Equal((MovementType.Automatic, FiringType.On), (h.Ai.MovementType, h.Ai.FiringType));
			// Circle, the first behaviour added, is the one selected.
			Assert.Equal(circle.UniqueId, h.Ai.Pack.SelectedBehaviourId.Us);
			Assert.NotEmpty(h.Vehicle.Requests);
		}

		[Fact]
		public void EnableBehaviourSelectsItAndGoesAutomatic()
		{
			var (h, _, _, broadside) = Full();
			h.Ai.SetOff();
			// Enabling by unique id selects the behaviour and switches movement to automatic, even
			// from Off.
			h.Ai.EnableBehaviour(broadside.UniqueId);

			Assert.Equal(MovementType.Automatic, h.Ai.MovementType);
			Assert.True(h.Ai.Pack.GetSelectedBehaviour(out IBehaviour selected));
			Assert.Same(broadside, selected);
		}

		[Theory]
		[InlineData(MovementType.Manual)]
		[InlineData(MovementType.Fleet)]
		public void PatrolAndFleetMoveFollowOrdersOfTheirType(MovementType type)
		{
			var (h, _, _, _) = Full();
			h.Vehicle.Waypoints.Points.Add(new Vector3(0f, 100f, 1000f));
			// Marking the waypoints as orders for this movement type lets patrol (manual) and
			// fleet move both follow them.
			h.Vehicle.Waypoints.OrdersFor = type;
			if (type == MovementType.Fleet)
			{
				h.Ai.SetFleetMove();
			}
			else
			{
				h.Ai.SetPatrol();
			}
			h.Run(1);

			Assert.Equal((type, FiringType.On), (h.Ai.MovementType, h.Ai.FiringType));
			// More than half forward thrust after one update shows the waypoint 1000 m ahead is
			// being followed.
			Assert.True(h.Vehicle.GetRequest(AiControlType.ThrustForward) > 0.5f);
		}

		[Theory]
		[InlineData(FiringType.On)]
		[InlineData(FiringType.Off)]
		public void SetOnAndSetOffStopMovementButAdditionalRoutinesRun(FiringType firing)
		{
			var (h, _, _, _) = Full();
			h.Ai.SetAutomatic();
			if (firing == FiringType.On)
			{
				h.Ai.SetOn();
			}
			else
			{
				h.Ai.SetOff();
			}

			// Either call turns movement off and sets firing to match.
			Assert.Equal((MovementType.Off, firing), (h.Ai.MovementType, h.Ai.FiringType));
			// Leaving automatic also clears the behaviour selection.
			Assert.False(h.Ai.Pack.GetSelectedBehaviour(out _));
			// The selected manoeuvre was told: Hover movement stops its main propulsion.
			Assert.Contains((AiControlType.PrimaryRun, 0f), h.Vehicle.SetRequests);
			h.Run(1);
			// After an update no steering requests remain, yet the thruster balancing routine
			// still makes its forced call.
			Assert.Empty(h.Vehicle.Requests);
			Assert.Contains("BalanceThrusters(forced)", h.Vehicle.Calls);
		}

		[Fact]
		public void PlayerOverrideAsksNoSteeringButAdditionalRoutinesRun()
		{
			var (h, _, _, _) = Full();
			h.Ai.SetAutomatic();
			// With the player overriding, an update asks no steering while the mode stays
			// automatic.
			h.Vehicle.PlayerOverriding = true;
			h.Run(1);

			Assert.Empty(h.Vehicle.Requests);
			Assert.Contains("BalanceThrusters(forced)", h.Vehicle.Calls);
		}

		[Fact]
		public void AddingByDefinitionBuildsItsClassOrTheDefaultAndSetsItUp()
		{
			Harness h = Air();
			IBehaviour circle = h.Ai.UiOnly.AddBehaviour(Harness.Behaviour("Circle"));
			// These made-up definitions are unknown to the plugin loader, so the default behaviour
			// and additional classes are built instead.
			IAiBase unknownBehaviour = h.Ai.UiOnly.AddBehaviour(new AiBehaviour("", Guid.NewGuid().ToString(), "Mod", "", RoutineUsage.Standard));
			IAiBase unknownAdditional = h.Ai.UiOnly.AddAdditional(new AiAdditional("", Guid.NewGuid().ToString(), "Mod", "", RoutineUsage.Standard));

			Assert.IsType<BehaviourCircleAtDistance>(circle);
			// Setting up wires each routine to the vehicle as C and to the AI's shared common
			// variables.
			Assert.Same(h.Vehicle, ((AiBaseAbstract)circle).C);
			Assert.Same(h.Ai.Common, ((AiBaseAbstract)circle).Common);
			Assert.Equal(Harness.Behaviour("Circle").Identifier, circle.CodeGuid);
			Assert.IsType<BehaviourDefault>(unknownBehaviour);
			Assert.IsType<AiVehicleAdditionalRoutineDefault>(unknownAdditional);
			// All three built routines are kept as packages, the defaults included.
			Assert.Equal(3, h.Ai.Pack.Packages.Count);
		}

		[Fact]
		public void FullSlotsRefuseBehavioursAndAdditionalsButNotManoeuvres()
		{
			Harness h = Air();
			// Two slots are filled by one behaviour and one additional.
			h.Ai.Pack.RoutineAvailability.Available = 2;
			Assert.NotNull(h.Ai.UiOnly.AddBehaviour(Harness.Behaviour("Circle")));
			Assert.NotNull(h.Ai.UiOnly.AddAdditional(Harness.Additional("Thruster balancing")));

			Assert.True(h.Ai.Pack.RoutineAvailability.IsFull);
			Assert.Null(h.Ai.UiOnly.AddBehaviour(Harness.Behaviour("Broadside")));
			Assert.Null(h.Ai.UiOnly.AddAdditional(Harness.Additional("Sailing")));
			// A manoeuvre is still added and uses no slot: three packages, two slots used.
			Assert.NotNull(h.Ai.UiOnly.AddManoeuvre(Harness.Manoeuvre("Hover movement")));
			Assert.Equal((3, 2u), (h.Ai.Pack.Packages.Count, h.Ai.Pack.RoutineAvailability.Used));
		}

		[Fact]
		public void AddingAnInstanceIsRefusedWhenItsIdIsThereWithoutTakingASlot()
		{
			Harness h = Air();
			var circle = new BehaviourCircleAtDistance();
			var balance = new AdditionalThrusterBalance();
			var hover = new ManoeuvreHover();
			Assert.Same(circle, h.Ai.AddBehaviour(circle));
			Assert.Same(balance, h.Ai.AddAdditional(balance));
			Assert.Same(hover, h.Ai.AddManoeuvre(hover));
			// Instances added directly come back as the same objects. The manoeuvre takes no slot,
			// so two are used.
			Assert.Equal(2u, h.Ai.Pack.RoutineAvailability.Used);

			// Other routines carrying equal ids, in other id objects.
			VarComponentId Copy(IAiBase of) => new VarComponentId(new ComponentId(of.OurId.Guid, "copy"));
			Assert.Null(h.Ai.AddBehaviour(new BehaviourBroadside { OurId = Copy(circle) }));
			Assert.Null(h.Ai.AddAdditional(new AiVehicleAdditionalRoutineSailing { OurId = Copy(balance) }));
			Assert.Null(h.Ai.AddManoeuvre(new ManoeuvreAirplane { OurId = Copy(hover) }));
			// Refused additions add no package and take no slot.
			Assert.Equal((3, 2u), (h.Ai.Pack.Packages.Count, h.Ai.Pack.RoutineAvailability.Used));
		}

		[Fact]
		public void RemovingClearsItsSelectionAndFreesItsSlotAndLoadingRecounts()
		{
			var (h, hover, circle, _) = Full();
			// Three slots, all used by Full's two behaviours and one additional.
			h.Ai.Pack.RoutineAvailability.Available = 3;
			h.Ai.SetAutomatic();
			h.Ai.Pack.SelectedManoeuvreId.Us = hover.UniqueId;

			// Removing an unknown guid changes nothing: four packages, three slots used.
			h.Ai.RemovePackage(Guid.NewGuid());
			Assert.Equal((4, 3u), (h.Ai.Pack.Packages.Count, h.Ai.Pack.RoutineAvailability.Used));
			h.Ai.RemovePackage(circle.OurId.Guid);
			// Removing the selected Circle resets the selection to uint.MaxValue, the no-selection
			// value, and frees its slot.
			Assert.Equal((uint.MaxValue, 2u), (h.Ai.Pack.SelectedBehaviourId.Us, h.Ai.Pack.RoutineAvailability.Used));
			// Removing the selected manoeuvre through the pack clears its selection and leaves the
			// slot count alone.
			h.Ai.Pack.RemovePackage((AiBaseAbstract)hover);
			Assert.Equal((uint.MaxValue, 2u), (h.Ai.Pack.SelectedManoeuvreId.Us, h.Ai.Pack.RoutineAvailability.Used));
			// Ram takes the freed slot, so all three are used again.
			Assert.NotNull(h.Ai.UiOnly.AddBehaviour(Harness.Behaviour("Ram")));
			Assert.True(h.Ai.Pack.RoutineAvailability.IsFull);

			MiscDataSerialisation file = new MiscDataSerialisation();
			h.Ai.Save(file, "v_");
			Harness loaded = Air();
			loaded.Ai.UiOnly.AddBehaviour(Harness.Behaviour("Circle"));
			// The loaded AI already holds a Circle using one slot. After loading it reports three,
			// the saved count, so loading recounts rather than adds.
			loaded.Ai.LoadPublicAfterBlocks(file, new ConfigurationManagerComponentLinker(), "v_");
			Assert.Equal(3u, loaded.Ai.Pack.RoutineAvailability.Used);
		}

		[Fact]
		public void ManoeuvreSelectionFallsBackToTheFirstButBehaviourSelectionDoesNot()
		{
			Harness h = Air();
			// With no manoeuvres there is nothing to select.
			Assert.False(h.Ai.Pack.GetSelectedManoeuvre(out _));
			IManoeuvre hover = h.Ai.UiOnly.AddManoeuvre(Harness.Manoeuvre("Hover movement"));
			IManoeuvre plane = h.Ai.UiOnly.AddManoeuvre(Harness.Manoeuvre("Airplane movement"));
			IBehaviour circle = h.Ai.UiOnly.AddBehaviour(Harness.Behaviour("Circle"));

			h.Ai.Pack.SelectedManoeuvreId.Us = plane.UniqueId;
			Assert.True(h.Ai.Pack.GetSelectedManoeuvre(out IManoeuvre selected));
			Assert.Same(plane, selected);
			h.Ai.Pack.SelectedManoeuvreId.Us = uint.MaxValue;
			// With the selection cleared, the first manoeuvre added is returned.
			Assert.True(h.Ai.Pack.GetSelectedManoeuvre(out selected));
			Assert.Same(hover, selected);
			// A behaviour selection never falls back. One set to a manoeuvre's id finds nothing.
			Assert.False(h.Ai.Pack.GetSelectedBehaviour(out IBehaviour none));
			Assert.Null(none);
			h.Ai.Pack.SelectedBehaviourId.Us = hover.UniqueId;
			Assert.False(h.Ai.Pack.GetSelectedBehaviour(out _));

			// Has looks up by unique id and Get by guid. The name inside a ComponentId is ignored.
			Assert.True(h.Ai.Pack.Has(circle.UniqueId));
			Assert.False(h.Ai.Pack.Has(3u));
			Assert.Same(circle, h.Ai.Pack.Get(new ComponentId(circle.OurId.Guid, "any name")));
			Assert.Null(h.Ai.Pack.Get(new ComponentId(Guid.NewGuid(), "Circle")));
		}

		[Fact]
		public void ExternalMessageReachesRoutinesAndAdjustments()
		{
			Harness h = Air();
			var circle = (BehaviourCircleAtDistance)h.Ai.UiOnly.AddBehaviour(Harness.Behaviour("Circle"));
			var hoverAbove = (BehaviourSitAboveOrBelow)h.Ai.UiOnly.AddBehaviour(Harness.Behaviour("Hover above/below"));

			// Each message reaches every routine that keeps that setting. Maximum altitude lands
			// in the AI's adjustments.
			h.Ai.Pack.ExternalMessage(MessageType.CombatAltitude, 300f);
			h.Ai.Pack.ExternalMessage(MessageType.EnagagementRange, 800f);
			h.Ai.Pack.ExternalMessage(MessageType.MaximumAltitude, 900f);

			Assert.Equal((300f, 800f), (circle.PreferredAltitude.Us, circle.DistanceToMaintain.Us));
			Assert.Equal(300f, hoverAbove.RelativeHoverAltitude.Us);
			Assert.Equal(900f, h.Ai.Adjustments.MaximumAltitude.Us);
		}

		[Fact]
		public void WhatARoutineWritesInAFrameIsItsTextForTenFrames()
		{
			Harness h = Air();
			IManoeuvre plane = h.Ai.UiOnly.AddManoeuvre(Harness.Manoeuvre("Airplane movement"));
			h.Vehicle.Waypoints.Points.Add(new Vector3(500f, 100f, 1000f));
			h.Ai.SetPatrol();
			// After one patrol update towards an offset waypoint, the airplane manoeuvre has
			// written some text.
			h.Run(1);
			string text = plane.Messenger.ToString();
			Assert.NotEqual("", text);

			// The text stays through ten advances of 0.1 s and is gone on the eleventh. A new
			// write replaces it at once.
			for (int i = 0; i < 10; i++)
			{
				GameTimer.Instance.Advance(Harness.Dt);
				Assert.Equal(text, plane.Messenger.ToString());
			}
			GameTimer.Instance.Advance(Harness.Dt);
			Assert.Equal("", plane.Messenger.ToString());
			plane.Messenger.Write("new frame");
			Assert.Equal("new frame", plane.Messenger.ToString());
		}

		[Theory]
		[InlineData(true)]
		[InlineData(false)]
		public void AVehicleKeptHeadingAwayReadsOutOfControlOnceSomeoneAsks(bool asked)
		{
			// Heading 180 faces away from a waypoint 3000 m off along +z.
			Harness h = new Harness(VehicleKind.Air, new Vector3(0f, 100f, 0f), 180f);
			h.Ai.UiOnly.AddManoeuvre(Harness.Manoeuvre("Hover movement"));
			h.Vehicle.Waypoints.Points.Add(new Vector3(0f, 100f, 3000f));
			h.Ai.SetPatrol();
			if (asked)
			{
				// Asking once here starts the compliance check; when asked is false, nothing asks
				// during the loop either.
				Assert.False(h.Ai.Common.Compliance.OutOfControl(out _));
			}

			// Something stronger than the vehicle carries it away at 25 m/s, nose first.
			bool outOfControl = false;
			// Stops as soon as out of control is read, after at most 600 updates (60 s).
			for (int i = 0; i < 600 && !outOfControl; i++)
			{
				// Velocity and position are set by hand at 25 m/s along the nose before each
				// update. This overrides whatever the vehicle requested.
				h.Vehicle.Velocity = h.Vehicle.Forward * 25f;
				h.Vehicle.Position += h.Vehicle.Velocity * Harness.Dt;
				h.Run(1);
				outOfControl = asked && h.Ai.Common.Compliance.OutOfControl(out _);
			}

			Assert.Equal(asked, outOfControl);
			// _accumulator is read directly. It falls below 0.5 only when the check was asked, so
			// an unasked check does not count.
			Assert.Equal(asked, h.Ai.Common.Compliance._accumulator < 0.5f);
		}
	}
}
