/*
 * Judges whether a vehicle follows the direction it is asked to go by averaging how well its
 * velocity or facing lines up with that direction. NewMeasurement does nothing until OutOfControl
 * has been called once, since that call sets SomeoneIsInterested. Every 0.2 s it pushes one score
 * into a 100-sample Averager, about 20 s of history. Every second it stores the desired direction
 * in a five-slot DirectionStore. When the average drops below 0.5, a timer starts, and
 * OutOfControl reports how long it has run.
 */
using SeltaVel.Core.Help;
using SeltaVel.Core.Timing;
using SeltaVel.Core.Widgets;
using UnityEngine;

namespace SeltaVel.Ai.Common
{
    public class ComplianceCheck
    {
        public ComplianceCheck()
        {
        }


        private float _distanceToAllow = 250;
        private Averager _averager = new Averager(1);
        private DirectionStore _directions = new DirectionStore(5);
        private DirectionAndVelocity _directionModifier = new DirectionAndVelocity();
        public float _accumulator = 1;
        private GameTime _timer = new GameTime();
        private GameTime _directionTimer = new GameTime();
        private float _lerpWeight = 1;
        private float _maximumVelocity;
        public bool SomeoneIsInterested = false;


        /// <summary>
        /// Counts the whole periods skipped beyond the one being handled, capped at max. For
        /// example, 0.65 s with a 0.2 s period gives floor(3.25) - 1 = 2 padding samples.
        /// </summary>
        private int MissedIterations(float since, float period, int max)
        {
            return Mathf.Min(max, Mathf.FloorToInt(since/period) - 1);
        }


        public string PrintStuff()
        {
            return string.Format("V {0}. SL {1}. OL {2}. {3}°", Rounding.R2(_accumulator), Rounding.R2(_lerpWeight),
                Rounding.R2(_directions.GetLeniencyModifier()), _directionModifier.maxAdjustment.ToLargeReadable());
        }

        public void NewMeasurement(Vector3 velocity, Vector3 facingDirection, Vector3 directionDesired,
            float trueDistance, float wanderDistance, bool somethingExternalAffectingUs)
        {
            if (!SomeoneIsInterested)
                return;


            if (!somethingExternalAffectingUs)
            {
                // Peak speed only grows, and only while nothing external acts on us. The weight
                // derived from it lerps scores toward 1, so a weight of 1 forces a perfect score.
                _maximumVelocity = Mathf.Max(_maximumVelocity, velocity.magnitude);
                _lerpWeight = Interp.TwoPointsClamped(8, 20, 1, 0, _maximumVelocity);
            }

            float time = _timer.Since;
            if (!_timer.HasBeenSet())
                time = .2f;

            if (time >= .2f)
            {
                // Missed 0.2 s slots are filled with a score of 1, so gaps count as compliant.
                var missed = MissedIterations(time, .2f, 100);

                for (var i = 0; i < missed; i++)
                    _averager.GetAverage(1);

                _timer.Now();

                // A real score is taken only when the desired direction is longer than 20, the
                // target is beyond 250 plus the wander distance, and nothing external acts on us.
                // Otherwise the sample is 1 and the direction budget only regrows.
                if (directionDesired.magnitude > 20 && trueDistance > _distanceToAllow + wanderDistance &&
                    !somethingExternalAffectingUs)
                {
                    facingDirection = _directionModifier.Now(facingDirection, velocity);
                    var complianceAsDot = _directions.GetBestDot(velocity, facingDirection, directionDesired);

                    complianceAsDot = Mathf.Lerp(complianceAsDot, 1, _lerpWeight);
                    complianceAsDot = Mathf.Lerp(complianceAsDot, 1, _directions.GetLeniencyModifier());

                    _accumulator = _averager.GetAverage(complianceAsDot);
                }
                else
                {
                    _directionModifier.GrowOnly();
                    _accumulator = _averager.GetAverage(1);
                }

                // An average below 0.5, a mean alignment worse than about 60 degrees, starts the
                // timer once; recovering clears it.
                if (_accumulator < 0.5f)
                {
                    if (_outOfControlTime.NeverSet())
                        _outOfControlTime.Now();
                }
                else
                {
                    _outOfControlTime.Unset();
                }
            }


            time = _directionTimer.Since;
            if (!_directionTimer.HasBeenSet())
                time = 1;

            if (time >= 1)
            {
                _directionTimer.Now();
                var missed = MissedIterations(time, 1, 5);
                for (var i = 0; i < missed; i++)
                    _directions.AddDirection(Vector3.zero);


                _directions.AddDirection(directionDesired.normalized);
            }
        }

        public bool OutOfControl(out float time)
        {
            SomeoneIsInterested = true;

            if (_outOfControlTime.HasBeenSet())
            {
                time = _outOfControlTime.Since;
                return true;
            }

            time = 0;
            return false;
        }

        public GameTime _outOfControlTime = new GameTime();
    }
}
