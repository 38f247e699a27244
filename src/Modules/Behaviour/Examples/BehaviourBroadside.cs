/*
 * Steers a sea-based unit to hold a bearing offset from the line to its target while keeping its
 * range within a band. Move builds a goal 100 m from our centre of mass, along the target
 * direction rotated by AngleToMaintain about the vertical. It then pulls or pushes that goal so
 * its range from the target lies within DistanceToMaintain, runs it through the sea-surface
 * adjuster and hands it to the manoeuvre. LaunchUi opens BroadsideUi on this instance so both
 * settings can be edited.
 */
using SeltaVel.Ai.Modules.Adjustment;
using SeltaVel.Ai.Modules.Behaviour.Examples.Ui;
using SeltaVel.Ai.Modules.Manoeuvre;
using SeltaVel.Ai.SeaSurfacePaths;
using SeltaVel.Ai.Targetting;
using SeltaVel.Core.Help;
using SeltaVel.Core.Modding;
using SeltaVel.Core.Serialisation.Parameters.Prototypes;
using SeltaVel.Localisation;
using SeltaVel.Localisation.Runtime.FileManagers.Files;
using SeltaVel.Localisation.Widgets;
using SeltaVel.Ui.Consoles;
using SeltaVel.Ui.Displayer;
using UnityEngine;

namespace SeltaVel.Ai.Modules.Behaviour.Examples
{
	[AiBehaviour("###AI_Modules_Behaviour_Broadside.Attribute_Broadside", "3908f334-c22d-4021-9a8a-30f456ae0b2f", "Broadside", "Broadside the enemy", RoutineUsage.SeaBased)]
	public class BehaviourBroadside : BehaviourAbstract
	{
		/// <summary>
		/// The display name comes from the localisation file, with Broadside Right as the fallback
		/// text.
		/// </summary>
		public BehaviourBroadside()
		{
			OurId.Us.Name = _locFile.Get("String_BroadsideRight", "Broadside Right", true);
		}

		public override IConsoleUi LaunchUi(GuiActivateType type)
		{
			BroadsideUi broadsideUi = new BroadsideUi(this);
			broadsideUi.ActivateGui(type);
			return broadsideUi;
		}

		public override bool Move(IAdjustment adjustment, IManoeuvre manoeuvre, SteerPoint p, TargetPositionInfo target, AiDisplayOptions display)
		{
			if (!target.Valid)
			{
				return false;
			}
			Vector3 centreOfMass = C.CentreOfMass;
			Vector3 position = target.Position;
			Vector3 toTarget = (position - centreOfMass).normalized;
			// With the default of 90 the heading is perpendicular to the target direction, so the
			// hull lies side-on to it; with 0 it points straight at the target.
			Quaternion yawOffset = Quaternion.Euler(0f, -(float)AngleToMaintain, 0f);
			Vector3 heading = yawOffset * toTarget;
			heading *= 100f;
			Vector3 goal = centreOfMass + heading;
			Vector3 targetToGoal = goal - position;
			float magnitude = targetToGoal.magnitude;
			// Rescales the goal along its line from the target. With the default band of 100 to
			// 500, a goal 60 m from the target is scaled by 100/60 to sit 100 m out, and one 650 m
			// out is scaled by 500/650 to sit 500 m out.
			if (magnitude < DistanceToMaintain.Lower)
			{
				float scaleUp = DistanceToMaintain.Lower / magnitude;
				goal = position + targetToGoal * scaleUp;
			}
			else if (magnitude > DistanceToMaintain.Upper)
			{
				float scaleDown = DistanceToMaintain.Upper / magnitude;
				goal = position + targetToGoal * scaleDown;
			}
			// Adjustment runs after the clamp, so SetGoal receives the adjuster's result rather
			// than the clamped point.
			goal = adjustment.Adjust(p, _pointSeaSurfaceAdjustingData, new PointWeight(goal, 1f));
			// The facing follows the rotated heading, not the target, which keeps the side turned
			// towards it.
			p.SetGoal(goal, SteerPoint.LargeDistance, Quaternion.LookRotation(heading, Vector3.up));
			manoeuvre.GoHere(p);
			return true;
		}

		[LocalVariableScraped(0u, "###AI_Modules_Behaviour_Broadside.Attribute_Angle", "Angle", "")]
		public Var<float> AngleToMaintain
		{
			get;
			set;
		} = new Var<float>(90f);

		[LocalVariableScraped(1u, "###AI_Modules_Behaviour_Broadside.Attribute_Distance", "Distance", "")]
		public VarVector2Pair DistanceToMaintain
		{
			get;
			set;
		} = new VarVector2Pair(new Vector2(100f, 500f), 25f);

		public static ILocFile _locFile = Loc.GetFile("AI_Modules_Behaviour_Broadside");

		private PointSeaSurfaceAdjustingData _pointSeaSurfaceAdjustingData = new PointSeaSurfaceAdjustingData(AdjustmentOfSteerPointMethod.ChangeBearingAroundUs, null);
	}
}
