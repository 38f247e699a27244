// The Vehicle AI window, its four tabs and the add windows, opened and pressed through the real code as the game does.
using System;
using System.Collections.Generic;
using System.Linq;
using SeltaVel.Ai;
using SeltaVel.Ai.Interfaces;
using SeltaVel.Ai.Modules;
using SeltaVel.Ai.Modules.Adjustment;
using SeltaVel.Ai.Uis;
using SeltaVel.Core.Enumerations;
using SeltaVel.Core.Handy.Collisions;
using SeltaVel.Core.Id;
using SeltaVel.Core.Modding;
using SeltaVel.Game;
using SeltaVel.Modding;
using SeltaVel.Ui.Consoles.Interpretters;
using SeltaVel.Ui.Displayer;
using UnityEngine;
using Xunit;

namespace SeltaVel.Tests
{
	/// <summary>Opens windows on an AI and finds their controls by label, as the example's ui verb does; closes every window after each test.</summary>
	public abstract class UiTestBase : IDisposable
	{
		protected UiTestBase()
		{
			// xUnit builds a fresh instance for every test, so closing here removes windows a
			// previous test left open before this one opens its own.
			CloseAll();
		}

		public void Dispose() => CloseAll();

		/// <summary>
		/// ToList takes a snapshot of Active first, so the loop never enumerates the live
		/// collection while windows are being deactivated.
		/// </summary>
		private static void CloseAll() => GuiDisplayer.GetSingleton().Active.ToList().ForEach(g => g.DeactivateGui());

		/// <summary>
		/// Find gives null when no control carries the label; the thrown message includes the dump
		/// so a failing test shows what was actually on screen.
		/// </summary>
		protected static Interpretter Control(string label) => GuiDisplayer.GetSingleton().Find(label) ?? throw new Xunit.Sdk.XunitException("no control " + label + " in:\n" + GuiDisplayer.GetSingleton().Dump());

		/// <summary>
		/// Press and Set report whether the control accepted the input, and a refusal fails the
		/// test at once.
		/// </summary>
		protected static void Press(string label) => Assert.True(Control(label).Press());

		protected static void Set(string label, string value) => Assert.True(Control(label).Set(value));

		/// <summary>
		/// Titles keep the order of Active, so assertions comparing arrays check that the main
		/// window comes first and a popped editor after it.
		/// </summary>
		protected static string[] Titles => GuiDisplayer.GetSingleton().Active.Select(a => a.Title).ToArray();

		protected static string Dump => GuiDisplayer.GetSingleton().Dump();
	}

	public class WindowTests : UiTestBase
	{
		/// <summary>
		/// Also forms the close button's label, which is "close " followed by this title.
		/// </summary>
		private const string Main = "Vehicle AI Customisation";
		private readonly Harness _h = new Harness(VehicleKind.Ship, new Vector3(0f, 0f, 200f));
		private readonly IAiBase _naval, _ram, _shipOrTank, _empty, _sailing;

		public WindowTests()
		{
			// Four slots give the capacity theory a maximum to compare against when it sets Used
			// to 3 and then 4.
			_h.Ai.Pack.RoutineAvailability.Available = 4;
			// Two behaviours, two manoeuvres and one additional routine are added, so each tab has
			// something to select, toggle or delete.
			_naval = _h.Ai.UiOnly.AddBehaviour(Harness.Behaviour("Naval"));
			_ram = _h.Ai.UiOnly.AddBehaviour(Harness.Behaviour("Ram"));
			_shipOrTank = _h.Ai.UiOnly.AddManoeuvre(Harness.Manoeuvre("Ship or tank"));
			_empty = _h.Ai.UiOnly.AddManoeuvre(Harness.Manoeuvre("Empty"));
			_sailing = _h.Ai.UiOnly.AddAdditional(Harness.Additional("Sailing"));
			// A selection must exist before the window opens, because opening pops up the selected
			// behaviour's editor, which the first test expects to be the Naval one.
			_h.Ai.Pack.EnsureSomethingSelected();
		}

		private void Open() => new VehicleAiUi(_h.Ai).ActivateGui(GuiActivateType.Run);

		/// <summary>
		/// Lets a test claim a routine for a simple AI card without building a real card; only the
		/// behaviour guid is set here.
		/// </summary>
		private class SimpleAiCard : ISimpleAI
		{
			public Guid BehaviourGuid { get; set; }
			public Guid ManeouvreGuid { get; set; }
		}

		[Fact]
		public void VehicleAiWindowPopsUpTheSelectedRoutinesEditorOneAtATimeAndClosesIt()
		{
			Open();
			Assert.Contains("Tabs: [Behaviours] | ADJUSTMENTS | Manoeuvre | Additional", Dump);
			Assert.Equal(new[] { Main, "Naval AI editor" }, Titles);

			// Switching tabs replaces the popped editor rather than adding one, so the count stays
			// at two.
			Press("Manoeuvre");
			Assert.Equal(new[] { Main, "Naval and Land" }, Titles);

			// Closing the main window takes its popped editor with it, which leaves no titles at
			// all.
			Press("close " + Main);
			Assert.Empty(Titles);
		}

		[Fact]
		public void BehaviourTabLeftClickSelectsAndRightClickOnlyOpens()
		{
			Open();
			// The Ram behaviour is labelled "Charge"; the assertions below show that one left
			// click both selects it and opens its editor.
			Press("Charge");
			Assert.Equal(_ram.UniqueId, _h.Ai.Pack.SelectedBehaviourId.Us);
			Assert.Equal(new[] { Main, "Charge" }, Titles);
			Assert.Contains("[Charge  (active)] (cyan)", Dump);

			// The right click opens Naval's editor beside Charge's while the selection stays on
			// Ram.
			Assert.True(Control("Naval").RightClick());
			Assert.Equal(_ram.UniqueId, _h.Ai.Pack.SelectedBehaviourId.Us);
			Assert.Equal(new[] { Main, "Charge", "Naval AI editor" }, Titles);
		}

		[Fact]
		public void BehaviourTabDeletesOnlyWhatNoSimpleAiCardProvides()
		{
			_h.Ai.SimpleAIs.Add(new SimpleAiCard { BehaviourGuid = _naval.OurId.Us.Guid });
			Open();
			Assert.Contains("Naval (provided by simple AI card)", Control("Naval").Label);

			// Only Ram can be deleted, because the card claims Naval; once Ram is gone, neither
			// its entry nor the delete button remains.
			Press("delete");

			Assert.Equal(new[] { _naval }, _h.Ai.Pack.Packages.Where(p => p.RoutineType == AiRoutineType.Behaviour));
			Assert.Null(GuiDisplayer.GetSingleton().Find("Charge"));
			Assert.Null(GuiDisplayer.GetSingleton().Find("delete"));
		}

		[Fact]
		public void ManoeuvreTabLeftClickSelectsAndOpensItsEditor()
		{
			Open();
			Press("Manoeuvre");
			Press("Empty");
			Assert.Equal(_empty.UniqueId, _h.Ai.Pack.SelectedManoeuvreId.Us);
			Assert.Equal(new[] { Main, "Empty" }, Titles);
		}

		[Fact]
		public void AdditionalTabLeftClickTogglesEnabled()
		{
			Open();
			Press("Additional");
			Press("Sailing");
			// The press flips Enabled to false, and the disabled routine is then drawn white.
			Assert.False(((SeltaVel.Ai.Modules.Additional.IAiVehicleAdditionalRoutine)_sailing).Enabled.Us);
			Assert.Contains("[Sailing] (white)", Dump);
		}

		/// <summary>Behaviours and additional routines spend slots: their tabs show the capacity bar, and a full AI's add button is faded and does nothing.</summary>
		[Theory]
		[InlineData("Behaviours")]
		[InlineData("Additional")]
		public void SlotSpendingTabsShowCapacityAndRefuseToAddWhenFull(string tab)
		{
			_h.Ai.Pack.RoutineAvailability.Used = 3;
			Open();
			Press(tab);
			Assert.Contains("3 routines used. Maximum of 4 routines available.", Dump);

			_h.Ai.Pack.RoutineAvailability.Used = 4;
			// The tab is pressed again so that it is drawn with the new count, which now equals
			// Available.
			Press(tab);
			Assert.Contains("CAPACITY FULL. BUILD MORE AI CARDS TO ADD MORE ROUTINES.", Dump);
			Assert.Contains("[Capacity full. Build more AI cards to add more routines] (faded)", Dump);
			// Press still asserts that the faded button accepted the click, so comparing window
			// counts is what proves the click opened nothing.
			int open = Titles.Length;
			Press("Capacity full. Build more AI cards to add more routines");
			Assert.Equal(open, Titles.Length);
		}

		/// <summary>A user's collision avoidance choice reaches the altitude clamping: avoiding only friendlies ignores a hostile's warning.</summary>
		[Theory]
		[InlineData(TeamRelationship.Friendly, true)]
		[InlineData(TeamRelationship.Hostile, false)]
		public void AdjustmentsTabAvoidFriendlyVehiclesObeysOnlyFriendlyWarnings(TeamRelationship other, bool climbs)
		{
			Harness h = new Harness(VehicleKind.Air, new Vector3(0f, 100f, 0f));
			h.Ai.UiOnly.AddManoeuvre(Harness.Manoeuvre("Hover movement"));
			// The waypoint lies 10 below the vehicle's height of 100, so a HoverUp request can
			// only come from the collision warning.
			h.Vehicle.Waypoints.Points.Add(new Vector3(0f, 90f, 300f));
			h.Vehicle.CollisionWarning = new CollisionWarning(new ObjectId(7), 400f);
			h.Vehicle.RelationshipToOthers = other;
			new VehicleAiUi(h.Ai).ActivateGui(GuiActivateType.Run);
			Press("ADJUSTMENTS");
			Set("vehicle type", "In air");
			// The dropdown is found by its current value and switched to the friendly-only option.
			Set("Avoid all vehicles", "Avoid friendly vehicles");
			// Once the vehicle type is "In air", the sea-only option disappears from the tab.
			Assert.DoesNotContain("Sea surface path-finding", Dump);

			h.Ai.SetPatrol();
			h.Run(1);

			Assert.Equal(CollisionAvoidType.FriendlyOnly, h.Ai.Adjustments.CollisionAvoidSettings.Us);
			// A friendly source's warning is obeyed and the vehicle climbs; a hostile source's
			// warning is ignored, so there is no up request.
			Assert.Equal(climbs, h.Vehicle.GetRequest(AiControlType.HoverUp) > 0f);
		}

		/// <summary>
		/// Each add window lists every routine of its kind but those a user cannot add (usage Nothing or AbstractBase);
		/// a press adds it, closes the window, lists it in the tab and pops its editor up.
		/// </summary>
		[Theory]
		[InlineData("Behaviours", "add behaviour", "Add behaviour", "Point at", "Point at and maintain distance")]
		[InlineData("Manoeuvre", "Add maneouvre", "Add maneouvre", "Six axis", "Six Axis")]
		[InlineData("Additional", "Add additional routine", "Add additional routine", "Thruster balancing", "Thruster Balancing")]
		public void AddWindowsListWhatAUserCanAddAndAddIt(string tab, string addButton, string window, string routine, string editor)
		{
			Open();
			Press(tab);
			Press(addButton);
			Assert.Equal(window, Titles.Last());
			// The cast gives the nested conditional one common element type for all three
			// attribute lists.
			IEnumerable<AiBaseAttribute> kind = tab == "Behaviours" ? PluginLoader.Instance.Classes.AiBehaviours : tab == "Manoeuvre" ? (IEnumerable<AiBaseAttribute>)PluginLoader.Instance.Classes.AiManoeuvres : PluginLoader.Instance.Classes.AiAdditionals;
			string[] expected = kind.Where(d => d.Usage != RoutineUsage.Nothing && d.Usage != RoutineUsage.AbstractBase).Select(d => "Add " + d.Name).ToArray();
			// Assert.Equal compares the two sequences in order, so the window must list routines
			// in the same order the plugin loader holds them.
			Assert.Equal(expected, GuiDisplayer.GetSingleton().Active.Last().Controls().Select(c => c.Label).Where(l => l.StartsWith("Add ")));

			Press("Add " + routine);

			// Exactly one package must carry the chosen routine's code guid, so the press adds it
			// once.
			Assert.Single(_h.Ai.Pack.Packages, p => p.CodeGuid == kind.Single(d => d.Name == routine).Identifier);
			// The routine's name and its editor title can differ in case, as with "Six axis" and
			// "Six Axis".
			Assert.Equal(new[] { Main, editor }, Titles);
			Assert.NotNull(GuiDisplayer.GetSingleton().Find(routine));
		}
	}
}
