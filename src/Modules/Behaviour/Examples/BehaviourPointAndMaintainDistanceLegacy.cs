/*
 * Points a unit at its target from a standoff point DistanceToMaintain short of the target, on the
 * horizontal line between the two. Move builds that point and passes it through the adjuster
 * without sea-surface data. It then picks a facing from LookDirection and sends the goal to the
 * manoeuvre. LaunchUi opens PointAtAndMaintainDistanceLegacyUi on this instance. Its routine usage
 * allows both sea-based and other units.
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
	[AiBehaviour("###AI_Modules_Behaviour_PointAndMaintainDistanceLegacy.Attribute_PointAtLegacy", "face544d-ea76-4046-9855-46a46176badc", "Point at (Legacy)", "Point at enemy and maintain distance", RoutineUsage.Both)]
	public class BehaviourPointAndMaintainDistanceLegacy : BehaviourAbstract
	{
		public BehaviourPointAndMaintainDistanceLegacy()
		{
			// The name is a fixed string and is not taken from _locFile.
			OurId.Us.Name = "Point at and maintain distance";
		}

		public override IConsoleUi LaunchUi(GuiActivateType type)
		{
			PointAtAndMaintainDistanceLegacyUi pointAtAndMaintainDistanceLegacyUi = new PointAtAndMaintainDistanceLegacyUi(this);
			pointAtAndMaintainDistanceLegacyUi.ActivateGui(type);
			return pointAtAndMaintainDistanceLegacyUi;
		}

		public override bool Move(IAdjustment adjustment, IManoeuvre manoeuvre, SteerPoint p, TargetPositionInfo target, AiDisplayOptions display)
		{
			if (!target.Valid)
			{
				return false;
			}
			Vector3 centreOfMass = C.CentreOfMass;
			Vector3 position = target.Position;
			Vector3 directionAndDirectionWithoutVertical = Vectors.GetDirectionAndDirectionWithoutVertical(centreOfMass, position, out Vector3 flatDirection, out _, out _);
			// flatDirection is the horizontal direction to the target, so the standoff point keeps the
			// target's height; for example, a target 500m east with distance 300 gives a point
			// 200m east of us.
			Vector3 goal = position - flatDirection * (float)DistanceToMaintain;
			// The facing stays identity when LookDirection is neither AtThem nor Level.
			Quaternion facing = Quaternion.identity;
			goal = adjustment.Adjust(p, null, new PointWeight(goal, 1f));
			// The facing is worked out from the adjusted goal, so it looks from where the unit
			// will end up rather than from where it is now.
			if ((LookOptions)LookDirection == LookOptions.AtThem)
			{
				facing = Quaternion.LookRotation((target.Position - goal).normalized, Vector3.up);
			}
			else if ((LookOptions)LookDirection == LookOptions.Level)
			{
				// Level drops the vertical part, so the unit faces the target's bearing without
				// pitching up or down.
				facing = Quaternion.LookRotation(Vectors.NormaliseNoY(target.Position - goal), Vector3.up);
			}
			// Unlike the other behaviours, this passes the real distance from our centre of mass
			// to the goal instead of SteerPoint.LargeDistance.
			p.SetGoal(goal, Vector3.Distance(centreOfMass, goal), facing);
			manoeuvre.GoHere(p);
			return true;
		}

		[LocalVariableScraped(1u, "###AI_Modules_Behaviour_PointAndMaintainDistanceLegacy.Attribute_Distance", "Distance to maintain", "")]
		public Var<float> DistanceToMaintain
		{
			get;
			set;
		} = new Var<float>(300f);

		[LocalVariableScraped(2u, "###AI_Modules_Behaviour_PointAndMaintainDistanceLegacy.Attribute_LookDirection", "Look direction", "")]
		public Var<LookOptions> LookDirection
		{
			get;
			set;
		} = new Var<LookOptions>(LookOptions.AtThem);

		public static ILocFile _locFile = Loc.GetFile("AI_Modules_Behaviour_PointAndMaintainDistanceLegacy");
	}
}
