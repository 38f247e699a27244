/*
 * Gives every controller a steady, simple job so each one can be tuned in isolation. Every five
 * seconds it captures the vehicle's level heading and position as a reference frame. Each tick,
 * strafe holds the sideways offset in that frame at 0, forward chases a point 10000 m ahead, and
 * hover holds the target height. Roll holds level, pitch follows the elevation, and yaw holds the
 * captured heading.
 */
using SeltaVel.Ai.Interfaces;
using SeltaVel.Ai.Modules.Adjustment;
using SeltaVel.Ai.Modules.Manoeuvre;
using SeltaVel.Core.Help;
using SeltaVel.Core.Modding;
using SeltaVel.Core.Serialisation.Parameters.Prototypes;
using SeltaVel.Core.Timing;
using SeltaVel.Core.Units;
using SeltaVel.Core.Widgets;
using SeltaVel.Localisation;
using SeltaVel.Localisation.Runtime.FileManagers.Files;
using SeltaVel.Modding;
using UnityEngine;

namespace SeltaVel.Ai.Modules.Manoeuvre
{
	[AiManoeuvre("###AI_Modules_Manoeuvre_PidTuning.Attribute_PIDTuning", "c08ca3cb-7034-4ad5-a387-8f9c39b475bb", "PID Tuning", "A manoeuvre that uses all of the PIDs in such a way that makes them easy to tune", RoutineUsage.Nothing)]
	public class ManoeuvrePidTuning : ManoeuvreAbstract
	{
		public static ILocFile _locFile;

		static ManoeuvrePidTuning()
		{
			_locFile = Loc.GetFile("AI_Modules_Manoeuvre_PidTuning");
		}

		private GameTime _time = new GameTime();

		private float _yaw;

		private Vector3 _pointMoveFrom = Vector3.zero;

		private Quaternion _directionQuaternion;

		public override void OnMovementDisabled()
		{
		}

		public override MigratePack GetDefaultAdjustments()
		{
			return null;
		}

		protected override void SteerHere(SteerPoint p)
		{
			// The frame is refreshed once more than 5 seconds have passed since _time was last
			// stamped, so the reference follows the vehicle as it moves.
			if (_time.Since > 5f)
			{
				GetDirection();
				_time.Now();
			}

			// In this frame, x is the sideways offset from the reference line and z is the
			// distance travelled along it.
			Vector3 localPos = Transforms.GlobalToLocal(p.OurPos, _pointMoveFrom, _directionQuaternion);
			float strafeOut = Common.StrafeControl.NewMeasurement(0f, localPos.x, GameTimer.Instance.TimeCache);
			if (strafeOut < 0f)
			{
				C.MakeRequest(AiControlType.StrafeLeft, -strafeOut);
			}
			else
			{
				C.MakeRequest(AiControlType.StrafeRight, strafeOut);
			}

			// The far set point keeps forward thrust demanded for as long as z stays below 10000.
			float forwardOut = Common.ForwardBackwardControl.NewMeasurement(10000f, localPos.z, GameTimer.Instance.TimeCache);
			if (forwardOut < 0f)
			{
				C.MakeRequest(AiControlType.ThrustBackward, -forwardOut);
			}
			else
			{
				C.MakeRequest(AiControlType.ThrustForward, forwardOut);
			}

			float hoverOut = Common.HoverControl.NewMeasurement(p.GamePos.y, p.OurPos.y, GameTimer.Instance.TimeCache);
			if (hoverOut > 0f)
			{
				C.MakeRequest(AiControlType.HoverUp, hoverOut);
			}
			else
			{
				C.MakeRequest(AiControlType.HoverDown, 0f - hoverOut);
			}

			Common.RollPlatformToThisPlatformRollAngle(Angle.Zero, p, GameTimer.Instance.TimeCache);
			Common.PitchPlatformToThisPitchAngle(new Angle(p.ElevationForAltitudeComponentOnly, AngleUnit.Degrees), p, GameTimer.Instance.TimeCache);
			Common.YawToWorldAngle(p, _yaw);
		}

		private void GetDirection()
		{
			Vector3 forward = C.SafeRotation * Vector3.forward;
			// Flattening the forward vector keeps the frame horizontal whatever the vehicle's
			// pitch.
			forward.y = 0f;
			forward.Normalize();
			_pointMoveFrom = C.CentreOfMass;
			_directionQuaternion = Quaternion.LookRotation(forward);
			_yaw = _directionQuaternion.eulerAngles.y;
		}
	}
}
