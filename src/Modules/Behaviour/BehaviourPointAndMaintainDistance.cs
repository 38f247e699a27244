/*
 * Steers a craft to face its target while holding a set ground distance. Move places a point on
 * the horizontal line from the target back towards us and sets its height. It then passes the
 * point through the adjustment module and applies a sideways evasion shift before handing the
 * manoeuvre the point and a pitch-limited facing rotation from GetTargetRotation. Evasion
 * alternates sides on the game clock, so it needs no stored state.
 */
using SeltaVel.Ai.Modules.Behaviour.Ui;
using SeltaVel.Ai.Modules.Manoeuvre;
using SeltaVel.Ai.Modules.Adjustment;
using SeltaVel.Ai.SeaSurfacePaths;
using SeltaVel.Ai.Targetting;
using SeltaVel.Core.Help;
using SeltaVel.Core.Modding;
using SeltaVel.Core.Serialisation.Parameters.Prototypes;
using SeltaVel.Core.Timing;
using SeltaVel.Localisation;
using SeltaVel.Localisation.Runtime.FileManagers.Files;
using SeltaVel.Localisation.Widgets;
using SeltaVel.Ui.Consoles;
using SeltaVel.Ui.Displayer;
using SeltaVel.Ui.Displayer.Types;
using UnityEngine;


namespace SeltaVel.Ai.Modules.Behaviour
{
	[AiBehaviour("###AI_Modules_Behaviour_PointAndMaintainDistance.Attribute_PointAt", "decbe288-a784-4def-a3d2-c4201bc8c6a7", "Point at", "Point at enemy and maintain distance", RoutineUsage.ForControllerNotDone)]
	public class BehaviourPointAndMaintainDistance : BehaviourKeepDistanceAbstract
	{
		public static ILocFile _locFile = Loc.GetFile("AI_Modules_Behaviour_PointAndMaintainDistance");

		[LocalSliderScrapedAttribute(101u, "###AI_Modules_Behaviour_PointAndMaintainDistance.Attribute_MaxPitch", "<<Max pitch to target>>: {0}°", "Minimum/maximum angle the craft will pitch at to point at the target.", 0f, 90f, 0.1f)]
		public VarFloatClamp PitchToTarget { get; set; } = new VarFloatClamp(10f, 0f, 90f, NoLimitMode.None);

		[LocalSliderScrapedAttribute(102u, "###AI_Modules_Behaviour_PointAndMaintainDistance.Attribute_DisablePitchAboveAzimuth", "<<Disable pitch above azimuth to target>>: {0}°", "When the azimuth to the target is greater than this angle keep pitch at 0, so turns are faster and more stable.", 0f, 180f, 0.1f)]
		public VarFloatClamp PitchWithinAzi { get; set; } = new VarFloatClamp(15f, 0f, 180f, NoLimitMode.None);

		[LocalSliderScrapedAttribute(103u, "###AI_Modules_Behaviour_PointAndMaintainDistance.Attribute_LeftEvasionTime", "<<Left evasion time>>: {0}s", "Time spent moving to the left before switching", 0f, 20f, 0.1f)]
        public VarFloatClamp LeftEvasionTime { get; set; } = new VarFloatClamp(0f, 0f, 20f, NoLimitMode.None);

		[LocalSliderScrapedAttribute(104u, "###AI_Modules_Behaviour_PointAndMaintainDistance.Attribute_RightEvasionTime", "<<Right evasion time>>: {0}s", "Time spent moving to the right before switching", 0f, 20f, 0.1f)]
        public VarFloatClamp RightEvasionTime { get; set; } = new VarFloatClamp(0f, 0f, 20f, NoLimitMode.None);

		[LocalSliderScrapedAttribute(105u, "###AI_Modules_Behaviour_PointAndMaintainDistance.Attribute_DisableEvasionAboveAzimuth", "<<Disable evasion above azimuth to target>>: {0}°", "When the azimuth to the target is greater than this angle stop evasion, so turning is easier and weapons can track.", 0f, 90f, 0.1f)]
        public VarFloatClamp EvadeWithinAzi { get; set; } = new VarFloatClamp(15f, 0f, 90f, NoLimitMode.None);

        [LocalVariableScrapedAttribute(106u, "###AI_Modules_Behaviour_PointAndMaintainDistance.Attribute_NeverRetreat", "Don't retreat when too close", "If we are too close then we will just maintain the current distance rather than trying to reverse or retreat to a further point. This is useful if our vehicle is not good at reversing or not good at aiming at the target whilst moving to a distant point.")]
        public VarBool UseCurrentDistanceIfLower { get; set; } = new VarBool(false);


		public BehaviourPointAndMaintainDistance()
		{
			this.OurId.Us.Name = _locFile.Get("String_PointAtAndMaintain", "Point at and maintain distance", true);
		}

		public override IConsoleUi LaunchUi(GuiActivateType type)
		{
			PointAtAndMaintainDistanceUi pointAtAndMaintainDistanceUi = new PointAtAndMaintainDistanceUi(this);
			pointAtAndMaintainDistanceUi.ActivateGui(type);
			return pointAtAndMaintainDistanceUi;
		}


		public override bool Move(IAdjustment adjustment, IManoeuvre manoeuvre, SteerPoint p, TargetPositionInfo target, AiDisplayOptions display)
		{
			if (!target.Valid)
			{
				return false;
			}
			Vector3 centreOfMass = this.C.CentreOfMass;
			Vector3 position = target.Position;
			Vector3 directionNoVertical;
			float distance;
			float groundDistance;
			Vector3 direction = Vectors.GetDirectionAndDirectionWithoutVertical(centreOfMass, position, out directionNoVertical, out distance, out groundDistance);
			float distanceToKeep = this.DistanceToMaintain.Us;
			if (this.UseCurrentDistanceIfLower.Us)
			{
				// Too close, the point never goes behind us: with the target 600 m away and 1000 m
				// to keep, the point is our own ground position instead of 400 m back.
				distanceToKeep = Mathf.Min(distanceToKeep, groundDistance);
			}
			// Example: with the target 1500 m away and 1000 m to keep, the point lies 500 m ahead
			// of us on the line to the target.
			Vector3 pointToGoTo = position - directionNoVertical * distanceToKeep;
			pointToGoTo = this.GetTargetPointWithAltitude(pointToGoTo, target);
			Vector3 unadjustedPoint = pointToGoTo;
			pointToGoTo = adjustment.Adjust(p, new PointSeaSurfaceAdjustingData(AdjustmentOfSteerPointMethod.ChangeBearingAroundThem, new Vector3?(position)), new PointWeight[]
			{
				new PointWeight(pointToGoTo, 1f)
			});
			// The goal distance uses the unadjusted horizontal position with the adjusted height,
			// so a bearing change from the adjustment does not alter it.
			unadjustedPoint.y = pointToGoTo.y;
			float magnitude = Vector3.Distance(unadjustedPoint, centreOfMass);
			p.PitchLocked = true;
			Quaternion targetRotation = this.GetTargetRotation(centreOfMass, target);
			// Evasion comes after the distance is measured, so its 100 m sideways shift leaves the
			// goal distance unchanged.
			pointToGoTo = this.HandleEvasion(pointToGoTo, directionNoVertical);
			p.SetGoal(pointToGoTo, magnitude, targetRotation);
			manoeuvre.GoHere(p);
			return true;
		}

		/// <summary>
		/// Only Absolute and Relative set a height; any other altitude type leaves float.MinValue.
		/// </summary>
		protected Vector3 GetTargetPointWithAltitude(Vector3 pointToGoTo, TargetPositionInfo target)
		{
			float y = float.MinValue;
			switch (this.AltitudeType.Us)
			{
				case AltitudeOptions.Absolute:
					y = this.PreferredAltitude.Us;
					break;
				case AltitudeOptions.Relative:
					y = this.PreferredAltitude.Us + target.Position.y;
					break;
			}
			pointToGoTo = new Vector3(pointToGoTo.x, y, pointToGoTo.z);
			return pointToGoTo;
		}

		/// <summary>
		/// Faces the target with limited pitch: zero when |target.Azimuth| exceeds PitchWithinAzi,
		/// otherwise clamped to ±PitchToTarget. With limits of 10° and 15°, a pitch of 25 at
		/// azimuth 5 becomes 10, and any pitch at azimuth 30 becomes 0.
		/// </summary>
		protected Quaternion GetTargetRotation(Vector3 ourPos, TargetPositionInfo target)
		{
			Quaternion rotation;
			// A target at our exact position would give a zero look vector, so identity is used
			// instead.
			if (target.Position != ourPos)
			{
				rotation = Quaternion.LookRotation((target.Position - ourPos).normalized, Vector3.up);
			}
			else
			{
				rotation = Quaternion.identity;
			}
			Vector3 eulerAngles = rotation.eulerAngles;
			float pitch = Angles.FixRot180To180(eulerAngles.x);
			if (Mathf.Abs(target.Azimuth) > this.PitchWithinAzi)
			{
				rotation = Quaternion.Euler(0f, eulerAngles.y, eulerAngles.z);
			}
			else if (pitch > this.PitchToTarget)
			{
				rotation = Quaternion.Euler(this.PitchToTarget, eulerAngles.y, eulerAngles.z);
			}
			else if (pitch < -this.PitchToTarget)
			{
				rotation = Quaternion.Euler(-this.PitchToTarget, eulerAngles.y, eulerAngles.z);
			}
			else
			{
				rotation = Quaternion.Euler(pitch, eulerAngles.y, eulerAngles.z);
			}
			return rotation;
		}


		protected Vector3 HandleEvasion(Vector3 pointToGoTo, Vector3 dirToTargetNoY)
		{
			TargetPositionInfo mainTargetPosition = this.C.MainTargetPosition;
			float leftTime = this.LeftEvasionTime.Us;
			float rightTime = this.RightEvasionTime.Us;
			float cycleTime = leftTime + rightTime;
			// Evasion needs a valid main target, a non-zero time and |azimuth| within
			// EvadeWithinAzi; the early return also keeps cycleTime above zero for the modulo.
			if (!mainTargetPosition.Valid || (this.LeftEvasionTime.Us == 0f && this.RightEvasionTime.Us == 0f) || Mathf.Abs(mainTargetPosition.Azimuth) > this.EvadeWithinAzi.Us)
			{
				return pointToGoTo;
			}
			// Example with left 3 s and right 2 s: at time 12.5 the remainder 2.5 < 3 gives left,
			// and at 13.5 the remainder 3.5 gives right. With left 0 it is never left.
			bool goingLeft = GameTimer.Instance.TimeCache % cycleTime < leftTime;
			// In Unity's left-handed axes, crossing the horizontal direction with up points to its
			// left, so the positive sign moves left.
			Vector3 sideways = Vector3.Cross(dirToTargetNoY.normalized, Vector3.up);
			return pointToGoTo + sideways * 100f * (float)(goingLeft ? 1 : -1);
		}

		public override MigratePack GetDefaultAdjustments()
		{
			return new MigratePack(AltRefType.Above)
			{
				MinimumAltitudeAboveLand = new float?(this.PreferredAltitude.Us),
				MinimumAltitudeAboveWater = new float?(this.PreferredAltitude.Us),
				MaximumAltitude = new float?(600f)
			};
		}
	}
}
