/*
 * Pathfinding contract that returns a point to aim for from our construct, options and weighted
 * points, with an out flag for reversing.
 */
using SeltaVel.Ai.Interfaces;
using UnityEngine;
namespace SeltaVel.Ai.SeaSurfacePaths
{
	public interface ISeaSurfacePathfinding
	{
		Vector3 GetPointToAimFor(IPlatformInterface ourConstruct, SeaSurfacePathfindingOptions options, AiDisplayOptions display, out bool reverse, params PointWeight[] pointToAimFor);
	}
}
