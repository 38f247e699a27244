/*
 * A generic base for manoeuvre editor windows. It restricts the focus to ManoeuvreAbstract
 * subclasses and supplies ready-made sliders for the three pitch and roll values that every such
 * manoeuvre shares. Subclasses combine these with their own controls.
 */
using SeltaVel.Ai.Modules.Manoeuvre;
using SeltaVel.Core.Serialisation.Parameters.Prototypes;
using SeltaVel.Localisation;
using SeltaVel.Ui.Consoles;
using SeltaVel.Ui.Consoles.Interpretters.Simple;
using SeltaVel.Ui.Consoles.Interpretters.Subjective.Numbers;
using SeltaVel.Ui.Displayer.Types;
using UnityEngine;

namespace SeltaVel.Ai.Modules.Behaviour.Examples.Ui {
	/// <summary>
	/// The constraint lets the helpers name PitchForAltitude, PitchForForward and RollForStrafe for
	/// any T.
	/// </summary>
	public abstract class ManoeuvreUiAbstract<T> : BaseRoutineUi<T> where T : ManoeuvreAbstract
	{
		protected ManoeuvreUiAbstract ( T focus ) : base(focus) {
		}

		protected SubjectiveFloatClampedWithBar<Var<float>> GetPitchForAltitudeSlider () {
			return Quick.Slider(this._focus, t => nameof(t.PitchForAltitude));
		}

		protected SubjectiveFloatClampedWithBar<Var<float>> GetPitchForForwardSlider () {
			return Quick.Slider(this._focus, t => nameof(t.PitchForForward));
		}

		protected SubjectiveFloatClampedWithBar<Var<float>> GetRollForStrafeSlider () {
			return Quick.Slider(this._focus, t => nameof(t.RollForStrafe));
		}
	}
}
