/*
 * Drives all six axes from one steer point on each tick. Strafe, forward/back and hover each feed
 * a measurement into their controller in Common, and the signed output is sent to one of a pair of
 * opposing requests. Roll is then held level, while pitch and yaw aim at a point LookAheadDistance
 * metres beyond the goal along RotationToEndOn. The constructor sets
 * IsUsingVelocityInsteadOfForward to default to false.
 */
using System;
using SeltaVel.Ai.Interfaces;
using SeltaVel.Ai.Modules.Adjustment;
using SeltaVel.Core.Modding;
using SeltaVel.Core.Serialisation.Parameters.Prototypes;
using SeltaVel.Core.Timing;
using SeltaVel.Core.Units;
using SeltaVel.Localisation;
using SeltaVel.Localisation.Runtime.FileManagers.Files;
using SeltaVel.Localisation.Widgets;
using SeltaVel.Ui.Consoles;
using SeltaVel.Ui.Displayer;
using UnityEngine;

namespace SeltaVel.Ai.Modules.Manoeuvre.Examples {



	[AiManoeuvre("###AI_Modules_Manoeuvre_SixAxis.Attribute_SixAxis", "ba06dbd3-54e6-429f-a0c6-dd971f2f8aa1", "Six axis", "A six axis controller for controlling roll, pitch, yaw, hover, strafe and forwards axes.", RoutineUsage.Standard)]
	public class ManoeuvreSixAxis : ManoeuvreAbstract
	{
		public static ILocFile _locFile;

		static ManoeuvreSixAxis()
		{
			_locFile = Loc.GetFile("AI_Modules_Manoeuvre_SixAxis");
		}

		public override string RollUsage { get; } =
			DefaultPidUsage.DefaultRoll;

		public override string PitchUsage { get; } =
			DefaultPidUsage.DefaultPitch;

		public override string YawUsage { get; } =
			DefaultPidUsage.ZeroBasedYaw;

		public override string ForwardUsage { get; } =
			_locFile.Get("String_Forward/BackwardControllerIsUsed",
				"The forward/backward controller is used to move us so that we are on our waypoint. A fake set point of 10 would aim us 10 meters past the waypoint." +
				" A constant output from the 'none' controller would provide a constant value for the forward/backward response axis");

		public override string StrafeUsage { get; } =
			_locFile.Get("String_ProvideAConstantValue",
				"The strafe controller is used to move us so that we are on our waypoint. A fake set point of 10 would aim us 10 meters to the right of the waypoint." +
				" A constant output from the 'none' controller would provide a constant value for the strafe response axis");

		public override string HoverUsage { get; } =
			DefaultPidUsage.DefaultHover;

		/// <summary>
		/// Clamped from 10 to 300 metres, default 50. Larger values aim the nose further along the
		/// end rotation rather than at the goal itself.
		/// </summary>
		[LocalSliderScraped(0u, "###AI_Modules_Manoeuvre_SixAxis.Attribute_LookAhead", "Look ahead {0}m", "Yaw and pitch can either be controlled by looking in the direction we have been told to look, or in the direction we have been told to move. The higher this value the more we will look in the direction we have been told to look.", 10f, 300f, 5f)]
		public VarFloatClamp LookAheadDistance
		{
			get;
			set;
		} = new VarFloatClamp(50f, 10f, 300f, NoLimitMode.NoLimits);

		public ManoeuvreSixAxis()
		{
			this.IconGuid.AlterDefault(new Guid("2754a2f9-2523-4837-a67f-a3a247aede97"));
			IsUsingVelocityInsteadOfForward.AlterDefault(false);
		}

		protected override void SteerHere(SteerPoint p)
		{
			// The set point is zero lateral offset. A negative output becomes a positive
			// StrafeRight request. Example: -0.4 requests StrafeRight 0.4, and 0.3 requests
			// StrafeLeft 0.3.
			float controlOut = this.Common.StrafeControl.NewMeasurement(0f, p.LocalLateralShift, GameTimer.Instance.TimeCache);
			if (controlOut < 0f)
			{
				C.MakeRequest(AiControlType.StrafeRight, -1f * controlOut);
			}
			else
			{
				C.MakeRequest(AiControlType.StrafeLeft, controlOut);
			}
			// The forward offset of the goal is measured against zero. Negative output thrusts
			// forward and positive thrusts backward, so each request always gets a non-negative
			// magnitude.
			controlOut = this.Common.ForwardBackwardControl.NewMeasurement(0f, p.LocalPos.z, GameTimer.Instance.TimeCache);
			if (controlOut < 0f)
			{
				C.MakeRequest(AiControlType.ThrustForward, -1f * controlOut);
			}
			else
			{
				C.MakeRequest(AiControlType.ThrustBackward, controlOut);
			}
			// Hover uses the opposite arrangement: the goal height is the set point and our height
			// is the measurement, and a positive output means up.
			controlOut = this.Common.HoverControl.NewMeasurement(p.GamePos.y, p.OurPos.y, GameTimer.Instance.TimeCache);
			if (controlOut > 0f)
			{
				C.MakeRequest(AiControlType.HoverUp, controlOut);
			}
			else
			{
				C.MakeRequest(AiControlType.HoverDown, -1f * controlOut);
			}
			this.Common.RollPlatformToThisPlatformRollAngle(Angle.Zero, p, GameTimer.Instance.TimeCache);
			// Example: for a goal at the origin with an end rotation facing +z and the default of
			// 50, the aim point is (0, 0, 50). Its x component drives yaw and its y component
			// drives pitch.
			Vector2 aimAzEl = p.AzElOfPointAfterEndPoint(this.LookAheadDistance.Us);
			float aimAzimuth = aimAzEl.x;
			this.Common.PitchPlatformToThisPitchAngle(new Angle(aimAzEl.y, AngleUnit.Degrees), p, GameTimer.Instance.TimeCache);
			// An azimuth is driven toward zero; a negative output yaws right with its magnitude,
			// otherwise yaw left.
			controlOut = this.Common.YawControl.NewMeasurement(0f, aimAzimuth, GameTimer.Instance.TimeCache);
			if (controlOut < 0f)
			{
				C.MakeRequest(AiControlType.YawRight, -1f * controlOut);
				return;
			}
			C.MakeRequest(AiControlType.YawLeft, controlOut);
		}

		public override void OnMovementDisabled()
		{
		}

		public override IConsoleUi LaunchUi(GuiActivateType activationType)
		{
			var sixAxisUi = new SixAxisUi(this);
			sixAxisUi.ActivateGui(activationType);
			return sixAxisUi;
		}

		public override MigratePack GetDefaultAdjustments()
		{
			// A pack with only the reference type set, giving no altitude limits.
			return new MigratePack(AltRefType.Above);
		}
	}
}
