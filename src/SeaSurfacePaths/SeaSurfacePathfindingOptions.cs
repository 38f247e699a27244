/*
 * Holds options for sea-surface pathfinding. The defaults are 5 m/s, reverse and upwind allowed,
 * and a turning circle of 100. CollisionAvoidSettings keeps its enum default.
 */
using SeltaVel.Core.Enumerations;
using SeltaVel.Core.Units;

namespace SeltaVel.Ai.SeaSurfacePaths
{
    public class SeaSurfacePathfindingOptions
    {
        public Speed Speed { get; set; } = new Speed(5, SpeedUnit.MetersPerSecond);
        public bool AllowReverse { get; set; } = true;
        public bool AllowUpwind { get; set; } = true;
        public float TurningCircle { get; set; } = 100f;
        /// <summary>
        /// Depth, land and maximum land height all default to -10000.
        /// </summary>
        public float DepthRequired { get; set; } = -10000;
        public float LandRequired { get; set; } = -10000;
        public float MaximumHeightToGoToOnLand { get; set; } = -10000;

        public CollisionAvoidType CollisionAvoidSettings { get; set; }
    }
}
