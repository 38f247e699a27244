// Builds an AI the way the game (and the example) does, and runs its fixed updates.
using System.Linq;
using SeltaVel.Ai;
using SeltaVel.Core.Modding;
using SeltaVel.Core.Timing;
using SeltaVel.Game;
using SeltaVel.Modding;
using SeltaVel.Pathfinding.Agents;
using UnityEngine;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace SeltaVel.Tests
{
	public class Harness
	{
		public const float Dt = 0.1f;

		public Harness(VehicleKind kind, Vector3 position, float heading = 0f)
		{
			World = new World().Install();
			Vehicle = new Vehicle(World, kind, position, heading);
			Target = new Target(position + new Vector3(0f, 0f, 500f), Vector3.zero) { Observer = Vehicle };
			Vehicle.Target = Target;
			Ai = new AiMaster(Vehicle, Target, new NavAgent("test"));
		}

		public World World { get; }
		public Vehicle Vehicle { get; }
		public Target Target { get; }
		public AiMaster Ai { get; }

		public static AiManoeuvre Manoeuvre(string name) => PluginLoader.Instance.Classes.AiManoeuvres.Single(d => d.Name == name);
		public static AiBehaviour Behaviour(string name) => PluginLoader.Instance.Classes.AiBehaviours.Single(d => d.Name == name);
		public static AiAdditional Additional(string name) => PluginLoader.Instance.Classes.AiAdditionals.Single(d => d.Name == name);

		/// <summary>Runs fixed updates; the vehicle moves between them. The last step's requests are left on the vehicle.</summary>
		public void Run(int steps)
		{
			for (int i = 0; i < steps; i++)
			{
				if (i > 0)
				{
					Vehicle.Step(Dt);
				}
				GameTimer.Instance.Advance(Dt);
				Ai.RunFixedUpdate(new TimeStep(Dt));
				GameEvents.Callbacks.RunQueued();
				Target.Step(Dt);
			}
		}
	}
}
