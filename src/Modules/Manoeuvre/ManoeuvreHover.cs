/*
 * Moves a hover craft by driving its offsets to zero on separate forward, strafe, yaw and altitude
 * controllers. SteerHere first picks TargetPointAzi. When the craft is far away with no target,
 * this is the azimuth to the point. Otherwise it is the gap between the end heading and the
 * current heading, so the craft stops turning toward the point and settles on the commanded
 * rotation. Forward and strafe run next, because their drives set the pitch and roll targets. A
 * large heading error cuts forward drive to 30% and turns strafe off.
 */
using SeltaVel.Ai;
using SeltaVel.Ai.Interfaces;
using SeltaVel.Ai.Modules.Adjustment;
using SeltaVel.Ai.Modules.Behaviour.Examples.Ui;
using SeltaVel.Ai.Modules.Manoeuvre;
using SeltaVel.Core.Help;
using SeltaVel.Core.Modding;
using SeltaVel.Core.Serialisation.Parameters.Prototypes;
using SeltaVel.Core.Timing;
using SeltaVel.Localisation;
using SeltaVel.Localisation.Runtime.FileManagers.Files;
using SeltaVel.Localisation.Widgets;
using SeltaVel.Modding;
using SeltaVel.Ui.Consoles;
using SeltaVel.Ui.Displayer;
using System;
using UnityEngine;

namespace SeltaVel.Ai.Modules.Manoeuvre
{
	[AiManoeuvre("###AI_Modules_Manoeuvre_Hover.Attribute_HoverMovement", "cb17ece4-54e6-429f-a0c6-dd971f2f8aa1", "Hover movement", "Uses up/down channel to control altitude", RoutineUsage.Aircraft)]
	public class ManoeuvreHover : ManoeuvreAbstract
	{
		/// <summary>
		/// Inside this distance, or whenever a target is valid, heading switches to the end
		/// rotation and strafe switches to the lateral offset.
		/// </summary>
		[LocalSliderScraped(1u, "###AI_Modules_Manoeuvre_Hover.Attribute_YawLockDistance", "<<Yaw lock distance>>: {0}m", "Out of combat stop using yaw for steering within this distance to the waypoint, only use forward/side movement. Will finish turning to the rotation given in the move command.", 0f, 1000f, 1f)]
		public VarFloatClamp YawLockDistance
		{
			get;
			set;
		} = new VarFloatClamp(150f, 0f, 1000f);


		/// <summary>
		/// Heading errors past this angle (30° by default) cut forward drive and disable strafe.
		/// </summary>
		[LocalSliderScraped(2u, "###AI_Modules_Manoeuvre_Hover.Attribute_DisableForward/StrafeAboveAzimuth", "<<Reduce forward and remove strafe above azimuth>>: {0}°", "When the azimuth to the target is greater than this angle only move at 30% power forward and disable strafe, so we can turn faster.", 0f, 180f, 1f)]
		public VarFloatClamp MoveWithinAzi
		{
			get;
			set;
		} = new VarFloatClamp(30f, 0f, 180f);


		public static ILocFile _locFile = Loc.GetFile("AI_Modules_Manoeuvre_Hover");

		public ManoeuvreHover()
		{
			IconGuid.AlterDefault(new Guid("2754a2f9-2523-4837-a67f-a3a247aede97"));
			// Replaces the inherited setting with a new one set to false, rather than altering its
			// default.
			IsUsingVelocityInsteadOfForward = new Var<bool>(false);
		}

		private float TargetPointAzi;

		private Vector3 EulerRotationToEndOn;

		protected override void SteerHere(SteerPoint p)
		{
			EulerRotationToEndOn = p.RotationToEndOn.eulerAngles;
			if (!p.TargetPosition.Valid && p.ActualImpliedTravelDistance > YawLockDistance)
			{
				TargetPointAzi = p.Azimuth;
			}
			else
			{
				// The heading gap is folded to -180..180: an end yaw of 350° and a current yaw of
				// 10° give 340°, which becomes -20°.
				TargetPointAzi = Angles.FixRot180To180(p.RotationToEndOn.eulerAngles.y - C.SafeRotation.eulerAngles.y);
			}

			// These run before pitch and roll because their returned drives become the pitch and
			// roll targets.
			float forwardDrive = ControlForward(p);
			float strafeDrive = ControlStrafe(p);
			ControlPitch(p, forwardDrive);
			ControlRoll(p, strafeDrive);
			ControlYaw(p);
			ControlAltitude(p);
		}

		public override void OnMovementDisabled()
		{
			C?.SetRequest(AiControlType.PrimaryRun, 0f);
		}

		protected float ControlForward(SteerPoint p)
		{
			float localForwardShift = p.LocalForwardShift;
			float forwardOut = Common.ForwardBackwardControl.NewMeasurement(0f, localForwardShift, GameTimer.Instance.TimeCache);
			if (Mathf.Abs(TargetPointAzi) > MoveWithinAzi)
			{
				// At the default 30° limit, a 45° heading error scales the output to 0.3 of its
				// value.
				forwardOut *= 0.3f;
			}

			if (forwardOut < 0f)
			{
				C.MakeRequest(AiControlType.ThrustForward, -forwardOut);
			}
			else
			{
				C.MakeRequest(AiControlType.ThrustBackward, forwardOut);
			}

			// Negated so that a positive result means forward drive, which is the sign
			// ControlPitch multiplies by.
			return -forwardOut;
		}

		public override string ForwardUsage => _locFile.Get("String_ForwardUsage", "The distance is fed into the control module as the process variable and a set point of 0 is always maintained. A NEGATIVE control value will be a forwards command and a POSITIVE control value will be a backwards command. The control value is reduced to 30% depending on the setting of \"Reduce forward and remove strafe above azimuth\" slider and the current azimuth to target.", true);

		protected float ControlStrafe(SteerPoint p)
		{
			if (Mathf.Abs(TargetPointAzi) > MoveWithinAzi)
			{
				// No strafe request is made here, and the returned 0 gives ControlRoll a zero
				// strafe term.
				return 0f;
			}

			float strafeOut = 0f;
			if (p.TargetPosition.Valid || p.ActualImpliedTravelDistance < YawLockDistance)
			{
				strafeOut = Common.StrafeControl.NewMeasurement(0f, -p.LocalLateralShift, GameTimer.Instance.TimeCache);
			}
			else
			{
				// Far from the waypoint, the goal is to cancel sideways speed rather than to reach
				// an offset.
				strafeOut = Common.StrafeControl.NewMeasurement(0f, p.LateralSpeed, GameTimer.Instance.TimeCache);
			}

			if (strafeOut > 0f)
			{
				C.MakeRequest(AiControlType.StrafeRight, strafeOut);
			}
			else
			{
				C.MakeRequest(AiControlType.StrafeLeft, 0f - strafeOut);
			}

			return strafeOut;
		}

		public override string StrafeUsage => _locFile.Get("String_StrafeUsage", "A POSITIVE control variable is strafe right. The set point is always 0. When above \"Yaw lock distance\" we cancel our lateral speed (using lateral speed as the process variable). When below \"Yaw lock distance\" the process variable is the left/right offset to the waypoint.", true);

		protected void ControlPitch(SteerPoint p, float forwardDrive)
		{
			float desiredPitch = 0f;
			if (p.PitchLocked && !IgnorePitchLock.Us)
			{
				desiredPitch = Angles.FixRot180To180(EulerRotationToEndOn.x);
			}
			else if (Math.Abs(forwardDrive) > 0.2f)
			{
				// Drives of 0.2 or less in size keep the target level. For example, with
				// PitchForForward 10 and a drive of 0.5, the target is 5°.
				desiredPitch = PitchForForward * forwardDrive;
			}

			float pitchOut = Common.PitchControl.NewMeasurement(desiredPitch, C.Pitch.FDeg, GameTimer.Instance.TimeCache);
			if (pitchOut < 0f)
			{
				C.MakeRequest(AiControlType.PitchUp, -pitchOut);
			}
			else
			{
				C.MakeRequest(AiControlType.PitchDown, pitchOut);
			}
		}

		public override string PitchUsage => _locFile.Get("String_PitchUsage", "The set point is the pitch we want and the process variable is the vehicle's current pitch. A POSITIVE control variable means a pitch down command and a NEGATIVE control variable means pitch up. When moving forwards or backwards more than 20% the pitch set point will come from \"Pitch for forwards...\" variable multiplied by the forward drive. Some behaviours specify the pitch to use as a set point and if that is the case then this maneouvre will comply.", true);

		protected void ControlRoll(SteerPoint p, float strafeDrive)
		{
			float desiredRoll = 0f;
			if (p.RollLocked)
			{
				desiredRoll = Angles.FixRot180To180(-EulerRotationToEndOn.z);
			}
			else if (RollForStrafe > 0f || p.ActualImpliedTravelDistance < YawLockDistance)
			{
				// For example, with RollForStrafe 10 and a strafe drive of -0.4, the roll target
				// is -4°.
				desiredRoll = RollForStrafe * strafeDrive;
			}

			float rollOut = Common.RollControl.NewMeasurement(desiredRoll, -C.Roll.FDeg, GameTimer.Instance.TimeCache);
			if (rollOut > 0f)
			{
				C.MakeRequest(AiControlType.RollRight, rollOut);
			}
			else
			{
				C.MakeRequest(AiControlType.RollLeft, 0f - rollOut);
			}
		}

		public override string RollUsage => _locFile.Get("String_RollUsage", "The set point is the roll we want and the process variable is the vehicle's current roll. A POSITIVE control variable means a roll right command and a NEGATIVE control variable means roll left. When strafing the roll set point will come from \"Roll for left/right....\" variable multiplied by the strafe drive. Some behaviours specify the roll to use as a set point and if that is the case then this maneouvre will comply.", true);

		protected void ControlYaw(SteerPoint p)
		{
			// The set point is 0 and the measured value is TargetPointAzi. A negative output goes
			// to YawRight, the reverse of ManoeuvreAirplane, which negates its heading error
			// instead.
			float yawOut = Common.YawControl.NewMeasurement(0f, TargetPointAzi, GameTimer.Instance.TimeCache);
			if (yawOut < 0f)
			{
				C.MakeRequest(AiControlType.YawRight, -yawOut);
			}
			else
			{
				C.MakeRequest(AiControlType.YawLeft, yawOut);
			}
		}

		public override string YawUsage => DefaultPidUsage.ZeroBasedYaw;

		protected void ControlAltitude(SteerPoint p)
		{
			// The same hover control as ManoeuvreAirplane, except the output is not returned
			// because nothing else here reads it.
			float altitudeOut = Common.HoverControl.NewMeasurement(p.GamePos.y, C.CentreOfMass.y, GameTimer.Instance.TimeCache);
			if (altitudeOut > 0f)
			{
				C.MakeRequest(AiControlType.HoverUp, altitudeOut);
			}
			else
			{
				C.MakeRequest(AiControlType.HoverDown, 0f - altitudeOut);
			}
		}

		public override string HoverUsage => DefaultPidUsage.DefaultHover;

		public override IConsoleUi LaunchUi(GuiActivateType type)
		{
			ManoeuvreHoverUi manoeuvreHoverUi = new ManoeuvreHoverUi(this);
			manoeuvreHoverUi.ActivateGui(type);
			return manoeuvreHoverUi;
		}

		public override MigratePack GetDefaultAdjustments()
		{
			return new MigratePack(AltRefType.Above)
			{
				MinimumAltitudeAboveWater = 20f,
				MinimumAltitudeAboveLand = 20f,
				MaximumAltitude = 600f
			};
		}
	}
}
