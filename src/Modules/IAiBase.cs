using System;
using SeltaVel.Ai.Common;
using SeltaVel.Ai.Interfaces;
using SeltaVel.Core.Id;
using SeltaVel.Core.Serialisation.Parameters.Prototypes;
using SeltaVel.Modding.Types;
using SeltaVel.Ui.Consoles;
using SeltaVel.Ui.Displayer;

namespace SeltaVel.Ai.Modules
{
    /// <summary>
    /// An interface used by most ais, manouevres, behaviours and additional routines
    /// </summary>
    public interface IAiBase 
    {
        /// <summary>
        /// This variable combined with the modules type determines the modules actual name
        /// </summary>
        uint UniqueId { get; }

        /// <summary>
        /// This variable links the module to a unique behaviour or manoeuvre, there should be a map between guids of code pats and actual code that the AiBase uses
        /// to instansiate a new base and load its data into it
        /// </summary>
        Guid CodeGuid { get; set; }

        /// <summary>
        /// If left as Guid.Empty then a default icon for the module type is used, all behaviours have an evasion icon for example
        /// If set however then the UI will create and icon for the module based on this guid. The icon will be taken from the mod that owns the guid
        /// specified in the PrototypeBaseUi
        /// </summary>
        Var<Guid> IconGuid { get; set; }

        /// <summary>
        /// This is an optional user defined definition of how the modules UI should look, define it here, or you can still use the IconGuid field
        /// and the standard estimate ui system.
        /// </summary>
        UiElementDefinition LinkedUiElement { get; }

        /// <summary>
        /// This is an on construct generated Guid used to keep an identity for the module
        /// </summary>
        VarComponentId OurId { get; set; }

        /// <summary>
        /// Returns what type of module this is
        /// </summary>
        AiRoutineType RoutineType { get; }

        /// <summary>
        /// This run when the vehicle is being setup, for platform int and common is normally used to access various parameters of the vehicle.
        /// Since it is normally one of the first things to run it can also be used to some general setup for a routing
        /// </summary>
        /// <param name="platformInterface"></param>
        /// <param name="common"></param>
        void Setup(IPlatformInterface platformInterface, AiVehicleManoeuvreCommonVariables common);

        /// <summary>
        /// Run to launch the modules ui
        /// </summary>
        IConsoleUi LaunchUi(GuiActivateType activationType);

        /// <summary>
        /// Writes the name of the running instruction to the vehicle's name plate.
        /// </summary>
        IAiMessenger Messenger { get; }
    }

    /// <summary>
    /// Kinds of setting sent through ExternalMessage with a float value.
    /// </summary>
    public enum MessageType
    {
        None,
        CombatAltitude,
        MinimumAltitudeOverLand,
        EnagagementRange,
        MinimumAltitudeOverWater,
        MaximumAltitude       
    }

    /// <summary>
    /// Used by behaviours and manoeuvres near identically, it let us write the name of the instruction being 
    /// used to the ships name plate that opens when playing in a AI vehicle, the name plate allows a picture as well.
    /// </summary>
    public interface IAiMessenger
    {
        void Write(string message);
    }
}
