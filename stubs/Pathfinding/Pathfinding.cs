// Stand-in for the game host: the terrain pathfinder. It plans over a grid of the world's terrain, keeping to cells that meet the request's depth or land rule.
using System;
using System.Collections.Generic;
using System.Linq;
using SeltaVel.Core.Enumerations;
using SeltaVel.Core.Widgets;
using SeltaVel.Core.UniverseRepresentation.Positioning.Frames;
using SeltaVel.Pathfinding.Agents;
using SeltaVel.Pathfinding.Grids;
using SeltaVel.Pathfinding.Nodes;
using SeltaVel.Pathfinding.Requests;
using SeltaVel.Pathfinding.Requests.NodeManagers;
using SeltaVel.Profiling;
using SeltaVel.Profiling.ProfileTypes;
using UnityEngine;

namespace SeltaVel.Pathfinding.Agents
{
	/// <summary>The vehicle as the pathfinder knows it.</summary>
	public class NavAgent
	{
		public NavAgent(string name)
		{
			Name = name;
		}

		public string Name { get; }
	}
}

namespace SeltaVel.Pathfinding.Grids
{
	/// <summary>Gives the height of the terrain (sea floor or land) under a point.</summary>
	public interface IAltitudeFinder
	{
		float FindAltitudeOfTerrain(UniversalFrame frame, Vector3 point);
	}

	public static class PathfindingFrameData
	{
		public static float GridSampleSize => 10f;
	}

	public static class PathfindingGridManager
	{
		/// <summary>Grid cells per planning step: half the turning circle, at least one cell.</summary>
		public static int TurningCircleToGridElements(float turningCircle) =>
			Math.Max(1, Mathf.FloorToInt(turningCircle / (2f * PathfindingFrameData.GridSampleSize)));

		public static float TurningCircleToStepSizeInMetres(float turningCircle) =>
			TurningCircleToGridElements(turningCircle) * PathfindingFrameData.GridSampleSize;
	}
}

namespace SeltaVel.Pathfinding.Nodes
{
	public class TerrainNodeExternal
	{
		public TerrainNodeExternal(Vector3d position, bool reverse)
		{
			UniversalPositionAtWaterLevel = position;
			Reverse = reverse;
		}

		/// <summary>The leg from this node to the next is driven in reverse.</summary>
		public bool Reverse { get; }
		public Vector3d UniversalPositionAtWaterLevel { get; }
	}
}

namespace SeltaVel.Pathfinding.Requests.NodeManagers
{
	/// <summary>The planned path: Current is the node last passed, then Next, Future and DistantFuture.</summary>
	public class NodeManager<TNode, TRequest>
	{
		public List<TNode> NodeList { get; } = new List<TNode>();
		public int NodeCount => NodeList.Count;
		public bool HasCurrent => NodeList.Count > 0;
		public bool HasNext => NodeList.Count > 1;
		public bool HasFuture => NodeList.Count > 2;
		public bool HasDistantFuture => NodeList.Count > 3;
		public TNode Current => NodeList[0];
		public TNode Next => NodeList[1];
		public TNode Future => NodeList[2];
		public TNode DistantFuture => NodeList[3];
		public GameTime SolutionFoundTime { get; } = new GameTime();

		/// <summary>Drops the node we have passed, so Next becomes Current.</summary>
		public void RemoveLastNode()
		{
			if (NodeList.Count > 0)
			{
				NodeList.RemoveAt(0);
			}
		}
	}
}

namespace SeltaVel.Pathfinding.Requests
{
	public interface ICoordSetter
	{
		void SetOneWorldB(Vector3 point, float weight);
		void ClearBs();
		void AddWorldB(Vector3 point, float weight);
		void Finished();
	}

	/// <summary>What to plan: from A to the best weighted B, under the key parameters.</summary>
	public class TerrainPathfindRequest
	{
		public TerrainPathfindRequest(object owner)
		{
		}

		public int StepSize { get; set; } = 1;
		public int NavSolutionPlacementWidth { get; set; }
		public NodeManager<TerrainNodeExternal, TerrainPathfindRequest> NodeManager { get; } = new NodeManager<TerrainNodeExternal, TerrainPathfindRequest>();
		public UniversalFrame Frame { get; private set; }
		public Vector3 Start { get; private set; }
		public List<(Vector3 point, float weight)> Bs { get; } = new List<(Vector3, float)>();
		public float DepthRequired { get; private set; }
		public float LandRequired { get; private set; }
		public float MaximumHeightOnLand { get; private set; }
		public Vector3 Forward { get; private set; }
		public float TurningCircle { get; private set; }
		public bool AllowReverse { get; private set; }
		public bool InReverse { get; private set; }

		public void SetAgent(NavAgent agent)
		{
		}

		public ICoordSetter CreateCoordSet(UniversalFrame frame, Vector3 start)
		{
			Frame = frame;
			Start = start;
			return new CoordSetter(this);
		}

		public void SetKeyParameters(float speed, float depthRequired, float landRequired, float maximumHeightOnLand, Vector3 forward, bool allowUpwind, float turningCircle, CollisionAvoidType collisionAvoid)
		{
			DepthRequired = depthRequired;
			LandRequired = landRequired;
			MaximumHeightOnLand = maximumHeightOnLand;
			Forward = forward;
			TurningCircle = turningCircle;
		}

		public void SetReversingParameters(bool allowReverse, bool inReverse)
		{
			AllowReverse = allowReverse;
			InReverse = inReverse;
		}

		private class CoordSetter : ICoordSetter
		{
			private readonly TerrainPathfindRequest _request;

			public CoordSetter(TerrainPathfindRequest request)
			{
				_request = request;
			}

			public void SetOneWorldB(Vector3 point, float weight)
			{
				_request.Bs.Clear();
				_request.Bs.Add((point, weight));
			}

			public void ClearBs() => _request.Bs.Clear();
			public void AddWorldB(Vector3 point, float weight) => _request.Bs.Add((point, weight));

			public void Finished()
			{
			}
		}
	}
}

namespace SeltaVel.Pathfinding
{
	/// <summary>Plans each request at once with an A* search over grid cells that meet the request's rule.</summary>
	public class TerrainPathfinding
	{
		public static TerrainPathfinding Instance { get; } = new TerrainPathfinding();

		/// <summary>The world's terrain; the game sets it.</summary>
		public IAltitudeFinder AltitudeFinder { get; set; }

		public float WaterLevel { get; set; } = 0f;

		public void AddRequest(TerrainPathfindRequest request)
		{
			List<TerrainNodeExternal> nodes = Plan(request);
			lock (request.NodeManager)
			{
				request.NodeManager.NodeList.Clear();
				request.NodeManager.NodeList.AddRange(nodes);
				request.NodeManager.SolutionFoundTime.Now();
			}
		}

		/// <summary>True where the request allows the vehicle to be.</summary>
		public bool Passable(TerrainPathfindRequest r, Vector3 p)
		{
			if (AltitudeFinder == null)
			{
				return true;
			}
			float terrain = AltitudeFinder.FindAltitudeOfTerrain(r.Frame, p);
			if (r.DepthRequired > -10000f && WaterLevel - terrain <= r.DepthRequired)
			{
				return false;
			}
			if (r.LandRequired > -10000f && terrain - WaterLevel <= r.LandRequired)
			{
				return false;
			}
			if (r.MaximumHeightOnLand > -10000f && terrain > r.MaximumHeightOnLand)
			{
				return false;
			}
			return true;
		}

		/// <summary>
		/// Plans on a grid whose cell is the turning circle's planning step (PathfindingGridManager), keeping to cells that
		/// meet the rule across the request's avoidance width. Each B's weight scales the cost of the path to it and the
		/// cheapest is planned to, so a lower weight is preferred. A B on a failing cell is replaced by the nearest passing cell.
		/// </summary>
		private List<TerrainNodeExternal> Plan(TerrainPathfindRequest r)
		{
			List<TerrainNodeExternal> result = new List<TerrainNodeExternal>();
			if (r.Bs.Count == 0)
			{
				return result;
			}
			float cell = PathfindingGridManager.TurningCircleToStepSizeInMetres(r.TurningCircle);
			float minX = Math.Min(r.Start.x, r.Bs.Min(b => b.point.x)) - 600f;
			float minZ = Math.Min(r.Start.z, r.Bs.Min(b => b.point.z)) - 600f;
			Vector3 origin = new Vector3(minX, 0f, minZ);
			int w = Math.Min(400, (int)((Math.Max(r.Start.x, r.Bs.Max(b => b.point.x)) + 600f - minX) / cell) + 1);
			int h = Math.Min(400, (int)((Math.Max(r.Start.z, r.Bs.Max(b => b.point.z)) + 600f - minZ) / cell) + 1);
			Func<int, int, Vector3> centre = (x, z) => new Vector3(origin.x + (x + 0.5f) * cell, 0f, origin.z + (z + 0.5f) * cell);
			(int, int) ToCell(Vector3 p) => (Math.Clamp((int)((p.x - origin.x) / cell), 0, w - 1), Math.Clamp((int)((p.z - origin.z) / cell), 0, h - 1));
			// The vehicle's half width either side of a cell's centre must pass too.
			float half = r.NavSolutionPlacementWidth * PathfindingFrameData.GridSampleSize / 2f;
			bool[,] passable = new bool[w, h];
			for (int x = 0; x < w; x++)
			{
				for (int z = 0; z < h; z++)
				{
					Vector3 c = centre(x, z);
					passable[x, z] = Passable(r, c) && Passable(r, c + new Vector3(half, 0f, 0f)) && Passable(r, c - new Vector3(half, 0f, 0f)) && Passable(r, c + new Vector3(0f, 0f, half)) && Passable(r, c - new Vector3(0f, 0f, half));
				}
			}
			var start = ToCell(r.Start);
			List<(int, int)> cells = null;
			Vector3 goal = Vector3.zero;
			float bestCost = float.MaxValue;
			foreach (var b in r.Bs)
			{
				var aim = ToCell(b.point);
				var end = aim;
				if (!passable[aim.Item1, aim.Item2])
				{
					float best = float.MaxValue;
					for (int x = 0; x < w; x++)
					{
						for (int z = 0; z < h; z++)
						{
							float d = (x - aim.Item1) * (x - aim.Item1) + (z - aim.Item2) * (z - aim.Item2);
							if (passable[x, z] && d < best)
							{
								best = d;
								end = (x, z);
							}
						}
					}
				}
				List<(int, int)> path = Search(passable, start, end, out float cost);
				if (path != null && cost * b.weight < bestCost)
				{
					bestCost = cost * b.weight;
					cells = path;
					goal = b.point;
				}
			}
			if (cells == null)
			{
				return result;
			}
			Vector3 startAtWater = new Vector3(r.Start.x, WaterLevel, r.Start.z);
			List<Vector3> points = cells.Select((c, i) => i == 0 ? startAtWater : (i == cells.Count - 1 && c == ToCell(goal) ? new Vector3(goal.x, WaterLevel, goal.z) : centre(c.Item1, c.Item2) + new Vector3(0f, WaterLevel, 0f))).ToList();
			Vector3 forward = new Vector3(r.Forward.x, 0f, r.Forward.z).normalized;
			// Backing up is planned, when allowed, only if the path ends within the turning circle: each leg from a node that
			// heads behind the nose is driven in reverse (more than 120° off it, or just behind while already reversing).
			bool closeEnd = r.AllowReverse && (points[points.Count - 1] - startAtWater).magnitude < r.TurningCircle;
			for (int i = 0; i < points.Count; i++)
			{
				bool reverse = closeEnd && i < points.Count - 1 && Vector3.Dot((points[i + 1] - points[i]).normalized, forward) < (r.InReverse ? 0f : -0.5f);
				result.Add(new TerrainNodeExternal(r.Frame.FramePositionToUniversalPosition(points[i]), reverse));
			}
			return result;
		}

		/// <summary>A* from start to end over passable cells (the start itself may fail), no corner cutting; null if there is no way.</summary>
		private static List<(int, int)> Search(bool[,] passable, (int, int) start, (int, int) end, out float total)
		{
			int w = passable.GetLength(0);
			int h = passable.GetLength(1);
			bool Open((int, int) n) => n.Item1 >= 0 && n.Item2 >= 0 && n.Item1 < w && n.Item2 < h && (passable[n.Item1, n.Item2] || n == start);
			var cameFrom = new Dictionary<(int, int), (int, int)>();
			var cost = new Dictionary<(int, int), float> { [start] = 0f };
			var open = new PriorityQueue<(int, int), float>();
			open.Enqueue(start, 0f);
			total = 0f;
			while (open.Count > 0)
			{
				var c = open.Dequeue();
				if (c == end)
				{
					total = cost[c];
					List<(int, int)> cells = new List<(int, int)> { c };
					while (c != start)
					{
						c = cameFrom[c];
						cells.Add(c);
					}
					cells.Reverse();
					return cells;
				}
				for (int dx = -1; dx <= 1; dx++)
				{
					for (int dz = -1; dz <= 1; dz++)
					{
						var n = (c.Item1 + dx, c.Item2 + dz);
						if ((dx == 0 && dz == 0) || !Open(n) || (dx != 0 && dz != 0 && (!Open((c.Item1 + dx, c.Item2)) || !Open((c.Item1, c.Item2 + dz)))))
						{
							continue;
						}
						float g = cost[c] + ((dx != 0 && dz != 0) ? 1.4142f : 1f);
						if (!cost.TryGetValue(n, out float old) || g < old)
						{
							cost[n] = g;
							cameFrom[n] = c;
							float hx = n.Item1 - end.Item1;
							float hz = n.Item2 - end.Item2;
							open.Enqueue(n, g + (float)Math.Sqrt(hx * hx + hz * hz));
						}
					}
				}
			}
			return null;
		}
	}

	public class TerrainPathfindingProfile : AbstractModule<TerrainPathfindingProfile>
	{
		public IProfile UseLock { get; private set; }
		public IProfile ViewLock { get; private set; }

		public override void OnAdd(IProfileCollection collection)
		{
			Grouping group = new Grouping(collection, "Terrain pathfinding");
			UseLock = new BasicProfileInDefault(collection, group, "Use lock");
			ViewLock = new BasicProfileInDefault(collection, group, "View lock");
		}
	}

	public static class WaypointCompletion
	{
		/// <summary>Reached once within distance of next, or once past the line through next square to the leg from current.</summary>
		public static bool AssessWaypointReached(Vector3 position, Vector3 current, Vector3 next, float distance)
		{
			Vector3 p = new Vector3(position.x - next.x, 0f, position.z - next.z);
			if (p.magnitude < distance)
			{
				return true;
			}
			Vector3 leg = new Vector3(next.x - current.x, 0f, next.z - current.z);
			return leg.sqrMagnitude > 1E-04f && Vector3.Dot(p, leg) > 0f;
		}
	}
}
