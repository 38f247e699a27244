/*
 * Draws a green debug overlay of a sea-surface path. It draws the pathfinding nodes from the
 * fourth onward, converted into main-frame positions, then a spline from our position through each
 * spline point. It marks the aim point with a circle and puts an arrowhead on the last segment.
 * Prep stores the inputs and Do, the callback, draws them, so Prep must run first.
 */
using SeltaVel.Core.Drawing;
using SeltaVel.Core.Maths;
using SeltaVel.Core.Threading.Callbacks;
using SeltaVel.Core.UniverseRepresentation;
using SeltaVel.Pathfinding;
using SeltaVel.Pathfinding.Nodes;
using SeltaVel.Pathfinding.Requests;
using SeltaVel.Pathfinding.Requests.NodeManagers;
using SeltaVel.Profiling;
using UnityEngine;

namespace SeltaVel.Ai.SeaSurfacePaths
{
    /// <summary>
    /// display a spline 
    /// </summary>
    public class SeasurfacePathView  : ICallback
    {
        private Vector3 _ourPos;
        private NodeManager<TerrainNodeExternal, TerrainPathfindRequest> _nodes;
        private SplineCurve _curve;
        private int _splineAimPoint;

        public void Prep(Vector3 ourPos, NodeManager<TerrainNodeExternal, TerrainPathfindRequest> nodes, SplineCurve curve, int splineAimPoint)
        {
            _ourPos = ourPos;
            _nodes  = nodes;
            _curve  = curve;
            _splineAimPoint = splineAimPoint;
        }

        public void Do()
        {
            var l = VectorLines.i.Current;
            var p = Vector3.zero;

            var frame = PlanetList.MainFrame;

            // When P.Active is set, the profiler's ViewLock Start and Finish bracket the time
            // spent inside the node lock.
            if (P.Active) AbstractModule<TerrainPathfindingProfile>.Instance.ViewLock.Start();
            lock (_nodes)
            {
                // The drawing starts from node index 3, so at least four nodes are needed. With
                // exactly four nodes the loop draws nothing.
                if (_nodes.NodeCount > 3)
                {
                    Vector3 pt = frame.UniversalPositionToFramePosition(_nodes.NodeList[3].UniversalPositionAtWaterLevel);

                    for (int i = 4; i < _nodes.NodeCount; i++)
                    {
                        var n = _nodes.NodeList[i];
                        p = frame.UniversalPositionToFramePosition(n.UniversalPositionAtWaterLevel);

                        // A point at the origin is treated as no point, so any segment that starts
                        // there is skipped.
                        if (pt != Vector3.zero)
                        {
                            l.Line(pt, p, Color.green, 1f);
                        }

                        pt = p;
                    }
                }
            }
			if (P.Active) AbstractModule<TerrainPathfindingProfile>.Instance.ViewLock.Finish();

            // The spline is drawn from our position; if that is the origin, the first segment is
            // skipped.
            var l2 = _ourPos;

            foreach (var p2 in _curve.SplinePoints)
            {
                p = p2;
                if (l2 != Vector3.zero)
                {
                    l.Line(l2, p, Color.green, 2f);
                }

                l2 = p;
            }

            // _splineAimPoint must be a valid index, and the arrowhead needs at least two spline
            // points to take its direction from the last segment.
            l.Circle(_curve.SplinePoints[_splineAimPoint], 2f, Color.green);
            l.ArrowHead(
                _curve.SplinePoints[_curve.SplinePoints.Length - 1],
                Quaternion.LookRotation(
                    _curve.SplinePoints[_curve.SplinePoints.Length - 1] - _curve.SplinePoints[_curve.SplinePoints.Length - 2]), 5,
                Color.green);
        }
    }
}
