/*
 * A console window for editing an airplane manoeuvre. The constructor builds a pitch-type
 * drop-down once. BuildInterface then lays out banking, idle and pitch segments. Their sliders and
 * toggle bind to the focused manoeuvre by property name, and the drop-down reads and writes the
 * manoeuvre's PitchTypeToUse. Control-module details are added last.
 */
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

		/// <summary>
		/// Built in the constructor and reused on every call to BuildInterface, so each rebuilt
		/// window shares the same item list.
		/// </summary>
		protected SeltaVel.Ui.Layouts.DropDowns.DropDownMenuAlt<PitchType> _pitchTypeOptions;


		public ManoeuvreAirplaneUi ( ManoeuvreAirplane focus ) : base(focus) {
			InitPitchTypeOptions();
		}

		protected void InitPitchTypeOptions () {
			// Returns early once the menu exists, so a second call cannot replace it or its items.
			if (this._pitchTypeOptions != null) {
				return;
			}

			this._pitchTypeOptions = new SeltaVel.Ui.Layouts.DropDowns.DropDownMenuAlt<PitchType>(TextAnchor.MiddleCenter);
			// There are two choices, each carrying the PitchType value it selects; names come from
			// the localisation file, with English fallbacks.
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
			var window = base.BuildInterface(_locFile.Get("WindowTitle", "Airplane manoeuvre"));

			window.DisplayTextPrompt = false;

			ScreenSegmentStandard bankingSegment = window.Screen.CreateStandardSegment();
			bankingSegment.SpaceAbove = 20;
			// nameof keeps each slider tied to a real property of ManoeuvreAirplane, so a rename
			// is caught at compile time instead of leaving a broken lookup.
			bankingSegment.AddInterpretter(Quick.Slider(this._focus, t => nameof(t.BankingTurnRoll)));
			bankingSegment.AddInterpretter(Quick.Slider(this._focus, t => nameof(t.BankingTurnAbove)));
			bankingSegment.AddInterpretter(Quick.Slider(this._focus, t => nameof(t.BankingTurnRollRange)));

			ScreenSegmentStandard idleSegment = window.Screen.CreateStandardSegment();
			idleSegment.SpaceAbove = 20;
			idleSegment.AddInterpretter(Quick.Slider(this._focus, t => nameof(t.IdleThrust)));
			idleSegment.AddInterpretter(Quick.Slider(this._focus, t => nameof(t.IdleDistance)));

			ScreenSegmentStandard pitchSegment = window.Screen.CreateStandardSegment();
			pitchSegment.SpaceAbove = 30;
			pitchSegment.AddInterpretter(Quick.Slider(this._focus, t => nameof(t.PitchForAltitude)));
			// The first lambda decides whether an item matches the manoeuvre's current
			// PitchTypeToUse. The second writes the chosen value into its Us field.
			pitchSegment.AddInterpretter(new DropDown<ManoeuvreAirplane, PitchType>(this._focus, this._pitchTypeOptions, (I, f) => I.PitchTypeToUse == f, (I, f) => I.PitchTypeToUse.Us = f));
			pitchSegment.AddInterpretter(
				Quick.Toggle(this._focus, t => nameof(t.IgnorePitchLock))
				);

			base.DescribeControlModules(window, this._focus);
			return window;
		}
	}
}
