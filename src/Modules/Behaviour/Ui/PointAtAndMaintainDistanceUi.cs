/*
 * Builds the console window for the settings of BehaviourPointAndMaintainDistance. KeepDistanceUi
 * adds a reusable segment of distance and altitude sliders on top of AltitudeUi for any
 * BehaviourKeepDistanceAbstract. PointAtAndMaintainDistanceUi stacks pitch, evasion,
 * altitude-option and distance segments under a localised title. Each slider or toggle is bound
 * through a nameof lambda, so the compiler checks the property names.
 */
using SeltaVel.Ai.Modules.Behaviour.Examples;
using SeltaVel.Localisation;
using SeltaVel.Localisation.Runtime.FileManagers.Files;
using SeltaVel.Ui.Consoles;
using SeltaVel.Ui.Consoles.Interpretters.Subjective.Choices;
using SeltaVel.Ui.Consoles.Interpretters.Subjective.Numbers;
using static SeltaVel.Ui.Consoles.Interpretters.Subjective.Numbers.Quick;
using SeltaVel.Ui.Consoles.Segments;

namespace SeltaVel.Ai.Modules.Behaviour.Ui
{
    public class KeepDistanceUi<T> : AltitudeUi<T> where T : BehaviourKeepDistanceAbstract
    {
        protected KeepDistanceUi(T focus) : base(focus)
        {
        }

        /// <summary>
        /// Returns the segment so a caller can append further controls to it, as the derived window
        /// does with its toggle.
        /// </summary>
        protected ScreenSegmentStandard BuildDistanceAltitudeSegment(ConsoleWindow window)
        {
            ScreenSegmentStandard standard = window.Screen.CreateStandardSegment();
            standard.SpaceAbove = 20f;
            standard.AddInterpretter(_focus.Slider(t => nameof(t.DistanceToMaintain)));
            standard.AddInterpretter(_focus.Slider(t => nameof(t.PreferredAltitude)));
            return standard;
        }
    }

    public class PointAtAndMaintainDistanceUi : KeepDistanceUi<BehaviourPointAndMaintainDistance>
    {
        public PointAtAndMaintainDistanceUi(BehaviourPointAndMaintainDistance focus) : base(focus)
        {
        }

        protected override ConsoleWindow BuildInterface(string suggestedName = "")
        {
            ConsoleWindow consoleWindow = base.BuildInterface(_locFile.Get("WindowTitle", "Point at and maintain distance", true));
            consoleWindow.DisplayTextPrompt = false;
            // Segments are created in this order: pitch, evasion, altitude options, then distance
            // and altitude with the extra toggle.
            ScreenSegmentStandard standard = consoleWindow.Screen.CreateStandardSegment();
            standard.SpaceAbove = 20f;
            standard.AddInterpretter(_focus.Slider(t => nameof(t.PitchToTarget)));
            standard.AddInterpretter(_focus.Slider(t => nameof(t.PitchWithinAzi)));
            ScreenSegmentStandard standard2 = consoleWindow.Screen.CreateStandardSegment();
            standard2.SpaceAbove = 20f;
            standard2.AddInterpretter(_focus.Slider(t => nameof(t.LeftEvasionTime)));
            standard2.AddInterpretter(_focus.Slider(t => nameof(t.RightEvasionTime)));
            standard2.AddInterpretter(_focus.Slider(t => nameof(t.EvadeWithinAzi)));
            BuildAltitudeOptionsSegment(consoleWindow);
            ScreenSegmentStandard standard3 = BuildDistanceAltitudeSegment(consoleWindow);
            // The toggle joins the distance segment rather than a new one, which keeps it beside
            // the distance slider.
            standard3.AddInterpretter(Toggle(_focus, t => nameof(t.UseCurrentDistanceIfLower)));
            return consoleWindow;
        }

        public static ILocFile _locFile = Loc.GetFile("AI_Modules_Behaviour_PointAtAndMaintainDistanceUI");
    }
}
