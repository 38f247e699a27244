/*
 * Builds the editor window for the simple aerial attack-run routine. Under the base window it adds
 * a live description, then altitude, distance and miscellaneous sections, and finally a reset
 * button. Every control reads the focus object through a getter lambda and writes it through a
 * setter delegate, except the flyover slider, which is looked up by a parameter name. The
 * description text is computed from the same fields the distance and time sliders edit.
 */
using SeltaVel.Ai.Modules;
using SeltaVel.Ai.Modules.Behaviour.Examples.Ftd;
using SeltaVel.Core.Serialisation.Parameters.Prototypes;
using SeltaVel.Localisation;
using SeltaVel.Localisation.Runtime.FileManagers.Files;
using SeltaVel.Ui.Consoles;
using SeltaVel.Ui.Consoles.Getters;
using SeltaVel.Ui.Consoles.Interpretters.Subjective;
using SeltaVel.Ui.Consoles.Interpretters.Subjective.Buttons;
using SeltaVel.Ui.Consoles.Interpretters.Subjective.Numbers;
using SeltaVel.Ui.Consoles.Segments;
using SeltaVel.Ui.Tips;

namespace SeltaVel.FromTheDepths.Game.UserInterfaces
{
	public class AerialAiUi : BaseRoutineUi<FtdAerial>
	{
		/// <summary>
		/// Localisation file shared by all instances and filled once by the static constructor; Get
		/// and Format take a key plus an English fallback text.
		/// </summary>
		public static ILocFile _locFile;


		static AerialAiUi()
		{
			_locFile = Loc.GetFile("AI_Modules_Behaviour_AerialAiUI");
		}


		public AerialAiUi(FtdAerial focus) : base(focus)
		{
		}

		protected override ConsoleWindow BuildInterface(string suggestedName = "")
		{
			// The title always comes from the localisation file, and suggestedName is ignored.
			ConsoleWindow consoleWindow = base.BuildInterface(AerialAiUi._locFile.Get("WindowTitle", "Aerial UI editor", true));
			// The description segment is created at ZeroCursor, while every header below uses
			// OnCursor.
			ScreenSegmentStandard screenSegmentStandard = consoleWindow.Screen.CreateStandardSegment(InsertPosition.ZeroCursor);
			// The text comes from a lambda over the focus, so its numbers follow the current
			// bracket and timer values; with Upper 250 and Lower 50 it reads "Above 250m … Below
			// 50m".
			screenSegmentStandard.AddInterpretter(new SubjectiveDisplay<FtdAerial>(this._focus, M.m<FtdAerial>((FtdAerial I) => AerialAiUi._locFile.Format("Display_SimpleAerialAiFtdHas", "This is the simple aerial AI FTD has had ages. Above {0}m we engage in an attack run. Below {1}m we disengage and fly away again. If {2} seconds pass without an attack run we will perform another one.", new object[]
			{
				I.BombingRunRangeBracket.Upper,
				I.BombingRunRangeBracket.Lower,
				I.EngageOverrideTime
			})), M.m<FtdAerial>(new ToolTip(AerialAiUi._locFile.Get("Display_SimpleAerialAiFtdHas_Tip", "A description of FTD's aerial AI routine", true), 200f))));
			consoleWindow.DisplayTextPrompt = false;
			consoleWindow.Screen.CreateHeader(AerialAiUi._locFile.Get("Header_AltitudeSettings", "Altitude settings", true), new ToolTip(AerialAiUi._locFile.Get("Header_AltitudeSettings_Tip", "Configure the altitude behaviour of the AI", true), 200f), InsertPosition.OnCursor);
			ScreenSegmentTable altitudeTable = consoleWindow.Screen.CreateTableSegment(2, 2);
			altitudeTable.SqueezeTable = false;
			// Only the Upper end of MinimumAndCruiseAltitude is editable here, over -500 to 2600
			// metres, and the Lower end has no control in this window.
			altitudeTable.AddInterpretter(SubjectiveFloatClampedWithBarFromMiddle<FtdAerial>.Quick(this._focus, -500f, 2600f, 1f, 75f, M.m<FtdAerial>((FtdAerial I) => I.MinimumAndCruiseAltitude.Upper), AerialAiUi._locFile.Get("Bar_CruisingAltitude", "Cruising altitude {0}m", true), delegate(FtdAerial I, float f)
			{
				I.MinimumAndCruiseAltitude.Upper = f;
			}, new ToolTip(AerialAiUi._locFile.Get("Bar_CruisingAltitude_Tip", "The nominal cruising altitude", true), 200f)));
			// The slider edits a Var<float> found by the name "FlyoverHeight" rather than a field
			// accessed through the focus, and no extra argument is passed for it.
			SubjectiveFloatClampedWithBarFromMiddle<Var<float>> flyoverSlider = altitudeTable.AddInterpretter(Quick.SliderFromMiddle<FtdAerial>(this._focus, (FtdAerial I) => "FlyoverHeight", null));
			flyoverSlider.ToolTipCode = "flyover";
			consoleWindow.Screen.CreateHeader(AerialAiUi._locFile.Get("Header_DistanceSettings", "Distance settings", true), new ToolTip(AerialAiUi._locFile.Get("Header_DistanceSettings_Tip", "Configure the distance to enemy behaviour of the AI", true), 200f), InsertPosition.OnCursor);
			ScreenSegmentTable distanceTable = consoleWindow.Screen.CreateTableSegment(2, 1);
			distanceTable.SqueezeTable = false;
			// The attack-run bracket's Upper end ranges over 10 to 2000 metres and its Lower end,
			// on the next slider, over 0 to 1000.
			SubjectiveFloatClampedWithBarFromMiddle<FtdAerial> beginAttackSlider = distanceTable.AddInterpretter(SubjectiveFloatClampedWithBarFromMiddle<FtdAerial>.Quick(this._focus, 10f, 2000f, 1f, 250f, M.m<FtdAerial>((FtdAerial I) => I.BombingRunRangeBracket.Upper), AerialAiUi._locFile.Get("Bar_BeginAttackRun", "Begin attack run when beyond {0}m", true), delegate(FtdAerial I, float f)
			{
				I.BombingRunRangeBracket.Upper = f;
			}, new ToolTip(AerialAiUi._locFile.Get("Bar_BeginAttackRun_Tip", "The distance beyond which we begin attack run", true), 200f)));
			beginAttackSlider.ToolTipCode = "begin attack";
			distanceTable.AddInterpretter(SubjectiveFloatClampedWithBarFromMiddle<FtdAerial>.Quick(this._focus, 0f, 1000f, 1f, 50f, M.m<FtdAerial>((FtdAerial I) => I.BombingRunRangeBracket.Lower), AerialAiUi._locFile.Get("Bar_AbortAttackRun", "Abort attack run when below {0}m", true), delegate(FtdAerial I, float f)
			{
				I.BombingRunRangeBracket.Lower = f;
			}, new ToolTip(AerialAiUi._locFile.Get("Bar_AbortAttackRun_Tip", "The distance below which we abort attack run", true), 200f)));
			consoleWindow.Screen.CreateHeader(AerialAiUi._locFile.Get("Header_MiscConfiguration", "Misc configuration", true), new ToolTip(AerialAiUi._locFile.Get("Header_MiscConfiguration_Tip", "Configure attack runs", true), 200f), InsertPosition.OnCursor);
			ScreenSegmentTable miscTable = consoleWindow.Screen.CreateTableSegment(1, 2);
			miscTable.SqueezeTable = false;
			// EngageOverrideTime is a wrapper cast to float for display and written through Us;
			// the range starts at 1, so the bar cannot set a zero-second wait.
			miscTable.AddInterpretter(SubjectiveFloatClampedWithBarFromMiddle<FtdAerial>.Quick(this._focus, 1f, 120f, 1f, 15f, M.m<FtdAerial>((FtdAerial I) => (float)I.EngageOverrideTime), AerialAiUi._locFile.Get("Bar_NewAttackRun", "Wait {0}s before starting a new attack run", true), delegate(FtdAerial I, float f)
			{
				I.EngageOverrideTime.Us = f;
			}, new ToolTip(AerialAiUi._locFile.Get("Bar_NewAttackRun_Tip", "The elapsed time before we force another attack run", true), 200f)));
			// A zero-size space separates the misc table from the reset table that follows.
			consoleWindow.Screen.CreateSpace(0);
			ScreenSegmentTable resetTable = consoleWindow.Screen.CreateTableSegment(1, 1);
			resetTable.SqueezeTable = false;
			// Reset calls ResetToDefault on the focus, so all the values shown above, including
			// the description text, read the restored state.
			resetTable.AddInterpretter(SubjectiveButton<FtdAerial>.Quick(this._focus, AerialAiUi._locFile.Get("Button_Reset", "Reset", true), new ToolTip(AerialAiUi._locFile.Get("Button_Reset_Tip", "Reset to initial values", true), 200f), delegate(FtdAerial I)
			{
				I.ResetToDefault();
			}));
			// Unlike the manoeuvre editor, this window adds no control module description before
			// it is returned.
			return consoleWindow;
		}
	}
}
