/*
 * Start types on water: none or balloon.
 */
using SeltaVel.Core.Serialisation.Parameters.Prototypes;
namespace SeltaVel.Ai.Modules.Manoeuvre.Examples.Ftd
{
	public enum enumWaterStartType
	{
		none,
		balloon
	}
}
