/*
 * Remembers the last few desired directions in a ring buffer and uses them in two ways. GetBestDot
 * scores alignment against any stored direction, and GetLeniencyModifier eases scoring for a while
 * after the desired direction turns.
 */
using UnityEngine;
using SeltaVel.Core.Help;
using SeltaVel.Core.Timing;
using System;



namespace SeltaVel.Ai.Common
{
    public class DirectionStore
    {
        private Vector3[] Directions;

        private int index = 0;
        private int _count;
        private int _samples = 0;

        private Vector3 _lastDirection;
        private float _allowanceTime = -1;

        public DirectionStore(int count)
        {
            _count = count;
            Directions = new Vector3[count];
        }

        public void AddDirection(Vector3 direction)
        {
            index++;
            _samples = Math.Min(_samples + 1, _count);

            if (index >= _count)
                index = 0;
            Directions[index] = direction.normalized;

            // With no previous direction, the change counts as 180 degrees. The angle change
            // becomes extra allowance time, and Mathf.Max ensures the deadline never moves
            // earlier.
            float angleChange = 180;
            if (_lastDirection != Vector3.zero)
                angleChange = Vector3.Angle(direction, _lastDirection);

            _lastDirection = direction;
            float addOn = Interp.TwoPointsClamped(20f, 90f, 0f, 30f, angleChange);
            _allowanceTime = Mathf.Max(_allowanceTime, _timeWeUse + addOn);
        }

        private float _timeWeUse => GameTimer.Instance.TimeCache;

        public float GetLeniencyModifier()
        {
            // A value of -1 means no direction has been added yet, which gives full leniency of 1.
            if (_allowanceTime == -1)
                return 1;

            float timeLeft = _allowanceTime - _timeWeUse;
            return Interp.TwoPointsClamped(30f, 0f, 1, 0, timeLeft);
        }

        public float GetBestDot(Vector3 velocity, Vector3 facingDirection, Vector3 directionDesired)
        {
            // A zero velocity or a zero desired direction scores as full compliance.
            if (velocity.magnitude == 0 || directionDesired.magnitude == 0)
                return 1;

            velocity.Normalize();
            facingDirection.Normalize();
            directionDesired.Normalize();

            float max = -1;
            max = Mathf.Max(max, Vector3.Dot(velocity, directionDesired));
            max = Mathf.Max(max, Vector3.Dot(facingDirection, directionDesired));
            for (int c = 0; c < _samples; c++)
            {
                // Walks back from the newest slot; with index 1 and count 5, c = 3 reads slot (1 -
                // 3 + 5) % 5 = 3. Zero vectors are the padding ComplianceCheck adds for missed
                // seconds, and they are skipped.
                int sampleIndex = (index - c + _count) % _count;
                if (Directions[sampleIndex] != Vector3.zero)
                {
                    max = Mathf.Max(max, Vector3.Dot(velocity.normalized, Directions[sampleIndex]));
                    max = Mathf.Max(max, Vector3.Dot(facingDirection.normalized, Directions[sampleIndex]));
                }
            }

            return max;
        }

      
    }
}
