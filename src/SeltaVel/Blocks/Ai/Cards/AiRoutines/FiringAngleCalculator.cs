/*
 * Picks a waypoint for a ship that circles or broadsides a target, given the ship's position, the
 * target's position and a trial firing angle. TestFiringAngle turns the direction to the target by
 * that angle and takes a short step along it. Near a broadside it widens or narrows the angle
 * depending on range. If the waypoint lands too close to the target, it is pushed back out. The
 * point is then moved further from the ship, and an optional depth check can reject it. The
 * positions and distances are fixed in the constructor, so one instance serves one situation and
 * can test several angles.
 */
using SeltaVel.Ai.Interfaces;
using SeltaVel.Ai.Modules.Adjustment;
using SeltaVel.Blocks.Ai.Cards.AiRoutines;
using SeltaVel.Core.Help;
using SeltaVel.Core.Maths;
using UnityEngine;

namespace SeltaVel.Blocks.Ai.Cards.AiRoutines
{
    // ReSharper disable once UnusedMember.Global
    public class FiringAngleCalculator
    {

        /// <summary>
        /// Longest trial step, in metres, taken from our position along the rotated direction.
        /// </summary>
        private static readonly int AimingDistance = 25;
        public static readonly int WaypointDistance = 300;

        private readonly IAdjustment _adjustment;
        private readonly float _entryDistance;

        private readonly IPlatformInterface _interface;
        private readonly float _meanDistance;
        private readonly float _minDistance;
        private readonly Vector3 _ourPosition;
        private readonly Vector3 _theirPosition;

        public FiringAngleCalculator(IAdjustment adjustment, IPlatformInterface C, Vector3 ourPosition,
            Vector3 targetPosition, float minBroadside, float enterDistance)
        {
            _interface = C;


            // Midpoint between the minimum broadside range and the entry range, used as the
            // reference range in GetFactor. For example, 100 and 500 give 300.
            _meanDistance = (minBroadside + enterDistance)/2;
            _ourPosition = ourPosition;
            _theirPosition = targetPosition;
            _minDistance = minBroadside;
            _entryDistance = enterDistance;
            _adjustment = adjustment;
        }

        public Vector3 TestFiringAngle(Vector3 dir2Target, float firingAngle)
        {
            var rotation = QuaternionExtensions.Euler(0f, firingAngle, 0f);

            var currentDistance = (_theirPosition - _ourPosition).magnitude;
            // A target 1000 m away gives a 25 m step, and one 20 m away gives 15 m. Below 5 m the
            // step turns negative and goes against the rotated direction.
            var distanceToGoto = Mathf.Min(currentDistance - 5, AimingDistance);

            var waypoint = _ourPosition + rotation*dir2Target*distanceToGoto;
            var distanceToTarget = waypoint - _theirPosition;
            var distanceToTargetMag = distanceToTarget.magnitude;
            if (distanceToTargetMag >= _minDistance)
            {
                // Only angles within 30° of a broadside are scaled. With a mean of 300 and the
                // target 600 m away, the factor is 0.5 and an angle of 80 becomes 40, turning the
                // ship toward the target. At 150 m the factor is 2 and 80 becomes 160.
                var f = AngleFromBroadside(firingAngle) < 30 ? GetFactor(_meanDistance, distanceToTargetMag) : 1;

                rotation = QuaternionExtensions.Euler(0f, Clamping.Clamp(firingAngle*f, -180, 180), 0f);
                waypoint = _ourPosition + rotation*dir2Target*distanceToGoto;
            }
            else if (distanceToTargetMag < _minDistance)
            {
                var fraction = _minDistance/distanceToTargetMag;
                // Scales the offset from the target so the waypoint lies exactly _minDistance from
                // the target, along the same bearing.
                waypoint = _theirPosition + distanceToTarget*fraction;
            }


            // Adds WaypointDistance along the direction from us to the point. A 25 m point
            // therefore ends up 325 m away, not 300.
            waypoint = MoveToDistance(waypoint, _ourPosition, WaypointDistance);
            if (_adjustment != null && !_adjustment.CheckPointSuitsDepth(waypoint))
            {
                // Vector3.zero signals to the caller that the angle was rejected because the point
                // fails the depth check.
                return Vector3.zero;
            }

            return waypoint;
        }

        private float AngleFromBroadside(float firingAngle)
        {
            // Distance from each of ±90 and ±270, so 100 and -80 both give 10.
            var a = Mathf.Abs(90 - firingAngle);
            var b = Mathf.Abs(-90 - firingAngle);
            var c = Mathf.Abs(270 - firingAngle);
            var d = Mathf.Abs(-270 - firingAngle);

            return Mathf.Min(a, b, c, d);
        }

        private float GetFactor(float meanDistance, float distanceFromTarget)
        {
            // The ratio of mean range to actual range, limited to between 0.5 and 2.
            return Clamping.Clamp(meanDistance/distanceFromTarget, 0.5f, 2);
        }

        private Vector3 MoveToDistance(Vector3 point, Vector3 reference, float distance)
        {
            var unit = point - reference;
            var length = unit.magnitude;
            if (length < distance)
            {
                {
                    return point + unit/length*distance;
                }
            }
            return point;
        }
    }
}
