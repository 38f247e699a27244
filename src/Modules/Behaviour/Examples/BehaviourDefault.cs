/*
 * Declares a behaviour that adds nothing to BehaviourAbstract, so everything it does is inherited.
 */
using SeltaVel.Ai.Modules.Adjustment;
using SeltaVel.Ai.Modules.Manoeuvre;
using SeltaVel.Ai.Targetting;
using SeltaVel.Core.Logger;
using SeltaVel.Ui.Consoles;
using SeltaVel.Ui.Displayer;

namespace SeltaVel.Ai.Modules.Behaviour.Examples
{
	public class BehaviourDefault : BehaviourAbstract
	{
	}
}
