/*
 * Lists what an altitude is measured against: water, land, above, or Unset.
 */
using SeltaVel.Core.Serialisation.Parameters.Prototypes;
namespace SeltaVel.Ai.Modules.Adjustment
{
	public enum AltRefType
	{
		Unset,
		OnWater,
		OnLand,
		Above
	}
}
