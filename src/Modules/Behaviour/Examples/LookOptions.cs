/*
 * Where to look: at them, or level.
 */
using SeltaVel.Core.Serialisation.Parameters.Prototypes;
namespace SeltaVel.Ai.Modules.Behaviour.Examples
{
	public enum LookOptions
	{
		AtThem,
		Level
	}
}
