// Stand-in for the game's side: the vehicle the AI drives. Simple kinematics apply the requests it is sent each step, and every request is recorded.
using System;
using System.Collections.Generic;
using System.Linq;
using SeltaVel.Ai.Interfaces;
using SeltaVel.Ai.Targetting;
using SeltaVel.Ai;
using SeltaVel.Core.Enumerations;
using SeltaVel.Core.Handy.Collisions;
using SeltaVel.Core.Id;
using SeltaVel.Core.Returns;
using SeltaVel.Core.Units;
using SeltaVel.Core.UniverseRepresentation;
using SeltaVel.Core.UniverseRepresentation.Orders;
using SeltaVel.Core.UniverseRepresentation.Positioning.Frames;
using SeltaVel.Core.UniverseRepresentation.Positioning.Frames.Points;
using SeltaVel.Environments.Specifications;
using UnityEngine;

namespace SeltaVel.Game
{
	public enum VehicleKind
	{
		/// <summary>Moves freely in three dimensions.</summary>
		Air,
		/// <summary>Floats at the water level and runs aground on land.</summary>
		Ship,
		/// <summary>Drives on the ground and stops at the water's edge.</summary>
		Land
	}

	public class Vehicle : IPlatformInterface, IVelocities
	{
		public Vehicle(World world, VehicleKind kind, Vector3 position, float heading = 0f)
		{
			World = world;
			Kind = kind;
			Position = position;
			Rotation = Quaternion.Euler(0f, heading, 0f);
		}

		public World World { get; }
		public VehicleKind Kind { get; }
		public Vector3 Position { get; set; }
		public Quaternion Rotation { get; set; }
		public Vector3 Velocity { get; set; }
		public Waypoints Waypoints { get; set; } = new Waypoints();
		public Target Target { get; set; }

		/// <summary>Top speed in m/s and turn rate in degrees per second at full request.</summary>
		public float TopSpeed { get; set; } = 30f;
		public float TurnRate { get; set; } = 40f;

		public bool PlayerOverriding { get; set; }
		public bool PlayerTeam { get; set; } = true;
		public ObservationState Observation { get; set; } = ObservationState.Slot;
		public CollisionWarning CollisionWarning { get; set; }
		public TeamRelationship RelationshipToOthers { get; set; } = TeamRelationship.Hostile;
		public float LeftFirepower { get; set; } = 1f;
		public float RightFirepower { get; set; } = 1f;
		public int BalloonsToDeploy { get; set; }
		public bool BalloonsDeployed { get; private set; }

		/// <summary>Requests made in the last step, in call order.</summary>
		public List<(AiControlType type, float value)> Requests { get; } = new List<(AiControlType, float)>();
		public List<(AiControlType type, float value)> SetRequests { get; } = new List<(AiControlType, float)>();
		public List<(string tag, float value)> CustomTagRequests { get; } = new List<(string, float)>();
		/// <summary>Every balloon and thruster call, in order.</summary>
		public List<string> Calls { get; } = new List<string>();

		public UniversalFrame Frame => PlanetList.MainFrame;
		public UniversalFrame FrameForConvertingPathfindingCoords => PlanetList.MainFrame;

		public object GetWrappedPlatform() => this;
		public Speed Speed => new Speed(Velocity.magnitude, SpeedUnit.MetersPerSecond);
		public Angle Roll => new Angle(Rotation.eulerAngles.z, AngleUnit.Degrees).Minus180To180;
		public Angle Pitch => new Angle(Rotation.eulerAngles.x, AngleUnit.Degrees).Minus180To180;
		public Angle Yaw => new Angle(Rotation.eulerAngles.y, AngleUnit.Degrees).Minus180To180;
		public IWind GetWind() => World;
		public Vector3 Forward => Rotation * Vector3.forward;
		public Quaternion SafeRotation => Rotation;
		public OrderType OrderType => OrderType.Move;
		public bool IsPlayerOverridingControls() => PlayerOverriding;
		public bool IsPlayerTeam => PlayerTeam;
		public ObservationState ObservationState => Observation;
		public Vector3 CentreOfMass => Position;
		public IVelocities iVelocities => this;
		public Vector3 VelocityVector => Velocity;
		public float ForwardVelocity => Vector3.Dot(Velocity, Forward);
		public float NavAvoidanceDimension => 30f;
		public bool NeedsConstantInput => true;
		public bool AreExternalForcesActingOnUs => false;

		public IOrderInterface Orders(MovementType type, float orderReachedDistance)
		{
			Waypoints.Update(this, type, orderReachedDistance);
			return Waypoints;
		}

		public void GetOrderPosAndRot(IUniversalTransformReturn order, MovementType type, out Vector3 pointToAimFor, out Quaternion rotationToAimFor)
		{
			pointToAimFor = PlanetList.MainFrame.UniversalPositionToFramePosition(order.Transform.UniversalPosition);
			rotationToAimFor = PlanetList.MainFrame.UniversalRotationToFrameRotation(order.Transform.UniversalRotation);
		}

		/// <summary>The sum of this step's requests for a control.</summary>
		public float GetRequest(AiControlType type) => Requests.Where(r => r.type == type).Sum(r => r.value);

		public void MakeRequestToCustomTag(string tag, float value) => CustomTagRequests.Add((tag, value));
		public void MakeRequest(AiControlType controlType, float f = 1) => Requests.Add((controlType, f));
		public void SetRequest(AiControlType controlType, float f = 1) => SetRequests.Add((controlType, f));
		public int GetNumberOfWeaponsOnLeft() => LeftFirepower > 0f ? 1 : 0;
		public int GetNumberOfWeaponsOnRight() => RightFirepower > 0f ? 1 : 0;
		public TeamRelationship GetTeamRelationship(ObjectId team) => RelationshipToOthers;
		public float GetLeftFirepower() => LeftFirepower;
		public float GetRightFirepower() => RightFirepower;
		public float GetTerrainAltitude(Vector3 position) => World.TerrainHeight(position);
		public float GetWaterLevel(Vector3 position) => World.WaterLevel;
		public CollisionWarning GetCollisionWarning() => CollisionWarning;
		public IEnumerable<IProjectileWarning> GetKnownProjectileWarnings() => Enumerable.Empty<IProjectileWarning>();
		public TargetPositionInfo MainTargetPosition => Target == null ? default : Target.InfoFor(this);

		public bool DeployAllBalloons()
		{
			Calls.Add("DeployAllBalloons");
			if (BalloonsToDeploy <= 0)
			{
				return false;
			}
			BalloonsToDeploy = 0;
			BalloonsDeployed = true;
			return true;
		}

		public void SeverAllBalloons()
		{
			Calls.Add("SeverAllBalloons");
			BalloonsDeployed = false;
		}

		public bool HasBalloonsToDeploy() => BalloonsToDeploy > 0;
		public void BalanceThrusters(bool force) => Calls.Add("BalanceThrusters(" + (force ? "forced" : "not forced") + ")");
		public void AdjustOrderPoint(MovementType orderType, ref Vector3 p, ref Quaternion r)
		{
			if (Kind != VehicleKind.Air)
			{
				p.y = Math.Max(World.WaterLevel, World.TerrainHeight(p));
			}
		}

		public void ResetThrusters() => Calls.Add("ResetThrusters");
		public void AddDifferentialYaw() => Calls.Add("AddDifferentialYaw");
		public void RemoveHoverControl() => Calls.Add("RemoveHoverControl");
		public void RemoveStrafeControl() => Calls.Add("RemoveStrafeControl");
		public void RemoveRollControl() => Calls.Add("RemoveRollControl");
		public void RemovePitchControl() => Calls.Add("RemovePitchControl");

		private float Axis(AiControlType positive, AiControlType negative) =>
			Mathf.Clamp(GetRequest(positive) - GetRequest(negative), -1f, 1f);

		/// <summary>
		/// Applies this step's requests for dt seconds: thrust, strafe and hover accelerate the vehicle
		/// along its own axes against a drag that caps it at TopSpeed; yaw, pitch and roll turn it.
		/// Ships stay on the water and land vehicles on the ground. The requests are kept until the next step.
		/// </summary>
		public void Step(float dt)
		{
			float yaw = Axis(AiControlType.YawRight, AiControlType.YawLeft);
			float pitchUp = Axis(AiControlType.PitchUp, AiControlType.PitchDown);
			float rollRight = Axis(AiControlType.RollRight, AiControlType.RollLeft);
			// Unity's axes: +y turns right, +x pitches the nose down, +z rolls to the left.
			Quaternion turn = Quaternion.Euler(Kind == VehicleKind.Air ? -pitchUp * TurnRate * dt : 0f, yaw * TurnRate * dt, Kind == VehicleKind.Air ? -rollRight * TurnRate * dt : 0f);
			Rotation = Rotation * turn;
			Vector3 local = new Vector3(Axis(AiControlType.StrafeRight, AiControlType.StrafeLeft), Kind == VehicleKind.Air ? Axis(AiControlType.HoverUp, AiControlType.HoverDown) : 0f, Axis(AiControlType.ThrustForward, AiControlType.ThrustBackward));
			float drag = 0.5f;
			Vector3 acceleration = Rotation * local * (TopSpeed * drag);
			Velocity = Velocity + (acceleration - Velocity * drag) * dt;
			Vector3 next = Position + Velocity * dt;
			if (Kind == VehicleKind.Ship)
			{
				next.y = World.WaterLevel;
				if (World.TerrainHeight(next) >= World.WaterLevel)
				{
					next = Position;
					Velocity = Vector3.zero;
				}
			}
			else if (Kind == VehicleKind.Land)
			{
				float ground = World.TerrainHeight(next);
				if (ground <= World.WaterLevel)
				{
					next = Position;
					Velocity = Vector3.zero;
				}
				else
				{
					next.y = ground;
				}
			}
			Position = next;
			Requests.Clear();
			SetRequests.Clear();
			CustomTagRequests.Clear();
		}

		/// <summary>This step's requests as text, summed per control.</summary>
		public string DescribeRequests() => string.Join(", ", Requests.GroupBy(r => r.type).Select(g => g.Key + " " + g.Sum(r => r.value).ToString("0.00")))
			+ (CustomTagRequests.Count > 0 ? " | " + string.Join(", ", CustomTagRequests.Select(t => t.tag + " " + t.value.ToString("0.00"))) : "");
	}
}
