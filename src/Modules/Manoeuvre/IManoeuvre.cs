/*
 * Manoeuvre contract: GoHere takes a steer point, alongside LastSteerPoint, settings for
 * velocity-based heading, wander distance and order-reached threshold, a movement-disabled hook
 * and default adjustments.
 */
using SeltaVel.Ai.Modules.Adjustment;
using SeltaVel.Core.Serialisation.Parameters.Prototypes;
using UnityEngine;
namespace SeltaVel.Ai.Modules.Manoeuvre
{
	public interface IManoeuvre : IAiBase
	{
		void GoHere(SteerPoint point);

		SteerPoint LastSteerPoint { get; }

		Var<bool> IsUsingVelocityInsteadOfForward { get; }

		VarFloatClamp WanderDistance { get; }

		VarFloatClamp OrderReachedThreshold { get; }

		void OnMovementDisabled();

		MigratePack GetDefaultAdjustments();
	}
}
