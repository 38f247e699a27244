/*
 * Two pitch modes: toward the target point, or for altitude.
 */
namespace SeltaVel.Ai.Modules.Manoeuvre
{
	public enum PitchType
	{
		ToTargetPoint,
		ForAltitude
	}
}
