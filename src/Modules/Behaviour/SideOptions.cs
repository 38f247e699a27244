/*
 * Which side to use: both, left or right.
 */
using SeltaVel.Core.Serialisation.Parameters.Prototypes;
namespace SeltaVel.Ai.Modules.Behaviour
{
	public enum SideOptions
	{
		Both,
		Left,
		Right
	}
}
