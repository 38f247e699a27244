/*
 * Flies a conventional aircraft toward a steer point on each tick. SteerHere always requests full
 * forward thrust, then TurnToZero chooses between a bank turn and levelling out with yaw, and its
 * result tells ChangeEleForWaypoint whether a steep roll should hand nose control over to yaw. Two
 * GameTime timers, shared by CanBankTurn and NotNeedingBankTurn, hold off a new bank for 1.5
 * seconds after a bank that was active within the last second ends. The three Variable settings
 * set the azimuth that triggers banking, the bank angle, and the altitude limits returned by
 * GetDefaultAdjustments.
 */
using System;
using SeltaVel.Ai.Interfaces;
using SeltaVel.Ai.Modules.Adjustment;
using SeltaVel.Core.Help;
using SeltaVel.Core.Modding;
using SeltaVel.Core.Serialisation.Parameters.Prototypes;
using SeltaVel.Core.Timing;
using SeltaVel.Core.Units;
using SeltaVel.Core.Widgets;
using SeltaVel.FromTheDepths.Game.UserInterfaces;
using SeltaVel.Localisation;
using SeltaVel.Localisation.Runtime.FileManagers.Files;
using SeltaVel.Ui.Consoles;
using SeltaVel.Ui.Displayer;
using SeltaVel.Ui.Tips;
using UnityEngine;


namespace SeltaVel.Ai.Modules.Manoeuvre.Examples.Ftd
{
	[AiManoeuvre("###AI_Modules_Manoeuvre_FtdAerialMovement.Attribute_Plane", "e5968a61-59a3-428b-87f4-ef9fff7fc1b3", "Plane", "Provides motion for traditional aircraft builds.", RoutineUsage.Standard)]
	public class FtdAerialMovement : ManoeuvreAbstract
	{
		public static ILocFile _locFile;

		static FtdAerialMovement()
		{
			_locFile = Loc.GetFile("AI_Modules_Manoeuvre_FtdAerialMovement");
		}

		public override IConsoleUi LaunchUi(GuiActivateType activationType)
		{
			var aerialAiManoeuvreUi = new AerialAiManoeuvreUi(this);
			aerialAiManoeuvreUi.ActivateGui(activationType);
			return aerialAiManoeuvreUi;
		}

		/// <summary>
		/// Only Upper is read in this class: an azimuth at or beyond plus or minus Upper degrees
		/// (default 50) starts a bank turn.
		/// </summary>
		[Variable(1u)]
		public VarVector2Pair AngleBeforeTurnAndRollUse
		{
			get;
			set;
		} = new VarVector2Pair(new Vector2(10f, 50f), 0f);

		/// <summary>
		/// Bank angle in degrees for turns (default 100, reduced to 75 while nosing down). It also
		/// scales the pitch gate in RollTo (half of it, 50° by default) and the steep-roll test in
		/// ChangeEleForWaypoint (40%, 40° by default).
		/// </summary>
		[Variable(2u)]
		public Var<float> RollToExtremeAngle
		{
			get;
			set;
		} = new Var<float>(100f);

		/// <summary>
		/// Lower becomes the minimum altitude over both land and water, and Upper doubled becomes
		/// the maximum, so the default pair 20 and 50 gives a maximum of 100.
		/// </summary>
		[Variable(3u)]
		public VarVector2Pair MinimumAndCruiseAltitude
		{
			get;
			set;
		} = new VarVector2Pair(new Vector2(20f, 50f), 10f);

		public override string RollUsage { get; } =
			_locFile.Get("String_SettingAFakeSetPoint",
				"The roll controller will be used to roll the vehicle to specific angles (as defined above). Setting a fake set point will replace these specific angles");

		public override string PitchUsage { get; } =
			_locFile.Get("String_PlaneIsSufficientlyFlat", "When the plane is sufficiently flat ") +
			DefaultPidUsage.DefaultPitch;

		public override string YawUsage { get; } =
			_locFile.Get("String_NotRolling", "When we are not rolling to turn ") +
			DefaultPidUsage.ZeroBasedYaw;

		public override string HoverUsage { get; } =
			DefaultPidUsage.DefaultHover;

		/// <summary>
		/// Stamped on every tick that CanBankTurn allows a bank, so it reads how long ago banking
		/// was last active.
		/// </summary>
		private GameTime _lastBankTurn = new GameTime();

		/// <summary>
		/// Once stamped, this blocks new banks until its Since reaches 1.5 seconds, and it is unset
		/// again when a bank is allowed.
		/// </summary>
		private GameTime _disallowNewBank = new GameTime();

		public FtdAerialMovement()
		{
			this.IconGuid.AlterDefault(new Guid("fe10f3dc-b45c-451c-8f18-b56899bd0634"));
			this.WanderDistance.AlterDefault(50f);
		}

		public override bool ExternalMessage(MessageType type, float val)
		{
			return false;
		}

		/// <summary>
		/// TurnToZero must run first, because its result decides whether pitch is corrected by the
		/// elevators or by yaw.
		/// </summary>
		protected override void SteerHere(SteerPoint point)
		{
			C.MakeRequest(AiControlType.ThrustForward, 1f);
			bool rollingToTurn = this.TurnToZero(point);
			this.ChangeEleForWaypoint(point, rollingToTurn);
		}

		public override void OnMovementDisabled()
		{
		}

		/// <summary>
		/// While the vehicle is heavily rolled, yaw moves the nose vertically. The sign of the roll
		/// and the sign of the wanted elevation together pick the direction: negative roll with
		/// negative elevation yaws right, negative roll with non-negative elevation yaws left, and
		/// the opposite holds for non-negative roll.
		/// </summary>
		public void YawToAffectPitchDuringTurn(SteerPoint point, float elevToUse)
		{
			if (point.PlatformRollAngle < 0f)
			{
				if (elevToUse < 0f)
				{
					this.C.MakeRequest(AiControlType.YawRight, 1f);
					this.Messenger.Write(FtdAerialMovement._locFile.Get("Display_YawRightNoseUpInTurn", "Yaw right to nose up in turn"));
					return;
				}
				this.C.MakeRequest(AiControlType.YawLeft, 1f);
				this.Messenger.Write(FtdAerialMovement._locFile.Get("Display_YawLeftNoseDownInTurn", "Yaw left to nose down in turn"));
				return;
			}
			else
			{
				if (elevToUse < 0f)
				{
					this.C.MakeRequest(AiControlType.YawLeft, 1f);
					this.Messenger.Write(FtdAerialMovement._locFile.Get("Display_YawLeftNoseUpInTurn", "Yaw left to nose up in turn"));
					return;
				}
				this.C.MakeRequest(AiControlType.YawRight, 1f);
				this.Messenger.Write(FtdAerialMovement._locFile.Get("Display_YawRightNoseDownInTurn", "Yaw right to nose down in turn"));
				return;
			}
		}

		public void RollTo(SteerPoint point, Angle rollTo, bool elevate)
		{
			// Roll is always commanded toward the target. Full pitch-up is added only for turns,
			// once the roll is within 15° of the target and the pitch magnitude is under half of
			// RollToExtremeAngle. Example: target 100 with roll 90 and pitch 20 pulls up, because
			// 10 < 15 and 20 < 50.
			this.Common.RollPlatformToThisPlatformRollAngle(rollTo, point, GameTimer.Instance.TimeCache);
			if (elevate && Mathf.Abs(rollTo.FDeg - point.PlatformRollAngle) < 15f && Mathf.Abs(point.PlatformPitchAngle) < (float)this.RollToExtremeAngle * 0.5f)
			{
				this.C.MakeRequest(AiControlType.PitchUp, 1f);
				this.Messenger.Write(FtdAerialMovement._locFile.Format("Display_Roll", "Roll {0}°, elevating to turn.", new object[]
				{
					Rounding.R0(point.PlatformRollAngle)
				}));
			}
		}

		/// <summary>
		/// This call has side effects: on success it clears the hold-off and refreshes
		/// _lastBankTurn, so it must only be evaluated when a bank is really wanted.
		/// </summary>
		private bool CanBankTurn()
		{
			if (this._disallowNewBank.Since < 1.5f)
			{
				return false;
			}
			this._disallowNewBank.Unset();
			this._lastBankTurn.Now();
			return true;
		}

		private void NotNeedingBankTurn()
		{
			// If a bank was active within the last second and no hold-off is running, the hold-off
			// starts now. Example: a bank ends because azimuth drops under the threshold, and no
			// new bank is possible for 1.5 seconds.
			if (this._lastBankTurn.Since < 1f && !this._disallowNewBank.HasBeenSet())
			{
				this._disallowNewBank.Now();
			}
		}

		public bool TurnToZero(SteerPoint point)
		{
			// Example: with the default 100, a nose-down pitch (PlatformPitchAngle > 0) banks to
			// 75° instead of 100°.
			float bankAngle = (float)this.RollToExtremeAngle * (point.IsNosingDown(0f) ? 0.75f : 1f);
			// The && short-circuits, so CanBankTurn runs only when the azimuth is past the
			// threshold.
			if (point.Azimuth >= this.AngleBeforeTurnAndRollUse.Upper && this.CanBankTurn())
			{
				this.Messenger.Write(FtdAerialMovement._locFile.Format("Display_RightTurn", "Rolling to {0}° for right turn", new object[]
				{
					Rounding.R0(bankAngle)
				}));
				this.RollTo(point, new Angle(bankAngle, AngleUnit.Degrees), true);
				return true;
			}
			if (point.Azimuth <= -this.AngleBeforeTurnAndRollUse.Upper && this.CanBankTurn())
			{
				this.Messenger.Write(FtdAerialMovement._locFile.Format("Display_LeftTurn", "Rolling to {0}° for left turn", new object[]
				{
					Rounding.R0(-bankAngle)
				}));
				this.RollTo(point, new Angle(-bankAngle, AngleUnit.Degrees), true);
				return true;
			}
			// On the level-out path the wings are rolled back to zero without pulling up, and yaw
			// alone corrects the remaining azimuth.
			this.NotNeedingBankTurn();
			this.RollTo(point, Angle.Zero, false);
			AiControlType yawRequest = this.Common.CancelYawToTarget(new Angle(point.Azimuth, AngleUnit.Degrees));
			if (yawRequest == AiControlType.YawLeft)
			{
				this.Messenger.Write(FtdAerialMovement._locFile.Get("Display_YawLeft", "Leveling out to yaw left"));
			}
			else if (yawRequest == AiControlType.YawRight)
			{
				this.Messenger.Write(FtdAerialMovement._locFile.Get("Display_YawRight", "Leveling out to yaw right"));
			}
			else
			{
				this.Messenger.Write(FtdAerialMovement._locFile.Get("Display_SteadyFlight", "Leveling out for steady flight"));
			}
			return false;
		}

		public void ChangeEleForWaypoint(SteerPoint point, bool rollingToTurn)
		{
			// The altitude is captured before HoverToAltitude. If the point's altitude differs
			// after that call, the elevation is recomputed for the captured altitude instead of
			// using the precomputed value.
			float altitudeAboveMeanSeaLevel = point.AltitudeAboveMeanSeaLevel;
			this.Common.HoverToAltitude(point, altitudeAboveMeanSeaLevel);
			float elev = point.ElevationForAltitudeComponentOnly;
			if (altitudeAboveMeanSeaLevel != point.AltitudeAboveMeanSeaLevel)
			{
				elev = point.CalcElevationAngleForThisAltitude(altitudeAboveMeanSeaLevel);
			}
			// Pitch is handed to yaw when the roll magnitude is at least 40% of RollToExtremeAngle
			// during a turn, or above 60° in any case. With the default of 100, a 45° roll while
			// turning qualifies, and so does a 65° roll while levelling out.
			if ((Mathf.Abs(point.PlatformRollAngle) >= (float)this.RollToExtremeAngle * 0.4f && rollingToTurn) || Mathf.Abs(point.PlatformRollAngle) > 60f)
			{
				this.Messenger.Write(FtdAerialMovement._locFile.Get("Display_Steady", "Steady the nose during turn"));
				this.YawToAffectPitchDuringTurn(point, elev);
				return;
			}
			AiControlType pitchRequest = this.Common.ChangePitchToHitTarget(point, elev);
			if (pitchRequest == AiControlType.PitchUp)
			{
				this.Messenger.Write(FtdAerialMovement._locFile.Get("Display_NoseUp", "Nose up to hit waypoint"));
				return;
			}
			if (pitchRequest == AiControlType.PitchDown)
			{
				this.Messenger.Write(FtdAerialMovement._locFile.Get("Display_NoseDown", "Nose down to hit waypoint"));
			}
		}

		public override MigratePack GetDefaultAdjustments()
		{
			// Minimums refer to height above the surface.
			return new MigratePack(AltRefType.Above)
			{
				MinimumAltitudeAboveLand = new float?(this.MinimumAndCruiseAltitude.Lower),
				MinimumAltitudeAboveWater = new float?(this.MinimumAndCruiseAltitude.Lower),
				MaximumAltitude = new float?(this.MinimumAndCruiseAltitude.Upper * 2f)
			};
		}


    }

}
