/*
 * Abstract base for the additional AI routines below. It fixes RoutineType to Additional and adds
 * a saved Enabled flag that defaults to true. It leaves Run abstract. By default it has an empty
 * post-load step and no default adjustments.
 */
using SeltaVel.Ai.Modules.Adjustment;
using SeltaVel.Core.Id;
using SeltaVel.Core.Serialisation.Parameters.Prototypes;
using SeltaVel.Core.Timing;
using SeltaVel.Core.Widgets;
using SeltaVel.Ui.Consoles;

namespace SeltaVel.Ai.Modules.Additional
{
    public abstract class AdditionalAbsract : AiBaseAbstract, IAiVehicleAdditionalRoutine, IAiBase
    {
        [Variable(17252u, "Enabled", "")]
        public VarBool Enabled { get; set; } = new VarBool(true);


        public sealed override AiRoutineType RoutineType => AiRoutineType.Additional;

        public abstract void Run(ISectorTimeStep dt);

        public virtual void PostLoadInitiate(ConfigurationManagerComponentLinker linker)
        {
        }

        public override MigratePack GetDefaultAdjustments()
        {
            return null;
        }

        /// <summary>
        /// The explicit IAiBase member forwards to the UniqueId inherited from AiBaseAbstract.
        /// </summary>
        uint IAiBase.UniqueId => base.UniqueId;
    }
}
