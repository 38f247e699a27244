/*
 * Drives a ram-and-withdraw cycle against a sea target. Each Move call updates a two-state machine
 * held in Charging, _minDistance and _disengageDirection, and these fields persist between calls.
 * While charging, the unit steers straight at the target and tracks the closest range reached.
 * Once the range opens again near the target, it turns away along its current forward direction
 * until the range exceeds EngageAbove, then charges again. The four slider settings are edited
 * through ChargeUi.
 */
using SeltaVel.Ai.Modules.Adjustment;
using SeltaVel.Ai.Modules.Behaviour.Examples.Ui;
using SeltaVel.Ai.Modules.Manoeuvre;
using SeltaVel.Ai.SeaSurfacePaths;
using SeltaVel.Ai.Targetting;
using SeltaVel.Core.Modding;
using SeltaVel.Core.Serialisation.Parameters.Prototypes;
using SeltaVel.Localisation;
using SeltaVel.Localisation.Runtime.FileManagers.Files;
using SeltaVel.Localisation.Widgets;
using SeltaVel.Ui.Consoles;
using SeltaVel.Ui.Displayer;
using UnityEngine;

namespace SeltaVel.Ai.Modules.Behaviour.Examples
{
	[AiBehaviour("###AI_Modules_Behaviour_Charge.Attribute_Ram", "6c897172-fb61-434c-a708-32f9d4182074", "Ram", "Ram the enemy, disengage, repeat!", RoutineUsage.SeaBased)]
	public class BehaviourCharge : BehaviourAbstract
	{
		public BehaviourCharge()
		{
			OurId.Us.Name = _locFile.Get("String_Charge", "Charge", true);
		}

		public override IConsoleUi LaunchUi(GuiActivateType type)
		{
			ChargeUi chargeUi = new ChargeUi(this);
			chargeUi.ActivateGui(type);
			return chargeUi;
		}

		public override bool Move(IAdjustment adjustment, IManoeuvre manoeuvre, SteerPoint p, TargetPositionInfo target, AiDisplayOptions display)
		{
			if (!target.Valid)
			{
				return false;
			}
			Vector3 centreOfMass = C.CentreOfMass;
			Vector3 position = target.Position;
			// Range is measured from our centre of mass to the target position and drives both
			// state changes below.
			float distance = Vector3.Distance(centreOfMass, position);
			if (Charging)
			{
				// Only a call where the range did not shrink can trigger a disengage. With the
				// defaults of 25 and 5, after closing to 10 m the unit disengages once the range
				// reads above 15 m while still below 25 m.
				if (distance < _minDistance)
				{
					_minDistance = distance;
				}
				else if (distance < (float)DisengagePossibleBelow && distance > _minDistance + (float)DisengageWhenRangeIncreasesBy)
				{
					Charging = false;
					// The forward direction at the moment of disengaging is frozen, flattened to
					// the horizontal, and reused on every later disengaged call.
					_disengageDirection = C.Forward;
					_disengageDirection.y = 0f;
					_disengageDirection = _disengageDirection.normalized;
				}
				Messenger.Write("Charging!");
			}
			else
			{
				Messenger.Write(string.Format("Disengaged until distance ({0:0}) exceeds {1:0}m", distance, EngageAbove.Us));
				// Re-engaging resets _minDistance to a large value so the next approach tracks its
				// own closest range.
				if (distance > (float)EngageAbove)
				{
					Charging = true;
					_minDistance = 1E+06f;
				}
			}
			// This is checked again instead of using else, so a state change made above takes
			// effect in the same call.
			if (Charging)
			{
				Vector3 toTarget = position - centreOfMass;
				float magnitude = toTarget.magnitude;
				Vector3 point = position;
				Quaternion facing = Quaternion.LookRotation(toTarget, Vector3.up);
				// With the default of 0, any non-zero range uses the adjuster; raising the value
				// makes the unit aim at the raw target position when close.
				if (magnitude > (float)DisableAdjusterBelow)
				{
					// Charging passes no sea-surface data, unlike the retreat below, which uses
					// _runningAwayAdjuster.
					point = adjustment.Adjust(p, null, new PointWeight(point, 1f));
				}
				p.SetGoal(point, SteerPoint.LargeDistance, facing);
				manoeuvre.GoHere(p);
			}
			else
			{
				// The retreat goal is always 200 m ahead along the frozen direction, so it moves
				// with us and is never reached.
				Vector3 centrePoint = _disengageDirection * 200f + centreOfMass;
				Quaternion lookRot = Quaternion.LookRotation(_disengageDirection, Vector3.up);
				centrePoint = adjustment.Adjust(p, _runningAwayAdjuster, new PointWeight(centrePoint, 1f));
				p.SetGoal(centrePoint, SteerPoint.LargeDistance, lookRot);
				manoeuvre.GoHere(p);
			}
			return true;
		}

		[LocalSliderScraped(0u, "###AI_Modules_Behaviour_Charge.Attribute_Disengage", "Disengage possible below {0}m", "Below this range we we will consider disengaging the target", 0f, 100f, 1f)]
		public VarFloatClamp DisengagePossibleBelow
		{
			get;
			set;
		} = new VarFloatClamp(25f, 0f, 100f, NoLimitMode.None);

		[LocalSliderScraped(1u, "###AI_Modules_Behaviour_Charge.Attribute_RangeIncreases", "Disengage when range increases by {0}m", "If we are close enough to consider disengaging then, if our distance increases by this much, we will disengage", 0f, 50f, 1f)]
		public VarFloatClamp DisengageWhenRangeIncreasesBy
		{
			get;
			set;
		} = new VarFloatClamp(5f, 0f, 50f, NoLimitMode.None);

		[LocalSliderScraped(2u, "###AI_Modules_Behaviour_Charge.Attribute_EngageAbove", "Engage above {0}m", "If our distance to the target exceeds this value we will re-engage them", 0f, 1000f, 5f)]
		public VarFloatClamp EngageAbove
		{
			get;
			set;
		} = new VarFloatClamp(200f, 0f, 1000f, NoLimitMode.None);

		[LocalSliderScraped(3u, "###AI_Modules_Behaviour_Charge.Attribute_DisableAdjusterBelow", "Disable adjuster below {0}m", "If range to target is less than this, the adjuster will not be used, to ensure you hit your target dead centre.", 0f, 2000f, 1f)]
		public VarFloatClamp DisableAdjusterBelow
		{
			get;
			set;
		} = new VarFloatClamp(0f, 0f, 2000f, NoLimitMode.None);

		public static ILocFile _locFile = Loc.GetFile("AI_Modules_Behaviour_Charge");

		/// <summary>
		/// This field is public and starts true, so a fresh instance charges first. The default of
		/// _disengageDirection only matters if Charging is set false before any disengage has
		/// happened.
		/// </summary>
		public bool Charging = true;

		public Vector3 _disengageDirection = new Vector3(0f, 0f, 1f);

		/// <summary>
		/// A large sentinel value, so the first measured range becomes the minimum.
		/// </summary>
		private float _minDistance = 1E+06f;

		private PointSeaSurfaceAdjustingData _runningAwayAdjuster = new PointSeaSurfaceAdjustingData(AdjustmentOfSteerPointMethod.BetweenSteerPointAndUs | AdjustmentOfSteerPointMethod.ChangeBearingAroundUs, null);
	}
}
