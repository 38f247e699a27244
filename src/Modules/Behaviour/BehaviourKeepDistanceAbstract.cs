/*
 * Shared base for keep-distance behaviours: holds the ground distance that subclasses keep from a
 * target and lets an engagement-range message overwrite it.
 */
using SeltaVel.Core.Modding;
using UnityEngine;
using SeltaVel.Core.Serialisation.Parameters.Prototypes;
using SeltaVel.Localisation;
using SeltaVel.Localisation.Runtime.FileManagers.Files;
using SeltaVel.Localisation.Widgets;


namespace SeltaVel.Ai.Modules.Behaviour
{

	[AiBehaviour("###AI_Modules_Behaviour_KeepDistanceAbstract.Attribute_KeepDistance", "0def544d-ea76-4046-9855-46a46176badc", "Keep distance", "Base behavior for things playing keepaway", RoutineUsage.AbstractBase)]
	public abstract class BehaviourKeepDistanceAbstract : BehaviourWithAltitudeAbstract
	{
		public static ILocFile _locFile = Loc.GetFile("AI_Modules_Behaviour_KeepDistanceAbstract");

        [LocalSliderScrapedAttribute(11u, "###AI_Modules_Behaviour_KeepDistanceAbstract.Attribute_CombatDistance", "<<Combat distance>>: {0}m", "Will try to keep this distance from the target", 0f, 5000f, 1f)]
		public VarFloatClamp DistanceToMaintain { get; set; } = new VarFloatClamp(1000f, 0f, 5000f, NoLimitMode.None);


        /// <summary>
        /// The base handler always runs first; an EnagagementRange message then sets the distance
        /// and returns true even if the base returned false.
        /// </summary>
        public override bool ExternalMessage(MessageType type, float val)
		{
            bool result = base.ExternalMessage(type, val);
            if (type == MessageType.EnagagementRange)
			{
				this.DistanceToMaintain.Us = val;
				return true;
			}
			return result;
		}
	}
}
