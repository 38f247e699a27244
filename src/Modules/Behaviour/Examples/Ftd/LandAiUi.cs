/*
 * Builds the console editor window for a land AI routine and binds each control to the focused
 * FtdLand. BuildInterface first gets a window from the base class, then appends headers and
 * segments at the end of the current segment, so screen order follows call order. Each slider
 * reads its value through a getter lambda and writes it back through a setter delegate on the same
 * focus object. A summary display rebuilds its sentence from those same values, and a reset button
 * calls ResetToDefault on the focus. All visible text comes from the shared localisation file,
 * with an English fallback passed alongside each key.
 */
namespace SeltaVel.Ai.Modules.Behaviour.Examples.Ftd
{
	using SeltaVel.Core;
	using SeltaVel.Localisation;
	using SeltaVel.Localisation.Runtime.FileManagers.Files;
	using SeltaVel.Ui.Consoles;
	using SeltaVel.Ui.Consoles.Getters;
	using SeltaVel.Ui.Consoles.Interpretters.Subjective;
	using SeltaVel.Ui.Consoles.Interpretters.Subjective.Buttons;
	using SeltaVel.Ui.Consoles.Interpretters.Subjective.Numbers;
	using SeltaVel.Ui.Consoles.Segments;
	using SeltaVel.Ui.Displayer.Types;
	using SeltaVel.Ui.Tips;
	using UnityEngine;

	public class LandAiUi : BaseRoutineUi<FtdLand>
	{
		public LandAiUi(FtdLand focus) : base(focus)
		{
		}

		/// <summary>
		/// The suggestedName argument is ignored: the base class always receives the localised
		/// "WindowTitle" text as the window name.
		/// </summary>
		protected override ConsoleWindow BuildInterface(string suggestedName = "")
		{
			var consoleWindow = base.BuildInterface(LandAiUi._locFile.Get("WindowTitle", "Land AI editor", true));
			consoleWindow.DisplayTextPrompt = false;
			consoleWindow.Screen.CreateHeader(LandAiUi._locFile.Get("Header_BroadsideSettings", "Broadside settings", true), (IToolTip)new ToolTip(LandAiUi._locFile.Get("Header_BroadsideSettings_Tip", "Configure the broadside / charge behaviour of the AI", true), 200f), InsertPosition.EndOfCurrentSegment, false);
			// The four sliders below are added to this table in order, so their order in the code
			// is their order in the table.
			ScreenSegmentTable broadsideTable = consoleWindow.Screen.CreateTableSegment(2, 4, InsertPosition.EndOfCurrentSegment, false);
			broadsideTable.SqueezeTable = false;
			// The lower bound slider spans 40 to 2990 and the upper bound slider spans 50 to 3000,
			// so each is offset by 10 from the other. Each setter writes only its own end of
			// BroadsideBracket, and nothing in this UI compares Lower with Upper.
			broadsideTable.AddInterpretter<SubjectiveFloatClampedWithBarFromMiddle<FtdLand>>(SubjectiveFloatClampedWithBarFromMiddle<FtdLand>.Quick(this._focus, 40f, 2990f, 10f, 200f, M.m<FtdLand>((FtdLand I) => I.BroadsideBracket.Lower), LandAiUi._locFile.Get("Bar_EnterBroadsideBelow", "Enter broadside below {0}m range", true), delegate(FtdLand I, float f)
			{
				I.BroadsideBracket.Lower = f;
			}, new ToolTip(LandAiUi._locFile.Get("Bar_EnterBroadsideBelow_Tip", "The range to target below which we will turn and try to broadside / circle them", true), 200f)), InsertPosition.EndOfCurrentSegment, false);
			broadsideTable.AddInterpretter<SubjectiveFloatClampedWithBarFromMiddle<FtdLand>>(SubjectiveFloatClampedWithBarFromMiddle<FtdLand>.Quick(this._focus, 50f, 3000f, 10f, 300f, M.m<FtdLand>((FtdLand I) => I.BroadsideBracket.Upper), LandAiUi._locFile.Get("Bar_LeaveBroadsideAbove", "Leave broadside above {0}m range", true), delegate(FtdLand I, float f)
			{
				I.BroadsideBracket.Upper = f;
			}, new ToolTip(LandAiUi._locFile.Get("Bar_LeaveBroadsideAbove_Tip", "The range to target above which we will stop broadsiding / circling and turn to face our opponent.", true), 200f)), InsertPosition.EndOfCurrentSegment, false);
			// MinimumBroadsideDistanceToMaintain is read with a float cast but written through its
			// Us member, so the setter assigns to that member instead of replacing the value.
			// Setting it to 0 also removes the minimum-range sentence from the summary, because
			// the summary only adds that sentence when the value is above 0.
			broadsideTable.AddInterpretter<SubjectiveFloatClampedWithBarFromMiddle<FtdLand>>(SubjectiveFloatClampedWithBarFromMiddle<FtdLand>.Quick(this._focus, 0f, 2000f, 10f, 100f, M.m<FtdLand>((FtdLand I) => (float)I.MinimumBroadsideDistanceToMaintain), LandAiUi._locFile.Get("Bar_BroadsideMinimumRange", "Broadside minimum range {0}m ", true), delegate(FtdLand I, float f)
			{
				I.MinimumBroadsideDistanceToMaintain.Us = f;
			}, new ToolTip(LandAiUi._locFile.Get("Bar_BroadsideMinimumRange_Tip", "The distance below which we will disengage and retreat.", true), 200f)), InsertPosition.EndOfCurrentSegment, false);
			// Slider range 0 to 180 degrees. The tooltip explains that 90 is an exact broadside
			// and that values on either side of 90 pull the vehicle closer or push it further out.
			broadsideTable.AddInterpretter<SubjectiveFloatClampedWithBarFromMiddle<FtdLand>>(SubjectiveFloatClampedWithBarFromMiddle<FtdLand>.Quick(this._focus, 0f, 180f, 5f, 75f, M.m<FtdLand>((FtdLand I) => (float)I.NominalBroadsideAngle), LandAiUi._locFile.Get("Bar_NominalBroadsideAngle", "Nominal broadside angle {0}° ", true), delegate(FtdLand I, float f)
			{
				I.NominalBroadsideAngle.Us = f;
			}, new ToolTip(LandAiUi._locFile.Get("Bar_NominalBroadsideAngle_Tip", "The angle we keep to our opponent when broadsiding them. Values less than 90° till tend to bring us a bit closer in to them and values above 90° will take us further away. 90° is an exact broadside.", true), 200f)), InsertPosition.EndOfCurrentSegment, false);
			consoleWindow.Screen.CreateHeader(LandAiUi._locFile.Get("Header_IdleSettings", "Idle settings", true), (IToolTip)new ToolTip(LandAiUi._locFile.Get("Header_IdleSettings_Tip", "Configure the idling behaviour of the AI when in combat mode.", true), 200f), InsertPosition.EndOfCurrentSegment, false);
			ScreenSegmentTable idleTable = consoleWindow.Screen.CreateTableSegment(2, 4, InsertPosition.EndOfCurrentSegment, false);
			idleTable.SqueezeTable = false;
			// The idle approach distance has a floor of 20 m, unlike the broadside minimum range,
			// which can go down to 0.
			idleTable.AddInterpretter<SubjectiveFloatClampedWithBarFromMiddle<FtdLand>>(SubjectiveFloatClampedWithBarFromMiddle<FtdLand>.Quick(this._focus, 20f, 500f, 5f, 50f, M.m<FtdLand>((FtdLand I) => (float)I.IdleApproachDistance), LandAiUi._locFile.Get("Bar_IdleApproachDistance", "Idle approach distance {0}m ", true), delegate(FtdLand I, float f)
			{
				I.IdleApproachDistance.Us = f;
			}, new ToolTip(LandAiUi._locFile.Get("Bar_IdleApproachDistance_Tip", "The distance from a friendly player we will try to maintain when no enemies are present (and we are in combat mode).", true), 200f)), InsertPosition.EndOfCurrentSegment, false);
			// This value is shown only on its slider. The behaviour summary below does not mention
			// it.
			idleTable.AddInterpretter<SubjectiveFloatClampedWithBarFromMiddle<FtdLand>>(SubjectiveFloatClampedWithBarFromMiddle<FtdLand>.Quick(this._focus, 0f, 2000f, 1f, 0f, M.m<FtdLand>((FtdLand I) => (float)I.CeaseMovementBelow), LandAiUi._locFile.Get("Bar_CeaseMovementBelow", "Cease movement below {0}m range", true), delegate(FtdLand I, float f)
			{
				I.CeaseMovementBelow.Us = f;
			}, new ToolTip(LandAiUi._locFile.Get("Bar_CeaseMovementBelow_Tip", "The distance from the enemy below which all movement will cease", true), 200f)), InsertPosition.EndOfCurrentSegment, false);
			consoleWindow.Screen.CreateHeader(LandAiUi._locFile.Get("Header_PathfindingSettings", "Pathfinding settings", true), (IToolTip)new ToolTip(LandAiUi._locFile.Get("Header_PathfindingSettings_Tip", "Configure the pathfinding behaviour of the AI to avoid hitting land and other vehicles.", true), 200f), InsertPosition.EndOfCurrentSegment, false);
			ScreenSegmentTable pathfindingTable = consoleWindow.Screen.CreateTableSegment(2, 4, InsertPosition.EndOfCurrentSegment, false);
			pathfindingTable.SqueezeTable = false;
			ScreenSegmentStandardHorizontal screenSegmentStandardHorizontal = consoleWindow.Screen.CreateStandardHorizontalSegment(InsertPosition.EndOfCurrentSegment, false);
			screenSegmentStandardHorizontal.SqueezeSides = true;
			consoleWindow.Screen.CreateHeader(LandAiUi._locFile.Get("Header_BehaviourSummary", "Behaviour summary", true), (IToolTip)new ToolTip(LandAiUi._locFile.Get("Header_BehaviourSummary_Tip", "A description of what the AI will try and do given the inputs you've set above.", true), 200f), InsertPosition.EndOfCurrentSegment, false);
			ScreenSegmentStandard summarySegment = consoleWindow.Screen.CreateStandardSegment(InsertPosition.EndOfCurrentSegment, false);
			// The summary text is rebuilt from the focus each time the display evaluates its
			// lambda. For example, with Lower 200, angle 75, Upper 300, minimum 100 and idle 50,
			// it reads "Below 200 metres … angle of 75 degrees. Above 300 metres … When
			// broadsiding do not allow them closer than 100 metres … within 50 metres …". With a
			// minimum of 0, the middle sentence becomes an empty string. Each appended fragment
			// starts with a space so the sentences join cleanly.
			SubjectiveDisplay<FtdLand> summaryDisplay = new SubjectiveDisplay<FtdLand>(this._focus, 
				M.m<FtdLand>((FtdLand I) => LandAiUi._locFile.Format("String_BelowMetresEngage", "Below {0} metres engage with a broadside at an angle of {1} degrees. Above {2} metres turn to close on the target again.", new object[]
			{
				I.BroadsideBracket.Lower.ToString(),
				I.NominalBroadsideAngle,
				I.BroadsideBracket.Upper
			}) + (((float)I.MinimumBroadsideDistanceToMaintain > 0f) ? LandAiUi._locFile.Format("String_NotAllow", " When broadsiding do not allow them closer than {0} metres, disengaging and retreating when neccessary.", new object[]
			{
				I.MinimumBroadsideDistanceToMaintain.ToString()
			}) : "") + LandAiUi._locFile.Format("String_WillApproach", " Will approach to within {0} metres of a friendly player when no enemies are present.", new object[]
			{
				I.IdleApproachDistance.ToString()
			})), M.m<FtdLand>(new ToolTip(LandAiUi._locFile.Get("String_BelowMetresEngage_Tip", "A description of the behaviour", true), 200f)));
			// The summary is a multi-sentence paragraph, so it is anchored to the top left instead
			// of using the default alignment.
			summaryDisplay.Justify = new TextAnchor?(TextAnchor.UpperLeft);
			summarySegment.AddInterpretter<SubjectiveDisplay<FtdLand>>(summaryDisplay, InsertPosition.EndOfCurrentSegment, false);
			consoleWindow.Screen.CreateSpace(0, InsertPosition.EndOfCurrentSegment, false);
			ScreenSegmentTable resetTable = consoleWindow.Screen.CreateTableSegment(1, 1, InsertPosition.EndOfCurrentSegment, false);
			resetTable.SqueezeTable = false;
			// The button calls ResetToDefault on the focus. Every slider and the summary read
			// through getter lambdas rather than captured values, so they pick up the reset values
			// through the same getters.
			resetTable.AddInterpretter<SubjectiveButton<FtdLand>>(SubjectiveButton<FtdLand>.Quick(this._focus, LandAiUi._locFile.Get("Button_Reset", "Reset", true), new ToolTip(LandAiUi._locFile.Get("Button_Reset_Tip", "Reset to initial values", true), 200f), delegate(FtdLand I)
			{
				I.ResetToDefault();
			}), InsertPosition.EndOfCurrentSegment, false);
			return consoleWindow;
		}

		/// <summary>
		/// One static localisation file is shared by every instance. Its initialiser runs before
		/// the type is first used, so it is ready before any BuildInterface call.
		/// </summary>
		public static ILocFile _locFile = Loc.GetFile("AI_Modules_Behaviour_LandAiUI");
	}
}
