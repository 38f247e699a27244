// Stand-in for the game's side: the world the vehicle moves in. Water level 0, a sea floor, one island, wind.
using System;
using SeltaVel.Core.UniverseRepresentation.Positioning.Frames;
using SeltaVel.Environments.Specifications;
using SeltaVel.Pathfinding;
using SeltaVel.Pathfinding.Grids;
using UnityEngine;

namespace SeltaVel.Game
{
	public class World : IAltitudeFinder, IWind
	{
		public const float WaterLevel = 0f;
		public const float SeaFloor = -40f;

		/// <summary>The island: a round hill centred here, rising to IslandPeak, with its shore at IslandRadius.</summary>
		public Vector3 IslandCentre { get; set; } = new Vector3(0f, 0f, 600f);
		public float IslandRadius { get; set; } = 200f;
		public float IslandPeak { get; set; } = 60f;

		public Vector3 WindDirection { get; set; } = new Vector3(1f, 0f, 0f);

		public Vector3 Direction => WindDirection;

		/// <summary>Makes this world the one the pathfinder and the AI's point checker read.</summary>
		public World Install()
		{
			TerrainPathfinding.Instance.AltitudeFinder = this;
			SeltaVel.Ai.Modules.Adjustment.PointSeaSurfaceAdjustingData.Checker.AltitudeFinder = this;
			return this;
		}

		/// <summary>The height of the ground: the sea floor, or the island's slope above it.</summary>
		public float TerrainHeight(Vector3 p)
		{
			float d = Vectors2D(p - IslandCentre);
			// Height falls linearly from the peak at the centre through 0 at the shore, down to the sea floor.
			float h = IslandPeak * (1f - d / IslandRadius);
			return Math.Max(SeaFloor, h);
		}

		private static float Vectors2D(Vector3 v) => (float)Math.Sqrt(v.x * v.x + v.z * v.z);

		public float FindAltitudeOfTerrain(UniversalFrame frame, Vector3 point) => TerrainHeight(point);
	}
}
