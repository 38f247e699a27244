/*
 * Provides shared broadside steering for behaviours. CloseAndBoardside is the entry point: it
 * moves a state machine from closing to broadside once in range and back once beyond a leave
 * distance, lets ChooseBoardsideDirection pick a side, then calls GetWaypoint to steer. The chosen
 * side is locked until the game time held in broadSideChangeDisabledUntil, which both the side
 * chooser and the candidate search set. For a chosen side, StartAPathfindToAchieveFiringAngle
 * gathers weighted candidate points at fractions of the firing angle, and adjustment.Adjust
 * resolves them into one goal.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SeltaVel.Core.Timing;
using UnityEngine;
using SeltaVel.Core.Modding;
using SeltaVel.Ai.Modules.Adjustment;
using SeltaVel.Ai.Modules.Manoeuvre;
using SeltaVel.Ai.SeaSurfacePaths;
using SeltaVel.Ai.Targetting;
using SeltaVel.Blocks.Ai.Cards.AiRoutines;
namespace SeltaVel.Ai.Modules.Behaviour.Examples.Ftd
{
    public abstract class FtdLegacyCommon : BehaviourAbstract
    {
        /// <summary>
        /// broadside means in range with no side picked yet; ChooseBoardsideDirection turns it into
        /// broadsideLeft or broadsideRight.
        /// </summary>
        public enum enumState
        {
            idle,
            closing,
            broadside,
            broadsideLeft,
            broadsideRight
        }

        public enumState state = enumState.closing;
        /// <summary>
        /// Game time in GameTimer.Instance.TimeCache units before which the side may not be
        /// re-chosen. It starts at 0, so the first broadside picks a side at once.
        /// </summary>
        public float broadSideChangeDisabledUntil;

        /// <summary>
        /// Fills coordSetter with up to three candidates from FiringAngleCalculator, trying the
        /// full angle, then 0.75, 0.5 and 0.25 of it, with weights rising from 1 to 2.5. A zero
        /// vector from TestFiringAngle means that angle gave no point. The count checks assume the
        /// list starts empty, as both callers here pass a new list.
        /// </summary>
        public void StartAPathfindToAchieveFiringAngle(Vector3 pos, List<PointWeight> coordSetter, float firingAngle, TargetPositionInfo target, float minBroadsideDistanceToMaintain, float enterBelow, IAdjustment adjustment)
        {
            var flatToTarget = target.Position - pos;
            flatToTarget.y = 0f;
            // Flattened and normalised so the calculator gets a horizontal unit bearing to the
            // target whatever the height difference.
            flatToTarget.Normalize();
            var firingAngleCalculator = new FiringAngleCalculator(adjustment, C, pos, target.Position,
                minBroadsideDistanceToMaintain, enterBelow);
            var candidate = firingAngleCalculator.TestFiringAngle(flatToTarget, firingAngle);
            if (candidate != Vector3.zero)
            {
                coordSetter.Add(new PointWeight(candidate, 1f));
            }
            candidate = firingAngleCalculator.TestFiringAngle(flatToTarget, firingAngle * 0.75f);
            if (candidate != Vector3.zero)
            {
                coordSetter.Add(new PointWeight(candidate, 1.5f));
            }
            // Stops once three candidates are held; with four trials, only the last can be skipped
            // this way.
            if (coordSetter.Count == 3)
            {
                return;
            }
            candidate = firingAngleCalculator.TestFiringAngle(flatToTarget, firingAngle * 0.5f);
            if (candidate != Vector3.zero)
            {
                coordSetter.Add(new PointWeight(candidate, 2f));
            }
            if (coordSetter.Count == 3)
            {
                return;
            }
            candidate = firingAngleCalculator.TestFiringAngle(flatToTarget, firingAngle * 0.25f);
            if (candidate != Vector3.zero)
            {
                coordSetter.Add(new PointWeight(candidate, 2.5f));
            }
            if (coordSetter.Count == 3)
            {
                return;
            }
            // Any candidate on the current side is enough. Only when all four trials fail does the
            // search flip sides.
            if (coordSetter.Count >= 1)
            {
                return;
            }
            coordSetter.Clear();
            // No usable angle on this side, so the search flips to the other broadside. It locks
            // that choice for 15 seconds so ChooseBoardsideDirection does not flip straight back.
            if (state == enumState.broadsideLeft)
            {
                state = enumState.broadsideRight;
            }
            else
            {
                state = enumState.broadsideLeft;
            }
            broadSideChangeDisabledUntil = GameTimer.Instance.TimeCache + 15f;
            // The mirrored trials negate the given angle and go from a quarter to the full angle,
            // with weights 1 to 2.5, the reverse of the first pass.
            candidate = firingAngleCalculator.TestFiringAngle(flatToTarget, -firingAngle * 0.25f);
            if (candidate != Vector3.zero)
            {
                coordSetter.Add(new PointWeight(candidate, 1f));
            }
            if (coordSetter.Count == 3)
            {
                return;
            }
            candidate = firingAngleCalculator.TestFiringAngle(flatToTarget, -firingAngle * 0.5f);
            if (candidate != Vector3.zero)
            {
                coordSetter.Add(new PointWeight(candidate, 1.5f));
            }
            if (coordSetter.Count == 3)
            {
                return;
            }
            candidate = firingAngleCalculator.TestFiringAngle(flatToTarget, -firingAngle * 0.75f);
            if (candidate != Vector3.zero)
            {
                coordSetter.Add(new PointWeight(candidate, 2f));
            }
            if (coordSetter.Count == 3)
            {
                return;
            }
            candidate = firingAngleCalculator.TestFiringAngle(flatToTarget, -firingAngle);
            if (candidate != Vector3.zero)
            {
                coordSetter.Add(new PointWeight(candidate, 2.5f));
            }
            if (coordSetter.Count == 3)
            {
                return;
            }
            if (coordSetter.Count >= 1)
            {
                return;
            }
            // This is the last resort when neither side yields a point: the current position at
            // weight 0.1, so the list is never empty.
            coordSetter.Add(new PointWeight(pos, 0.1f));
        }

        /// <summary>
        /// Runs only once the lockout has expired. From plain broadside it picks a side by the sign
        /// of target.Azimuth, with positive giving left. A chosen side switches only when the other
        /// side's firepower is over 1.5 times larger: left 10 and right 16 switches to right since
        /// 16 &gt; 15, while right 14 keeps left. A pick or switch locks for 15 seconds; otherwise
        /// the lock is renewed for 2 seconds, so the check reruns at most every 2 seconds.
        /// </summary>
        public void ChooseBoardsideDirection(TargetPositionInfo target)
        {
            var leftFirepower = C.GetLeftFirepower();
            var rightFirepower = C.GetRightFirepower();
            float lockoutSeconds = 2f;
            if (state == enumState.broadside)
            {
                state = target.Azimuth > 0f ? enumState.broadsideLeft : enumState.broadsideRight;
                lockoutSeconds = 15f;
            }
            else if (state == enumState.broadsideLeft && rightFirepower > 1.5 * leftFirepower)
            {
                state = enumState.broadsideRight;
                lockoutSeconds = 15f;
            }
            else if (state == enumState.broadsideRight && leftFirepower > 1.5 * rightFirepower)
            {
                state = enumState.broadsideLeft;
                lockoutSeconds = 15f;
            }
            broadSideChangeDisabledUntil = GameTimer.Instance.TimeCache + lockoutSeconds;
        }

        public void CloseAndBoardside(IManoeuvre Manoeuvre, SteerPoint p, TargetPositionInfo target, IAdjustment adjustment, float enterBelow, float leaveAbove, float broadsideAngle, float minBroadsideDistanceToMaintain)
        {
            var range = target.Range;
            // enterBelow and leaveAbove form a band. With 500 and 700, closing turns to broadside
            // at 500 or less and resumes only at 700 or more, and between them the state holds.
            if (state == enumState.closing && range <= enterBelow)
            {
                state = enumState.broadside;
            }
            else if (state != enumState.closing && range >= leaveAbove)
            {
                state = enumState.closing;
            }
            // If the lockout is still active when broadside is entered, the state stays plain
            // broadside and GetWaypoint keeps the goal at C.CentreOfMass until the lockout ends.
            if ((state == enumState.broadside || state == enumState.broadsideLeft || state == enumState.broadsideRight) && GameTimer.Instance.TimeCache >= broadSideChangeDisabledUntil)
            {
                ChooseBoardsideDirection(target);
            }
            // At a range of zero or less, SetGoal and GoHere are not called this time.
            if (range > 0f)
            {
                GetWaypoint(Manoeuvre, p, adjustment, target, broadsideAngle, minBroadsideDistanceToMaintain, enterBelow);
            }
            // Plain broadside writes no message.
            if (state == enumState.closing)
            {
                Messenger.Write("Closing on target");
                return;
            }
            if (state == enumState.broadsideLeft)
            {
                Messenger.Write("Left broadside");
                return;
            }
            if (state == enumState.broadsideRight)
            {
                Messenger.Write("Right broadside");
            }
        }

        /// <summary>
        /// Closing aims at the target with bearing-only adjustment. Each broadside side builds its
        /// candidate list, with the right side passing the negated angle, and lets
        /// adjustment.Adjust choose among them. In plain broadside pos stays at C.CentreOfMass.
        /// </summary>
        public void GetWaypoint(IManoeuvre Manoeuvre, SteerPoint p, IAdjustment adjustment, TargetPositionInfo target, float broadsideAngle, float minBroadsideDistanceToMaintain, float enterBelow)
        {
            var pos = C.CentreOfMass;
            if (state == enumState.closing)
            {
                pos = adjustment.Adjust(p,
            new PointSeaSurfaceAdjustingData(AdjustmentOfSteerPointMethod.ChangeBearingAroundUs, null), new PointWeight(target.Position, 1f));
            }
            else if (state == enumState.broadsideLeft)
            {
                var leftCandidates = new List<PointWeight>();
                StartAPathfindToAchieveFiringAngle(C.CentreOfMass, leftCandidates, broadsideAngle, target, minBroadsideDistanceToMaintain, enterBelow, adjustment);
                pos = adjustment.Adjust(p, null, leftCandidates.ToArray());
            }
            else if (state == enumState.broadsideRight)
            {
                var rightCandidates = new List<PointWeight>();
                StartAPathfindToAchieveFiringAngle(C.CentreOfMass, rightCandidates, -broadsideAngle, target, minBroadsideDistanceToMaintain, enterBelow, adjustment);
                pos = adjustment.Adjust(p, null, rightCandidates.ToArray());
            }
            // p.Reverse keeps what adjustment.Adjust set from the pathfinder.
            p.SetGoal(pos, SteerPoint.LargeDistance, true);
            Manoeuvre.GoHere(p);
        }
    }
}
