/*
 * Holds one vehicle's AI routines as packages and builds each one from a plugin class looked up by
 * guid. It tracks the selected manoeuvre and behaviour by UniqueId, with uint.MaxValue meaning
 * none is selected. Each package gets Setup with the current PlatformInterface and the shared
 * Common variables when it is created, after a successful load, and whenever the interface
 * changes. NewPackage, RemovePackage and Load keep RoutineAvailability.Used equal to the number of
 * packages that are not manoeuvres. External messages go to every package, then to Common, then to
 * Adjustments.
 */
using System;
using System.Linq;
using SeltaVel.Ai.Common;
using SeltaVel.Ai.Interfaces;
using SeltaVel.Ai.Modules;
using SeltaVel.Ai.Modules.Adjustment;
using SeltaVel.Ai.Modules.Additional.Examples;
using SeltaVel.Ai.Modules.Behaviour;
using SeltaVel.Ai.Modules.Behaviour.Examples;
using SeltaVel.Ai.Modules.Manoeuvre;
using SeltaVel.Ai.Modules.Manoeuvre.Examples;
using SeltaVel.Core.Id;
using SeltaVel.Core.Modding;
using SeltaVel.Core.Serialisation.AsDouble;
using SeltaVel.Core.Serialisation.Parameters.Prototypes;
using SeltaVel.Core.Widgets;
using SeltaVel.Localisation;
using SeltaVel.Localisation.Runtime.FileManagers.Files;
using SeltaVel.Localisation.Widgets;
using SeltaVel.Modding;
using SeltaVel.Modding.Helper;

namespace SeltaVel.Ai
{
    public class AiMasterPack : PackageManager<AiBaseAbstract>
    {
        public static ILocFile _locFile;

        /// <summary>
        /// Runs once for the type, so every instance shares the same localisation file.
        /// </summary>
        static AiMasterPack()
        {
            _locFile = Loc.GetFile("AI_AiMasterPack");
        }

        public AvailabilityCounter RoutineAvailability { get; } = new AvailabilityCounter();

        [LocalVariableScraped(0u, "###AI_AiMasterPack.Attribute_MovementType", "Movement type", "")]
        public Var<MovementType> Movement { get; set; } = new Var<MovementType>(MovementType.Automatic);

        [LocalVariableScraped(1u, "###AI_AiMasterPack.Attribute_FiringType", "Firing type", "")]
        public Var<FiringType> Firing { get; set; } = new Var<FiringType>(FiringType.On);

        [LocalVariableScraped(2u, "###AI_AiMasterPack.Attribute_SelectedManoeuvre", "Selected Manoeuvre", "")]
        public Var<uint> SelectedManoeuvreId { get; set; } = new Var<uint>(uint.MaxValue);

        [LocalVariableScraped(3u, "###AI_AiMasterPack.Attribute_SelectedBehaviour", "Selected Behaviour", "")]
        public Var<uint> SelectedBehaviourId { get; set; } = new Var<uint>(uint.MaxValue);

        [LocalVariableScraped(4u, "###AI_AiMasterPack.Attribute_AttackSalvage", "Attack salvage",
            "Shall we attack salvage?")]
        public VarBool AttackSalvage { get; set; } = new VarBool(false);

        [SubPack(100u)] public AiVehicleManoeuvreCommonVariables Common { get; set; } = new AiVehicleManoeuvreCommonVariables(2000u);

        [SubPack(2000u)] public Adjustment Adjustments { get; set; } = new Adjustment(2001u);

        private IPlatformInterface _platformInterface;

        public AiMasterPack(uint uniqueId) : base(uniqueId, 0u)
        {
        }

        /// <summary>
        /// Delivers the message to every package first, then to Common, then to Adjustments, always
        /// in that order.
        /// </summary>
        public void ExternalMessage(MessageType type, float val)
        {
            foreach (AiBaseAbstract individualAi in Packages)
            {
                individualAi.ExternalMessage(type, val);
            }
            Common.ExternalMessage(type, val);
            Adjustments.ExternalMessage(type, val);
        }

        public override T NewPackage<T>(T system)
        {
            // Setup runs on the package the base returns and hands it the current
            // PlatformInterface and the shared Common, and the interface is still null if none has
            // been assigned yet.
            T package = base.NewPackage(system);
            package.Setup(PlatformInterface, Common);
            // Takes the slot that RemovePackage frees and Load recounts.
            if (package.RoutineType != AiRoutineType.Manoeuvre)
            {
                RoutineAvailability.Used++;
            }
            return package;
        }

        public IPlatformInterface PlatformInterface
        {
            get { return _platformInterface; }
            set
            {
                // The reference check stops Setup from running again on every package when the
                // same interface is assigned twice.
                if (_platformInterface != value)
                {
                    _platformInterface = value;
                    foreach (AiBaseAbstract system in Packages)
                    {
                        system.Setup(_platformInterface, Common);
                    }
                    Common.PlatformInterface = _platformInterface;
                }
            }
        }

        public override void RemovePackage(AiBaseAbstract system)
        {
            base.RemovePackage(system);
            // Each selection that pointed at the removed routine goes back to the uint.MaxValue
            // sentinel so it no longer matches, and GetSelectedManoeuvre then falls back to the
            // first remaining manoeuvre.
            if (system.UniqueId == SelectedManoeuvreId.Us)
            {
                SelectedManoeuvreId.Us = uint.MaxValue;
            }
            if (system.UniqueId == SelectedBehaviourId.Us)
            {
                SelectedBehaviourId.Us = uint.MaxValue;
            }
            // Mirrors the increment in NewPackage, and manoeuvres never change the counter.
            if (system.RoutineType != AiRoutineType.Manoeuvre)
            {
                RoutineAvailability.Used--;
            }
        }

        public AiBaseAbstract Get(ComponentId id)
        {
            // Returns the first package whose OurId.Us equals id, or null if none does.
            return Packages.FirstOrDefault(t => t.OurId.Us == id);
        }

        public bool GetSelectedManoeuvre(out IManoeuvre manoeuvre)
        {
            // First looks for the manoeuvre whose UniqueId matches the selection, and if none
            // matches, including when the selection is uint.MaxValue, falls back to the first
            // manoeuvre in package order, so the method returns false only when there are no
            // manoeuvres at all.
            AiBaseAbstract routine = Packages.FirstOrDefault(t => t.RoutineType == AiRoutineType.Manoeuvre && t.UniqueId == SelectedManoeuvreId.Us);
            if (routine != null)
            {
                manoeuvre = routine as IManoeuvre;
                return true;
            }
            routine = Packages.FirstOrDefault(t => t.RoutineType == AiRoutineType.Manoeuvre);
            if (routine != null)
            {
                manoeuvre = routine as IManoeuvre;
                return true;
            }
            manoeuvre = null;
            return false;
        }

        /// <summary>
        /// Unlike GetSelectedManoeuvre this has no fallback: it returns false whenever no behaviour
        /// has the selected id, even if other behaviours exist.
        /// </summary>
        public bool GetSelectedBehaviour(out IBehaviour behaviour)
        {
            AiBaseAbstract routine = null;
            for (int i = 0; i < Packages.Count; i++)
            {
                AiBaseAbstract package = Packages[i];
                if (package.RoutineType == AiRoutineType.Behaviour && package.UniqueId == SelectedBehaviourId.Us)
                {
                    routine = package;
                    break;
                }
            }
            if (routine != null)
            {
                behaviour = routine as IBehaviour;
                return true;
            }
            behaviour = null;
            return false;
        }

        public bool HasABehaviour()
        {
            for (int i = 0; i < Packages.Count; i++)
            {
                if (Packages[i].RoutineType == AiRoutineType.Behaviour)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Only the behaviour selection is repaired: when no behaviour matches, the first
        /// behaviour's UniqueId is chosen, or uint.MaxValue if there are no behaviours, and the
        /// manoeuvre selection is left alone because GetSelectedManoeuvre already falls back.
        /// </summary>
        public void EnsureSomethingSelected()
        {
            IBehaviour behaviour;
            if (!GetSelectedBehaviour(out behaviour))
            {
                SelectedBehaviourId.Us = Packages.FirstOrDefault(t => t.RoutineType == AiRoutineType.Behaviour)?.UniqueId ?? uint.MaxValue;
            }
        }

        protected override AiBaseAbstract MakeSystem(Guid id)
        {
            // All three plugin lists are searched, and if the guid appears in more than one,
            // behaviour wins over manoeuvre and manoeuvre wins over additional, while an unknown
            // guid makes the method return null.
            AiBehaviour aiBehaviour = PluginLoader.Instance.Classes.AiBehaviours.FirstOrDefault(t => t.Identifier == id);
            AiManoeuvre aiManoeuvre = PluginLoader.Instance.Classes.AiManoeuvres.FirstOrDefault(t => t.Identifier == id);
            AiAdditional aiAdditional = PluginLoader.Instance.Classes.AiAdditionals.FirstOrDefault(t => t.Identifier == id);
            if (aiBehaviour != null)
            {
                return Helper.ConstructModClass<AiBaseAbstract, BehaviourDefault>(aiBehaviour.TheType);
            }
            if (aiManoeuvre != null)
            {
                return Helper.ConstructModClass<AiBaseAbstract, ManoeuvreDefault>(aiManoeuvre.TheType);
            }
            if (aiAdditional != null)
            {
                return Helper.ConstructModClass<AiBaseAbstract, AiVehicleAdditionalRoutineDefault>(aiAdditional.TheType);
            }
            return null;
        }

        protected override Guid GetIdOfSystem(AiBaseAbstract system)
        {
            // The package's CodeGuid serves as its system id, and MakeSystem resolves a guid by
            // matching it against the plugin classes' Identifier values.
            return ((IAiBase)system).CodeGuid;
        }

        public override bool Load(SuperSaverBytesWithId s, SaveCriteria criteria, Version version = null)
        {
            bool result = base.Load(s, criteria, version);
            if (result)
            {
                // Setup runs only after a successful load, so packages built during loading
                // receive the interface and Common here.
                foreach (AiBaseAbstract t in Packages)
                {
                    t.Setup(PlatformInterface, Common);
                }
            }
            // The count is rebuilt from scratch even when loading fails, so it matches whatever
            // packages exist; for example, two behaviours, one manoeuvre and one additional give
            // Used = 3.
            RoutineAvailability.Used = (uint)Packages.Count((AiBaseAbstract t) => t.RoutineType != AiRoutineType.Manoeuvre);
            return result;
        }

        [Obsolete("XY- breaks prefab usage with simple AI cards, probably messes up MP too, no point to it.")]
        public void RandomiseIds()
        {
            foreach (AiBaseAbstract system in Packages)
            {
                system.OurId.RandomiseGuid();
            }
        }

        public bool Has(uint behaviourIdUs)
        {
            // Matches UniqueId against packages of every routine type, not only behaviours.
            return Packages.Any(t => t.UniqueId == behaviourIdUs);
        }
    }
}
