/*
 * Snapshot of the vehicle's pose and velocity plus one goal, which manoeuvres read for angles and
 * offsets. The constructor derives roll, pitch, forward, right and a heading that can be blended
 * with velocity. SetGoal must then fill the goal-dependent values (GamePos, LocalPos, Azimuth,
 * Elevation, altitude and end rotation) before they are read. CalcElevationAngleForThisAltitude
 * and AzElOfPointAfterEndPoint reuse that goal to evaluate other aim points.
 */
using System;
using SeltaVel.Ai.Targetting;
using SeltaVel.Core;
using SeltaVel.Core.Handy.Collisions;
using SeltaVel.Core.Help;
using SeltaVel.Core.Logger;
using UnityEngine;

namespace SeltaVel.Ai.Modules.Manoeuvre
{
    public class SteerPoint
    {
        public Vector3 OurPos
        {
            get;
        }

        public Quaternion OurRotation
        {
            get;
        }

        public Vector3 OurVelocity
        {
            get;
        }

        public Vector3 OurForward
        {
            get;
        }

        public Vector3 OurRight
        {
            get;
        }

        public Vector3 OurForwardOrVelocity
        {
            get;
        }

        public bool UsingVelocityToDetermineDirection
        {
            get;
        }

        public TargetPositionInfo TargetPosition;

        private CollisionWarning CollisionWarning
        {
            get;
        }

        public float PlatformPitchAngle
        {
            get;
        }

        /// <summary>
        /// Positive PlatformPitchAngle counts as nose down. The threshold's sign is ignored.
        /// Example: pitch 10 makes IsNosingDown(5) true and IsNosingUp(5) false.
        /// </summary>
        public bool IsNosingDown(float byThisManyDegrees = 0f)
        {
            return PlatformPitchAngle > Mathf.Abs(byThisManyDegrees);
        }

        public bool IsNosingUp(float byThisManyDegrees = 0f)
        {
            return PlatformPitchAngle < -Mathf.Abs(byThisManyDegrees);
        }

        /// <summary>
        /// The bounds are strict: with window 5, a pitch of exactly 5 is not level, and a window of
        /// zero or less is never level.
        /// </summary>
        public bool IsPitchLevel(float window)
        {
            return PlatformPitchAngle < window && PlatformPitchAngle > -window;
        }

        public bool IsRollLevel(float window)
        {
            return PlatformRollAngle < window && PlatformRollAngle > -window;
        }

        public float PlatformRollAngle
        {
            get;
        }

        public Vector3 GamePos { get; private set; }
        public Vector3 LocalPos { get; private set; }

        public float ActualImpliedTravelDistance { get; private set; }

        public float Azimuth { get; private set; }
        public float Elevation { get; private set; }

        public float AltitudeAboveMeanSeaLevel { get; private set; }

        public float ElevationForAltitudeComponentOnly { get; private set; }

        public bool Reverse { get; set; }

        public float LocalLateralShift => LocalPos.x;
        public float LocalForwardShift => LocalPos.z;

        /// <summary>
        /// The velocity component along the right axis, positive when sliding right.
        /// </summary>
        public float LateralSpeed => Vector3.Dot(OurVelocity, OurRight.normalized);

        public static float LargeDistance = 1000f;

        public Quaternion RotationToEndOn { get; private set; }

        public bool PitchLocked = false;

        public bool RollLocked = false;

        public SteerPoint(Vector3 ourPos, Quaternion ourRotation, Vector3 ourVelocity, bool useVelocity)
        {
            OurPos = ourPos;
            OurRotation = ourRotation;
            OurVelocity = ourVelocity;
            UsingVelocityToDetermineDirection = useVelocity;
            Angles.SanitiseRollPitchYaw(ourRotation, out float roll, out float pitch, out float yaw);
            // The roll from SanitiseRollPitchYaw is negated, so PlatformRollAngle has the opposite
            // sign to it. The roll tests in the manoeuvres use this sign.
            PlatformRollAngle = -roll;
            PlatformPitchAngle = pitch;
            OurForward = OurRotation * Vector3.forward;
            OurRight = OurRotation * Vector3.right;
            if (useVelocity)
            {
                float noseWeight = 1f;
                float velocityWeight = 2f;
                // Velocity weighs twice as much as the nose. Example: climbing straight up with a
                // level nose gives (2·up + forward)/3, which after normalising points about 63°
                // above the nose. A zero velocity adds nothing, leaving the nose direction.
                OurForwardOrVelocity = (velocityWeight * ourVelocity.normalized + noseWeight * OurForward) / (velocityWeight + noseWeight);
                OurForwardOrVelocity = OurForwardOrVelocity.normalized;
            }
            else
            {
                OurForwardOrVelocity = OurForward;
            }
        }

        public void SetGoal(Vector3 gamePos, float actualDistance, bool rotateTowardsEndpoint = true)
        {
            GamePos = gamePos;
            ActualImpliedTravelDistance = actualDistance;
            LocalPos = Transforms.GlobalToLocal(gamePos, OurPos, OurRotation);
            // A NaN in the local offset is logged and replaced with zero, so the later reads of
            // LocalPos stay finite.
            if (Vectors.HasNan(LocalPos))
            {
                AdvLogger.LogError(string.Format("LocalPos has a NaN in it | ({0}). gamePos {1}. OurPos {2}. OurRotation {3}. Setting to 0,0,0.", new object[]
                {
                    this.LocalPos,
                    gamePos,
                    this.OurPos,
                    this.OurRotation
                }), LogOptions.All);
                LocalPos = new Vector3(0f, 0f, 0f);
            }

            // When false, RotationToEndOn keeps whatever it already held, which the overload that
            // takes an end rotation relies on.
            if (rotateTowardsEndpoint)
            {
                // LookRotation needs a non-zero direction, so a goal at our own position keeps the
                // current rotation.
                if (gamePos != OurPos)
                {
                    RotationToEndOn = Quaternion.LookRotation(gamePos - OurPos, Vector3.up);
                }
                else
                {
                    RotationToEndOn = OurRotation;
                }
            }

            this.AltitudeAboveMeanSeaLevel = gamePos.y;
            this.ElevationForAltitudeComponentOnly = this.CalcElevationAngleForThisAltitude(this.AltitudeAboveMeanSeaLevel);
            Vector3 toGoal = (gamePos - OurPos).normalized;
            // A signed angle about world up between the heading and the goal direction, which the
            // manoeuvres treat as the turn error.
            this.Azimuth = Angles.SignedAngleInPlane (this.OurForwardOrVelocity, toGoal, Vector3.up);
            // Measured against the nose rather than the blended heading, in the plane around our
            // right axis, and negated.
            this.Elevation = -Angles.SignedAngleInPlane(toGoal, this.OurForward, this.OurRight);
        }

        public float CalcElevationAngleForThisAltitude(float altitude)
        {
            // Keeps the goal's horizontal position and replaces only its height, then measures the
            // elevation from the heading.
            Vector3 goalAtAltitude = this.GamePos;
            goalAtAltitude.y = altitude;
            return Angles.Elevation(this.OurForwardOrVelocity, goalAtAltitude - this.OurPos);
        }

        public void SetGoal(Vector3 gamePos, float actualDistance, Quaternion endRotation)
        {
            // The rotation is set before the call, and false stops SetGoal from overwriting it
            // with a look-at rotation.
            RotationToEndOn = endRotation;
            SetGoal(gamePos, actualDistance, false);
        }

        public Vector2 AzElOfPointAfterEndPoint(float distance)
        {
            // Example: with a local aim point of (50, 0, 50), Atan2 gives an azimuth of 45°, while
            // the elevation is taken against the blended heading.
            Vector3 pointAfter = RotationToEndOn * Vector3.forward * distance + GamePos;
            Vector3 localPos = Transforms.GlobalToLocal(pointAfter, OurPos, OurRotation);
            float azimuth = Mathf.Rad2Deg * Mathf.Atan2(localPos.x, localPos.z);
            float elevation = Angles.Elevation(OurForwardOrVelocity, pointAfter - OurPos);
            return new Vector2(azimuth, elevation);
        }
    }
}
