/*
 * Runs a vehicle's AI every fixed tick using a pack that holds the routines (behaviours,
 * manoeuvres, additional routines), the selected ids, the movement and firing modes and the shared
 * adjustment settings. When movement is active and the player is not overriding controls, the
 * selected behaviour may steer the selected manoeuvre toward a target. Otherwise the platform's
 * current order point is adjusted and handed to that manoeuvre. Enabled additional routines run
 * after that, the pack is saved and loaded as one byte blob, and the mode setters change movement,
 * firing and the behaviour selection together.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SeltaVel.Ai.Common;
using SeltaVel.Ai.Interfaces;
using SeltaVel.Ai.Modules;
using SeltaVel.Ai.Modules.Adjustment;
using SeltaVel.Ai.Modules.Additional;
using SeltaVel.Ai.Modules.Additional.Examples;
using SeltaVel.Ai.Modules.Behaviour;
using SeltaVel.Ai.Modules.Behaviour.Examples;
using SeltaVel.Ai.Modules.Manoeuvre;
using SeltaVel.Ai.Modules.Manoeuvre.Examples;
using SeltaVel.Ai.SeaSurfacePaths;
using SeltaVel.Core.Drawing;
using SeltaVel.Core.Enumerations;
using SeltaVel.Core.Help;
using SeltaVel.Core.Id;
using SeltaVel.Core.JsonPlus;
using SeltaVel.Core.Modding;
using SeltaVel.Core.Returns;
using SeltaVel.Core.Serialisation.AsDouble;
using SeltaVel.Core.Serialisation.Parameters.Prototypes;
using SeltaVel.Core.Threading.Callbacks;
using SeltaVel.Core.Timing;
using SeltaVel.Core.UniverseRepresentation;
using SeltaVel.Core.UniverseRepresentation.Orders;
using SeltaVel.Core.UniverseRepresentation.Positioning.Frames.Points;
using SeltaVel.Modding.Helper;
using SeltaVel.Pathfinding.Agents;
using SeltaVel.Profiling;
using SeltaVel.Ui.Tips;
using UnityEngine;

namespace SeltaVel.Ai
{
	public class AiMaster : IMainConstructAiUserInterface, IAi, IAiRestricted
	{
		/// <summary>
		/// Queued with the current order interface when paths are displayed; ApplyTo then draws the
		/// order route in magenta, one segment per consecutive pair of order points.
		/// </summary>
		public class RenderCallback : CallbackWithObject<AiMaster, IOrderInterface>
		{
			public RenderCallback(AiMaster obj)
				: base(obj)
			{
			}

			protected override void ApplyTo(AiMaster obj, IOrderInterface orders)
			{
				IEnumerable<Pack<UniversalTransform>> enumerable = orders.EnumeratePoints();
				foreach (Pack<UniversalTransform> item in enumerable)
				{
					// Order points are held in universal coordinates, so each end is converted to
					// the main frame and then adjusted by the platform for the current movement
					// before it is drawn.
					Vector3 lastPosition = PlanetList.MainFrame.UniversalPositionToFramePosition(item.Last.UniversalPosition);
					Vector3 nextPosition = PlanetList.MainFrame.UniversalPositionToFramePosition(item.Next.UniversalPosition);
					Quaternion lastRotation = PlanetList.MainFrame.UniversalRotationToFrameRotation(item.Last.UniversalRotation);
					Quaternion nextRotation = PlanetList.MainFrame.UniversalRotationToFrameRotation(item.Next.UniversalRotation);
					_obj.PlatformInterface.AdjustOrderPoint(obj.Pack.Movement.Us, ref lastPosition, ref lastRotation);
					_obj.PlatformInterface.AdjustOrderPoint(obj.Pack.Movement.Us, ref nextPosition, ref nextRotation);
					// The final segment gets an arrowhead to mark the end of the route; every
					// segment also gets an altitude stick at its far end.
					if (item.IsLast)
					{
						VectorLines.i.Current.Arrow(lastPosition, nextPosition, Color.magenta, 1f, combineBefore: true, 2f);
					}
					else
					{
						VectorLines.i.Current.Line(lastPosition, nextPosition, Color.magenta, 1f, combineBefore: true);
					}
					VectorLines.i.Current.AltitudeStick(nextPosition, Color.magenta, 1f, 2f, 0f);
				}
			}
		}

		/// <summary>
		/// Created in both constructors; RunFixedUpdate enqueues order interfaces on it instead of
		/// drawing them directly.
		/// </summary>
		private RenderCallback _renderCallback;

		public IAiTargetGetter TargetGetter { get; set; }

		public AiVehicleManoeuvreCommonVariables Common => Pack.Common;

		public Adjustment Adjustments => Pack.Adjustments;

		public IPlatformInterface PlatformInterface { get; }

		public MovementType MovementType
		{
			get
			{
				// Movement and firing modes are stored in the pack, so they are saved with it; the
				// getters cast the pack values and the setters write their Us field.
				return (MovementType)Pack.Movement;
			}
			set
			{
				Pack.Movement.Us = value;
			}
		}

		public FiringType FiringType
		{
			get
			{
				return (FiringType)Pack.Firing;
			}
			set
			{
				Pack.Firing.Us = value;
			}
		}

		public ICollection<ISimpleAI> SimpleAIs { get; } = new List<ISimpleAI>();


		public AiMasterPack Pack { get; set; } = new AiMasterPack(52612u);


		/// <summary>
		/// Ticks of forced path display: RunFixedUpdate shows paths while this is above zero and
		/// lowers it by one on every call, so setting it to 3 shows paths for the next three ticks
		/// even when the UI toggle is off.
		/// </summary>
		public float ViewPathsCounter = 0f;

		/// <summary>
		/// Holds wander state from one tick to the next, so it must stay with this AI rather than
		/// be recreated per tick.
		/// </summary>
		private WanderPoint _wander = new WanderPoint();

		/// <summary>
		/// Adjustment settings passed to Adjustments.Adjust for the order point on each tick.
		/// </summary>
		private PointSeaSurfaceAdjustingData _pointAdjust = new PointSeaSurfaceAdjustingData(AdjustmentOfSteerPointMethod.BetweenSteerPointAndUs | AdjustmentOfSteerPointMethod.ChangeBearingAroundUs | AdjustmentOfSteerPointMethod.ExtendAwayFromUs, AdjustmentOfSteerPointMethod.BetweenSteerPointAndUs);

		public OrderType OrderType => PlatformInterface.OrderType;

		public IMainConstructAiUserInterface UiOnly => this;

		/// <summary>
		/// Adds a routine of the type chosen in the UI, or returns null without creating anything
		/// when the pack's routine capacity has no free slot.
		/// </summary>
		IBehaviour IMainConstructAiUserInterface.AddBehaviour(AiBehaviour definition)
		{
			if (!Pack.RoutineAvailability.HasCapacity(1u))
			{
				return null;
			}
			AiBaseAbstract routine = Helper.ConstructModClass<AiBaseAbstract, BehaviourDefault>(definition.TheType);
			routine.Setup(PlatformInterface, Pack.Common);
			Pack.NewPackage(routine);
			// The routine is added to the pack even if it is not an IBehaviour, in which case the
			// caller gets null.
			return routine as IBehaviour;
		}

		IAiVehicleAdditionalRoutine IMainConstructAiUserInterface.AddAdditional(AiAdditional definition)
		{
			if (!Pack.RoutineAvailability.HasCapacity(1u))
			{
				return null;
			}
			AiBaseAbstract routine = Helper.ConstructModClass<AiBaseAbstract, AiVehicleAdditionalRoutineDefault>(definition.TheType);
			routine.Setup(PlatformInterface, Pack.Common);
			Pack.NewPackage(routine);
			return routine as IAiVehicleAdditionalRoutine;
		}

		IManoeuvre IMainConstructAiUserInterface.AddManoeuvre(AiManoeuvre definition)
		{
			AiBaseAbstract routine = Helper.ConstructModClass<AiBaseAbstract, ManoeuvreDefault>(definition.TheType);
			routine.Setup(PlatformInterface, Pack.Common);
			Pack.NewPackage(routine);
			return routine as IManoeuvre;
		}

		/// <summary>
		/// Returns null if a package with the same OurId is already present; otherwise it sets the
		/// routine up with the shared platform and common variables and adds it. The additional and
		/// manoeuvre versions below follow the same pattern.
		/// </summary>
		public T AddBehaviour<T>(T definition) where T : BehaviourAbstract
		{
			if (Pack.Packages.Any((AiBaseAbstract t) => t.OurId.Equals(definition.OurId)))
			{
				return null;
			}
			definition.Setup(PlatformInterface, Pack.Common);
			Pack.NewPackage(definition);
			return definition;
		}

		public T AddAdditional<T>(T definition) where T : AdditionalAbsract
		{
			if (Pack.Packages.Any((AiBaseAbstract t) => t.OurId.Equals(definition.OurId)))
			{
				return null;
			}
			definition.Setup(PlatformInterface, Pack.Common);
			Pack.NewPackage(definition);
			return definition;
		}

		public T AddManoeuvre<T>(T definition) where T : ManoeuvreAbstract
		{
			if (Pack.Packages.Any((AiBaseAbstract t) => t.OurId.Equals(definition.OurId)))
			{
				return null;
			}
			definition.Setup(PlatformInterface, Pack.Common);
			Pack.NewPackage(definition);
			return definition;
		}

		/// <summary>
		/// Wires the platform interface into the pack, its adjustments and its common variables,
		/// and gives the adjustments a sea-surface pathfinder built on the nav agent.
		/// </summary>
		public AiMaster(IPlatformInterface platformInterface, IAiTargetGetter targetGetter, NavAgent navAgent)
		{
			PlatformInterface = platformInterface;
			Pack.PlatformInterface = platformInterface;
			Adjustments.PlatformInterface = platformInterface;
			Common.PlatformInterface = platformInterface;
			TargetGetter = targetGetter;
			Pack.Adjustments.SeaSurfacePathfindTool = new SeaSurfacePathfinding(navAgent);
			_renderCallback = new RenderCallback(this);
		}

		/// <summary>
		/// Uses a supplied pack. Pack is assigned first so that the wiring below reaches the
		/// supplied pack and not the default one.
		/// </summary>
		public AiMaster(IPlatformInterface platformInterface, IAiTargetGetter targetGetter, NavAgent navAgent, AiMasterPack pack)
		{
			Pack = pack;
			PlatformInterface = platformInterface;
			Pack.PlatformInterface = platformInterface;
			Common.PlatformInterface = platformInterface;
			Adjustments.PlatformInterface = platformInterface;
			TargetGetter = targetGetter;
			Pack.Adjustments.SeaSurfacePathfindTool = new SeaSurfacePathfinding(navAgent);
			_renderCallback = new RenderCallback(this);
		}

		public void RunFixedUpdate(ISectorTimeStep dt)
		{
			// Timing is recorded only when the profiler is active; otherwise startTime stays 0 and
			// Finish is skipped.
			float startTime = (P.Active ? AbstractModule<AiMasterProfiler>.Instance.AiRoutines.Start() : 0f);
			// Steering is skipped when the player is overriding controls or the movement mode is
			// the zero value; the additional routines below still run.
			if (!PlatformInterface.IsPlayerOverridingControls() && MovementType != 0)
			{
				// Paths are drawn when this vehicle is the observed player-team slot and the UI is
				// in order planning with path drawing on, or while ViewPathsCounter is positive.
				bool showPaths = PlatformInterface.ObservationState == ObservationState.Slot && PlatformInterface.IsPlayerTeam && GameEvents.UserInputInterface.Mode == UserInputModes.PlaningOrders && GameEvents.UserInputInterface.DrawPaths;
				showPaths = showPaths || ViewPathsCounter > 0f;
				// The counter drops on every tick, including past zero.
				ViewPathsCounter -= 1f;
				AiDisplayOptions displayOptions = (AiDisplayOptions)(showPaths ? 1 : 0);
				Adjustments.DisplayOptions = displayOptions;
				Adjustments.CollisionWarning = PlatformInterface.GetCollisionWarning();
				// Nothing is steered unless a manoeuvre is selected.
				bool hasManoeuvre = Pack.GetSelectedManoeuvre(out var manoeuvre);
				if (hasManoeuvre)
				{
					// Default adjustments are migrated only while no altitude reference is set.
					// The manoeuvre's defaults come first, and the behaviour's are used only if
					// the altitude reference is still unset after that.
					if (Adjustments.AltReferenceType == AltRefType.Unset)
					{
						Adjustments.Migrate(manoeuvre.GetDefaultAdjustments());
					}
					SteerPoint steerPoint = new SteerPoint(PlatformInterface.CentreOfMass, PlatformInterface.SafeRotation, PlatformInterface.iVelocities.VelocityVector, manoeuvre.IsUsingVelocityInsteadOfForward);
					bool followOrders = true;
					if (Pack.GetSelectedBehaviour(out var behaviour))
					{
						if (Adjustments.AltReferenceType == AltRefType.Unset)
						{
							Adjustments.Migrate(behaviour.GetDefaultAdjustments());
						}
						// A behaviour steers only in Automatic mode; when its Move returns true it
						// has already driven the manoeuvre, so order following is skipped.
						if (MovementType == MovementType.Automatic)
						{
							steerPoint.TargetPosition = TargetGetter.GetPrimaryTargetObjectForSteering();
							if (behaviour.Move(Adjustments, manoeuvre, steerPoint, steerPoint.TargetPosition, displayOptions))
							{
								followOrders = false;
							}
						}
					}
					if (followOrders)
					{
						Vector3 point = Vector3.zero;
						Quaternion rotation = Quaternion.identity;
						IOrderInterface orderInterface = PlatformInterface.Orders((MovementType)Pack.Movement, manoeuvre.OrderReachedThreshold);
						IUniversalTransformReturn ret = null;
						OrderValidity validity = orderInterface.GetPoint(ref ret);
						// With an order or base order the order's position and rotation are used;
						// otherwise the goal is the vehicle's own centre of mass and rotation.
						if (validity == OrderValidity.BaseOrder || validity == OrderValidity.Order)
						{
							PlatformInterface.GetOrderPosAndRot(ret, (MovementType)Pack.Movement, out point, out rotation);
						}
						else
						{
							point = PlatformInterface.CentreOfMass;
							rotation = PlatformInterface.SafeRotation;
						}
						// Wandering applies only to a normal order, not to a base order.
						if (validity == OrderValidity.Order)
						{
							_wander.AdjustPoint(ref point, PlatformInterface.CentreOfMass, manoeuvre.WanderDistance);
						}
						// Only the adjusted height is copied back into point, which then feeds the
						// ground distance; the goal itself is set to the fully adjusted position.
						Vector3 adjusted = Adjustments.Adjust(steerPoint, _pointAdjust, new PointWeight[] { new PointWeight(point, 1f) });
						point.y = adjusted.y;
						float distance = Vectors.GroundDistance(PlatformInterface.CentreOfMass - point);
						// With several orders queued, the manoeuvre receives LargeDistance however
						// close the current point is.
						if (orderInterface.MultipleOrders)
						{
							distance = SteerPoint.LargeDistance;
						}
						if (displayOptions.HasFlag(AiDisplayOptions.Paths))
						{
							_renderCallback.Enqueue(orderInterface);
						}
						steerPoint.SetGoal(adjusted, distance, rotation);
						manoeuvre?.GoHere(steerPoint);
					}
				}
			}
			// Enabled additional routines run on every tick, whatever the movement mode or player
			// override.
			foreach (AiBaseAbstract package in Pack.Packages)
			{
				IAiVehicleAdditionalRoutine additional = package as IAiVehicleAdditionalRoutine;
				if (additional != null && (bool)additional.Enabled)
				{
					additional.Run(dt);
				}
			}
			if (P.Active)
			{
				AbstractModule<AiMasterProfiler>.Instance.AiRoutines.Finish(startTime);
			}
		}

		public void LoadPublicAfterBlocks(MiscDataSerialisation serialiser, ConfigurationManagerComponentLinker linker, string keyRoot)
		{
			// Loads nothing when there is no entry under keyRoot + "AI", the key Save writes.
			// After loading, behaviours and additional routines get PostLoadInitiate with the
			// linker.
			if (serialiser.GetByteSaver(keyRoot + "AI", out var data))
			{
				Pack.Load(data, SaveCriteria.Full, null);
				foreach (AiBaseAbstract package in Pack.Packages)
				{
					(package as IBehaviour)?.PostLoadInitiate(linker);
					(package as IAiVehicleAdditionalRoutine)?.PostLoadInitiate(linker);
				}
			}
		}

		public void Save(MiscDataSerialisation serialiser, string keyRoot)
		{
			SuperSaverBytesWithId data = new SuperSaverBytesWithId(true);
			Pack.Save(data, SaveCriteria.Full);
			serialiser.DumpByteSaver(keyRoot + "AI", data);
		}

		/// <summary>
		/// Stops movement and firing, clears the behaviour selection with uint.MaxValue and tells
		/// the selected manoeuvre that movement is disabled.
		/// </summary>
		public void SetOff()
		{
			MovementType = MovementType.Off;
			FiringType = FiringType.Off;
			Pack.SelectedBehaviourId.Us = uint.MaxValue;
			if (Pack.GetSelectedManoeuvre(out var package))
			{
				package.OnMovementDisabled();
			}
		}

		/// <summary>
		/// Same as SetOff except that firing stays on.
		/// </summary>
		public void SetOn()
		{
			MovementType = MovementType.Off;
			FiringType = FiringType.On;
			Pack.SelectedBehaviourId.Us = uint.MaxValue;
			if (Pack.GetSelectedManoeuvre(out var package))
			{
				package.OnMovementDisabled();
			}
		}

		/// <summary>
		/// Patrol and fleet move change only the two modes and keep the selected behaviour.
		/// </summary>
		public void SetPatrol()
		{
			MovementType = MovementType.Manual;
			FiringType = FiringType.On;
		}

		public void SetFleetMove()
		{
			MovementType = MovementType.Fleet;
			FiringType = FiringType.On;
		}

		/// <summary>
		/// Selects the behaviour by id and switches to Automatic; unlike SetAutomatic it leaves the
		/// firing mode unchanged.
		/// </summary>
		public void EnableBehaviour(uint behaviourUniqueId)
		{
			Pack.SelectedBehaviourId.Us = behaviourUniqueId;
			MovementType = MovementType.Automatic;
		}

		/// <summary>
		/// Switches to Automatic and has the pack make sure something is selected before firing is
		/// turned on.
		/// </summary>
		public void SetAutomatic()
		{
			MovementType = MovementType.Automatic;
			Pack.EnsureSomethingSelected();
			FiringType = FiringType.On;
		}

		/// <summary>
		/// Removes the first package whose id Guid matches; an unknown Guid is ignored.
		/// </summary>
		public void RemovePackage(Guid guid)
		{
			AiBaseAbstract aiBaseAbstract = Pack.Packages.FirstOrDefault((AiBaseAbstract t) => t.OurId.Guid.Equals(guid));
			if (aiBaseAbstract != null)
			{
				Pack.RemovePackage(aiBaseAbstract);
			}
		}
	}
}
