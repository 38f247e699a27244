/*
 * Flies a fixed-wing aircraft toward a steer point by turning its errors into control requests on
 * C each tick. SteerHere caches the end rotation and picks a heading error, which is offset so the
 * aircraft circles the waypoint when idle nearby. It runs altitude first and passes that output to
 * yaw and pitch, then sets roll, thrust and strafe. Past 45° of roll the axes swap roles: yaw
 * holds the pitch target, pitch corrects heading, and strafe helps hold altitude.
 */
using SeltaVel.Ai;
using SeltaVel.Ai.Interfaces;
using SeltaVel.Ai.Modules.Adjustment;
using SeltaVel.Ai.Modules.Behaviour.Examples.Ui;
using SeltaVel.Ai.Modules.Manoeuvre;
using SeltaVel.Core.Help;
using SeltaVel.Core.Logger;
using SeltaVel.Core.Modding;
using SeltaVel.Core.Serialisation.Parameters.Prototypes;
using SeltaVel.Core.Timing;
using SeltaVel.Localisation;
using SeltaVel.Localisation.Runtime.FileManagers.Files;
using SeltaVel.Localisation.Widgets;
using SeltaVel.Modding;
using SeltaVel.Ui.Consoles;
using SeltaVel.Ui.Displayer;
using SeltaVel.Ui.Displayer.Types;
using System;
using UnityEngine;

namespace SeltaVel.Ai.Modules.Manoeuvre
{
	[AiManoeuvre("###AI_Modules_Manoeuvre_ManoeuvreAirplane.Attribute_AirplaneMovement", "63eb4a9b-5148-4a11-8240-36be3d2aaa67", "Airplane movement", "Uses pitch to control altitude, can roll into turns", RoutineUsage.Aircraft)]
	public class ManoeuvreAirplane : ManoeuvreAbstract
	{
		[LocalSliderScraped(1u, "###AI_Modules_Manoeuvre_Airplane.Attribute_IdleThrust", "<<Idle thrust>>: {0}%", "Uses this much thrust when not in combat and not moving towards a waypoint.", 0f, 100f, 0.1f)]
		public VarFloatClamp IdleThrust
		{
			get;
			set;
		} = new VarFloatClamp(100f, 0f, 100f);

		/// <summary>
		/// Circling radius. At 1.5 times this value (450 m at the default), GetApproachAngle starts
		/// circling and DisableComplianceCheck returns true.
		/// </summary>
		[LocalSliderScraped(2u, "###AI_Modules_Manoeuvre_Airplane.Attribute_IdleCirclingDistance", "<<Idle circling distance>>: {0}m", "When idling circles at this distance around the last waypoint.", 0f, 2000f, 1f)]
		public VarFloatClamp IdleDistance
		{
			get;
			set;
		} = new VarFloatClamp(300f, 0f, 2000f);


		public static ILocFile _locFile = Loc.GetFile("AI_Modules_Manoeuvre_Airplane");

		/// <summary>
		/// Alters inherited defaults: its own icon, heading taken from the nose rather than from
		/// velocity, and a 15° pitch limit for altitude changes.
		/// </summary>
		public ManoeuvreAirplane()
		{
			IconGuid.AlterDefault(new Guid("2754a2f9-2523-4837-a67f-a3a247aede97"));
			IsUsingVelocityInsteadOfForward.AlterDefault(false);
			PitchForAltitude.AlterDefault(15f);
		}

		private Vector3 EulerRotationToEndOn;

		protected override void SteerHere(SteerPoint p)
		{
			Vector3 eulerAngles = p.RotationToEndOn.eulerAngles;
			// Only pitch is folded into -180..180, so 350° becomes -10°. The y and z values keep
			// Unity's 0..360 form, and ControlRoll folds its own roll.
			EulerRotationToEndOn = new Vector3(Angles.FixRot180To180(eulerAngles.x), eulerAngles.y, eulerAngles.z);

			float approachAngle = GetApproachAngle(p);
			float altitudeOut = ControlAltitude(p);
			ControlYaw(approachAngle, altitudeOut);
			ControlPitch(p, approachAngle, altitudeOut);
			ControlRoll(p, approachAngle);
			ControlForward(p);
			ControlStrafe(p);
		}

		public override void OnMovementDisabled()
		{
			C?.SetRequest(AiControlType.PrimaryRun, 0f);
		}

		/// <summary>
		/// True only while idling, meaning there is no valid target and the aircraft is within 1.5
		/// × IdleDistance. GetApproachAngle uses the same test to start circling.
		/// </summary>
		public override bool DisableComplianceCheck(SteerPoint p)
		{
			if (p.TargetPosition.Valid || p.ActualImpliedTravelDistance > IdleDistance * 1.5f)
			{
				return false;
			}

			return true;
		}

		protected float GetApproachAngle(SteerPoint p)
		{
			if (p.TargetPosition.Valid || p.ActualImpliedTravelDistance > IdleDistance * 1.5f)
			{
				return p.Azimuth;
			}

			// closingShift is 60° times the radial error over the radius, clamped to ±1. With a
			// radius of 300: at 300 m the offset is 90°, so the aircraft flies a tangent. At 450 m
			// the shift is 30 and the offset 60°, turning inward. At 0 m the shift is -60 and the
			// offset 150°, turning outward.
			float closingShift = 60f * Mathf.Min(Mathf.Max((p.ActualImpliedTravelDistance - IdleDistance.Us) / IdleDistance.Us, -1f), 1f);
			float circlingOffset = 90f - closingShift;
			return Angles.FixRot180To180(p.Azimuth + circlingOffset);
		}

		protected float ControlForward(SteerPoint p)
		{
			// Full thrust applies unless the vehicle is idling within IdleDistance + 200 m.
			// IdleThrust is a percentage, so it is scaled to 0..1 here and sent as forward thrust.
			float thrust = 1f;
			// At the default 300 m, the idle-thrust zone reaches 500 m.
			if (!p.TargetPosition.Valid && p.ActualImpliedTravelDistance < IdleDistance + 200f)
			{
				thrust = IdleThrust / 100f;
			}

			if (thrust < 0f)
			{
				C.MakeRequest(AiControlType.ThrustBackward, -thrust);
			}
			else
			{
				C.MakeRequest(AiControlType.ThrustForward, thrust);
			}

			return thrust;
		}

		protected void ControlPitch(SteerPoint p, float approachAngle, float altitudeOut)
		{
			float pitchOut = 0f;
			string reason = "Maintaining 0 pitch";
			if (p.PitchLocked && !IgnorePitchLock.Us)
			{
				pitchOut = Common.PitchControl.NewMeasurement(EulerRotationToEndOn.x, C.Pitch.FDeg, GameTimer.Instance.TimeCache);
				reason = $"Pitch demand of {EulerRotationToEndOn.x}°";
			}
			else if (BankingTurnRoll > 0f && Math.Abs(C.Roll.FDeg) > 45f)
			{
				// Rolled past 45°, pitch swings the heading. So the heading error becomes the
				// measured value against a set point of 0, negated for positive roll so the
				// correction turns the right way.
				approachAngle = ((C.Roll.FDeg > 0f) ? (-approachAngle) : approachAngle);
				pitchOut = Common.PitchControl.NewMeasurement(0f, approachAngle, GameTimer.Instance.TimeCache);
				reason = "Pitching to adjust yaw";
			}
			else if ((PitchType)PitchTypeToUse == global::SeltaVel.Ai.Modules.Manoeuvre.PitchType.ToTargetPoint)
			{
				// Elevation is clamped to ±PitchForAltitude, so with the default 15° an elevation
				// of 40° gives a 15° target.
				float sp = Mathf.Clamp(p.ElevationForAltitudeComponentOnly, -PitchForAltitude, PitchForAltitude);
				pitchOut = Common.PitchControl.NewMeasurement(sp, C.Pitch.FDeg, GameTimer.Instance.TimeCache);
				reason = "Pitching to point at target";
			}
			else if ((PitchType)PitchTypeToUse == global::SeltaVel.Ai.Modules.Manoeuvre.PitchType.ForAltitude)
			{
				// With PitchForAltitude 15 and altitudeOut 0.5 from ControlAltitude, the target is
				// -7.5°. A positive hover output always gives a negative pitch target.
				float climbPitch = -PitchForAltitude * altitudeOut;
				pitchOut = Common.PitchControl.NewMeasurement(climbPitch, C.Pitch.FDeg, GameTimer.Instance.TimeCache);
				reason = "Pitching to reach altitude";
			}

			// Only one pitch request is made per tick: a negative output goes to PitchUp as its
			// magnitude, and zero or positive goes to PitchDown.
			if (pitchOut < 0f)
			{
				C.MakeRequest(AiControlType.PitchUp, -pitchOut);
				Messenger.Write($"{reason}. Pitching up ({Rounding.R1(-pitchOut)})");
			}
			else
			{
				C.MakeRequest(AiControlType.PitchDown, pitchOut);
				Messenger.Write($"{reason}. Pitching down ({Rounding.R1(pitchOut)})");
			}
		}

		protected void ControlRoll(SteerPoint p, float yawAngle)
		{
			float sp = 0f;
			float yawError = Mathf.Abs(yawAngle);
			string reason = "Maintaining 0 roll";
			if (p.RollLocked)
			{
				// The end roll is negated and folded to -180..180 so it matches the negated
				// current roll that is measured below.
				sp = Angles.FixRot180To180(-EulerRotationToEndOn.z);
				reason = $"Achieving roll demand of {EulerRotationToEndOn.z}°";
			}
			else if (BankingTurnRoll > 0f && BankingTurnAbove < yawError)
			{
				// Bank grows from 0 at BankingTurnAbove to the full BankingTurnRoll over
				// BankingTurnRollRange further degrees. With settings of 10, 30 and 60, a -25°
				// error gives (25 − 10) / 30 = 0.5, so 30°, which is then signed to -30° toward
				// the turn.
				float bankFraction = Mathf.Clamp((yawError - BankingTurnAbove) / BankingTurnRollRange, 0f, 1f);
				sp = bankFraction * BankingTurnRoll;
				sp *= ((yawAngle > 0f) ? 1 : (-1));
				reason = $"Banking to {Rounding.R0(sp)}°";
			}

			float rollOut = Common.RollControl.NewMeasurement(sp, -C.Roll.FDeg, GameTimer.Instance.TimeCache);
			if (rollOut > 0f)
			{
				C.MakeRequest(AiControlType.RollRight, rollOut);
				Messenger.Write($"{reason}. Rolling right ({Rounding.R1(rollOut)})");
			}
			else
			{
				C.MakeRequest(AiControlType.RollLeft, 0f - rollOut);
				Messenger.Write($"{reason}. Rolling left ({Rounding.R1(0f - rollOut)})");
			}
		}

		protected void ControlYaw(float approachAngle, float altitudeOut)
		{
			float yawOut = 0f;
			string reason = "";
			if (Math.Abs(C.Roll.FDeg) > 45f)
			{
				reason = "Yawing to control pitch";
				// Rolled past 45°, yaw moves the nose vertically, so the yaw controller holds the
				// altitude pitch target instead. That target is PitchForAltitude (or 10° if that
				// is not positive) times altitudeOut. The output is then flipped by the sign of
				// roll so that either bank corrects the same way.
				float pitchTarget = -(((float)PitchForAltitude > 0f) ? PitchForAltitude.Us : 10f) * altitudeOut;
				yawOut = Common.YawControl.NewMeasurement(pitchTarget, Angles.FixRot180To180(C.Pitch.FDeg), GameTimer.Instance.TimeCache);
				yawOut *= -Mathf.Sign(C.Roll.FDeg);
			}
			else
			{
				yawOut = Common.YawControl.NewMeasurement(0f, -approachAngle, GameTimer.Instance.TimeCache);
			}

			if (yawOut > 0f)
			{
				C.MakeRequest(AiControlType.YawRight, yawOut);
				Messenger.Write($"{reason}. Yawing right ({Rounding.R1(yawOut)})");
			}
			else
			{
				C.MakeRequest(AiControlType.YawLeft, 0f - yawOut);
				Messenger.Write($"{reason}. Yawing left ({Rounding.R1(0f - yawOut)})");
			}
		}

		/// <summary>
		/// The raw output is both sent and returned, because ControlYaw and ControlPitch scale
		/// their pitch targets by it.
		/// </summary>
		protected float ControlAltitude(SteerPoint p)
		{
			float altitudeOut = Common.HoverControl.NewMeasurement(p.GamePos.y, C.CentreOfMass.y, GameTimer.Instance.TimeCache);
			if (altitudeOut > 0f)
			{
				C.MakeRequest(AiControlType.HoverUp, altitudeOut);
			}
			else
			{
				C.MakeRequest(AiControlType.HoverDown, 0f - altitudeOut);
			}

			return altitudeOut;
		}

		protected void ControlStrafe(SteerPoint p)
		{
			// Acts only at 45° of roll or more, where the strafe axis points partly up or down. It
			// reuses the altitude inputs, negated for positive roll so the push follows whichever
			// side is down.
			if (!(Mathf.Abs(C.Roll.FDeg) < 45f))
			{
				float strafeOut = Common.StrafeControl.NewMeasurement(p.GamePos.y, C.CentreOfMass.y, GameTimer.Instance.TimeCache);
				if (C.Roll.FDeg > 0f)
				{
					strafeOut = -strafeOut;
				}

				if (strafeOut > 0f)
				{
					C.MakeRequest(AiControlType.StrafeLeft, strafeOut);
				}
				else
				{
					C.MakeRequest(AiControlType.StrafeRight, 0f - strafeOut);
				}
			}
		}

		public override IConsoleUi LaunchUi(GuiActivateType type)
		{
			ManoeuvreAirplaneUi manoeuvreAirplaneUi = new ManoeuvreAirplaneUi(this);
			manoeuvreAirplaneUi.ActivateGui(type);
			return manoeuvreAirplaneUi;
		}

		/// <summary>
		/// Default altitude limits, measured from the Above reference.
		/// </summary>
		public override MigratePack GetDefaultAdjustments()
		{
			return new MigratePack(AltRefType.Above)
			{
				MinimumAltitudeAboveLand = 60f,
				MinimumAltitudeAboveWater = 40f,
				MaximumAltitude = 600f
			};
		}

		public override string PitchUsage => "Set point is the target pitch, control variable is the current pitch";

		public override string YawUsage => "In a banking turn this module is used to bring vehicle pitch (control variable) to the desired set point. Otherwise it's used to bring the yaw error to 0.";

		public override string RollUsage => "Set point is a target roll. control variable is our roll. Controls roll-axis equipment";

		public override string HoverUsage => "Set point is our target altitude, control variable is our altitude. Output controls hover-axis equipment. Output also used to determine the pitch set point of the yaw module during a banking turn.";

		public override string StrafeUsage => "When vehicle rolled above 45° strafing shall be used to reach the desired altitude by controlling strafe-axis equipment.";

		/// <summary>
		/// ControlForward sets thrust directly, not through the forward/backward controller that
		/// this text describes.
		/// </summary>
		public override string ForwardUsage => "Unused";
	}
}
