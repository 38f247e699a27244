/*
 * Contract for an AI movement behaviour whose Move combines an adjustment, a manoeuvre, a steer
 * point, target position info and display options into a bool result; it is also set up after
 * loading, told when disabled, and supplies default adjustments.
 */
using SeltaVel.Ai.Modules.Adjustment;
using SeltaVel.Ai.Modules.Manoeuvre;
using SeltaVel.Ai.Targetting;
using SeltaVel.Core.Id;
using SeltaVel.Modding;
using UnityEngine;
namespace SeltaVel.Ai.Modules.Behaviour
{
	public interface IBehaviour : IAiBase
	{
		bool Move(IAdjustment adjustment, IManoeuvre manoeuvre, SteerPoint p, TargetPositionInfo info, AiDisplayOptions display);

		void PostLoadInitiate(ConfigurationManagerComponentLinker linker);

		void OnDisable();

		MigratePack GetDefaultAdjustments();
	}
}
