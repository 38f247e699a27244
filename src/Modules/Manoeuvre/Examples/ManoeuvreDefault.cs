/*
 * Empty manoeuvre: SteerHere makes no control requests, GetDefaultAdjustments returns null instead
 * of a MigratePack, and DisableComplianceCheck returns true for every steer point.
 */
using SeltaVel.Ai.Modules.Adjustment;
using SeltaVel.Core.Modding;
using SeltaVel.Localisation;
using SeltaVel.Localisation.Runtime.FileManagers.Files;

namespace SeltaVel.Ai.Modules.Manoeuvre.Examples
{
    [AiManoeuvre("###AI_Modules_Manoeuvre_Default.Attribute_Empty", "10cbdf2e-ff09-4a18-ae25-633416850881", "Empty", "Does nothing- useful it you're using an AI breadboard for full controls.", RoutineUsage.Standard)]
    public class ManoeuvreDefault : ManoeuvreAbstract
    {
        public static ILocFile _locFile;

        static ManoeuvreDefault()
        {
            ManoeuvreDefault._locFile = Loc.GetFile("AI_Modules_Manoeuvre_Default");
        }

        protected override void SteerHere(SteerPoint point)
        {
        }

        public override void OnMovementDisabled()
        {
        }

        public override MigratePack GetDefaultAdjustments()
        {
            // Unlike the other manoeuvres, this supplies no altitude adjustments at all.
            return null;
        }

        public override bool DisableComplianceCheck(SteerPoint p)
        {
            return true;
        }
    }

}
