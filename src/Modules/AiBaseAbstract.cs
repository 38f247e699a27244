/*
 * Base class for AI routines: it keeps a saved routine ID, a saved icon GUID, and a cached UI
 * element looked up from that GUID. Set changes the GUID and clears the cache, so LinkedUiElement
 * looks it up again on its next read. Setup must run before the routine is used. It binds the
 * platform interface and the shared common variables, and it reads the AiBaseAttribute on the
 * concrete type to fill in CodeGuid and replace the placeholder name. Subclasses supply
 * RoutineType and default adjustments, and may override LaunchUi, ExternalMessage and the
 * interface-assigned hook.
 */
using System;
using System.Reflection;
using SeltaVel.Ai.Common;
using SeltaVel.Ai.Interfaces;
using SeltaVel.Ai.Modules.Adjustment;
using SeltaVel.Ai.Uis;
using SeltaVel.Core.Enumerations;
using SeltaVel.Core.Id;
using SeltaVel.Core.Logger;
using SeltaVel.Core.Widgets;
using SeltaVel.Modding;
using SeltaVel.Modding.Containers;
using SeltaVel.Modding.Types;
using SeltaVel.Ui.Consoles;


namespace SeltaVel.Ai.Modules
{
    using SeltaVel.Core.Modding;
    using SeltaVel.Core.Serialisation.Parameters.Prototypes;
    using SeltaVel.Ui.Displayer;

    public abstract class AiBaseAbstract : PrototypeSystem, IAiBase
    {
        public abstract AiRoutineType RoutineType { get; }

        public abstract MigratePack GetDefaultAdjustments();

        public Guid CodeGuid { get; set; }

        public void Set(Guid id)
        {
            this.IconGuid.Us = id;
            // Clears the cache so LinkedUiElement looks up the new GUID rather than returning the
            // element for the old one.
            this._linkedUiElement = null;
        }

        public void Set(UiElementDefinition id)
        {
            Set(id.ComponentId.Guid);
        }

        public bool Is(Guid id)
        {
            return (Guid)this.IconGuid == id;
        }

        public bool Is(UiElementDefinition id)
        {
            return Is(id.ComponentId.Guid);
        }

        /// <summary>
        /// Gets a handle on the UI
        /// </summary>

        public UiElementDefinition LinkedUiElement
        {
            get
            {
                if (_linkedUiElement == null)
                {
                    // The found flag is thrown away. If Find returns null, the cache stays null
                    // and the lookup runs again on every read.
                    _linkedUiElement = Configured.i.Get<UiElements>().Find((Guid)IconGuid, out bool _);
                }

                return _linkedUiElement;
            }
        }
        
        /// <summary>
        /// Saved as variable 9001. This default icon applies until Set or the icon selector changes
        /// it.
        /// </summary>
        [Variable(9001, "Icon GUID",  "The GUID of the icon")]
        public Var<Guid> IconGuid { get; set; } = new Var<Guid>(new Guid("0b2beab7-7bb1-47fc-86f7-79325403a18a"));

        /// <summary>
        /// Cache for LinkedUiElement; null means not looked up yet.
        /// </summary>
        private UiElementDefinition _linkedUiElement = null;

        // We need to save this too, or the ID will change
        [VariableModifier(SaveModifier.EmbeddedInStructures, true, true)]
        [Variable(9000, "The ID",  "Unique to this routine")]
        public VarComponentId OurId { get; set; } = new VarComponentId(new ComponentId(Guid.NewGuid(), "New Behaviour"));
        
        /// <summary>
        /// Each routine has its own messenger, created with the instance.
        /// </summary>
        public IAiMessenger Messenger { get; } = new AiMessenger();
        
        protected AiBaseAbstract() : base(0)
        {
        }

        public void Setup(IPlatformInterface platformInterface, AiVehicleManoeuvreCommonVariables common)
        {
            this.Common = common;

            if (platformInterface != null)
            {
                // The hook runs only when C goes from null to an interface. Later calls replace C
                // without calling it again, and a null argument leaves C as it was.
                if (C == null)
                {
                    C = platformInterface;
                    OnPlatformInterfaceAssigned();
                }
                else
                {
                    C = platformInterface;
                }
            }

            var attrib = GetType().GetCustomAttribute<AiBaseAttribute>();

            if (attrib != null)
            {
                CodeGuid = attrib.Identifier;

                // "New Behaviour" is the name given in OurId's initialiser. Only that placeholder
                // is replaced, so a name the user has chosen survives repeated Setup calls.
                if (OurId.Us.Name == "New Behaviour")
                {
                    OurId.Us.Name = attrib.Name;
                }
            }
            else
            {
                // Without the attribute, CodeGuid and the name keep their current values.
                AdvLogger.LogWarning("Why is there no " + nameof(AiBaseAttribute) + "attribute on " + GetType() + "?", LogOptions.Verbose);
            }
        }

        protected virtual void OnPlatformInterfaceAssigned()
        {
        }

        public IPlatformInterface C;
        /// <summary>
        /// Default common variables, which Setup replaces with the caller's instance.
        /// </summary>
        public AiVehicleManoeuvreCommonVariables Common = new AiVehicleManoeuvreCommonVariables(12345);

        public virtual IConsoleUi LaunchUi(Ui.Displayer.GuiActivateType activationType)
        {
            var behaviourDefaultUI = new Behaviour.Examples.Ui.BehaviourDefaultUi(this);
            behaviourDefaultUI.ActivateGui(activationType);
            return behaviourDefaultUI;
        }

        public virtual bool ExternalMessage(MessageType type, float val)
        {
            return false;
        }

        /// <summary>
        /// Explicit interface implementation that passes through the base class UniqueId.
        /// </summary>
        uint IAiBase.UniqueId => base.UniqueId;
    }
}
