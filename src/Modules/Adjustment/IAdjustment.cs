/*
 * Contract that turns a steer point, sea-surface data and weighted points into an adjusted
 * position, and checks whether a point suits the depth.
 */
using SeltaVel.Ai.Modules.Manoeuvre;
using SeltaVel.Ai.SeaSurfacePaths;
using UnityEngine;
namespace SeltaVel.Ai.Modules.Adjustment
{
	public interface IAdjustment
	{
		Vector3 Adjust(SteerPoint steerPoint, PointSeaSurfaceAdjustingData seaSurfaceAdjustingData, params PointWeight[] pointWeights);

		bool CheckPointSuitsDepth(Vector3 aimPoint);
	}
}
