using SeltaVel.Ai.Modules.Manoeuvre;
using SeltaVel.Localisation;
using SeltaVel.Ui.Consoles;
using SeltaVel.Ui.Consoles.Interpretters.Simple;
using SeltaVel.Ui.Consoles.Interpretters.Subjective.Choices;
using SeltaVel.Ui.Consoles.Interpretters.Subjective.Numbers;
using SeltaVel.Ui.Consoles.Segments;
using UnityEngine;

namespace SeltaVel.Ai.Modules.Behaviour.Examples.Ui {
	public class ManoeuvreAirplaneUi : ManoeuvreUiAbstract<ManoeuvreAirplane> {
		public static Localisation.Runtime.FileManagers.Files.ILocFile _locFile;

		static ManoeuvreAirplaneUi () {
			_locFile = Localisation.Loc.GetFile("AI_Modules_Manoeuvre_ManoeuvreAirplaneUI");
		}

		protected SeltaVel.Ui.Layouts.DropDowns.DropDownMenuAlt<PitchType> _pitchTypeOptions;


		/// <summary>
		/// The pitch options are built in the constructor so they exist before BuildInterface hands
		/// them to the drop-down.
		/// </summary>
		public ManoeuvreAirplaneUi ( ManoeuvreAirplane focus ) : base(focus) {
			InitPitchTypeOptions();
		}

		protected void InitPitchTypeOptions () {
			// Guard keeps the options built once, so a second call leaves the existing drop-down
			// and its items untouched.
			if (this._pitchTypeOptions != null) {
				return;
			}

			this._pitchTypeOptions = new SeltaVel.Ui.Layouts.DropDowns.DropDownMenuAlt<PitchType>(TextAnchor.MiddleCenter);
			// The list holds exactly two entries, one per PitchType value; a new PitchType member
			// gets no entry here unless added to this list.
			this._pitchTypeOptions.SetItems(new SeltaVel.Ui.Layouts.DropDowns.DropDownMenuAltItem<PitchType>() {
				Name = _locFile.Get("DropDown_TargetPoint", "Pitch towards target point"),
				ToolTip = "",
				ObjectForAction = PitchType.ToTargetPoint
			},
				new SeltaVel.Ui.Layouts.DropDowns.DropDownMenuAltItem<PitchType>() {
					Name = _locFile.Get("DropDown_ReachTargetAltitude", "Pitch to reach target altitude"),
					ToolTip = "",
					ObjectForAction = PitchType.ForAltitude
				});
		}

		protected override ConsoleWindow BuildInterface ( string suggestedName = "" ) {
			// The suggested name is ignored; the title always comes from this class's localisation
			// file, with the English text as fallback.
			var window = base.BuildInterface(_locFile.Get("WindowTitle", "Airplane manoeuvre"));

			window.DisplayTextPrompt = false;

			ScreenSegmentStandard z = window.Screen.CreateStandardSegment();
			z.SpaceAbove = 20;
			// Sliders are found by property name through nameof, so renaming a property on
			// ManoeuvreAirplane keeps the binding in step.
			z.AddInterpretter(Quick.Slider(this._focus, t => nameof(t.BankingTurnRoll)));
			z.AddInterpretter(Quick.Slider(this._focus, t => nameof(t.BankingTurnAbove)));
			z.AddInterpretter(Quick.Slider(this._focus, t => nameof(t.BankingTurnRollRange)));

			ScreenSegmentStandard q = window.Screen.CreateStandardSegment();
			q.SpaceAbove = 20;
			q.AddInterpretter(Quick.Slider(this._focus, t => nameof(t.IdleThrust)));
			q.AddInterpretter(Quick.Slider(this._focus, t => nameof(t.IdleDistance)));

			ScreenSegmentStandard p = window.Screen.CreateStandardSegment();
			p.SpaceAbove = 30;
			p.AddInterpretter(Quick.Slider(this._focus, t => nameof(t.PitchForAltitude)));
			// The drop-down marks the entry equal to PitchTypeToUse as selected and writes the
			// chosen value back through its Us member.
			p.AddInterpretter<DropDown<ManoeuvreAirplane, PitchType>>(new DropDown<ManoeuvreAirplane, PitchType>(this._focus, this._pitchTypeOptions, (I, f) => I.PitchTypeToUse == f, (I, f) => I.PitchTypeToUse.Us = f));
			p.AddInterpretter<SubjectiveToggle<Core.Serialisation.Parameters.Prototypes.Var<bool>>>(
				Quick.Toggle(this._focus, t => nameof(t.IgnorePitchLock))
				);

			base.DescribeControlModules(window, this._focus);
			return window;
		}
	}
}
