// Every routine's editor and the controller editor, opened through the routine's LaunchUi as the game does; what a user sets reaches the routine.
using System;
using System.Globalization;
using System.Linq;
using SeltaVel.Ai.Modules;
using SeltaVel.Core.Modding;
using SeltaVel.Core.Serialisation.Parameters.Prototypes;
using SeltaVel.Game;
using SeltaVel.Modding;
using SeltaVel.Ui.Displayer;
using UnityEngine;
using Xunit;

namespace SeltaVel.Tests
{
	/// <summary>
	/// Titles, Set, Press and Dump are used through the UiTestBase base class to read the open
	/// windows and to drive controls by their labels.
	/// </summary>
	public class EditorTests : UiTestBase
	{
		/// <summary>
		/// One air vehicle 50 m up serves every test, and each routine is added to its AI.
		/// </summary>
		private readonly Harness _h = new Harness(VehicleKind.Air, new Vector3(0f, 50f, 0f));

		public EditorTests()
		{
			_h.Ai.Pack.RoutineAvailability.Available = 4;
		}

		private IAiBase Add(string name)
		{
			var c = PluginLoader.Instance.Classes;
			// Behaviours, manoeuvres and additionals are searched as one list by name suffix;
			// Single throws when no name, or more than one, ends with the given text, so each test
			// name must match exactly one routine.
			AiBaseAttribute d = c.AiBehaviours.Cast<AiBaseAttribute>().Concat(c.AiManoeuvres).Concat(c.AiAdditionals).Single(x => x.Name.EndsWith(name));
			// The attribute's kind picks the matching add call, so a manoeuvre or an additional is
			// never added as a behaviour.
			return d is AiBehaviour b ? _h.Ai.UiOnly.AddBehaviour(b) : d is AiManoeuvre m ? (IAiBase)_h.Ai.UiOnly.AddManoeuvre(m) : _h.Ai.UiOnly.AddAdditional((AiAdditional)d);
		}

		/// <summary>Reads a dotted property path, taking a saved variable's value.</summary>
		private static string Read(object o, string path)
		{
			// Each dotted segment is read by reflection from the previous value, so
			// "BroadsideDistance.Upper" reads Upper from BroadsideDistance; a misspelt segment
			// gives a null PropertyInfo and throws.
			o = path.Split('.').Aggregate(o, (x, p) => x.GetType().GetProperty(p).GetValue(x));
			// Saved variables are unwrapped through Us, and the invariant culture makes 0.7 print
			// with a dot and true print as "True".
			return Convert.ToString(o is IVar ? o.GetType().GetProperty("Us").GetValue(o) : o, CultureInfo.InvariantCulture);
		}

		[Theory]
		[InlineData("Bombing run", "Bombing run", "Breakoff distance", "500", "BreakoffDistance", "500")]
		[InlineData("Circle", "Circle at distance", "Use both sides", "Left side only", "PreferredSide", "Left")]
		[InlineData("Point at", "Point at and maintain distance", "Altitude relative to sea level", "Altitude relative to target", "AltitudeType", "Relative")]
		[InlineData("Hover above/below", "Hover above/below", "Hover", "-100", "RelativeHoverAltitude", "-100")]
		[InlineData("Broadside", "Broadside", "Angle to maintain", "-90", "AngleToMaintain", "-90")]
		[InlineData("Ram", "Charge", "Engage above", "500", "EngageAbove", "500")]
		[InlineData("Point at (Legacy)", "Point at and maintain distance", "Look at them", "Look level at target", "LookDirection", "Level")]
		[InlineData("Naval", "Naval AI editor", "Leave broadside above", "1000", "BroadsideDistance.Upper", "1000")]
		[InlineData("Tank broadside", "Land AI editor", "Idle approach distance", "100", "IdleApproachDistance", "100")]
		[InlineData("Aerial bombing", "Aerial UI editor", "Cruising altitude", "300", "MinimumAndCruiseAltitude.Upper", "300")]
		[InlineData("Airplane movement", "Airplane manoeuvre", "Ignore pitch demand from behaviour", "true", "IgnorePitchLock", "True")]
		[InlineData("Hover movement", "Hover manoeuvre", "Yaw lock distance", "300", "YawLockDistance", "300")]
		[InlineData("Plane", "Aerial UI editor", "The most extreme roll angle", "90", "RollToExtremeAngle", "90")]
		[InlineData("Ship or tank", "Naval and Land", "Ideal Pitch Angle", "-10", "IdealPitch", "-10")]
		[InlineData("Six axis", "Six Axis", "Wander distance", "100", "WanderDistance", "100")]
		[InlineData("PID Tuning", "PID Tuning", "Name", "Tuner", "OurId.Name", "Tuner")]
		[InlineData("Empty", "Empty", "Name", "Nothing", "OurId.Name", "Nothing")]
		[InlineData("Thruster balancing", "Thruster Balancing", "Name", "Balance", "OurId.Name", "Balance")]
		[InlineData("Sailing", "Sailing", "Name", "Sails", "OurId.Name", "Sails")]
		[InlineData("Water Start", "Water start UI", "Start process below", "5", "AltitudeLimits.Lower", "5")]
		[InlineData("Default", "Default", "Name", "Idle", "OurId.Name", "Idle")]
		public void EditorWritesWhatAUserSetsToTheRoutine(string routine, string title, string control, string value, string property, string expected)
		{
			IAiBase r = Add(routine);
			r.LaunchUi(GuiActivateType.Add);
			// Launching from the add path must open exactly one window, with the routine's own
			// title.
			Assert.Equal(new[] { title }, Titles);

			// The control is found by its label, or by the label of its current choice for option
			// lists.
			Set(control, value);

			Assert.Equal(expected, Read(r, property));
		}

		[Fact]
		public void IconListSetsTheRoutinesIcon()
		{
			IAiBase r = Add("Sailing");
			r.LaunchUi(GuiActivateType.Add);
			Press("icon Ship icon");
			// The stored icon must be the Guid of the configured UI element named "Ship icon".
			Assert.Equal(Configured.i.UiElements.UiElementList.Single(e => e.ComponentId.Name == "Ship icon").ComponentId.Guid, r.IconGuid.Us);
			Assert.Contains("(icon) Ship icon [selected]", Dump);
		}

		/// <summary>Each Open button of the control module table edits the matching controller of the AI's common variables.</summary>
		[Theory]
		[InlineData(1, "Roll Editor", "RollControl")]
		[InlineData(2, "Pitch Editor", "PitchControl")]
		[InlineData(3, "Yaw Editor", "YawControl")]
		[InlineData(4, "Forward Editor", "ForwardBackwardControl")]
		[InlineData(5, "Strafe Editor", "StrafeControl")]
		[InlineData(6, "Hover Editor", "HoverControl")]
		public void OpenButtonsEditTheMatchingController(int button, string title, string controller)
		{
			Add("Six axis").LaunchUi(GuiActivateType.Add);
			// "#n" picks the nth Open button, numbered from 1, in the same order as the InlineData
			// rows.
			Press("Open#" + button);
			Assert.Equal(title, Titles.Last());
			Assert.Contains("Tabs: [Graph] | Info", Dump);

			Set("Proportional gain", "0.7");

			// The gain is written to the controller on the AI's common variables, not to the Six
			// axis routine itself.
			Assert.Equal("0.7", Read(_h.Ai.Common, controller + ".Kp"));
		}

		[Fact]
		public void NavalSummaryFollowsTheSlidersAndResetRestoresThem()
		{
			Add("Naval").LaunchUi(GuiActivateType.Add);
			Set("Enter broadside below", "500");
			// The summary text is rebuilt from the slider as soon as it changes.
			Assert.Contains("Below 500 metres engage with a broadside at an angle of 75 degrees. Above 500 metres", Dump);

			Press("Reset");

			// Reset brings back the 200 m and 300 m distances, and the summary follows them.
			Assert.Contains("Below 200 metres engage with a broadside at an angle of 75 degrees. Above 300 metres turn to close on the target again. When", Dump);
		}
	}
}
