/*
 * Turns one or more weighted target points into a point for a sea-surface vehicle to steer at.
 * GetPointToAimFor reuses one pathfind request. When more than 2 seconds have passed since its
 * last solution, it refills the request under a lock with start and target coordinates, speed,
 * options and reversing state, then queues it with the shared terrain pathfinder. It then locks
 * the request's node manager and fits a spline from the centre of mass through the next path
 * nodes. It returns one sample from that spline and drops a node once the waypoint counts as
 * reached. PointWeight carries each target and its weight.
 */
using System;
using SeltaVel.Ai.Interfaces;
using SeltaVel.Ai.Modules;
using SeltaVel.Ai.Modules.Adjustment;
using SeltaVel.Ai.Modules.Manoeuvre;
using SeltaVel.Core.Timing;
using SeltaVel.Core.Gifs.Reader;
using SeltaVel.Core.Help;
using SeltaVel.Core.Logger;
using SeltaVel.Core.Maths;
using SeltaVel.Core.UniverseRepresentation.Positioning.Frames;
using SeltaVel.Localisation.Runtime.FileManagers.Files;
using SeltaVel.Profiling;
using SeltaVel.Pathfinding;
using SeltaVel.Pathfinding.Agents;
using SeltaVel.Pathfinding.Grids;
using SeltaVel.Pathfinding.Requests;
using SeltaVel.Ui.Consoles;
using SeltaVel.Ui.Consoles.Getters;
using SeltaVel.Ui.Consoles.Interpretters.Subjective.Buttons;
using SeltaVel.Ui.Consoles.Segments;
using SeltaVel.Ui.Displayer;
using UnityEngine;
namespace SeltaVel.Ai.SeaSurfacePaths
{
	/// <summary>
	/// A target point with a relative weight; AdjustedWith starts as None and is settable by
	/// callers.
	/// </summary>
	public class PointWeight
	{
		public AdjustmentOfSteerPointMethod AdjustedWith { get; set; }

		public PointWeight(Vector3 point, float weight = 1f)
		{
			AdjustedWith = AdjustmentOfSteerPointMethod.None;
			// A NaN point is logged and replaced with the origin, so later coordinate conversion
			// never sees NaN.
			if (point.HasNan())
			{
				AdvLogger.LogError($"The point weight point has a NaN in it. Replacing with 0,0,0 | {point}.");
				point = new Vector3(0f, 0f, 0f);
			}
			Point = point;
			Weight = weight;
		}

		public Vector3 Point { get; set; }

		/// <summary>
		/// Weight is fixed at construction, while Point and AdjustedWith stay mutable.
		/// </summary>
		public float Weight { get; }
	}

	public class SeaSurfacePathfinding : ISeaSurfacePathfinding
	{
		/// <summary>
		/// The single request object is shared with the pathfinder. Its setup is done under
		/// lock(_request) and node reading under lock(NodeManager).
		/// </summary>
		private readonly TerrainPathfindRequest _request;

		private SeasurfacePathView _viewer = new SeasurfacePathView();

		/// <summary>
		/// The three splines have 6, 5 and 4 control points, matching the number of path nodes
		/// available; their control points are overwritten on every call.
		/// </summary>
		private SplineCurve _spline6 = new SplineCurve(6, 20);

		private SplineCurve _spline5 = new SplineCurve(5, 20);

		private SplineCurve _spline4 = new SplineCurve(4, 20);

		public SeaSurfacePathfinding(NavAgent agent)
		{
			// StepSize is fixed at 2 for every request this instance makes.
			_request = new TerrainPathfindRequest(this)
			{
				StepSize = 2
			};
			_request.SetAgent(agent);
		}

		/// <summary>
		/// Reads the reverse flag of the current path node, or false when there is none. Any
		/// exception while reading is logged and also yields false, so a node list changing
		/// mid-read never propagates an error.
		/// </summary>
		private bool IsInReverse
		{
			get
			{
				try
				{
					if (_request.NodeManager.HasCurrent)
					{
						return _request.NodeManager.Current.Reverse;
					}
					return false;
				}
				catch (NullReferenceException)
				{
					AdvLogger.Log(LogPriority.Low, "Handling a null reference exception caused by multithreading in IsInReverse and returning false");
					return false;
				}
				catch (ArgumentOutOfRangeException)
				{
					AdvLogger.Log(LogPriority.Low, "Handling an argument out of range exception caused by multithreading in IsInReverse and returning false");
					return false;
				}
				catch (Exception exception)
				{
					AdvLogger.LogException("Unhandled exception in IsInReverse and returning false", exception);
					return false;
				}
			}
		}

		/// <summary>
		/// Only converts when the pathfinding frame is null, taking the point from the construct's
		/// frame to universal coordinates; otherwise the point is returned as given.
		/// </summary>
		private Vector3 ConvertCoords(Vector3 point, UniversalFrame frame, UniversalFrame constructFrame)
		{
			if (frame == null)
			{
				return constructFrame.FramePositionToUniversalPosition(point).ToSingle();
			}
			return point;
		}

		public Vector3 GetPointToAimFor(IPlatformInterface ourConstruct, SeaSurfacePathfindingOptions options, AiDisplayOptions display, out bool reverse, params PointWeight[] pointToAimFor)
		{
			// With no targets there is nothing to path to, so the method returns zero and forward
			// motion.
			if (pointToAimFor.Length == 0)
			{
				AdvLogger.LogWarning("Should be at least one point");
				reverse = false;
				return Vector3.zero;
			}
			Vector3 centreOfMass = ourConstruct.CentreOfMass;
			// The request is only rebuilt and re-queued once the last solution is over 2 seconds
			// old; between refreshes the existing node path keeps being followed.
			if (_request.NodeManager.SolutionFoundTime.Since > 2f)
			{
				lock (_request)
				{
					ICoordSetter coordSetter = _request.CreateCoordSet(ourConstruct.FrameForConvertingPathfindingCoords, ConvertCoords(centreOfMass, ourConstruct.FrameForConvertingPathfindingCoords, ourConstruct.Frame));
					// A single target uses SetOneWorldB; several targets clear the old set and add
					// each one with its own weight.
					if (pointToAimFor.Length == 1)
					{
						coordSetter.SetOneWorldB(ConvertCoords(pointToAimFor[0].Point, ourConstruct.FrameForConvertingPathfindingCoords, ourConstruct.Frame), pointToAimFor[0].Weight);
					}
					else
					{
						coordSetter.ClearBs();
						PointWeight[] points = pointToAimFor;
						for (int i = 0; i < points.Length; i++)
						{
							PointWeight pointWeight = points[i];
							coordSetter.AddWorldB(ConvertCoords(pointWeight.Point, ourConstruct.FrameForConvertingPathfindingCoords, ourConstruct.Frame), pointWeight.Weight);
						}
					}
					// Finished must come after all targets are set and before the key parameters
					// and queuing.
					coordSetter.Finished();
					_request.SetKeyParameters(ourConstruct.Speed.FMetresPerSecond, options.DepthRequired, options.LandRequired, options.MaximumHeightToGoToOnLand, ourConstruct.Forward, options.AllowUpwind, options.TurningCircle, options.CollisionAvoidSettings);
					// The avoidance width is converted to grid cells and rounded up. For example,
					// a dimension of 25 with a sample size of 10 gives ceil(2.5) = 3 cells.
					_request.NavSolutionPlacementWidth = Mathf.CeilToInt(ourConstruct.NavAvoidanceDimension / PathfindingFrameData.GridSampleSize);
					_request.SetReversingParameters(options.AllowReverse, IsInReverse);
				}
				TerrainPathfinding.Instance.AddRequest(_request);
			}
			// If the node manager has no next node, the first target is returned unchanged.
			Vector3 result = pointToAimFor[0].Point;
			// -1 marks that profiling was not started; Finish is only called when P.Active.
			float profileStart = (P.Active ? AbstractModule<TerrainPathfindingProfile>.Instance.UseLock.Start() : (-1f));
			lock (_request.NodeManager)
			{
				UniversalFrame frame = ourConstruct.Frame;
				if (_request.NodeManager.HasNext)
				{
					int splineIndex = 50;
					// Node positions are taken at water level and moved into the construct's frame
					// before being used as spline control points.
					Vector3 currentNode = frame.UniversalPositionToFramePosition(_request.NodeManager.Current.UniversalPositionAtWaterLevel);
					Vector3 nextNode = frame.UniversalPositionToFramePosition(_request.NodeManager.Next.UniversalPositionAtWaterLevel);
					SplineCurve splineCurve;
					if (_request.NodeManager.HasDistantFuture)
					{
						Vector3 futureNode = frame.UniversalPositionToFramePosition(_request.NodeManager.Future.UniversalPositionAtWaterLevel);
						Vector3 distantFutureNode = frame.UniversalPositionToFramePosition(_request.NodeManager.DistantFuture.UniversalPositionAtWaterLevel);
						splineCurve = _spline6;
						// The centre of mass fills the first two control points and the last node
						// fills the final one or two, with intermediate nodes between. The sample
						// index is 50, 40 or 25 for the 6, 5 and 4 point curves.
						splineCurve.ControlPoints[0] = centreOfMass;
						splineCurve.ControlPoints[1] = centreOfMass;
						splineCurve.ControlPoints[2] = nextNode;
						splineCurve.ControlPoints[3] = futureNode;
						splineCurve.ControlPoints[4] = distantFutureNode;
						splineCurve.ControlPoints[5] = distantFutureNode;
						splineIndex = 50;
					}
					else if (_request.NodeManager.HasFuture)
					{
						Vector3 futureNode = frame.UniversalPositionToFramePosition(_request.NodeManager.Future.UniversalPositionAtWaterLevel);
						splineCurve = _spline5;
						splineCurve.ControlPoints[0] = centreOfMass;
						splineCurve.ControlPoints[1] = centreOfMass;
						splineCurve.ControlPoints[2] = nextNode;
						splineCurve.ControlPoints[3] = futureNode;
						splineCurve.ControlPoints[4] = futureNode;
						splineIndex = 40;
					}
					else
					{
						splineCurve = _spline4;
						splineCurve.ControlPoints[0] = centreOfMass;
						splineCurve.ControlPoints[1] = centreOfMass;
						splineCurve.ControlPoints[2] = nextNode;
						splineCurve.ControlPoints[3] = nextNode;
						splineIndex = 25;
					}
					splineCurve.CreateSplineCurve();
					result = splineCurve.SplinePoints[splineIndex];
					// The path display is prepared here but dispatched to the main thread to be
					// drawn.
					if (display.HasFlag(AiDisplayOptions.Paths))
					{
						_viewer.Prep(centreOfMass, _request.NodeManager, splineCurve, splineIndex);
						GameEvents.Callbacks.DispatchToMainThread(_viewer);
					}
					// Within 15 units of progress between the current and next node, the last node
					// is removed so the path advances.
					if (WaypointCompletion.AssessWaypointReached(ourConstruct.CentreOfMass, currentNode, nextNode, 15f))
					{
						_request.NodeManager.RemoveLastNode();
					}
				}
				// Reverse is read while the node manager is still locked, so it matches the nodes
				// used for the result.
				reverse = IsInReverse;
			}
			if (P.Active)
			{
				AbstractModule<TerrainPathfindingProfile>.Instance.UseLock.Finish(profileStart);
			}
			return result;
		}
	}
}
