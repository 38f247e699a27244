/*
 * Builds the bombing run settings window. It has a block of six distance and timing sliders, then
 * a block holding the preferred altitude slider and the altitude reference dropdown from the base
 * class. Each slider is bound to a BehaviourBombingRun property by the name its lambda returns.
 */
using System;
using SeltaVel.Localisation;
using SeltaVel.Localisation.Runtime.FileManagers.Files;
using SeltaVel.Ui.Consoles;
using SeltaVel.Ui.Consoles.Interpretters.Simple;
using SeltaVel.Ui.Consoles.Interpretters.Subjective.Numbers;
using SeltaVel.Ui.Consoles.Segments;
using SeltaVel.Ui.Displayer;
using SeltaVel.Ui.Displayer.Types;

namespace SeltaVel.Ai.Modules.Behaviour.Ui
{
    public class BombingRunUi : AltitudeUi<BehaviourBombingRun>
    {
        public static ILocFile _locFile = Loc.GetFile("AI_Modules_Behaviour_BombingRunUI");

        public BombingRunUi(BehaviourBombingRun focus)
          : base(focus)
        {
        }

        protected override ConsoleWindow BuildInterface(string suggestedName = "")
        {
            // Here `_locFile` is this class's own static field, which hides the one in AltitudeUi.
            // The title therefore comes from the bombing run file, while the dropdown item texts
            // still come from the altitude file.
            ConsoleWindow consoleWindow = base.BuildInterface(_locFile.Get("WindowTitle", "Bombing run"));
            consoleWindow.DisplayTextPrompt = false;
            ScreenSegmentStandard distanceSegment = consoleWindow.Screen.CreateStandardSegment();
            distanceSegment.SpaceAbove = 30f;
            // Property names are given as strings, so renaming a property on BehaviourBombingRun
            // means changing the matching string here too.
            distanceSegment.AddInterpretter(Quick.Slider<BehaviourBombingRun>(this._focus, (Func<BehaviourBombingRun, string>) (t => "PitchDistance"), (Func<float, string>) null));
            distanceSegment.AddInterpretter(Quick.Slider<BehaviourBombingRun>(this._focus, (Func<BehaviourBombingRun, string>) (t => "BreakoffDistance"), (Func<float, string>) null));
            distanceSegment.AddInterpretter(Quick.Slider<BehaviourBombingRun>(this._focus, (Func<BehaviourBombingRun, string>) (t => "ReengageDistance"), (Func<float, string>) null));
            distanceSegment.AddInterpretter(Quick.Slider<BehaviourBombingRun>(this._focus, (Func<BehaviourBombingRun, string>) (t => "ReengageTime"), (Func<float, string>) null));
            distanceSegment.AddInterpretter(Quick.Slider<BehaviourBombingRun>(this._focus, (Func<BehaviourBombingRun, string>) (t => "AbortTimeStartDistance"), (Func<float, string>) null));
            distanceSegment.AddInterpretter(Quick.Slider<BehaviourBombingRun>(this._focus, (Func<BehaviourBombingRun, string>) (t => "AbortTime"), (Func<float, string>) null));
            // This block is built by hand rather than through BuildAltitudeOptionsSegment, so the
            // altitude slider comes before the dropdown in one segment. The 20 spacing and the
            // dropdown bindings match the helper's.
            ScreenSegmentStandard screenSegmentStandard = consoleWindow.Screen.CreateStandardSegment();
            screenSegmentStandard.SpaceAbove = 20f;
            screenSegmentStandard.AddInterpretter(Quick.Slider<BehaviourBombingRun>(this._focus, (Func<BehaviourBombingRun, string>) (t => "PreferredAltitude"), (Func<float, string>) null));
            // Reuses the menu created in the AltitudeUi constructor, with the same AltitudeType
            // selection and write-back lambdas as the base helper.
            screenSegmentStandard.AddInterpretter<DropDown<BehaviourBombingRun, AltitudeOptions>>(new DropDown<BehaviourBombingRun, AltitudeOptions>(this._focus, this._altitudeOptionsSelect, (Func<BehaviourBombingRun, AltitudeOptions, bool>) ((I, f) => (AltitudeOptions) I.AltitudeType == f), (Action<BehaviourBombingRun, AltitudeOptions>) ((I, f) => I.AltitudeType.Us = f)));
            return consoleWindow;
        }
    }
}
