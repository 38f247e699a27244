/*
 * Bit flags that choose how a steer point is adjusted; values can be combined.
 */
using System;
namespace SeltaVel.Ai.Modules.Adjustment
{
	[Flags]
	public enum AdjustmentOfSteerPointMethod
	{
		None = 0,
		BetweenSteerPointAndUs = 1,
		BetweenSteerPointAndThem = 2,
		ChangeBearingAroundUs = 4,
		ChangeBearingAroundThem = 8,
		ExtendAwayFromUs = 16,
		/// <summary>
		/// Equals BetweenSteerPointAndThem (2) plus ChangeBearingAroundThem (8).
		/// </summary>
		TypeUsesThem = 10
	}
}
