// Stand-in for the game host: the variable controller (a PID), saved with its owner.
using System;
using SeltaVel.Core.Serialisation.Parameters.Prototypes;
using SeltaVel.Core.Widgets;

namespace SeltaVel.Core.Control
{
	public enum VariableControllerType
	{
		Pid,
		Proportional
	}

	/// <summary>A PID controller whose output is clamped to -1..1. The fake set point settings bound the editor's test set point.</summary>
	public class VariableControllerMaster : PrototypeSystem
	{
		private float _integral;
		private float _lastError;
		private float _lastTime = float.NaN;

		public VariableControllerMaster(uint id) : base(id)
		{
		}

		[Variable(1u, "Type", "Controller type")]
		public Var<VariableControllerType> TypeVar { get; set; } = new Var<VariableControllerType>(VariableControllerType.Pid);

		[Variable(2u, "Proportional gain", "Output per unit of error")]
		public Var<float> Kp { get; set; } = new Var<float>(0.05f);

		[Variable(3u, "Integral time", "Seconds for the integral to match the proportional term; 0 turns it off")]
		public Var<float> IntegralTime { get; set; } = new Var<float>(0f);

		[Variable(4u, "Derivative time", "Seconds of look-ahead on the error's rate of change")]
		public Var<float> DerivativeTime { get; set; } = new Var<float>(0.1f);

		public VariableControllerType Type => TypeVar.Us;

		public float MaximumOfFakeSetPoint { get; set; }
		public float MinimumOfFakeSetPoint { get; set; }
		public float IncrementOfFakeSetPoint { get; set; }

		/// <summary>Feeds one measurement at game time 'time' and returns the output for error setPoint - measurement.</summary>
		public float NewMeasurement(float setPoint, float measurement, float time)
		{
			float error = setPoint - measurement;
			float dt = float.IsNaN(_lastTime) ? 0f : time - _lastTime;
			float output = Kp.Us * error;
			if (Type == VariableControllerType.Pid)
			{
				if (dt > 0f)
				{
					if (IntegralTime.Us > 0f)
					{
						_integral = Math.Clamp(_integral + error * dt / IntegralTime.Us, -1f / Math.Max(Kp.Us, 1E-06f), 1f / Math.Max(Kp.Us, 1E-06f));
						output += Kp.Us * _integral;
					}
					output += Kp.Us * DerivativeTime.Us * (error - _lastError) / dt;
				}
			}
			_lastError = error;
			_lastTime = time;
			return Math.Clamp(output, -1f, 1f);
		}
	}
}
