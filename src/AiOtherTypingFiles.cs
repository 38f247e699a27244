using System;
using SeltaVel.Ai.Common;
using SeltaVel.Ai.Interfaces;
using SeltaVel.Ai.Modules;
using SeltaVel.Ai.Modules.Adjustment;
using SeltaVel.Ai.Modules.Additional;
using SeltaVel.Ai.Modules.Behaviour;
using SeltaVel.Ai.Modules.Manoeuvre;
using SeltaVel.Ai.Targetting;
using SeltaVel.Core.Timing;
using System.Collections.Generic;
using SeltaVel.Core.Enumerations;
using SeltaVel.Core.Id;
using SeltaVel.Core.Handy.Collisions;
using SeltaVel.Core.Modding;
using SeltaVel.Core.Returns;
using SeltaVel.Core.UniverseRepresentation;
using SeltaVel.Core.UniverseRepresentation.Orders;
using SeltaVel.Core.UniverseRepresentation.Positioning.Frames;
using SeltaVel.Environments.Specifications;
using SeltaVel.Modding.Types;
using SeltaVel.Ui.Consoles;
using SeltaVel.Ui.Displayer;
using SeltaVel.Ui.Displayer.Types;
using UnityEngine;
using SeltaVel.Core.Units;

namespace SeltaVel.Ai
{
    /// <summary>
    /// An ai has the capacity to do all sorts of things. Its been trimmed into a bunch of different part classes, the main part is on AiRestricted, which
    /// holds much of what is needed to run an ai routinely, which can be seen reflected in this class being one if its main users. The IAi contains the remaining
    /// code you can access at runtime for modifying an AI.
    /// </summary>
    public interface IAi : IAiRestricted 
    {
        /// <summary>
        /// This interface contains code for finding the current primary target being used in guidance. Only findable by AI.
        /// </summary>
        IAiTargetGetter TargetGetter { get; }

        AiVehicleManoeuvreCommonVariables Common { get; }

        /// <summary>
        /// This interface relates to the AIs own user interface but not the ui for individiual behaviours and manoeuvres which is exposed via .UI
        /// </summary>
        IMainConstructAiUserInterface UiOnly { get; }


       /// <summary>
       /// An adjustment is just a positional move to be applied by an ai when it moves. Useful when some context only exists in the AI to adjust the position fo the order
       /// </summary>
        Adjustment Adjustments { get; }

        /// <summary>
        /// This is a collection of simpleai interfaces, used to run a single simple AI interface.
        /// </summary>
        ICollection<ISimpleAI> SimpleAIs { get; }
    }

    public interface IAiRestricted
    {
        AiMasterPack Pack { get; }

        MovementType MovementType { get; set; }

        /// <summary>
        /// Advances the AI by one sector time step.
        /// </summary>
        void RunFixedUpdate(ISectorTimeStep dt);
    }

    public enum OrderType
    {
        Move,
        Formation,
        Behaviour,
        ManyTypes
    }

    public enum MovementType
    {
        Off,
        Manual,
        Automatic,
        Fleet
    }

    public interface IMainConstructAiUserInterface
    {
        IBehaviour AddBehaviour(AiBehaviour definition);
        IAiVehicleAdditionalRoutine AddAdditional(AiAdditional definition);
        IManoeuvre AddManoeuvre(AiManoeuvre definition);
        T AddBehaviour<T>(T definition) where T : BehaviourAbstract;
        T AddAdditional<T>(T definition) where T : AdditionalAbsract;
        T AddManoeuvre<T>(T definition) where T : ManoeuvreAbstract;
    }

    public enum AiRoutineType
    {
        None,
        Manoeuvre,
        Behaviour,
        Additional
    }

    public enum FiringType { Off, On }

    /// <summary>
    /// Flags enum: None is 0 and Paths is 1, so any new options must be further powers of two.
    /// </summary>
    [Flags]
    public enum AiDisplayOptions
    {
        None,
        Paths
    }
}
