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
			// The suggested name is ignored; the window title always comes from this class's
			// localisation file.
			var window = base.BuildInterface(_locFile.Get("WindowTitle", "Hover manoeuvre"));

			window.DisplayTextPrompt = false;

			ScreenSegmentStandard q = window.Screen.CreateStandardSegment();
			q.SpaceAbove = 30;
			q.AddInterpretter(Quick.Slider(this._focus, t => nameof(t.YawLockDistance)));
			q.AddInterpretter(Quick.Slider(this._focus, t => nameof(t.MoveWithinAzi)));

			ScreenSegmentStandard p = window.Screen.CreateStandardSegment();
			p.SpaceAbove = 20;
			// Pitch and roll sliders come from the shared base helpers, so they bind the same
			// properties as in other manoeuvre screens.
			p.AddInterpretter(this.GetPitchForForwardSlider());
			p.AddInterpretter(this.GetRollForStrafeSlider());
			p.AddInterpretter<SubjectiveToggle<Core.Serialisation.Parameters.Prototypes.Var<bool>>>(
				Quick.Toggle(this._focus, t => nameof(t.IgnorePitchLock))
				);

			// Control module descriptions are appended last, below all manoeuvre settings.
			base.DescribeControlModules(window, this._focus);
			return window;
		}
	}
}
