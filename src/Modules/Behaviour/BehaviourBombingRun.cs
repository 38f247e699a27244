/*
 * Flies repeated straight bombing runs at a target, switching between an attack leg toward it and
 * a run-away leg away from it. Move keeps the run state in three private fields: a run ends when
 * the ground distance drops below the breakoff distance or the abort timer runs out, and a new one
 * begins beyond the reengage distance or once the reengage time has passed. GetTargetRotation then
 * builds a heading and GetTargetPointWithAltitude places an aim point along it. The adjustment
 * module refines that point before the manoeuvre steers to it.
 */
using SeltaVel.Ai.Modules.Adjustment;
using SeltaVel.Ai.Modules.Behaviour.Ui;
using SeltaVel.Ai.Modules.Manoeuvre;
using SeltaVel.Ai.SeaSurfacePaths;
using SeltaVel.Ai.Targetting;
using SeltaVel.Core.Modding;
using SeltaVel.Core.Serialisation.Parameters.Prototypes;
using SeltaVel.Core.Timing;
using SeltaVel.Localisation;
using SeltaVel.Localisation.Runtime.FileManagers.Files;
using SeltaVel.Localisation.Widgets;
using SeltaVel.Ui.Consoles;
using SeltaVel.Ui.Displayer;
using UnityEngine;

namespace SeltaVel.Ai.Modules.Behaviour
{
	[AiBehaviour("###AI_Modules_Behaviour_BombingRun.Attribute_BombingRun", "4ad21d32-93ae-48b4-a20c-37f0b6ea7e6e", "Bombing run", "Do straight bombing runs at the enemy", RoutineUsage.ByAi)]
	public class BehaviourBombingRun : BehaviourWithAltitudeAbstract
	{
		static BehaviourBombingRun()
		{
			BehaviourBombingRun._locFile = Loc.GetFile("AI_Modules_Behaviour_BombingRun");
		}

		/// <summary>
		/// The localisation file used here is loaded once by the static constructor, so it is ready
		/// before any instance is named.
		/// </summary>
		public BehaviourBombingRun()
		{
			this.OurId.Us.Name = BehaviourBombingRun._locFile.Get("String_BombingRun", "Bombing run", true);
		}

		[LocalSliderScraped(101u, "###AI_Modules_Behaviour_BombingRun.Attribute_BreakoffDistance", "<<Breakoff distance>>: {0}m", "Finish the run on reaching this distance(ignoring altitude) to the target.", 1f, 1000f, 1f)]
		public VarFloatClamp BreakoffDistance
		{
			get;
			set;
		} = new VarFloatClamp(400f, 1f, 1000f, (NoLimitMode)0);

		[LocalSliderScraped(102u, "###AI_Modules_Behaviour_BombingRun.Attribute_ReengageDistance", "<<Reengage distance>>: {0}m", "Start another run on getting this far from the target.", 1f, 5000f, 1f)]
		public VarFloatClamp ReengageDistance
		{
			get;
			set;
		} = new VarFloatClamp(1000f, 1f, 5000f, (NoLimitMode)0);

		[LocalSliderScraped(103u, "###AI_Modules_Behaviour_BombingRun.Attribute_ReengageTime", "<<Reengage time>>: {0}s", "Start another run when this much time has passed since breaking off the last one.", 0f, 120f, 0.1f)]
		public VarFloatClamp ReengageTime
		{
			get;
			set;
		} = new VarFloatClamp(15f, 0f, 120f, (NoLimitMode)0);

		[LocalSliderScraped(104u, "###AI_Modules_Behaviour_BombingRun.Attribute_TargetDistance", "<<Pitch to target distance>>: {0}m", "Will pitch to the target below this distance.", 0f, 2000f, 1f)]
		public VarFloatClamp PitchDistance
		{
			get;
			set;
		} = new VarFloatClamp(800f, 0f, 2000f, (NoLimitMode)0);

		[LocalSliderScraped(105u, "###AI_Modules_Behaviour_BombingRun.Attribute_AbortTime", "<<Abort time>>: {0}s", "Force stopping the current run this much time after first entering the abort time start distance.", 0f, 120f, 0.1f)]
		public VarFloatClamp AbortTime
		{
			get;
			set;
		} = new VarFloatClamp(20f, 0f, 120f, (NoLimitMode)0);

		[LocalSliderScraped(106u, "###AI_Modules_Behaviour_BombingRun.Attribute_AbortTimerStartDistance", "<<Abort timer start distance>>: {0}m", "Starts the abort time countdown within this distance.", 0f, 1000f, 1f)]
		public VarFloatClamp AbortTimeStartDistance
		{
			get;
			set;
		} = new VarFloatClamp(0f, 0f, 1000f, (NoLimitMode)0);

		public override IConsoleUi LaunchUi(GuiActivateType type)
		{
			BombingRunUi bombingRunUi = new BombingRunUi(this);
			bombingRunUi.ActivateGui(type);
			return bombingRunUi;
		}

		/// <summary>
		/// An invalid target returns false and leaves the run state untouched; any valid target
		/// always ends with a goal set and true returned.
		/// </summary>
		public override bool Move(IAdjustment adjustment, IManoeuvre manoeuvre, SteerPoint p, TargetPositionInfo target, AiDisplayOptions display)
		{
			bool result;
			if (!target.Valid)
			{
				result = false;
			}
			else
			{
				float groundDistance = target.GroundDistance;
				if (this.RunActive)
				{
					// Breakoff uses ground distance only, so altitude does not delay it; with the
					// default 400 m, a run ends at 399 m.
					if (groundDistance < this.BreakoffDistance.Us)
					{
						this.RunActive = false;
						this.LastRunFinishedAt = GameTimer.Instance.TimeCache;
					}
					else if (GameTimer.Instance.TimeCache - this.AbortTimerStart > this.AbortTime.Us)
					{
						this.RunActive = false;
						this.LastRunFinishedAt = GameTimer.Instance.TimeCache;
					}
					// The abort timer is stamped only once per run, because a new run resets it to
					// positive infinity. Until it is stamped, the check above subtracts infinity,
					// gets negative infinity, and can never fire. With a start distance of 0, a
					// negative ground distance would be needed, so the timer never starts. This
					// check also runs on the frame a run ends, but a new run overwrites the stamp.
					if (this.AbortTimerStart == float.PositiveInfinity && groundDistance < this.AbortTimeStartDistance.Us)
					{
						this.AbortTimerStart = GameTimer.Instance.TimeCache;
					}
				}
				else if (groundDistance > this.ReengageDistance.Us || GameTimer.Instance.TimeCache - this.LastRunFinishedAt > this.ReengageTime.Us)
				{
					// Either condition is enough to start a run. Example: a run broke off at
					// t=100, and at t=116 the target is 600 m away; 116-100=16 > 15, so a run
					// starts even inside the 1000 m reengage distance.
					this.RunActive = true;
					this.AbortTimerStart = float.PositiveInfinity;
				}
				// The rotation must be computed first, because the aim point is placed along it
				// and also depends on RunActive.
				Quaternion targetRotation = this.GetTargetRotation(p, target);
				Vector3 goal = this.GetTargetPointWithAltitude(targetRotation, target);
				if (this.RunActive)
				{
					// On the attack leg, the adjuster is given the target's position so it can
					// work between the steer point and the target.
					goal = adjustment.Adjust(p, new PointSeaSurfaceAdjustingData(AdjustmentOfSteerPointMethod.BetweenSteerPointAndThem, new Vector3?(target.Position)), new PointWeight[]
					{
						new PointWeight(goal, 1f)
					});
				}
				else
				{
					// On the run-away leg, the shared _runAwayAdjust settings are used, and they
					// carry no target position.
					goal = adjustment.Adjust(p, this._runAwayAdjust, new PointWeight[]
					{
						new PointWeight(goal, 1f)
					});
				}
				p.SetGoal(goal, SteerPoint.LargeDistance, targetRotation);
				manoeuvre.GoHere(p);
				result = true;
			}
			return result;
		}

		/// <summary>
		/// Places a point 100 m ahead of the centre of mass along the heading. Off a run, or on a
		/// run beyond PitchDistance, its height becomes PreferredAltitude (Absolute) or
		/// PreferredAltitude plus the target's height (Relative); any other altitude type keeps the
		/// ahead point's height. Example: Relative, preferred 200 m, target at y=50 gives y=250.
		/// Inside PitchDistance on a run, the ahead point's own height is kept, so a pitched
		/// heading places the point below or above the craft.
		/// </summary>
		protected Vector3 GetTargetPointWithAltitude(Quaternion rotationToHave, TargetPositionInfo target)
		{
			Vector3 aheadPoint = this.C.CentreOfMass + rotationToHave * Vector3.forward * 100f;
			float y = aheadPoint.y;
			if (!this.RunActive || target.GroundDistance > this.PitchDistance.Us)
			{
				AltitudeOptions altitudeType = this.AltitudeType.Us;
				if (altitudeType != AltitudeOptions.Absolute)
				{
					if (altitudeType == AltitudeOptions.Relative)
					{
						y = this.PreferredAltitude.Us + target.Position.y;
					}
				}
				else
				{
					y = this.PreferredAltitude.Us;
				}
			}
			return new Vector3(aheadPoint.x, y, aheadPoint.z);
		}

		/// <summary>
		/// Off a run, the heading faces away from the target; on a run, it faces the target. Only
		/// the yaw is kept unless the craft is on a run within 10° of azimuth and inside
		/// PitchDistance. In that case the full look rotation is kept and PitchLocked is set on the
		/// steer point. Example: azimuth 5° at 600 m with the default 800 m keeps the pitch;
		/// azimuth 12° at the same range drops it.
		/// </summary>
		protected Quaternion GetTargetRotation(SteerPoint p, TargetPositionInfo target)
		{
			Quaternion result;
			if (!this.RunActive)
			{
				Quaternion awayFromTarget = Quaternion.LookRotation((this.C.CentreOfMass - target.Position).normalized, Vector3.up);
				Vector3 eulerAngles = awayFromTarget.eulerAngles;
				result = Quaternion.Euler(0f, eulerAngles.y, 0f);
			}
			else
			{
				Quaternion towardTarget = Quaternion.LookRotation((target.Position - this.C.CentreOfMass).normalized, Vector3.up);
				Vector3 eulerAngles = towardTarget.eulerAngles;
				if (Mathf.Abs(target.Azimuth) > 10f || target.GroundDistance > this.PitchDistance.Us)
				{
					towardTarget = Quaternion.Euler(0f, eulerAngles.y, 0f);
				}
				else
				{
					p.PitchLocked = true;
				}
				result = towardTarget;
			}
			return result;
		}

		/// <summary>
		/// The minimum heights above land and water follow the preferred altitude chosen at the
		/// time of the call, with a fixed ceiling of 600.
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

		public static ILocFile _locFile;

		private bool RunActive = false;

		private float LastRunFinishedAt = 0f;

		private float AbortTimerStart = 0f;

		/// <summary>
		/// Shared by every run-away call; it carries no position, unlike the per-call attack data.
		/// </summary>
		private PointSeaSurfaceAdjustingData _runAwayAdjust = new PointSeaSurfaceAdjustingData(AdjustmentOfSteerPointMethod.ChangeBearingAroundUs | AdjustmentOfSteerPointMethod.ExtendAwayFromUs, AdjustmentOfSteerPointMethod.BetweenSteerPointAndUs, default(Vector3?));
	}
}
