/*
 * Checks that an AI's routines, selections, modes and tuning survive being saved into
 * MiscDataSerialisation under a key prefix and loaded into a fresh AI. RoundTrip passes the data
 * through a byte stream as a file would, then loads with LoadPublicAfterBlocks. Other tests load
 * into the same AI, from data saved under another prefix, or with a routine whose class guid
 * matches nothing. The nested Stores class drives the older per-routine record format through
 * AiSave and the non-public AiLoad.Load. It shows how unknown or missing records are handled.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using SeltaVel.Ai;
using SeltaVel.Ai.Common;
using SeltaVel.Ai.Internal;
using SeltaVel.Ai.Modules;
using SeltaVel.Ai.Modules.Additional;
using SeltaVel.Ai.Modules.Additional.Examples;
using SeltaVel.Ai.Modules.Behaviour;
using SeltaVel.Ai.Modules.Manoeuvre;
using SeltaVel.Core.Id;
using SeltaVel.Core.JsonPlus;
using SeltaVel.Game;
using UnityEngine;
using Xunit;

namespace SeltaVel.Tests
{
	public class SaveLoadTests
	{
		private static Harness Air() => new Harness(VehicleKind.Air, new Vector3(0f, 100f, 0f));

		/// <summary>Saves the AI as the game does, through a file's bytes, and loads it into a new AI.</summary>
		private static Harness RoundTrip(Harness h, ConfigurationManagerComponentLinker linker = null)
		{
			// Writing to the stream and reading it back checks the byte form, not only the
			// in-memory store.
			MiscDataSerialisation file = new MiscDataSerialisation();
			h.Ai.Save(file, "v_");
			using MemoryStream stream = new MemoryStream();
			file.WriteTo(stream);
			// The stream must be rewound before reading, or ReadFrom would start at its end.
			stream.Position = 0;
			Harness loaded = Air();
			// A fresh harness with no routines receives the data. The linker collects the ids of
			// the loaded behaviours.
			loaded.Ai.LoadPublicAfterBlocks(MiscDataSerialisation.ReadFrom(stream), linker ?? new ConfigurationManagerComponentLinker(), "v_");
			return loaded;
		}

		[Fact]
		public void TheAiRoundTripsThroughSaveAndLoad()
		{
			Harness h = Air();
			var hover = (ManoeuvreHover)h.Ai.UiOnly.AddManoeuvre(Harness.Manoeuvre("Hover movement"));
			var circle = (BehaviourCircleAtDistance)h.Ai.UiOnly.AddBehaviour(Harness.Behaviour("Circle"));
			IBehaviour broadside = h.Ai.UiOnly.AddBehaviour(Harness.Behaviour("Broadside"));
			var balance = (AdditionalThrusterBalance)h.Ai.UiOnly.AddAdditional(Harness.Additional("Thruster balancing"));
			// Each setting is moved off its default, so a load that ignored it would show.
			hover.WanderDistance.Us = 120f;
			circle.PreferredAltitude.Us = 450f;
			circle.OurId.Name = "High circle";
			balance.Enabled.Us = false;
			balance.Set(new Guid("2d6f8b31-5c4e-4f9a-a1b2-7e8c9d0f1a23"));
			h.Ai.EnableBehaviour(broadside.UniqueId);
			h.Ai.Pack.SelectedManoeuvreId.Us = hover.UniqueId;
			h.Ai.FiringType = FiringType.Off;
			h.Ai.Pack.AttackSalvage.Us = true;
			h.Ai.Common.YawControl.Kp.Us = 0.3f;
			h.Ai.Common.HoverControl.DerivativeTime.Us = 0.5f;
			h.Ai.Adjustments.MaximumAltitude.Us = 750f;
			var linker = new ConfigurationManagerComponentLinker();

			Harness g = RoundTrip(h, linker);

			AiMasterPack pack = g.Ai.Pack;
			// Packages keep their order, types, unique ids, guids, names and icon guids.
			Assert.Equal(h.Ai.Pack.Packages.Select(p => (p.GetType(), p.UniqueId, p.OurId.Guid, p.OurId.Name, p.IconGuid.Us)),
				pack.Packages.Select(p => (p.GetType(), p.UniqueId, p.OurId.Guid, p.OurId.Name, p.IconGuid.Us)));
			// Every loaded routine is wired to the new vehicle and common variables.
			Assert.All(pack.Packages, p => Assert.Equal((g.Vehicle, g.Ai.Common), (p.C, p.Common)));
			Assert.Equal((MovementType.Automatic, FiringType.Off, hover.UniqueId, broadside.UniqueId, true),
				(g.Ai.MovementType, g.Ai.FiringType, pack.SelectedManoeuvreId.Us, pack.SelectedBehaviourId.Us, pack.AttackSalvage.Us));
			// Indexes follow the order added: hover, circle, broadside, balance.
			Assert.Equal(120f, ((ManoeuvreHover)pack.Packages[0]).WanderDistance.Us);
			Assert.Equal(450f, ((BehaviourCircleAtDistance)pack.Packages[1]).PreferredAltitude.Us);
			Assert.False(((AdditionalThrusterBalance)pack.Packages[3]).Enabled.Us);
			Assert.Equal((0.3f, 0.5f, 750f), (g.Ai.Common.YawControl.Kp.Us, g.Ai.Common.HoverControl.DerivativeTime.Us, g.Ai.Adjustments.MaximumAltitude.Us));
			// Two behaviours and one additional use three slots; the manoeuvre takes none.
			Assert.Equal(3u, pack.RoutineAvailability.Used);
			// Each loaded behaviour registered its id with the linker.
			Assert.Equal(new[] { circle.OurId.Us, broadside.OurId.Us }, linker.Components);
		}

		[Fact]
		public void WithoutAnAiEntryThePackKeepsItsSettings()
		{
			Harness h = Air();
			IBehaviour circle = h.Ai.UiOnly.AddBehaviour(Harness.Behaviour("Circle"));
			h.Ai.SetFleetMove();
			// This data holds an AI saved under w_ only.
			MiscDataSerialisation other = new MiscDataSerialisation();
			Air().Ai.Save(other, "w_");

			// Loading with v_ finds no entry, so the routines, the fleet mode and the slot count
			// stay as they were.
			h.Ai.LoadPublicAfterBlocks(other, new ConfigurationManagerComponentLinker(), "v_");

			Assert.Same(circle, Assert.Single(h.Ai.Pack.Packages));
			Assert.Equal((MovementType.Fleet, 1u), (h.Ai.MovementType, h.Ai.Pack.RoutineAvailability.Used));
		}

		[Fact]
		public void WaterStartsDeployStateIsNotSaved()
		{
			Harness h = Air();
			var start = (FtdWaterStart)h.Ai.UiOnly.AddAdditional(Harness.Additional("FTD Water Start"));
			start.AltitudeLimits.Us = new Vector2(3f, 8f);
			start.DeployState.Us = FtdWaterStart.DeploymentState.Deployed;

			// The single loaded routine keeps its altitude limits but comes back Undetermined
			// instead of Deployed.
			var loaded = (FtdWaterStart)Assert.Single(RoundTrip(h).Ai.Pack.Packages);

			Assert.Equal(new Vector2(3f, 8f), loaded.AltitudeLimits.Us);
			Assert.Equal(FtdWaterStart.DeploymentState.Undetermined, loaded.DeployState.Us);
		}

		[Fact]
		public void LoadingIntoTheSameRoutineReachesItsChangeActionsAsALoad()
		{
			Harness h = Air();
			var start = (FtdWaterStart)h.Ai.UiOnly.AddAdditional(Harness.Additional("FTD Water Start"));
			start.Enabled.Us = false;
			MiscDataSerialisation data = new MiscDataSerialisation();
			h.Ai.Save(data, "v_");
			// Saved while disabled, then enabled and deployed before loading into the same AI.
			start.Enabled.Us = true;
			start.DeployState.Us = FtdWaterStart.DeploymentState.Deployed;

			// Loading reuses the routine already there instead of building a new one.
			h.Ai.LoadPublicAfterBlocks(data, new ConfigurationManagerComponentLinker(), "v_");

			// Disabled by the load, which a change action must not take for the user's switch to Idle.
			Assert.Same(start, Assert.Single(h.Ai.Pack.Packages));
			// Enabled is read through its implicit conversion to bool.
			Assert.False(start.Enabled);
			Assert.Equal(FtdWaterStart.DeploymentState.Deployed, start.DeployState.Us);
		}

		[Fact]
		public void ARoutineOfAnUnknownKindIsLeftOut()
		{
			Harness h = Air();
			h.Ai.UiOnly.AddManoeuvre(Harness.Manoeuvre("Hover movement"));
			// A random CodeGuid leaves the Circle with no class to rebuild it. It is dropped and
			// no slot is used.
			h.Ai.UiOnly.AddBehaviour(Harness.Behaviour("Circle")).CodeGuid = Guid.NewGuid();

			Harness g = RoundTrip(h);

			Assert.IsType<ManoeuvreHover>(Assert.Single(g.Ai.Pack.Packages));
			Assert.Equal(0u, g.Ai.Pack.RoutineAvailability.Used);
		}

		// The older format: common variables and one MOD0, MOD1, ... record per routine.

		private class Stores
		{
			/// <summary>
			/// Shared by every routine added through Add and saved with them.
			/// </summary>
			public AiVehicleManoeuvreCommonVariables Common = new AiVehicleManoeuvreCommonVariables(1u);
			public AiRoutineStoreWithSelector<IManoeuvre> Manoeuvres = new AiRoutineStoreWithSelector<IManoeuvre>();
			public AiRoutineStoreWithSelector<IBehaviour> Behaviours = new AiRoutineStoreWithSelector<IBehaviour>();
			public AiRoutineStoreMultiSelect<IAiVehicleAdditionalRoutine> Additionals = new AiRoutineStoreMultiSelect<IAiVehicleAdditionalRoutine>();

			/// <summary>
			/// Sets the routine up with no vehicle and the shared common variables, then files it
			/// by id in the store matching its interface.
			/// </summary>
			public T Add<T>(T routine) where T : AiBaseAbstract
			{
				routine.Setup(null, Common);
				switch (routine)
				{
					case IManoeuvre m:
						Manoeuvres.AddThisRoutine(m.OurId.Us, m);
						break;
					case IBehaviour b:
						Behaviours.AddThisRoutine(b.OurId.Us, b);
						break;
					case IAiVehicleAdditionalRoutine a:
						Additionals.AddThisRoutine(a.OurId.Us, a);
						break;
				}
				return routine;
			}

			/// <summary>
			/// Writes the common variables and the three stores under the v_ prefix.
			/// </summary>
			public MiscDataSerialisation Save()
			{
				MiscDataSerialisation file = new MiscDataSerialisation();
				AiSave.Save(file, "v_", Common, Manoeuvres, Behaviours, Additionals);
				return file;
			}

			public static Stores Load(MiscDataSerialisation file)
			{
				Stores s = new Stores();
				// AiLoad.Load is non-public, so it is found by reflection. Its arguments must
				// match its parameters in order, or Invoke throws.
				typeof(AiLoad).GetMethod("Load", BindingFlags.Static | BindingFlags.NonPublic)
					.Invoke(null, new object[] { file, new ConfigurationManagerComponentLinker(), "v_", s.Manoeuvres, s.Behaviours, s.Additionals, s.Common });
				return s;
			}
		}

		[Fact]
		public void TheOlderFormatRoundTripsThroughTheStores()
		{
			Stores saved = new Stores();
			saved.Common.YawControl.Kp.Us = 0.4f;
			ManoeuvreHover hover = saved.Add(new ManoeuvreHover());
			ManoeuvreAirplane plane = saved.Add(new ManoeuvreAirplane());
			BehaviourCircleAtDistance circle = saved.Add(new BehaviourCircleAtDistance());
			AdditionalThrusterBalance balance = saved.Add(new AdditionalThrusterBalance());
			hover.WanderDistance.Us = 120f;
			circle.PreferredAltitude.Us = 450f;
			circle.OurId.Name = "High circle";
			balance.Enabled.Us = false;
			// Selects the second manoeuvre, so a load that fell back to the first would show.
			saved.Manoeuvres.SelectThis(plane.OurId.Us);
			saved.Behaviours.SelectThis(circle.OurId.Us);

			Stores loaded = Stores.Load(saved.Save());

			// Manoeuvres come back in the order they were added.
			Assert.Equal(new[] { hover.OurId.Us, plane.OurId.Us }, loaded.Manoeuvres.All().Keys);
			Assert.True(loaded.Manoeuvres.GetSelected(out IManoeuvre selected));
			Assert.IsType<ManoeuvreAirplane>(selected);
			Assert.Equal(120f, ((ManoeuvreHover)loaded.Manoeuvres.Get(hover.OurId.Us)).WanderDistance.Us);
			var loadedCircle = (BehaviourCircleAtDistance)loaded.Behaviours.Get(circle.OurId.Us);
			Assert.Equal(("High circle", 450f), (loadedCircle.OurId.Name, loadedCircle.PreferredAltitude.Us));
			Assert.True(loaded.Behaviours.IsSelected(circle.OurId.Us));
			Assert.False(loaded.Additionals.Get(balance.OurId.Us).Enabled.Us);
			Assert.Equal(0.4f, loaded.Common.YawControl.Kp.Us);
		}

		[Fact]
		public void AnOlderRecordOfAnUnknownRoutineIsSkippedAndLoadingStopsAtAMissingRecord()
		{
			Stores saved = new Stores();
			saved.Add(new ManoeuvreHover());
			// This middle record, a Circle with a random CodeGuid, is skipped while the later
			// Circle still loads.
			saved.Add(new BehaviourCircleAtDistance()).CodeGuid = Guid.NewGuid();
			BehaviourCircleAtDistance circle = saved.Add(new BehaviourCircleAtDistance());
			MiscDataSerialisation file = saved.Save();

			Stores loaded = Stores.Load(file);
			Assert.Single(loaded.Manoeuvres.All());
			Assert.Equal(circle.OurId.Us, Assert.Single(loaded.Behaviours.All()).Key);

			// Keeps only MOD0 and MOD2. Loading stops at the missing MOD1, so the behaviour in
			// MOD2 is not loaded.
			MiscDataSerialisation gap = new MiscDataSerialisation();
			foreach (string key in new[] { "v_MOD0", "v_MOD2" })
			{
				byte[] bytes = null;
				// GetBytes fills the array by reference; DumpBytes takes the bytes as Base64 text.
				file.GetBytes(key, ref bytes);
				gap.DumpBytes(key, Convert.ToBase64String(bytes));
			}
			loaded = Stores.Load(gap);
			Assert.Single(loaded.Manoeuvres.All());
			Assert.Empty(loaded.Behaviours.All());
		}
	}
}
