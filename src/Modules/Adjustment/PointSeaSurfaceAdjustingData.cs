/*
 * Moves steer points whose position fails a water-depth or land-height test to a nearby horizontal
 * position that passes. Configure must be called before any placement. It picks the method for the
 * chosen mode and builds the Checker used for every test. PlaceOne leaves points that already pass
 * alone, and does nothing when the method is None. Otherwise it runs each search flagged in the
 * method into one Scorer and keeps the candidate closest to the original in x and z. It moves the
 * point only when that candidate is more than 1 m away. Checker.AltitudeFinder must be set
 * beforehand, or every check throws.
 */
using System;
using SeltaVel.Ai.SeaSurfacePaths;
using SeltaVel.Core.Help;
using SeltaVel.Core.Logger;
using SeltaVel.Core.Maths;
using SeltaVel.Core.UniverseRepresentation;
using SeltaVel.Pathfinding.Grids;
using UnityEngine;

namespace SeltaVel.Ai.Modules.Adjustment
{
    public class PointSeaSurfaceAdjustingData
    {
        public enum Mode
        {
            Water,
            Land
        }

        public enum SolutionChoice
        {
            UseBest,
            UseFirst
        }

        /// <summary>
        /// This is how many consecutive passing bearings one side needs before its point is
        /// accepted. With 2, a single passing bearing between failures is ignored.
        /// </summary>
        public static int SuccessivePositiveResultsRequired = 2;

        /// <summary>
        /// This is the step in degrees of the bearing sweep. A value of 5 gives up to 36 steps per
        /// side, from 5 to 180.
        /// </summary>
        public static float BearingChange = 5f;

        public AdjustmentOfSteerPointMethod AdjustingMethodForSea = AdjustmentOfSteerPointMethod.None;

        public AdjustmentOfSteerPointMethod AdjustingMethodForLand = AdjustmentOfSteerPointMethod.None;

        /// <summary>
        /// This is the method actually used. Configure copies it from the sea or land method; it
        /// stays None until then.
        /// </summary>
        public AdjustmentOfSteerPointMethod AdjustingMethod = AdjustmentOfSteerPointMethod.None;

        /// <summary>
        /// This is used by the searches that work around or towards them. It stays the zero vector
        /// when no position is given.
        /// </summary>
        public Vector3 TheirPositionForAdjusting;

        private Checker _checker;

        /// <summary>
        /// This is fixed at UseBest, so the Scorer weighs every candidate it is offered.
        /// </summary>
        private SolutionChoice SolutionChoiceType = SolutionChoice.UseBest;

        /// <summary>
        /// The single method is used for both modes. The constructor throws if that method has a
        /// TypeUsesThem flag and no position is given.
        /// </summary>
        public PointSeaSurfaceAdjustingData(AdjustmentOfSteerPointMethod method, Vector3? theirPositionForAdjuster = null)
        {
            AdjustingMethodForSea = method;
            AdjustingMethodForLand = method;
            if (theirPositionForAdjuster.HasValue)
            {
                TheirPositionForAdjusting = theirPositionForAdjuster.Value;
            }
            else if (AdjustmentOfSteerPointMethodExtensions.HasAFlagNoGarbage(method, AdjustmentOfSteerPointMethod.TypeUsesThem))
            {
                throw new ArgumentException("You need to provide a position for the 'target' when using this type of adjustment");
            }
        }

        /// <summary>
        /// The constructor throws when either method has a TypeUsesThem flag and no position is
        /// given.
        /// </summary>
        public PointSeaSurfaceAdjustingData(AdjustmentOfSteerPointMethod seaMethod, AdjustmentOfSteerPointMethod landMethod, Vector3? theirPositionForAdjuster = null)
        {
            AdjustingMethodForSea = seaMethod;
            AdjustingMethodForLand = landMethod;
            if (theirPositionForAdjuster.HasValue)
            {
                TheirPositionForAdjusting = theirPositionForAdjuster.Value;
            }
            else if (AdjustmentOfSteerPointMethodExtensions.HasAFlagNoGarbage(seaMethod, AdjustmentOfSteerPointMethod.TypeUsesThem) || AdjustmentOfSteerPointMethodExtensions.HasAFlagNoGarbage(landMethod, AdjustmentOfSteerPointMethod.TypeUsesThem))
            {
                throw new ArgumentException("You need to provide a position for the 'target' when using this type of adjustment");
            }
        }

        /// <summary>
        /// Each call replaces the checker. Placement throws until this has been called at least
        /// once.
        /// </summary>
        public void Configure(Mode mode, float depthOrHeightRequired)
        {
            _checker = new Checker(mode, depthOrHeightRequired);

            if (mode == Mode.Land)
            {
                AdjustingMethod = AdjustingMethodForLand;
            }
            else
            {
                AdjustingMethod = AdjustingMethodForSea;
            }
        }

        /// <summary>
        /// The same messenger variable is passed by ref to every PlaceOne call. Once the first
        /// moved point writes its message it becomes null, so later points stay silent.
        /// </summary>
        public void Place(Vector3 ourPos, PointWeight[] pointWeights, IAiMessenger messenger = null)
        {
            if (_checker == null)
            {
                throw new Exception("Checker not configured");
            }

            foreach (PointWeight point in pointWeights)
            {
                PlaceOne(ourPos, point, ref messenger);
            }
        }

        /// <summary>
        /// The checker is not checked here; PlaceOne throws if it is missing. The point is returned
        /// after PlaceOne has adjusted it.
        /// </summary>
        public PointWeight Place(Vector3 ourPos, PointWeight point, IAiMessenger messenger = null)
        {
            PlaceOne(ourPos, point, ref messenger);

            return point;
        }

        public void PlaceOne(Vector3 ourPos, PointWeight point, ref IAiMessenger messenger)
        {
            if (_checker == null)
            {
                throw new Exception("Checker not configured");
            }
            // A point that already passes is left unchanged, and no search runs.
            if (_checker.Check(point.Point))
            {
                return;
            }
            if (AdjustingMethod == AdjustmentOfSteerPointMethod.None)
            {
                return;
            }
            Scorer scorer = new Scorer(point.Point, SolutionChoiceType);
            // Each flag is tested on its own, so a combined method runs several searches into the
            // same scorer.
            if (AdjustmentOfSteerPointMethodExtensions.HasAFlagNoGarbage(AdjustingMethod, AdjustmentOfSteerPointMethod.ChangeBearingAroundUs))
            {
                ChangeBearingAroundThisPoint(ourPos, point.Point, scorer, AdjustmentOfSteerPointMethod.ChangeBearingAroundUs);
            }
            if (AdjustmentOfSteerPointMethodExtensions.HasAFlagNoGarbage(AdjustingMethod, AdjustmentOfSteerPointMethod.ChangeBearingAroundThem))
            {
                ChangeBearingAroundThisPoint(TheirPositionForAdjusting, point.Point, scorer, AdjustmentOfSteerPointMethod.ChangeBearingAroundThem);
            }
            if (AdjustmentOfSteerPointMethodExtensions.HasAFlagNoGarbage(AdjustingMethod, AdjustmentOfSteerPointMethod.BetweenSteerPointAndUs))
            {
                CheckBetweenPoints(point.Point, ourPos, scorer, AdjustmentOfSteerPointMethod.BetweenSteerPointAndUs);
            }
            if (AdjustmentOfSteerPointMethodExtensions.HasAFlagNoGarbage(AdjustingMethod, AdjustmentOfSteerPointMethod.BetweenSteerPointAndThem))
            {
                CheckBetweenPoints(point.Point, TheirPositionForAdjusting, scorer, AdjustmentOfSteerPointMethod.BetweenSteerPointAndThem);
            }
            if (AdjustmentOfSteerPointMethodExtensions.HasAFlagNoGarbage(AdjustingMethod, AdjustmentOfSteerPointMethod.ExtendAwayFromUs))
            {
                // This searches along the line from the point to 2000 m beyond it, directly away
                // from us.
                Vector3 extendingPoint = GetExtendingPoint(point.Point, ourPos);
                CheckBetweenPoints(point.Point, extendingPoint, scorer, AdjustmentOfSteerPointMethod.ExtendAwayFromUs);
            }
            // If no candidate passed, the scorer returns the original position with None. The
            // offset is then zero, and nothing moves.
            Vector3 bestPosition = scorer.GetBestPosition(out var bestSolution);
            Vector3 offset = bestPosition - point.Point;
            // With equal heights, a best position 30 m east and 40 m north gives an offset of 50,
            // and the point moves. Offsets of 1 m or less are ignored.
            if (offset.magnitude > 1f)
            {
                if (messenger != null)
                {
                    messenger.Write($"Moved {Rounding.R0(offset.x)}m east and {Rounding.R0(offset.z)}m north to...\n...{_checker.ToString()}");
                    messenger = null;
                }
                // Only x and z are taken from the best position; the point keeps its own height.
                point.Point = new Vector3(bestPosition.x, point.Point.y, bestPosition.z);
                if (Vectors.HasNan(point.Point))
                {
                    AdvLogger.LogError($"The point weight point has a NaN in it after being adjusted to terrain | {point}.");
                    point.Point = new Vector3(0f, 0f, 0f);
                }
                // This records which search produced the chosen position.
                point.AdjustedWith = bestSolution;
            }
        }

        /// <summary>
        /// Returns the point pushed 2000 m further along the horizontal direction from us to it. If
        /// we are straight above or below it, world +z is used instead.
        /// </summary>
        private Vector3 GetExtendingPoint(Vector3 point, Vector3 ourPos)
        {
            Vector3 direction = point - ourPos;
            direction.y = 0f;
            float magnitude = direction.magnitude;
            if (magnitude > 0f)
            {
                direction /= magnitude;
                return point + direction * 2000f;
            }
            return point + new Vector3(0f, 0f, 2000f);
        }

        /// <summary>
        /// Samples 10 evenly spaced points from a towards b. The first sample is one tenth of the
        /// way along, the last is b itself, and a is never sampled. Every passing sample is offered
        /// to the scorer. For example, a 500 m line is checked every 50 m.
        /// </summary>
        private void CheckBetweenPoints(Vector3 a, Vector3 b, Scorer scorer, AdjustmentOfSteerPointMethod type)
        {
            Vector3 direction = b - a;
            float magnitude = direction.magnitude;
            direction /= magnitude;
            int steps = 10;
            float stepLength = magnitude / (float)steps;
            Vector3 step = direction * stepLength;
            Vector3 checkPoint = a + step;
            for (int i = 0; i < steps; i++)
            {
                if (_checker.Check(checkPoint))
                {
                    scorer.OptionFound(checkPoint, type);
                }
                checkPoint += step;
            }
        }

        /// <summary>
        /// Rotates the horizontal offset from thisPoint to position about the vertical axis, one
        /// BearingChange at a time. At each step the positive side is checked before the negative
        /// one. The sweep stops at the first side to reach the required run of passing checks and
        /// offers only that point. Offsets shorter than 10 m are skipped.
        /// </summary>
        private void ChangeBearingAroundThisPoint(Vector3 thisPoint, Vector3 position, Scorer scorer, AdjustmentOfSteerPointMethod type)
        {
            Vector3 offset = position - thisPoint;
            offset.y = 0f;
            if (offset.magnitude < 10f)
            {
                return;
            }
            int positiveCount = 0;
            int negativeCount = 0;
            // With the defaults, passes at +5 and +10 degrees offer the +10 point. A pass at +5
            // followed by a fail at +10 resets that side's count to 0.
            for (float bearing = BearingChange; bearing <= 180f; bearing += BearingChange)
            {
                Vector3 positiveOffset = QuaternionExtensions.Euler(0f, bearing, 0f) * offset;
                Vector3 negativeOffset = QuaternionExtensions.Euler(0f, -bearing, 0f) * offset;
                Vector3 positivePoint = thisPoint + positiveOffset;
                Vector3 negativePoint = thisPoint + negativeOffset;
                if (_checker.Check(positivePoint))
                {
                    positiveCount++;
                    if (positiveCount >= SuccessivePositiveResultsRequired)
                    {
                        scorer.OptionFound(positivePoint, type);
                        break;
                    }
                }
                else
                {
                    positiveCount = 0;
                }
                if (_checker.Check(negativePoint))
                {
                    negativeCount++;
                    if (negativeCount >= SuccessivePositiveResultsRequired)
                    {
                        scorer.OptionFound(negativePoint, type);
                        break;
                    }
                }
                else
                {
                    negativeCount = 0;
                }
            }
        }

        /// <summary>
        /// Compares terrain altitude at a point with a water level fixed at 0. In Water mode the
        /// terrain must lie more than the required depth below it; in Land mode, more than the
        /// required height above it. For example, with 20 required in Water mode, terrain at -25
        /// passes and terrain at -15 fails.
        /// </summary>
        public class Checker
        {
            private readonly Mode _mode;

            private readonly float _depthOrHeightRequired;

            /// <summary>
            /// This is static, so every Checker shares it.
            /// </summary>
            public static IAltitudeFinder AltitudeFinder { get; set; }

            private readonly float _waterLevel = 0f;

            public Checker(Mode mode, float depthOrHeightRequired)
            {
                _mode = mode;
                _depthOrHeightRequired = depthOrHeightRequired;
            }

            public override string ToString()
            {
                // This text is appended to the "Moved ..." message written by PlaceOne.
                return (_mode == Mode.Water) ? $"find water of depth {_depthOrHeightRequired}m" : $"find land of height {_depthOrHeightRequired}m";
            }

            public bool Check(Vector3 point)
            {
                if (AltitudeFinder == null)
                {
                    throw new Exception("The altitude finder is null");
                }
                float altitude = AltitudeFinder.FindAltitudeOfTerrain(PlanetList.MainFrame, point);
                if (_mode == Mode.Water)
                {
                    return _waterLevel - altitude > _depthOrHeightRequired;
                }
                return altitude - _waterLevel > _depthOrHeightRequired;
            }
        }

        /// <summary>
        /// Keeps the candidate with the smallest squared x-z distance from the original, starting
        /// from the original position and None. Only a strictly smaller distance replaces the
        /// current best, so on a tie the earlier candidate wins. Under UseFirst, candidates are
        /// ignored once any candidate has been stored.
        /// </summary>
        public class Scorer
        {
            private readonly Vector3 _originalPosition;

            private readonly SolutionChoice _solutionChoiceType;

            private Vector3 _bestPosition;

            private float _smallestSquareDistance = float.PositiveInfinity;

            private AdjustmentOfSteerPointMethod _bestSolutionType = AdjustmentOfSteerPointMethod.None;

            public Scorer(Vector3 originalPosition, SolutionChoice solutionChoiceType)
            {
                _originalPosition = originalPosition;
                _solutionChoiceType = solutionChoiceType;
                _bestPosition = _originalPosition;
            }

            public void OptionFound(Vector3 position, AdjustmentOfSteerPointMethod solutionType)
            {
                if (_solutionChoiceType != SolutionChoice.UseBest && _bestSolutionType != AdjustmentOfSteerPointMethod.None)
                {
                    return;
                }
                float squareDistance = Vectors.sqrMagnitudeNoY(_originalPosition - position);
                if (squareDistance < _smallestSquareDistance)
                {
                    _bestPosition = position;
                    _smallestSquareDistance = squareDistance;
                    _bestSolutionType = solutionType;
                }
            }

            /// <summary>
            /// Returns the original position and None when no candidate was ever stored.
            /// </summary>
            public Vector3 GetBestPosition(out AdjustmentOfSteerPointMethod bestSolution)
            {
                bestSolution = _bestSolutionType;
                return _bestPosition;
            }
        }
    }
}
