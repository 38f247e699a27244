/*
 * A console window for editing a hover manoeuvre. It has a movement segment for yaw-lock distance
 * and azimuth, and a tilt segment that reuses the pitch and roll slider helpers from
 * ManoeuvreUiAbstract, plus a pitch-lock toggle. After these segments it appends the shared
 * control-module description.
 */
using SeltaVel.Ai.Modules.Manoeuvre;
using SeltaVel.Localisation;
using SeltaVel.Ui.Consoles;
using SeltaVel.Ui.Consoles.Interpretters.Subjective.Choices;
using SeltaVel.Ui.Consoles.Interpretters.Subjective.Numbers;
using SeltaVel.Ui.Consoles.Segments;

namespace SeltaVel.Ai.Modules.Behaviour.Examples.Ui {
	public class ManoeuvreHoverUi : ManoeuvreUiAbstract<ManoeuvreHover> {
		public static Localisation.Runtime.FileManagers.Files.ILocFile _locFile;

		static ManoeuvreHoverUi () {
			_locFile = Localisation.Loc.GetFile("AI_Modules_Manoeuvre_ManoeuvreHoverUI");
		}

		public ManoeuvreHoverUi ( ManoeuvreHover focus ) : base(focus) {
		}

		protected override ConsoleWindow BuildInterface ( string suggestedName = "" ) {
			var window = base.BuildInterface(_locFile.Get("WindowTitle", "Hover manoeuvre"));

			// Turns off the window's text prompt.
			window.DisplayTextPrompt = false;

			ScreenSegmentStandard movementSegment = window.Screen.CreateStandardSegment();
			movementSegment.SpaceAbove = 30;
			movementSegment.AddInterpretter(Quick.Slider(this._focus, t => nameof(t.YawLockDistance)));
			movementSegment.AddInterpretter(Quick.Slider(this._focus, t => nameof(t.MoveWithinAzi)));

			ScreenSegmentStandard tiltSegment = window.Screen.CreateStandardSegment();
			tiltSegment.SpaceAbove = 20;
			// These helpers come from the base class, so the sliders match those of any other
			// manoeuvre UI that uses them.
			tiltSegment.AddInterpretter(this.GetPitchForForwardSlider());
			tiltSegment.AddInterpretter(this.GetRollForStrafeSlider());
			tiltSegment.AddInterpretter(
				Quick.Toggle(this._focus, t => nameof(t.IgnorePitchLock))
				);

			base.DescribeControlModules(window, this._focus);
			return window;
		}
	}
}
