/*
 * Keeps a craft at a fixed vertical offset from its target while facing along the target's
 * velocity. Move places the point straight above or below the target, lets the adjustment module
 * alter it and hands the goal to the manoeuvre. A combat-altitude message can reset the offset.
 */
using SeltaVel.Ai.Modules.Behaviour.Ui;
using SeltaVel.Ai.Modules.Manoeuvre;
using SeltaVel.Ai.Modules.Adjustment;
using SeltaVel.Ai.SeaSurfacePaths;
using SeltaVel.Ai.Targetting;
using SeltaVel.Core.Modding;
using SeltaVel.Core.Serialisation.Parameters.Prototypes;
using SeltaVel.Localisation;
using SeltaVel.Localisation.Runtime.FileManagers.Files;
using SeltaVel.Localisation.Widgets;
using SeltaVel.Ui.Consoles;
using SeltaVel.Ui.Displayer;
using SeltaVel.Ui.Displayer.Types;
using UnityEngine;


namespace SeltaVel.Ai.Modules.Behaviour
{

	[AiBehaviour("###AI_Modules_Behaviour_SitAboveOrBelow.Attribute_HoverAboveBelow", "eb081397-ba70-43d8-aa3f-b5098043f87c", "Hover above/below", "Hover above or below the target, and face the direction the target is moving.", RoutineUsage.ForControllerNotDone)]
    public class BehaviourSitAboveOrBelow : BehaviourAbstract
	{

		public static ILocFile _locFile = Loc.GetFile("AI_Modules_Behaviour_SitAboveOrBelow");

		[LocalSliderScrapedAttribute(1u, "###AI_Modules_Behaviour_SitAboveOrBelow.Attribute_AboveTarget", "Hover {0}m above target", "In combat we will try and get this many meters above (or below, if negative) the target.", -1000f, 2000f, 1f)]
		public VarFloatClamp RelativeHoverAltitude { get; set; } = new VarFloatClamp(200f, -1000f, 2000f, NoLimitMode.None);


		/// <summary>
		/// The base handler always runs; a CombatAltitude message then replaces the hover offset
		/// and returns true.
		/// </summary>
		public override bool ExternalMessage(MessageType type, float val)
		{
			bool result = base.ExternalMessage(type, val);
			if (type == MessageType.CombatAltitude)
			{
				this.RelativeHoverAltitude.Us = val;
				return true;
			}
			return result;
		}

		public override IConsoleUi LaunchUi(GuiActivateType type)
		{
			BehaviourSitAboveOrBelowUi behaviourSitAboveOrBelowUi = new BehaviourSitAboveOrBelowUi(this);
            behaviourSitAboveOrBelowUi.ActivateGui(type);
			return behaviourSitAboveOrBelowUi;
		}

		public override bool Move(IAdjustment adjustment, IManoeuvre manoeuvre, SteerPoint p, TargetPositionInfo target, AiDisplayOptions display)
		{
			if (!target.Valid)
			{
				return false;
			}
			// A negative offset puts the point below the target: -300 gives a point 300 m beneath
			// it.
			Vector3 pointToGoTo = target.Position + new Vector3(0f, RelativeHoverAltitude.Us, 0f);
			pointToGoTo = adjustment.Adjust(p, null, new PointWeight[]
			{
				new PointWeight(pointToGoTo, 1f)
			});
			// The goal uses the fixed LargeDistance and a facing built from the target's velocity,
			// not from the direction to the target.
			p.SetGoal(pointToGoTo, SteerPoint.LargeDistance, Quaternion.LookRotation(target.Velocity, Vector3.up));
			manoeuvre.GoHere(p);
			return true;
		}

	}
}
