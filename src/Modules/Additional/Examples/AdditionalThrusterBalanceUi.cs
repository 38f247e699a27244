/*
 * Builds the console window for the thruster balancing routine. The window gets a localised title
 * and one standard segment holding a single localised description. Each text is fetched by key
 * with an English fallback, so the window still shows text when no translation exists.
 */
using SeltaVel.Localisation;
using SeltaVel.Localisation.Runtime.FileManagers.Files;
using SeltaVel.Ui.Consoles;
using SeltaVel.Ui.Consoles.Getters;
using SeltaVel.Ui.Consoles.Interpretters;
using SeltaVel.Ui.Consoles.Interpretters.Simple;
using SeltaVel.Ui.Consoles.Segments;
using UnityEngine;


namespace SeltaVel.Ai.Modules.Additional.Examples
{
    public class AdditionalThrusterBalanceUi : BaseRoutineUi<AdditionalThrusterBalance>
    {
        /// <summary>
        /// This is shared by every instance. The static constructor loads it once, before any
        /// instance is built.
        /// </summary>
        public static ILocFile _locFile;

        static AdditionalThrusterBalanceUi()
        {
            _locFile = Loc.GetFile("AI_Modules_Additional_ThrusterBalanceUI");
        }

        public AdditionalThrusterBalanceUi(AdditionalThrusterBalance focus)
            : base(focus)
        {
        }

        protected override ConsoleWindow BuildInterface(string suggestedName = "")
        {
            // The localised title is passed to the base builder in place of suggestedName, so any
            // name the caller suggests is not used.
            ConsoleWindow consoleWindow = base.BuildInterface(_locFile.Get("WindowTitle", "Thruster Balancing", isUiText: true));
            ScreenSegmentStandard screenSegmentStandard = consoleWindow.Screen.CreateStandardSegment(InsertPosition.PushAllDown);
            ((ScreenSegmentAbstract)screenSegmentStandard).AddInterpretter(StringDisplay.Quick(_locFile.Get("Display_PerformsThrusterBalancingIn", "Performs thruster balancing in the forwards direction once per second (if changes are required). When a vehicle sustains damage to a thruster it will adjust the force coming out of all remaining thrusters in order to remain balanced.", isUiText: true)));
            return consoleWindow;
        }
    }
}
