/*
 * Builds the console window for the sailing routine. The window has a localised title and one
 * standard segment with three wrapped text displays. Each display carries a tooltip and explains a
 * custom request the routine sends. All text is fetched by key with an English fallback.
 */
using SeltaVel.Localisation;
using SeltaVel.Localisation.Runtime.FileManagers.Files;
using SeltaVel.Ui.Consoles;
using SeltaVel.Ui.Consoles.Getters;
using SeltaVel.Ui.Consoles.Interpretters.Simple;
using SeltaVel.Ui.Consoles.Segments;
using SeltaVel.Ui.Tips;
using UnityEngine;

namespace SeltaVel.Ai.Modules.Additional.Examples.Uis
{
    public class SailingUi : BaseRoutineUi<AiVehicleAdditionalRoutineSailing>
    {
        /// <summary>
        /// This is shared by every instance. The static constructor loads it once, before first
        /// use.
        /// </summary>
        public static ILocFile _locFile;

        static SailingUi()
        {
            _locFile = Loc.GetFile("AI_Modules_Additional_SailingUI");
        }

        public SailingUi(AiVehicleAdditionalRoutineSailing focus)
            : base(focus)
        {
        }

        protected override ConsoleWindow BuildInterface(string suggestedName = "")
        {
            // The title comes from the localisation file, and the suggestedName argument is not
            // passed on.
            ConsoleWindow consoleWindow = base.BuildInterface(_locFile.Get("WindowTitle2", "Sailing", isUiText: true));
            ScreenSegmentStandard screenSegmentStandard = consoleWindow.Screen.CreateStandardSegment(InsertPosition.PushAllDown);
            ((ScreenSegmentAbstract)screenSegmentStandard).AddInterpretter(new StringDisplay(M.m(_locFile.Get("Display_SailingAiSends", "The sailing AI sends out requests to the vehicle by named control requests. Equipment such as spin blocks and sail winches can listen to these named requests", isUiText: true)), M.m(new ToolTip(_locFile.Get("Display_SailingAiSends_Tip", "Read this to learn about custom requests", isUiText: true))))
            {
                WrapText = true
            });
            ((ScreenSegmentAbstract)screenSegmentStandard).AddInterpretter(new StringDisplay(M.m(_locFile.Get("Display_SailPosition", "The request called \"sailposition\" is set to -1 when we are running with sails on the left side of the ship and 1 when we are running with sails on the right side of the ship. 0 means we are beating which means the sails should be close hauled (in line with the ship). The listener should be set to 'instantaneous' when responding to this.", isUiText: true)), M.m(new ToolTip(_locFile.Get("Display_SailPosition_Tip", "Read this to learn about how to set your sail position", isUiText: true))))
            {
                WrapText = true
            });
            ((ScreenSegmentAbstract)screenSegmentStandard).AddInterpretter(new StringDisplay(M.m(_locFile.Get("Display_SailRoll", "The request called \"sailroll\" is set to 1 when the vehicle is level and goes to 0 when the roll of the vehicle exceeds 45 degrees. Sail winches can listen to this and should be set to 'instantaneous'. By reducing sail size when roll gets too high we can ensure the ship does not capsize.", isUiText: true)), M.m(new ToolTip(_locFile.Get("Display_SailRoll_Tip", "Read this to learn about how to set your winches to account for the roll of the vehicle", isUiText: true))))
            {
                WrapText = true
            });
            return consoleWindow;
        }
    }
}
