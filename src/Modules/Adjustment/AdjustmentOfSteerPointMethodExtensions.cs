/*
 * Tests enum flags with a bitwise AND; true when value shares any bit with flags, not necessarily
 * all.
 */
namespace SeltaVel.Ai.Modules.Adjustment
{
    public static class AdjustmentOfSteerPointMethodExtensions
    {
        public static bool HasAFlagNoGarbage(this AdjustmentOfSteerPointMethod value, AdjustmentOfSteerPointMethod flags)
        {
            return (value & flags) != AdjustmentOfSteerPointMethod.None;
        }
    }
}
