/*
 * Drives ships and tanks toward a steer point by turning it into roll, hover, pitch, yaw and
 * thrust requests on C. Each SteerHere call first asks IdlingModule whether the vehicle should
 * idle near the end of the path, levels roll through Common, and optionally hovers at the point's
 * sea-level altitude. When idling, it only yaws to the final heading and, if enabled, holds the
 * ideal pitch. Otherwise it scales forward thrust down for pitch error and large azimuth, or
 * requests full reverse thrust. It then steers with TurnToZero or TurnTo180, chosen by the sign of
 * forward velocity.
 */
using SeltaVel.Ai.Interfaces;
using SeltaVel.Ai.Modules.Adjustment;
using SeltaVel.Ai.Modules.Maneouver.Examples.Ftd;
using SeltaVel.Ai.Modules.Manoeuvre;
using SeltaVel.Core.Control;
using SeltaVel.Core.Help;
using SeltaVel.Core.Modding;
using SeltaVel.Core.Serialisation.Parameters.Prototypes;
using SeltaVel.Core.Timing;
using SeltaVel.Core.Units;
using SeltaVel.Localisation;
using SeltaVel.Localisation.Runtime.FileManagers.Files;
using SeltaVel.Localisation.Widgets;
using SeltaVel.Ui.Consoles;
using SeltaVel.Ui.Displayer;
using System;
using UnityEngine;

namespace SeltaVel.Ai.Modules.Manoeuvre.Examples.Ftd
{
	[AiManoeuvre("###AI_Modules_Manoeuvre_FtdNavalAndLandManoeuvre.Attribute_ShipOrTank", "77c3bd99-8f06-4644-a800-ade095297e3c", "Ship or tank", "Provides a range of functionality for moving ships and tanks.", RoutineUsage.ByAi)]
	public class FtdNavalAndLandManoeuvre : ManoeuvreAbstract
	{
		static FtdNavalAndLandManoeuvre()
		{
			FtdNavalAndLandManoeuvre._locFile = Loc.GetFile("AI_Modules_Manoeuvre_FtdNavalAndLand");
		}

		public FtdNavalAndLandManoeuvre()
		{
			this.IconGuid.AlterDefault(new Guid("0da4880d-37da-4242-95ec-effb232c0f36"));
			this.IsUsingVelocityInsteadOfForward.AlterDefault(false);
		}

		[LocalSliderScraped(0u, "###AI_Modules_Manoeuvre_FtdNavalAndLand.Attribute_HoverHeight", "Hover height", "If hovering is enabled pick a height to hover at, and then assign equipment to listen to the 'hover axis'.", -100f, 100f, 0.1f, 0f)]
		public VarFloatClamp HoverHeight
		{
			get;
			set;
		} = new VarFloatClamp(0f, -100f, 100f, (NoLimitMode)0);

		[LocalVariableScraped(1u, "###AI_Modules_Manoeuvre_FtdNavalAndLand.Attribute_AllowHover", "Allow hover", "If toggled then the AI will use equipment listening to the 'hover axis' to hover above the terrain/sea. Change the altitude settings in the Adjustments tab of the AI interface to get a consistent altitude request.")]
		public Var<bool> AllowHover
		{
			get;
			set;
		} = new Var<bool>(false);

		[LocalSliderScraped(2u, "###AI_Modules_Manoeuvre_FtdNavalAndLand.Attribute_IdealPitchAngle", "Ideal Pitch Angle {0} [°]", "Pick a pitch angle to aim for. If 'Use Pitch Controls' is not selected then the vehicle will slow down when the angle becomes too great.", -45f, 45f, 0.1f, 0f)]
		public VarFloatClamp IdealPitch
		{
			get;
			set;
		} = new VarFloatClamp(15f, -45f, 45f, (NoLimitMode)0);

		[LocalVariableScraped(3u, "###AI_Modules_Manoeuvre_FtdNavalAndLand.Attribute_UsePitchControls", "Use Pitch Controls", "If toggled then the AI will try to achieve the ideal pitch by using equipment listening to the 'pitch axis'. If not selected it will just modulate the throttle to try and keep pitch within limits.")]
		public Var<bool> UsePitchControls
		{
			get;
			set;
		} = new Var<bool>(false);

		[LocalSliderScraped(4u, "###AI_Modules_Manoeuvre_FtdNavalAndLand.Attribute_IdleDistance", "Idle distance {0}m", "The distance below which the vehicle will stop moving towards the final waypoint. It will only stop once the distance from the waypoint starts to increase.", 0f, 200f, 1f)]
		public Var<float> TarryDistance
		{
			get;
			set;
		} = new Var<float>(50f);

		public override string RollUsage
		{
			get;
		} = DefaultPidUsage.DefaultRoll;

		public override string PitchUsage
		{
			get;
		} = FtdNavalAndLandManoeuvre._locFile.Get("String_IdealPitchValue", "If the 'use pitch controls' toggle is checked then the pitch controller will be used to achieve the ideal pitch value through the use of the pitch response axis. If it's not toggled then it will be used to determine an appropriate speed to stop the boat from flipping.", true);

		public override string YawUsage
		{
			get;
		} = DefaultPidUsage.ZeroBasedYaw;

		public override string HoverUsage
		{
			get;
		} = FtdNavalAndLandManoeuvre._locFile.Get("String_AllowHoverToggleIsSelected", "If the allow hover toggle is selected the hover controller will be used to achieve an altitude above sea/land (modify the 'adjuster' to make sure waypoints are above ground/sea level). If a fake set point is provided it will be used as a permanent height above mean sea level to achieve.", true);

		protected override void SteerHere(SteerPoint point)
		{
			// The idle decision compares the implied travel distance with TarryDistance (default
			// 50 m), and every branch below depends on it.
			bool isIdling = this.IdlingModule.RunLogic(point.ActualImpliedTravelDistance, this.TarryDistance.Us);
			this.Common.RollPlatformToThisPlatformRollAngle(Angle.Zero, point, GameTimer.Instance.TimeCache);
			if (this.AllowHover.Us)
			{
				float altitudeAboveMeanSeaLevel = point.AltitudeAboveMeanSeaLevel;
				this.Common.HoverToAltitude(point, altitudeAboveMeanSeaLevel);
			}
			if (isIdling)
			{
				Messenger.Write("Idling at the end of the path");
				// While idling, only the yaw of the end rotation is used, so the vehicle turns on
				// the spot to its final heading.
				this.Common.YawToWorldAngle(point, point.RotationToEndOn.eulerAngles.y);
				if (this.UsePitchControls.Us)
				{
					// The setpoint is the negated ideal pitch compared against PlatformPitchAngle;
					// a negative output asks for pitch up and a positive one for pitch down, with
					// the absolute value as strength.
					float pitchRequest = this.Common.PitchControl.NewMeasurement(-this.IdealPitch.Us, point.PlatformPitchAngle, GameTimer.Instance.TimeCache);
					if (pitchRequest < 0f)
					{
						this.C.MakeRequest(AiControlType.PitchUp, Mathf.Abs(pitchRequest));
					}
					else
					{
						this.C.MakeRequest(AiControlType.PitchDown, Mathf.Abs(pitchRequest));
					}
				}
			}
			else
			{
				// The controller is always updated here, because without pitch controls its output
				// becomes a throttle limit instead of a pitch request.
				float pitchFactor = this.Common.PitchControl.NewMeasurement(-this.IdealPitch.Us, point.PlatformPitchAngle, GameTimer.Instance.TimeCache);
				if (this.UsePitchControls.Us)
				{
					if (pitchFactor < 0f)
					{
						this.C.MakeRequest(AiControlType.PitchUp, Mathf.Abs(pitchFactor));
					}
					else
					{
						this.C.MakeRequest(AiControlType.PitchDown, Mathf.Abs(pitchFactor));
					}
					// When pitch is handled by the pitch axis, it no longer limits throttle.
					pitchFactor = 1f;
				}
				else if (pitchFactor > 0f)
				{
					// Only positive outputs throttle back. Example: 0.6 gives 1-0.3=0.7, and any
					// output of 2 or more gives 0, cutting forward thrust.
					pitchFactor = Clamping.Clamp01(1f - Mathf.Abs(pitchFactor * 0.5f));
				}
				else
				{
					pitchFactor = 1f;
				}
				if (point.Reverse)
				{
					this.C.MakeRequest(AiControlType.ThrustBackward, 1f);
				}
				else
				{
					// Maps |azimuth| from 50° (full throttle) down to 135° (0.2); the clamp keeps
					// angles outside that span within 0.2–1. Example: 92.5° gives 0.6.
					float azimuthThrottle = Interp.TwoPoints(new Vector2(50f, 1f), new Vector2(135f, 0.2f), Mathf.Abs(point.Azimuth));
					azimuthThrottle = Mathf.Clamp(azimuthThrottle, 0.2f, 1f);
					// The lower of the pitch and azimuth limits wins. Example: a pitch limit of
					// 0.7 with an azimuth limit of 0.6 requests 0.6.
					this.C.MakeRequest(AiControlType.ThrustForward, Mathf.Min(pitchFactor, azimuthThrottle));
				}
				// While moving forward, the PID drives azimuth to zero; at zero or negative
				// forward velocity, the fixed full-rate TurnTo180 is used instead.
				if (this.C.iVelocities.ForwardVelocity > 0f)
				{
					this.TurnToZero(point.Azimuth);
				}
				else
				{
					this.TurnTo180(point.Azimuth);
				}
			}
		}

		public override void OnMovementDisabled()
		{
		}

		/// <summary>
		/// Wraps roll into the range from -180 up to but not including 180 degrees before a PID
		/// toward level. Example: 350 becomes -10. It acts only when the roll controller type is
		/// Pid.
		/// </summary>
		private void ControlRoll()
		{
			if (this.Common.RollControl.Type == VariableControllerType.Pid)
			{
				float rollAngle = this.C.Roll.FDeg;
				if (rollAngle >= 180f)
				{
					rollAngle -= 360f;
				}
				float rollRequest = this.Common.RollControl.NewMeasurement(0f, rollAngle, GameTimer.Instance.TimeCache);
				if (rollRequest < 0f)
				{
					this.C.MakeRequest(AiControlType.RollRight, -rollRequest);
				}
				else
				{
					this.C.MakeRequest(AiControlType.RollLeft, rollRequest);
				}
			}
		}

		/// <summary>
		/// A positive controller output yaws left and a negative one yaws right; an output of
		/// exactly zero sends no request.
		/// </summary>
		public void TurnToZero(float azi)
		{
			float yawRequest = this.Common.YawControl.NewMeasurement(0f, azi, GameTimer.Instance.TimeCache);
			if (yawRequest > 0f)
			{
				this.C.MakeRequest(AiControlType.YawLeft, yawRequest);
			}
			else if (yawRequest < 0f)
			{
				this.C.MakeRequest(AiControlType.YawRight, -yawRequest);
			}
		}

		/// <summary>
		/// Any non-negative azimuth yaws full left and any negative one yaws full right, with no
		/// proportional control.
		/// </summary>
		public void TurnTo180(float azi)
		{
			if (azi >= 0f)
			{
				this.C.MakeRequest(AiControlType.YawLeft, 1f);
			}
			else if (azi <= 0f || azi >= 181f)
			{
				this.C.MakeRequest(AiControlType.YawRight, 1f);
			}
		}

		public override IConsoleUi LaunchUi(GuiActivateType activationType)
		{
			FtdNavalAndLandManoeuvreUi ftdNavalAndLandManoeuvreUi = new FtdNavalAndLandManoeuvreUi(this);
			ftdNavalAndLandManoeuvreUi.ActivateGui(activationType);
			return ftdNavalAndLandManoeuvreUi;
		}

		/// <summary>
		/// Default adjustments keep waypoints on the water surface or ground with a 100 m turning
		/// circle and a 50 m ceiling.
		/// </summary>
		public override MigratePack GetDefaultAdjustments()
		{
			return new MigratePack(AltRefType.OnWater)
			{
				DepthOfWater = new float?(30f),
				TurningCircle = new float?(100f),
				MinimumAltitudeAboveLand = new float?(0f),
				MinimumAltitudeAboveWater = new float?(0f),
				MaximumAltitude = new float?(50f)
			};
		}

		/// <summary>
		/// Belongs to this manoeuvre instance and is queried at the start of every SteerHere call.
		/// </summary>
		public IdleDistanceModule IdlingModule = new IdleDistanceModule();

		public static ILocFile _locFile;
	}
}
