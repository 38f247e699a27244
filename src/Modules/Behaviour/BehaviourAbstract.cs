/*
 * Base for AI behaviour routines: it fixes the routine type to Behaviour, provides a Move that
 * sets no goal and returns false, and registers the routine's id with the configuration linker
 * after loading.
 */
using SeltaVel.Ai.Modules.Adjustment;
using SeltaVel.Ai.Modules.Manoeuvre;
using SeltaVel.Ai.Targetting;
using SeltaVel.Core.Id;
using SeltaVel.Core.Serialisation.Parameters.Prototypes;
using UnityEngine;

namespace SeltaVel.Ai.Modules.Behaviour
{
	public abstract class BehaviourAbstract : AiBaseAbstract, IBehaviour, IAiBase
	{
		public sealed override AiRoutineType RoutineType
		{
			get
			{
				return AiRoutineType.Behaviour;
			}
		}

		/// <summary>
		/// Returning false tells the caller this behaviour produced no movement; overriding
		/// behaviours set a goal on the steer point and return true.
		/// </summary>
		public virtual bool Move(IAdjustment adjustment, IManoeuvre manoeuvre, SteerPoint p, TargetPositionInfo target, AiDisplayOptions display)
		{
			return false;
		}

		public virtual void PostLoadInitiate(ConfigurationManagerComponentLinker linker)
		{
			linker.AddComponent(this.OurId.Us);
		}

		public virtual void OnDisable()
		{
		}

		public override MigratePack GetDefaultAdjustments()
		{
			return null;
		}

		uint IAiBase.UniqueId
		{
			get
			{
				return base.UniqueId;
			}
		}
	}
}
