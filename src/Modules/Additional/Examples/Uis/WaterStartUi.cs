/*
 * Builds the settings window for a FtdWaterStart: two sliders that edit the lower and upper bounds
 * of its AltitudeLimits, the altitudes below which the water start process begins and above which
 * it stops. Both sliders span -15 to 100 and write straight to the focused object through their
 * setter delegates. Labels, change messages and tooltips come from the localisation file, with the
 * English text as fallback.
 */
using SeltaVel.Localisation;
using SeltaVel.Localisation.Runtime.FileManagers.Files;
using SeltaVel.Ui.Consoles;
using SeltaVel.Ui.Consoles.Getters;
using SeltaVel.Ui.Consoles.Interpretters.Subjective.Numbers;
using SeltaVel.Ui.Consoles.Segments;
using SeltaVel.Ui.Displayer.Types;
using SeltaVel.Ui.Tips;

namespace SeltaVel.Ai.Modules.Additional.Examples.Uis
{
    public class WaterStartUi : BaseRoutineUi<FtdWaterStart>
    {
        public WaterStartUi(FtdWaterStart focus)
            : base(focus)
        {
        }

        protected override ConsoleWindow BuildInterface(string suggestedName = "")
        {
            ConsoleWindow consoleWindow = base.BuildInterface(WaterStartUi._locFile.Get("WindowTitle", "Water start UI", true));
            ScreenSegmentStandard screenSegmentStandard = consoleWindow.Screen.CreateStandardSegment(InsertPosition.OnCursor);
            // Each slider also receives the other limit in the same argument position: Upper here
            // and Lower for the stop slider. The change message formats the current value and the
            // new one, so with the fallback text, moving Lower from 5 to 8 reads "Change the start
            // point from 5m to 8m".
            screenSegmentStandard.AddInterpretter(new SubjectiveFloatClampedWithBarFromMiddle<FtdWaterStart>(M.m<FtdWaterStart>(-15f), M.m<FtdWaterStart>(100f), M.m<FtdWaterStart>((FtdWaterStart I) => I.AltitudeLimits.Lower), M.m<FtdWaterStart>(1f), M.m<FtdWaterStart>((FtdWaterStart I) => I.AltitudeLimits.Upper), this._focus, M.m<FtdWaterStart>((FtdWaterStart I) => WaterStartUi._locFile.Format("Option_StartProcessBelow", "<<Start>> process below {0}m altitude", new object[] { I.AltitudeLimits.Lower })), delegate(FtdWaterStart I, float f)
            {
                I.AltitudeLimits.Lower = f;
            }, (FtdWaterStart I, float f) => WaterStartUi._locFile.Format("Option_StartProcessBelow_Change", "Change the start point from {0}m to {1}m", new object[] { I.AltitudeLimits.Lower, f }), M.m<FtdWaterStart>(new ToolTip(WaterStartUi._locFile.Get("Option_StartProcessBelow_Tip", "The altitude below which we will begin the water start routine", true), 200f)), new string[0]));
            screenSegmentStandard.AddInterpretter(new SubjectiveFloatClampedWithBarFromMiddle<FtdWaterStart>(M.m<FtdWaterStart>(-15f), M.m<FtdWaterStart>(100f), M.m<FtdWaterStart>((FtdWaterStart I) => I.AltitudeLimits.Upper), M.m<FtdWaterStart>(1f), M.m<FtdWaterStart>((FtdWaterStart I) => I.AltitudeLimits.Lower), this._focus, M.m<FtdWaterStart>((FtdWaterStart I) => WaterStartUi._locFile.Format("Option_ProcessAbove", "<<Stop>> process above {0}m altitude", new object[] { I.AltitudeLimits.Upper })), delegate(FtdWaterStart I, float f)
            {
                I.AltitudeLimits.Upper = f;
            }, (FtdWaterStart I, float f) => WaterStartUi._locFile.Format("Option_ProcessAbove_Change", "Change the stop point from {0}m to {1}m", new object[] { I.AltitudeLimits.Upper, f }), M.m<FtdWaterStart>(new ToolTip(WaterStartUi._locFile.Get("Option_ProcessAbove_Tip", "The altitude above which we will end the water start routine", true), 200f)), new string[0]));
            return consoleWindow;
        }

        /// <summary>
        /// Loaded once when the class is first used and shared by every WaterStartUi window.
        /// </summary>
        public static ILocFile _locFile = Loc.GetFile("AI_Modules_Additional_WaterStartUI");
    }
}
