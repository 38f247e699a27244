/*
 * Steers a craft to circle its target at a set ground distance by flying a heading offset from the
 * bearing to the target. Move gets that offset from GetApproachAngle and may add a roll from
 * DoRollMaths when the target is near abeam. It then projects a level point 1000 m along the
 * heading at the chosen altitude and lets HandleEvasion push it up or down before the adjustment
 * module and manoeuvre take it. The GoingUp field carries the evasion direction from one Move call
 * to the next.
 */
using System;
using SeltaVel.Ai.Modules.Behaviour.Ui;
using SeltaVel.Ai.Modules.Manoeuvre;
using SeltaVel.Ai.Modules.Adjustment;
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
using SeltaVel.Ui.Displayer.Types;
using UnityEngine;


namespace SeltaVel.Ai.Modules.Behaviour
{

    [AiBehaviour("###AI_Modules_Behaviour_CircleAtDistance.Attribute_Circle", "fbdf544d-ea76-4046-9855-46a46176badc", "Circle", "Circle around the enemy at a given distance", RoutineUsage.ForControllerNotDone)]
    public class BehaviourCircleAtDistance : BehaviourKeepDistanceAbstract
    {

        public static ILocFile _locFile = Loc.GetFile("AI_Modules_Behaviour_CircleAtDistance");

        [LocalSliderScrapedAttribute(101u, "###AI_Modules_Behaviour_CircleAtDistance.Attribute_MaxRoll", "<<Max roll to target>>: {0}°", "Minimum/maximum angle the craft will roll at to point the side at the target.", 0f, 90f, 0.1f)]
        public VarFloatClamp RollToTarget { get; set; } = new VarFloatClamp(15f, 0f, 90f, NoLimitMode.None);

        [LocalSliderScrapedAttribute(102u, "###AI_Modules_Behaviour_CircleAtDistance.Attribute_Roll", "<<Roll to target within azimuth>>: {0}°", "Only roll to match the target when the yaw angle is within this angle from being perpendicular. Rolling into turns is disabled in this range if to roll to target is > 0°.", 0f, 180f, 0.1f)]
        public VarFloatClamp RollWithinAzi { get; set; } = new VarFloatClamp(15f, 0f, 180f, NoLimitMode.None);

        [LocalSliderScrapedAttribute(103u, "###AI_Modules_Behaviour_CircleAtDistance.Attribute_MinimumApproachAngle", "<<Minimum approach angle>>: {0}°", "When approaching enemies always keep them at least at this angle from the nose. Helps in avoiding incoming projectiles.", 0f, 180f, 0.1f)]
        public VarFloatClamp MinApproachAngle { get; set; } = new VarFloatClamp(45f, 0f, 180f, NoLimitMode.None);

        [LocalSliderScrapedAttribute(104u, "###AI_Modules_Behaviour_CircleAtDistance.Attribute_UpwardsEvasionAltitudeOffset", "<<Upwards evasion altitude offset>>: {0}m", "When not 0 the vehicle will go upwards at full output until it gets to combat altitude + this value, then switches to downwards movement.", 0f, 200f, 0.1f)]
        public VarFloatClamp EvasionTopOffset { get; set; } = new VarFloatClamp(0f, 0f, 200f, NoLimitMode.None);

        [LocalSliderScrapedAttribute(105u, "###AI_Modules_Behaviour_CircleAtDistance.Attribute_EvasionAltitudeOffset", "<<Downwards evasion altitude offset>>: {0}m", "When not 0 the vehicle will go downwards at full output until it gets to combat altitude + this value, then switches to upwards movement.", 0f, 200f, 0.1f)]
        public VarFloatClamp EvasionBottomOffset { get; set; } = new VarFloatClamp(0f, 0f, 200f, NoLimitMode.None);

        [LocalSliderScrapedAttribute(106u, "###AI_Modules_Behaviour_CircleAtDistance.Attribute_Evasion", "<<Evasion within azimuth>>: {0}°", "Only use evasion when we are within this angle to being at 90° to the target", 0f, 90f, 0.1f)]
        public VarFloatClamp EvadeWithinAzi { get; set; } = new VarFloatClamp(10f, 0f, 90f, NoLimitMode.None);

        [LocalVariableScrapedAttribute(107u, "###AI_Modules_Behaviour_CircleAtDistance.Attribute_PreferredSide", "Preferred side", "")]
        public Var<SideOptions> PreferredSide { get; set; } = new Var<SideOptions>(SideOptions.Both);

        public BehaviourCircleAtDistance()
        {
            OurId.Us.Name = _locFile.Get("String_CircleAtDistance", "Circle at distance", true);
        }

        /// <summary>
        /// Builds the settings console for this behaviour, activates it in the requested mode and
        /// returns it.
        /// </summary>
        public override IConsoleUi LaunchUi(GuiActivateType type)
        {
            CircleAtDistanceUi circleAtDistanceUi = new CircleAtDistanceUi(this);
            circleAtDistanceUi.ActivateGui(type);
            return circleAtDistanceUi;
        }

        public override bool Move(IAdjustment adjustment, IManoeuvre manoeuvre, SteerPoint p, TargetPositionInfo target, AiDisplayOptions display)
        {
            // With no valid target, false is returned before the steer point or manoeuvre is
            // touched.
            if (!target.Valid)
            {
                return false;
            }
            float approachAngle = this.GetApproachAngle(target);
            // The y of these Euler angles is the world bearing to the target and x its pitch,
            // which DoRollMaths turns into roll.
            Quaternion rotation = Quaternion.LookRotation((target.Position - this.C.CentreOfMass).normalized, Vector3.up);
            Vector3 eulerAngles = rotation.eulerAngles;
            // Bearing relative to our own heading, passed through FixRot180To180 so DoRollMaths
            // can compare its size with 90°.
            float azimuth = Angles.FixRot180To180(eulerAngles.y - this.C.SafeRotation.eulerAngles.y);
            float roll = 0f;
            // Roll is locked only when DoRollMaths chose a roll; otherwise roll stays 0 and the
            // lock flag is left as it was.
            bool rolling = this.DoRollMaths(ref roll, this.RollToTarget.Us, azimuth, this.RollWithinAzi.Us, eulerAngles.x);
            if (rolling)
            {
                p.RollLocked = true;
            }
            // Heading is the target bearing plus the approach angle, with no pitch. At +90° the
            // target sits 90° to the left of the new heading, and at -90° it sits to the right.
            rotation = Quaternion.Euler(0f, eulerAngles.y + approachAngle, roll);
            Vector3 pointToGoTo = this.GetTargetPointWithAltitude(rotation, target);
            pointToGoTo = this.HandleEvasion(pointToGoTo);
            pointToGoTo = adjustment.Adjust(p, new PointSeaSurfaceAdjustingData(AdjustmentOfSteerPointMethod.ChangeBearingAroundUs | AdjustmentOfSteerPointMethod.ExtendAwayFromUs, null), new PointWeight[]
            {
                    new PointWeight(pointToGoTo, 1f)
            });
            // The goal distance is the fixed LargeDistance, not the real distance to the point,
            // and the rotation includes any roll.
            p.SetGoal(pointToGoTo, SteerPoint.LargeDistance, rotation);
            manoeuvre.GoHere(p);
            return true;
        }

        /// <summary>
        /// Sets roll and returns true only when rollToTarget &gt; 0 and the bearing is within
        /// rollWithinAzi of ±90°; otherwise roll is untouched. The pitch to the target, clamped to
        /// ±rollToTarget, becomes the roll and is negated for positive bearings. Example with
        /// rollToTarget 15 and rollWithinAzi 15: at azi 80, |90-80| = 10 passes, and a pitch of 30
        /// clamps to 15 and becomes -15. At azi 60 the gap is 30, so the check fails.
        /// </summary>
        public bool DoRollMaths(ref float roll, float rollToTarget, float azi, float rollWithinAzi, float pitchToTarget)
        {
            if (rollToTarget > 0f && Math.Abs(90f - Math.Abs(azi)) <= rollWithinAzi)
            {
                float pitch = Angles.FixRot180To180(pitchToTarget);
                roll = Clamping.Clamp(pitch, -rollToTarget, rollToTarget);
                roll = ((azi > 0f) ? (-roll) : roll);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Projects a point 1000 m along the rotation's forward vector, which stays level in Move
        /// because that rotation has no pitch. Its height is then replaced: the preferred altitude,
        /// that value above the target, or our current height for Ignore. Any other type leaves
        /// float.MinValue.
        /// </summary>
        protected Vector3 GetTargetPointWithAltitude(Quaternion rotationToHave, TargetPositionInfo target)
        {
            Vector3 aheadPoint = this.C.CentreOfMass + rotationToHave * Vector3.forward * 1000f;
            float altitude = float.MinValue;
            switch (this.AltitudeType.Us)
            {
                case AltitudeOptions.Absolute:
                    altitude = this.PreferredAltitude.Us;
                    break;

                case AltitudeOptions.Relative:
                    altitude = this.PreferredAltitude.Us + target.Position.y;
                    break;

                case AltitudeOptions.Ignore:
                    altitude = this.C.CentreOfMass.y;
                    break;

                default:
                    altitude = float.MinValue;
                    break;
            }
            return new Vector3(aheadPoint.x, altitude, aheadPoint.z);
        }

        /// <summary>
        /// Scales 90 - MinApproachAngle by the distance error over 200 m, clamped to ±1, around
        /// 90°. Example with MinApproachAngle 45 and a distance of 1000: at 1100 m the factor is
        /// -0.5, giving 67.5° so the craft closes in. At 900 m the factor is +0.5, giving 112.5° so
        /// it opens out. Past 200 m of error the angle stops at 45° or 135°.
        /// </summary>
        protected float GetApproachAngle(TargetPositionInfo target)
        {
            float angleRange = 90f - this.MinApproachAngle.Us;
            float angleOffset = angleRange * Mathf.Min(Mathf.Max((this.DistanceToMaintain.Us - target.GroundDistance) / 200f, -1f), 1f);
            float approachAngle = 90f + angleOffset;
            // Negating puts the target on the other side of the nose: always for Right, and for
            // Both whenever the target's azimuth is positive.
            if (this.PreferredSide.Us == SideOptions.Right || (this.PreferredSide.Us == SideOptions.Both && target.Azimuth > 0f))
            {
                approachAngle = -approachAngle;
            }
            return approachAngle;
        }

        protected Vector3 HandleEvasion(Vector3 pointToGoTo)
        {
            TargetPositionInfo mainTargetPosition = this.C.MainTargetPosition;
            // This reads MainTargetPosition, not the target given to Move, and evasion needs at
            // least one non-zero offset.
            if (!mainTargetPosition.Valid || (this.EvasionTopOffset.Us == 0f && this.EvasionBottomOffset.Us == 0f))
            {
                return pointToGoTo;
            }
            // Adding ±90 measures the gap from abeam: an azimuth of -85 gives 5 and passes a 10°
            // limit, while 60 gives -30 and fails.
            int perpendicularOffset = (mainTargetPosition.Azimuth < 0f) ? 90 : (-90);
            bool withinAzimuth = Math.Abs(mainTargetPosition.Azimuth + perpendicularOffset) < this.EvadeWithinAzi.Us;
            if (!withinAzimuth)
            {
                return pointToGoTo;
            }
            // GoingUp flips only past the top offset above or the bottom offset below the planned
            // height, so between those bounds the craft keeps its direction.
            if (this.GoingUp && this.C.CentreOfMass.y > pointToGoTo.y + this.EvasionTopOffset)
            {
                this.GoingUp = false;
            }
            else if (!this.GoingUp && this.C.CentreOfMass.y < pointToGoTo.y - this.EvasionBottomOffset)
            {
                this.GoingUp = true;
            }
            // The goal is set 100 m above or below the planned height to drive the climb or
            // descent.
            return new Vector3(pointToGoTo.x, pointToGoTo.y + (float)(this.GoingUp ? 100 : (-100)), pointToGoTo.z);
        }

        /// <summary>
        /// Both minimum altitudes follow PreferredAltitude, with a 600 m ceiling.
        /// </summary>
        public override MigratePack GetDefaultAdjustments()
        {
            return new MigratePack(AltRefType.Above)
            {
                MinimumAltitudeAboveLand = new float?(this.PreferredAltitude.Us),
                MinimumAltitudeAboveWater = new float?(this.PreferredAltitude.Us),
                MaximumAltitude = new float?(600f)
            };
        }

        /// <summary>
        /// Starts false, so the first evasion heads down unless the craft is already below the
        /// lower bound.
        /// </summary>
        protected bool GoingUp;
    }

}
