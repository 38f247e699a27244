/*
 * Defines the contract between the AI and the vehicle it controls, along with the control, team
 * and warning types that contract uses. Steering code calls MakeRequest or SetRequest with an
 * AiControlType and a strength. PlatformInterface records each call as a Request in MakeRequests
 * or SetRequests, in call order and with duplicates kept, so the requests can be read back
 * afterwards. Some of its members report fixed values, such as NavAvoidanceDimension 30,
 * NeedsConstantInput true and AreExternalForcesActingOnUs false.
 */
using System;
using System.Collections.Generic;
using SeltaVel.Ai.Targetting;
using SeltaVel.Core.Enumerations;
using SeltaVel.Core.Handy.Collisions;
using SeltaVel.Core.Id;
using SeltaVel.Core.Returns;
using SeltaVel.Core.UniverseRepresentation;
using SeltaVel.Core.UniverseRepresentation.Orders;
using SeltaVel.Core.UniverseRepresentation.Positioning.Frames;
using SeltaVel.Environments.Specifications;
using UnityEngine;
using SeltaVel.Core.Units;

namespace SeltaVel.Ai.Interfaces
{
    public class PlatformInterface : IPlatformInterface
    {
        public object GetWrappedPlatform()
        {
            throw new NotImplementedException();
        }

        public void AdjustOrderPoint(MovementType orderType, ref Vector3 p, ref Quaternion r)
        {
        }

        public Speed Speed { get; }
        public Angle Roll { get; }
        public Angle Pitch { get; }
        public Angle Yaw { get; }

        public IWind GetWind()
        {
            throw new NotImplementedException();
        }

        public Vector3 Forward { get; }
        public Quaternion SafeRotation { get; }
        public OrderType OrderType { get; }

        public bool IsPlayerOverridingControls()
        {
            throw new NotImplementedException();
        }

        public bool IsPlayerTeam { get; }
        public ObservationState ObservationState { get; }

        public IOrderInterface Orders(MovementType type, float orderReachedDistance)
        {
            throw new NotImplementedException();
        }

        public Vector3 CentreOfMass { get; }
        public UniversalFrame FrameForConvertingPathfindingCoords { get; }
        public UniversalFrame Frame { get; }

        public float GetRequest(AiControlType type)
        {
            throw new NotImplementedException();
        }


        public void MakeRequestToCustomTag(string sailposition, float p1)
        {
            throw new NotImplementedException();
        }

        public float NavAvoidanceDimension { get; } = 30;

        /// <summary>
        /// There is no default strength here, unlike IPlatformInterface.MakeRequest: calls made
        /// through the interface type that omit f get 1, while calls on this class must pass f.
        /// </summary>
        public void MakeRequest(AiControlType controlType, float f)
        {
            MakeRequests.Add(new Request(controlType, f));
        }

        /// <summary>
        /// An immutable pair of control and strength, captured once per request call.
        /// </summary>
        public class Request
        {
            public Request(AiControlType type, float f)
            {
                Type = type;
                F = f;
            }

            public AiControlType Type { get; }
            public float F { get; }
        }

        /// <summary>
        /// Both lists grow with every call, and nothing in this class clears them.
        /// </summary>
        public List<Request> MakeRequests = new List<Request>();
        public List<Request> SetRequests = new List<Request>();

        public void SetRequest(AiControlType controlType, float f = 1)
        {
            SetRequests.Add(new Request(controlType, f));
        }


        public int GetNumberOfWeaponsOnLeft()
        {
            throw new NotImplementedException();
        }

        public int GetNumberOfWeaponsOnRight()
        {
            throw new NotImplementedException();
        }

        public TeamRelationship GetTeamRelationship(ObjectId team)
        {
            throw new NotImplementedException();
        }

        public float GetLeftFirepower()
        {
            throw new NotImplementedException();
        }

        public float GetRightFirepower()
        {
            throw new NotImplementedException();
        }

        public IVelocities iVelocities { get; }

        public bool DeployAllBalloons()
        {
            throw new NotImplementedException();
        }

        public void SeverAllBalloons()
        {
            throw new NotImplementedException();
        }

        public bool HasBalloonsToDeploy()
        {
            throw new NotImplementedException();
        }

        public CollisionWarning GetCollisionWarning()
        {
            throw new NotImplementedException();
        }

        public void BalanceThrusters(bool force)
        {
        }

        public float GetWaterLevel(Vector3 position)
        {
            throw new NotImplementedException();
        }

        public float GetTerrainAltitude(Vector3 position)
        {
            throw new NotImplementedException();
        }

        public void GetOrderPosAndRot(IUniversalTransformReturn order, MovementType type, out Vector3 pointToAimFor,
            out Quaternion rotationToAimFor)
        {
            throw new NotImplementedException();
        }

        public IEnumerable<IProjectileWarning> GetKnownProjectileWarnings()
        {
            throw new NotImplementedException();
        }

        public TargetPositionInfo MainTargetPosition => throw new NotImplementedException();

        public bool NeedsConstantInput { get; } = true;
        public bool AreExternalForcesActingOnUs { get; } = false;

        public void ResetThrusters()
        {
            throw new NotImplementedException();
        }

        public void AddDifferentialYaw()
        {
            throw new NotImplementedException();
        }

        public void RemoveHoverControl()
        {
            throw new NotImplementedException();
        }

        public void RemoveStrafeControl()
        {
            throw new NotImplementedException();
        }

        public void RemoveRollControl()
        {
            throw new NotImplementedException();
        }

        public void RemovePitchControl()
        {
            throw new NotImplementedException();
        }
    }

    /// <summary>
    /// Controls come in opposite pairs that the steering helpers choose between by the sign of the
    /// output, for example HoverUp for positive and HoverDown for negative. NumberOfEntries is the
    /// last value, 26, and those helpers return it to mean that no request was sent.
    /// </summary>
    public enum AiControlType
    {
        ThrustForward,
        ThrustBackward,
        StrafeRight,
        StrafeLeft,
        HoverUp,
        HoverDown,
        YawRight,
        YawLeft,
        PitchUp,
        PitchDown,
        RollRight,
        RollLeft,
        PrimaryIncrease,
        PrimaryDecrease,
        SecondaryIncrease,
        SecondaryDecrease,
        TertiaryIncrease,
        TertiaryDecrease,
        PrimaryRun,
        SecondaryRun,
        TertiaryRun,
        A,
        B,
        C,
        D,
        E,
        NumberOfEntries
    }

    public enum TeamRelationship
    {
        Own,
        Friendly,
        Hostile
    }

    public interface IAiTargetGetter
    {
        TargetPositionInfo GetPrimaryTargetObjectForSteering();
    }

    public interface ISimpleAI
    {
        Guid BehaviourGuid { get; }
        Guid ManeouvreGuid { get; }
    }

    /// <summary>
    /// Covers what AI code reads from or asks of a vehicle: motion and orientation, orders and
    /// frames, control requests, weapons per side, terrain and water heights, balloons, collision
    /// and projectile warnings, and switches that remove individual controls.
    /// </summary>
    public interface IPlatformInterface
    {
        object GetWrappedPlatform();
        Speed Speed { get; }
        Angle Roll { get; }
        Angle Pitch { get; }
        Angle Yaw { get; }
        IWind GetWind();
        Vector3 Forward { get; }
        Quaternion SafeRotation { get; }
        OrderType OrderType { get; }
        bool IsPlayerOverridingControls();
        bool IsPlayerTeam { get; }
        ObservationState ObservationState { get; }
        IOrderInterface Orders(MovementType type, float orderReachedDistance);
        Vector3 CentreOfMass { get; }
        UniversalFrame FrameForConvertingPathfindingCoords { get; }
        UniversalFrame Frame { get; }

        float GetRequest(AiControlType type);
        void MakeRequestToCustomTag(string sailposition, float p1);
        /// <summary>
        /// When called through this interface type, MakeRequest and SetRequest default the strength
        /// to 1; for example, SetRequest(AiControlType.PrimaryRun) sends 1.
        /// </summary>
        void MakeRequest(AiControlType controlType, float f = 1);
        void SetRequest(AiControlType controlType, float f = 1);
        void GetOrderPosAndRot(IUniversalTransformReturn order, MovementType type, out Vector3 pointToAimFor, out Quaternion rotationToAimFor);


        int GetNumberOfWeaponsOnLeft();

        int GetNumberOfWeaponsOnRight();


        TeamRelationship GetTeamRelationship(ObjectId team);

        float GetLeftFirepower();

        float GetRightFirepower();

        IVelocities iVelocities { get; }


        float GetTerrainAltitude(Vector3 position);

        bool DeployAllBalloons();
        void SeverAllBalloons();

        bool HasBalloonsToDeploy();
        float GetWaterLevel(Vector3 position);
        CollisionWarning GetCollisionWarning();

        void BalanceThrusters(bool force);


        /// <summary>
        /// p and r are passed by ref so an implementation can move the order point and rotation in
        /// place.
        /// </summary>
        void AdjustOrderPoint(MovementType orderType, ref Vector3 p, ref Quaternion r);




        IEnumerable<IProjectileWarning> GetKnownProjectileWarnings();


        TargetPositionInfo MainTargetPosition { get; }


        bool NeedsConstantInput { get; }
        bool AreExternalForcesActingOnUs { get; }


        float NavAvoidanceDimension { get; } //length of pathfinding vector for avoiding obstacles
        void ResetThrusters();
        void AddDifferentialYaw();

        void RemoveHoverControl();

        void RemoveStrafeControl();

        void RemoveRollControl();

        void RemovePitchControl();
    }


    /// <summary>
    /// Describes one incoming projectile by its position, velocity, length and diameter, with
    /// IsValid as a flag for consumers to check.
    /// </summary>
    public interface IProjectileWarning
    {
        Vector3 Position { get; }
        Vector3 Velocity { get; }
        float VelocityMagnitude { get; }

        float Length { get; }
        float Diameter { get; }

        bool IsValid { get; }
    }
}
