/*
 * Builds the console window for ManoeuvreSixAxis. It opens the base window titled "Six Axis"
 * without a text prompt, adds one segment with a description and a LookAheadDistance slider, then
 * appends the base class's general manoeuvre settings and descriptions of the control modules.
 */
using SeltaVel.Localisation;
using SeltaVel.Localisation.Runtime.FileManagers.Files;
using SeltaVel.Ui.Consoles;
using SeltaVel.Ui.Consoles.Interpretters.Simple;
using SeltaVel.Ui.Consoles.Interpretters.Subjective.Numbers;

namespace SeltaVel.Ai.Modules.Manoeuvre.Examples
{
    public class SixAxisUi : BaseRoutineUi<ManoeuvreSixAxis>
    {
        public static ILocFile _locFile;
        static SixAxisUi()
        {
            _locFile = Loc.GetFile("AI_Modules_Manoeuvre_SixAxisUI");
        }
        public SixAxisUi(ManoeuvreSixAxis focus) : base(focus)
        {
        }

        protected override ConsoleWindow BuildInterface(string suggestedName = "")
        {
            var cw = base.BuildInterface("Six Axis");
            cw.DisplayTextPrompt = false;
            var ss = cw.Screen.CreateStandardSegment();
            ss.AddInterpretter(StringDisplay.Quick("Will strafe, hover and thrust forwards whilst rolling , pitching and yawing to reach the waypoint. This routine may not work as desired unless your vehicle has the ability to strafe and hover. Note that all six of the control modules (PID,etc) are used by this routine."));
            // The slider is chosen by the property's name as a string, so this text has to match
            // LookAheadDistance on ManoeuvreSixAxis.
            ss.AddInterpretter(Quick.Slider(_focus, _ => "LookAheadDistance"));
            DisplayGeneralManoeuvreSettings(cw, _focus);
            DescribeControlModules(cw, _focus);
            return cw;
        }
    }
}
