/*
 * Ways altitude can be handled: as absolute, as relative, or ignored.
 */
using SeltaVel.Core.Serialisation.Parameters.Prototypes;
namespace SeltaVel.Ai.Modules.Behaviour
{
	public enum AltitudeOptions
	{
		Absolute,
		Relative,
		Ignore
	}
}
