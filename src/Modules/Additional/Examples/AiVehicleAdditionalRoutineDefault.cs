/*
 * Registers an additional routine labelled Default whose Run is empty, so choosing it sends no
 * requests at all. Apart from that, it only loads its own localisation file.
 */
using SeltaVel.Core.Modding;
using SeltaVel.Core.Serialisation.Parameters.Prototypes;
using SeltaVel.Core.Timing;
using SeltaVel.Localisation;
using SeltaVel.Localisation.Runtime.FileManagers.Files;

namespace SeltaVel.Ai.Modules.Additional.Examples
{
    [AiAdditional("###AI_Modules_Additional_AiVehicleAdditionalRoutineDefault.Attribute_Default", "34cf4553-4c18-4f38-8c84-264a6e9dcba9", "Default", "Does nothing", RoutineUsage.Ground)]
    public class AiVehicleAdditionalRoutineDefault : AdditionalAbsract
    {
        public static ILocFile _locFile;

        static AiVehicleAdditionalRoutineDefault()
        {
            _locFile = Loc.GetFile("AI_Modules_Additional_AiVehicleAdditionalRoutineDefault");
        }

        /// <summary>
        /// Nothing happens here, whatever Enabled is set to.
        /// </summary>
        public override void Run(ISectorTimeStep dt)
        {
        }
    }
}
