/*
 * Builds the editor window for a naval AI routine (FtdNaval), where each control reads from and
 * writes to the focused routine. The window gets a table of four sliders for the broadside ranges
 * and angle, a live text summary of the resulting behaviour, and a reset button. Each slider gets
 * its value from an M.m getter and applies changes through a setter lambda. All text comes from
 * one localisation file that the static constructor loads once.
 */
using SeltaVel.Ai.Modules;
using SeltaVel.Ai.Modules.Behaviour.Examples;
using SeltaVel.Localisation;
using SeltaVel.Localisation.Runtime.FileManagers.Files;
using SeltaVel.Ui.Consoles;
using SeltaVel.Ui.Consoles.Getters;
using SeltaVel.Ui.Consoles.Interpretters.Subjective;
using SeltaVel.Ui.Consoles.Interpretters.Subjective.Buttons;
using SeltaVel.Ui.Consoles.Interpretters.Subjective.Numbers;
using SeltaVel.Ui.Consoles.Segments;
using SeltaVel.Ui.Consoles.Styles;
using SeltaVel.Ui.Tips;
using UnityEngine;
using SeltaVel.Ai.Modules.Behaviour;

// ReSharper disable once CheckNamespace
public class NavalAiUi : BaseRoutineUi<FtdNaval>
{
    /// <summary>
    /// Shared by every instance and assigned only in the static constructor, so the file is looked
    /// up once, before any window is built.
    /// </summary>
    public static ILocFile _locFile;

    static NavalAiUi()
    {
        _locFile = Loc.GetFile("AI_Modules_Behaviour_NavalAiUI");
    }

    public NavalAiUi(FtdNaval focus) : base(focus)
    {
    }

    protected override ConsoleWindow BuildInterface(string suggestedName = "")
    {
        // The suggestedName argument is not used; the base window always gets the localised "Naval
        // AI editor" title.
        var window = base.BuildInterface(_locFile.Get("WindowTitle", "Naval AI editor"));

        window.DisplayTextPrompt = false;

        window.Screen.CreateHeader(_locFile.Get("Header_BroadsideSettings", "Broadside settings"), new ToolTip(_locFile.Get("Header_BroadsideSettings_Tip", "Configure the broadside / charge behaviour of the AI")));
        // All four range and angle sliders below go into this one table.
        var t = window.Screen.CreateTableSegment(2, 4);
        t.SqueezeTable = false;

        // This setter writes BroadsideDistance.Lower directly, as does the next bar for Upper,
        // while the two bars after them write through the .Us member of their settings.
        t.AddInterpretter(SubjectiveFloatClampedWithBarFromMiddle<FtdNaval>.Quick(_focus, 40,2990, 10, 200, M.m<FtdNaval>(I => I.BroadsideDistance.Lower), _locFile.Get("Bar_EnterBroadsideBelow", "Enter broadside below {0}m range"), (I, f) => I.BroadsideDistance.Lower = f, new ToolTip(_locFile.Get("Bar_EnterBroadsideBelow_Tip", "The range to target below which we will turn and try to broadside / circle them"))));
        t.AddInterpretter(SubjectiveFloatClampedWithBarFromMiddle<FtdNaval>.Quick(_focus, 50, 3000, 10, 300, M.m<FtdNaval>(I => I.BroadsideDistance.Upper), _locFile.Get("Bar_LeaveBroadsideAbove", "Leave broadside above {0}m range"), (I, f) => I.BroadsideDistance.Upper = f, new ToolTip(_locFile.Get("Bar_LeaveBroadsideAbove_Tip", "The range to target above which we will stop broadsiding / circling and turn to face our opponent."))));

        t.AddInterpretter(SubjectiveFloatClampedWithBarFromMiddle<FtdNaval>.Quick(_focus, 0, 2000, 10, 100, M.m<FtdNaval>(I => I.MinimumBroadsideDistanceToMaintain), _locFile.Get("Bar_BroadsideMinimumRange", "Broadside minimum range {0}m "), (I, f) => I.MinimumBroadsideDistanceToMaintain.Us = f, new ToolTip(_locFile.Get("Bar_BroadsideMinimumRange_Tip", "The distance below which we will disengage and retreat."))));
		t.AddInterpretter(SubjectiveFloatClampedWithBarFromMiddle<FtdNaval>.Quick(_focus, 0, 180, 5, 75, M.m<FtdNaval>(I => I.NominalBroadsideAngle), _locFile.Get("Bar_NominalBroadsideAngle", "Nominal broadside angle {0}° "), (I, f) => I.NominalBroadsideAngle.Us = f, new ToolTip(_locFile.Get("Bar_NominalBroadsideAngle_Tip", "The angle we keep to our opponent when broadsiding them. Values less than 90° till tend to bring us a bit closer in to them and values above 90° will take us further away. 90° is an exact broadside."))));

        window.Screen.CreateHeader(_locFile.Get("Header_BehaviourSummary", "Behaviour summary"), new ToolTip(_locFile.Get("Header_BehaviourSummary_Tip", "A description of what the AI will try and do given the inputs you've set above.")));
        var ss = window.Screen.CreateStandardSegment();

        // The lambda runs whenever the display is read, so the summary follows slider changes
        // without the window being rebuilt.
        ss.AddInterpretter(new SubjectiveDisplay<FtdNaval>(_focus, M.m((FtdNaval I) =>
        {
            // For example, with Lower 200, angle 75 and Upper 300 this reads "Below 200 metres
            // engage with a broadside at an angle of 75 degrees. Above 300 metres turn to close on
            // the target again."
            var summary = _locFile.Format("String_BelowMetresEngage", "Below {0} metres engage with a broadside at an angle of {1} degrees. Above {2} metres turn to close on the target again.", I.BroadsideDistance.Lower.ToString(), I.NominalBroadsideAngle, I.BroadsideDistance.Upper);

            // The retreat sentence is added only when a positive minimum distance is set, so a
            // value of 0 leaves the summary without it.
            if (I.MinimumBroadsideDistanceToMaintain > 0)
            {
                summary += _locFile.Format("String_NotAllow", " When broadsiding do not allow them closer than {0} metres, disengaging and retreating when neccessary.", I.MinimumBroadsideDistanceToMaintain.ToString());

            }

            return summary;
        }), M.m<FtdNaval>(new ToolTip(_locFile.Get("String_BelowMetresEngage_Tip", "A description of the behaviour")))){Justify = TextAnchor.UpperLeft});
        window.Screen.CreateSpace();

        var t2 = window.Screen.CreateTableSegment(1, 1);
        t2.SqueezeTable = false;
        // Reset calls ResetToDefault on the focused routine, and the bars and the summary then
        // show the new values through their getters.
        t2.AddInterpretter(SubjectiveButton<FtdNaval>.Quick(_focus, _locFile.Get("Button_Reset", "Reset"), new ToolTip(_locFile.Get("Button_Reset_Tip", "Reset to initial values")), I => {I.ResetToDefault();}));


        return window;
    }
}
