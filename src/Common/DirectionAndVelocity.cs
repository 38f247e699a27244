/*
 * Blends the facing direction toward the velocity direction under an angle budget in degrees. Each
 * call adds 25 to the budget, capped at 720, returns the velocity rotated toward the facing by at
 * most the budget, and then spends the angle between the two. For example, a budget of 720 and a
 * 90 degree gap return the facing and leave 630.
 */
using UnityEngine;

namespace SeltaVel.Ai.Common
{
    public class DirectionAndVelocity
    {
        private float _capacity = 720;

        public float maxAdjustment { get; private set; } = 720;

        private float _allowance = 25;

        public Vector3 Now(Vector3 direction, Vector3 velocity)
        {
            maxAdjustment = Mathf.Min(_capacity, maxAdjustment + _allowance);

            direction = direction.normalized;
            velocity = velocity.normalized;

            var angle = Vector3.Angle(direction, velocity);

            direction = Vector3.RotateTowards(velocity, direction, Mathf.Deg2Rad*maxAdjustment, float.MaxValue);

            maxAdjustment -= Mathf.Min(angle, maxAdjustment);
            maxAdjustment = Mathf.Max(0, maxAdjustment);

            return direction;
        }

        public void GrowOnly()
        {
            maxAdjustment = Mathf.Min(_capacity, maxAdjustment + _allowance);
        }
    }
}
