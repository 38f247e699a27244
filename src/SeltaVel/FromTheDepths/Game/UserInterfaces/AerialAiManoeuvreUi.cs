/*
 * Builds the editor window for an aerial manoeuvre object. The base window comes first, then the
 * general manoeuvre settings, then a turning section with three sliders, a reset button and, last,
 * a description of the control modules. Each slider reads its value through a getter lambda over
 * the focus object and writes back through a setter delegate, so every control edits the same
 * focus instance.
 */
using SeltaVel.Ai.Modules;
using SeltaVel.Ai.Modules.Manoeuvre.Examples.Ftd;
using SeltaVel.Localisation;
using SeltaVel.Localisation.Runtime.FileManagers.Files;
using SeltaVel.Ui.Consoles;
using SeltaVel.Ui.Consoles.Getters;
using SeltaVel.Ui.Consoles.Interpretters.Subjective.Buttons;
using SeltaVel.Ui.Consoles.Interpretters.Subjective.Numbers;
using SeltaVel.Ui.Consoles.Segments;
using SeltaVel.Ui.Tips;

namespace SeltaVel.FromTheDepths.Game.UserInterfaces
{
	public class AerialAiManoeuvreUi : BaseRoutineUi<FtdAerialMovement>
	{
		/// <summary>
		/// Localisation file shared by all instances and filled once by the static constructor;
		/// each Get call passes a key plus an English fallback text.
		/// </summary>
		public static ILocFile _locFile;


		static AerialAiManoeuvreUi()
		{
			_locFile = Loc.GetFile("AI_Modules_Behaviour_AerialAiManoeuvreUI");
		}


		public AerialAiManoeuvreUi(FtdAerialMovement focus) : base(focus)
		{
		}

		protected override ConsoleWindow BuildInterface(string suggestedName = "")
		{
			// The title always comes from the localisation file, and the suggestedName argument is
			// not forwarded to the base call.
			ConsoleWindow consoleWindow = base.BuildInterface(AerialAiManoeuvreUi._locFile.Get("WindowTitle", "Aerial UI editor", true));
			this.DisplayGeneralManoeuvreSettings(consoleWindow, this._focus);
			consoleWindow.DisplayTextPrompt = false;
			// SpaceAbove puts a 20-unit gap between this header and the general manoeuvre settings
			// added just before it.
			consoleWindow.Screen.CreateHeader(AerialAiManoeuvreUi._locFile.Get("Header_TurningSettings", "Turning settings", true), new ToolTip(AerialAiManoeuvreUi._locFile.Get("Header_TurningSettings_Tip", "Configure the turning behaviour of the AI", true), 200f), InsertPosition.OnCursor).SpaceAbove = 20f;
			ScreenSegmentTable screenSegmentTable = consoleWindow.Screen.CreateTableSegment(1, 3);
			screenSegmentTable.SqueezeTable = false;
			// Lower and Upper of AngleBeforeTurnAndRollUse are edited by two independent sliders
			// over 0 to 180 degrees, and the {0} slot in each label shows that slider's value.
			SubjectiveFloatClampedWithBarFromMiddle<FtdAerialMovement> lowerAngleSlider = screenSegmentTable.AddInterpretter(SubjectiveFloatClampedWithBarFromMiddle<FtdAerialMovement>.Quick(this._focus, 0f, 180f, 1f, 10f, M.m<FtdAerialMovement>((FtdAerialMovement I) => I.AngleBeforeTurnAndRollUse.Lower), AerialAiManoeuvreUi._locFile.Get("Bar_StartTurning", "Start turning when the angle deviation is over {0}°", true), delegate(FtdAerialMovement I, float f)
			{
				I.AngleBeforeTurnAndRollUse.Lower = f;
			}, new ToolTip(AerialAiManoeuvreUi._locFile.Get("Bar_StartTurning_Tip", "The angle deviation before starting to turn", true), 200f)));
			lowerAngleSlider.ToolTipCode = "lower angle";
			SubjectiveFloatClampedWithBarFromMiddle<FtdAerialMovement> upperAngleSlider = screenSegmentTable.AddInterpretter(SubjectiveFloatClampedWithBarFromMiddle<FtdAerialMovement>.Quick(this._focus, 0f, 180f, 1f, 50f, M.m<FtdAerialMovement>((FtdAerialMovement I) => I.AngleBeforeTurnAndRollUse.Upper), AerialAiManoeuvreUi._locFile.Get("Bar_RollToTurn", "Roll to turn if angle deviation is over {0}°", true), delegate(FtdAerialMovement I, float f)
			{
				I.AngleBeforeTurnAndRollUse.Upper = f;
			}, new ToolTip(AerialAiManoeuvreUi._locFile.Get("Bar_RollToTurn_Tip", "Angle deviation before we roll to turn", true), 200f)));
			upperAngleSlider.ToolTipCode = "upper angle";
			// RollToExtremeAngle is a wrapper: the getter casts it to float for the bar, while the
			// setter writes its Us member, over 0 to 145 degrees.
			SubjectiveFloatClampedWithBarFromMiddle<FtdAerialMovement> extremeRollSlider = screenSegmentTable.AddInterpretter(SubjectiveFloatClampedWithBarFromMiddle<FtdAerialMovement>.Quick(this._focus, 0f, 145f, 1f, 100f, M.m<FtdAerialMovement>((FtdAerialMovement I) => (float)I.RollToExtremeAngle), AerialAiManoeuvreUi._locFile.Get("Bar_ExtremeRollAngleIs", "The most extreme roll angle is {0}°", true), delegate(FtdAerialMovement I, float f)
			{
				I.RollToExtremeAngle.Us = f;
			}, new ToolTip(AerialAiManoeuvreUi._locFile.Get("Bar_ExtremeRollAngleIs_Tip", "The most extreme roll we aim for to facilitate a roll-based turn", true), 200f)));
			extremeRollSlider.ToolTipCode = "max roll";
			consoleWindow.Screen.CreateSpace(0);
			ScreenSegmentTable resetTable = consoleWindow.Screen.CreateTableSegment(1, 1);
			resetTable.SqueezeTable = false;
			// The button calls ResetToDefault on the focus itself, so the sliders above, whose
			// getters read the focus, pick up the restored values.
			resetTable.AddInterpretter(SubjectiveButton<FtdAerialMovement>.Quick(this._focus, AerialAiManoeuvreUi._locFile.Get("Button_Reset", "Reset", true), new ToolTip(AerialAiManoeuvreUi._locFile.Get("Button_Reset_Tip", "Reset to initial values", true), 200f), delegate(FtdAerialMovement I)
			{
				I.ResetToDefault();
			}));
			// Control module descriptions are appended after the reset button, at the end of the
			// window.
			this.DescribeControlModules(consoleWindow, this._focus);
			return consoleWindow;
		}
	}
}
