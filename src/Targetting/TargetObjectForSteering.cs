/*
 * Holds the position source of an object that a vehicle is to steer towards.
 */
using SeltaVel.Core.Returns;

namespace SeltaVel.Ai.Targetting
{
	public class TargetObjectForSteering
	{
		public IPositionReturn Position { get; set; }

		public TargetObjectForSteering(IPositionReturn position)
		{
			Position = position;
		}
	}
}
