/*
 * Holds the six axis controllers and shared tuning values that manoeuvres use to steer a vehicle,
 * and turns controller output into control requests. Each steering method takes an angle or height
 * from a SteerPoint or an argument and wraps angles into -180..180. It feeds a setpoint and a
 * measurement to the matching VariableControllerMaster, then sends the sign of the result as a
 * direction and its magnitude as the strength. PlatformInterface must be assigned before any
 * steering call, because each one calls MakeRequest on it. Compliance is a separate tracker that
 * callers feed and query.
 */
using System;
using SeltaVel.Ai.Common;
using SeltaVel.Ai.Interfaces;
using SeltaVel.Ai.Modules;
using SeltaVel.Ai.Modules.Manoeuvre;
using SeltaVel.Core.Control;
using SeltaVel.Core.Help;
using SeltaVel.Core.Serialisation.Parameters.Prototypes;
using SeltaVel.Core.Timing;
using SeltaVel.Core.Units;
using SeltaVel.Core.Widgets;
using UnityEngine;

namespace SeltaVel.Ai.Common
{
    public class AiVehicleManoeuvreCommonVariables : PrototypeSystem
    {
        public AiVehicleManoeuvreCommonVariables(uint id) : base(id)
        {
            // Tuning defaults are set at construction; TenDegreeMinSpeed is not set here, so it
            // stays 0.
            DropInSpeedPerTenDegree = 0.2f;
            TenDegreeMultDistance = 40;
            TranslationalRequestDistanceScale = 20;
            TerminalPhaseDistance = 30;
        }

        public IPlatformInterface PlatformInterface { get; set; }
        public ComplianceCheck Compliance { get; set; } = new ComplianceCheck();

        /// <summary>
        /// Fake set point limits bound each controller: the three rotation controllers span -180 to
        /// 180 in steps of 1, matching the wrapped angle range, strafe and forward span -100 to
        /// 100, and hover spans -1000 to 1000 in steps of 5.
        /// </summary>
        [SubPack(100)] public VariableControllerMaster YawControl { get; set; } = new VariableControllerMaster(0)
        {
            MaximumOfFakeSetPoint = 180,
            MinimumOfFakeSetPoint = -180,
            IncrementOfFakeSetPoint = 1
        };

        [SubPack(200)] public VariableControllerMaster RollControl { get; set; } = new VariableControllerMaster(0)
        {
            MaximumOfFakeSetPoint = 180,
            MinimumOfFakeSetPoint = -180,
            IncrementOfFakeSetPoint = 1
        };

        [SubPack(300)] public VariableControllerMaster PitchControl { get; set; } = new VariableControllerMaster(0)
        {
            MaximumOfFakeSetPoint = 180,
            MinimumOfFakeSetPoint = -180,
            IncrementOfFakeSetPoint = 1
        };

        [SubPack(400)] public VariableControllerMaster StrafeControl { get; set; } = new VariableControllerMaster(0)
        {
            MaximumOfFakeSetPoint = 100,
            MinimumOfFakeSetPoint = -100,
            IncrementOfFakeSetPoint = 1
        };

        [SubPack(500)]
        public VariableControllerMaster ForwardBackwardControl { get; set; } = new VariableControllerMaster(0)
        {
            MaximumOfFakeSetPoint = 100,
            MinimumOfFakeSetPoint = -100,
            IncrementOfFakeSetPoint = 1
        };

        [SubPack(600)] public VariableControllerMaster HoverControl { get; set; } = new VariableControllerMaster(0)
        {
            MaximumOfFakeSetPoint = 1000,
            MinimumOfFakeSetPoint = -1000,
            IncrementOfFakeSetPoint = 5
        };


        public float DropInSpeedPerTenDegree { get; set; }
        public float TenDegreeMultDistance { get; set; }
        public float TenDegreeMinSpeed { get; set; }
        public float TranslationalRequestDistanceScale { get; set; }
        public float TerminalPhaseDistance { get; set; }


        /// <summary>
        /// The target is wrapped first, then PrepareAnglesForPid adjusts the measured roll in place
        /// against it before the controller runs. A positive output asks for RollRight and a
        /// negative one for RollLeft, each with the magnitude; an output of exactly zero sends
        /// nothing.
        /// </summary>
        public void RollPlatformToThisPlatformRollAngle(Angle angle, SteerPoint p, float time)
        {
            var targetAngle = angle.FDeg;
            var platformAngle = p.PlatformRollAngle;


            var degrees = Angles.FixRot180To180(targetAngle);
            Angles.PrepareAnglesForPid(ref platformAngle, degrees);
            var value = RollControl.NewMeasurement(degrees, platformAngle, time);

            if (value > 0)
                PlatformInterface.MakeRequest(AiControlType.RollRight, Mathf.Abs(value));
            else if (value < 0) PlatformInterface.MakeRequest(AiControlType.RollLeft, Mathf.Abs(value));
        }

        /// <summary>
        /// Same pattern as roll, but the sign mapping is reversed: a negative output requests
        /// PitchUp and a positive one PitchDown.
        /// </summary>
        public void PitchPlatformToThisPitchAngle(Angle angle, SteerPoint p, float time)
        {
            var targetAngle = angle.FDeg;

            var degrees = Angles.FixRot180To180(targetAngle);

            var platformAngle = p.PlatformPitchAngle;

            Angles.PrepareAnglesForPid(ref platformAngle, degrees);
            var value = PitchControl.NewMeasurement(degrees, platformAngle, time);

            if (value < 0)
                PlatformInterface.MakeRequest(AiControlType.PitchUp, Mathf.Abs(value));
            else if (value > 0) PlatformInterface.MakeRequest(AiControlType.PitchDown, Mathf.Abs(value));
        }


        /// <summary>
        /// Drives a relative yaw angle to zero, so the setpoint is 0 and the wrapped angle is the
        /// measurement, timed by the shared game timer. For example, an output of 0.3 requests
        /// YawLeft at 0.3 and returns YawLeft; NumberOfEntries is returned when the output is zero
        /// and nothing was sent.
        /// </summary>
        public AiControlType CancelYawToTarget(Angle angle)
        {
            var currentAngle = angle.FDeg;

            var degrees = Angles.FixRot180To180(currentAngle);


            var value = YawControl.NewMeasurement(0, degrees, GameTimer.Instance.TimeCache);


            if (value > 0)
            {
                PlatformInterface.MakeRequest(AiControlType.YawLeft, Math.Abs(value));
                return AiControlType.YawLeft;
            }

            if (value < 0)
            {
                PlatformInterface.MakeRequest(AiControlType.YawRight, Math.Abs(value));
                return AiControlType.YawRight;
            }

            return AiControlType.NumberOfEntries;
        }


        public void HoverToAltitude(SteerPoint point, float altitude)
        {
            // Hover corrections are skipped unless both IsPitchLevel(75f) and IsRollLevel(75f)
            // hold. The setpoint is the altitude, the measurement is the world y of our position,
            // and a negative output is negated so HoverDown gets a positive strength.
            if (!point.IsPitchLevel(75f) || !point.IsRollLevel(75f)) return;
            var value = HoverControl.NewMeasurement(altitude, point.OurPos.y, GameTimer.Instance.TimeCache);

            if (value > 0)
                PlatformInterface.MakeRequest(AiControlType.HoverUp, value);
            else if (value < 0) PlatformInterface.MakeRequest(AiControlType.HoverDown, -value);
        }

        /// <summary>
        /// Treats the elevation as an error to null, with setpoint 0. Unlike
        /// PitchPlatformToThisPitchAngle, a positive output here requests PitchUp.
        /// </summary>
        public AiControlType ChangePitchToHitTarget(SteerPoint point, float elevationForAltitudeComponentOnly)
        {
            var value = PitchControl.NewMeasurement(0, elevationForAltitudeComponentOnly, GameTimer.Instance.TimeCache);

            if (value > 0)
            {
                PlatformInterface.MakeRequest(AiControlType.PitchUp, Math.Abs(value));
                return AiControlType.PitchUp;
            }

            if (value < 0)
            {
                PlatformInterface.MakeRequest(AiControlType.PitchDown, Math.Abs(value));
                return AiControlType.PitchDown;
            }

            return AiControlType.NumberOfEntries;
        }


        public AiControlType YawToWorldAngle(SteerPoint point, float worldYaw)
        {
            var currentAngle = point.OurRotation.eulerAngles.y;

            // Both angles are wrapped, then PrepareAnglesForPid adjusts the desired world yaw,
            // rather than the measured value as the roll method does, against the current heading.
            worldYaw = Angles.FixRot180To180(worldYaw);
            currentAngle = Angles.FixRot180To180(currentAngle);
            Angles.PrepareAnglesForPid(ref worldYaw, currentAngle);

            var value = YawControl.NewMeasurement(worldYaw, currentAngle, GameTimer.Instance.TimeCache);

            // A negative output requests YawLeft and a positive one YawRight, which is the reverse
            // of the mapping in CancelYawToTarget.
            if (value < 0)
            {
                PlatformInterface.MakeRequest(AiControlType.YawLeft, Math.Abs(value));
                return AiControlType.YawLeft;
            }

            if (value > 0)
            {
                PlatformInterface.MakeRequest(AiControlType.YawRight, Math.Abs(value));
                return AiControlType.YawRight;
            }

            return AiControlType.NumberOfEntries;
        }

        public void ExternalMessage(MessageType type, float val)
        {
        }
    }
}
