// Stand-in for the game host: the game clock, stopwatches, tickers and time steps.
using System;

namespace SeltaVel.Core.Timing
{
	/// <summary>The game clock. The host advances it once per physics step.</summary>
	public class GameTimer
	{
		public static GameTimer Instance { get; } = new GameTimer();

		/// <summary>Game time in seconds at the current step.</summary>
		public float TimeCache { get; private set; }

		public ulong FrameCounter { get; private set; }

		public void Advance(float deltaTime)
		{
			TimeCache += deltaTime;
			FrameCounter++;
		}
	}

	public interface ISectorTimeStep
	{
		float DeltaTime { get; }
	}

	public interface ITimeStep
	{
	}

	public interface ITicker
	{
		bool CheckAndReset();
	}

	/// <summary>True once per period of game time; true at the first check.</summary>
	public class Ticker_GameTime : ITicker
	{
		private readonly float _period;
		private float _last = float.NegativeInfinity;

		public Ticker_GameTime(float period)
		{
			_period = period;
		}

		public bool CheckAndReset()
		{
			float now = GameTimer.Instance.TimeCache;
			if (now - _last >= _period)
			{
				_last = now;
				return true;
			}
			return false;
		}
	}

	public static class GameEvents
	{
		public static UserInputInterfaceState UserInputInterface { get; } = new UserInputInterfaceState();
		public static CallbackQueue Callbacks { get; } = new CallbackQueue();

		public class UserInputInterfaceState
		{
			public SeltaVel.Core.Enumerations.UserInputModes Mode { get; set; }
			public bool DrawPaths { get; set; }
		}

		/// <summary>Work handed to the main thread; the host runs it with RunQueued.</summary>
		public class CallbackQueue
		{
			private readonly System.Collections.Generic.Queue<SeltaVel.Core.Threading.Callbacks.ICallback> _queue = new System.Collections.Generic.Queue<SeltaVel.Core.Threading.Callbacks.ICallback>();

			public void DispatchToMainThread(SeltaVel.Core.Threading.Callbacks.ICallback callback)
			{
				lock (_queue)
				{
					_queue.Enqueue(callback);
				}
			}

			public int RunQueued()
			{
				int n = 0;
				while (true)
				{
					SeltaVel.Core.Threading.Callbacks.ICallback c;
					lock (_queue)
					{
						if (_queue.Count == 0)
						{
							return n;
						}
						c = _queue.Dequeue();
					}
					c.Do();
					n++;
				}
			}
		}
	}
}

namespace SeltaVel.Core.Widgets
{
	using SeltaVel.Core.Timing;

	/// <summary>A stopwatch on the game clock.</summary>
	public class GameTime
	{
		private float? _stamp;

		public float Since => _stamp.HasValue ? GameTimer.Instance.TimeCache - _stamp.Value : float.MaxValue;
		public bool HasBeenSet() => _stamp.HasValue;
		public bool NeverSet() => !_stamp.HasValue;
		public void Now() => _stamp = GameTimer.Instance.TimeCache;
		public void Unset() => _stamp = null;
	}

	/// <summary>Routine slots: Available comes from the vehicle's AI cards (uint.MaxValue is unlimited).</summary>
	public class AvailabilityCounter
	{
		public uint Used { get; set; }
		public uint Available { get; set; } = uint.MaxValue;
		public bool IsFull => Used >= Available;
		public bool HasCapacity(uint count) => Available == uint.MaxValue || (ulong)Used + count <= Available;
	}
}
