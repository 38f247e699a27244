/*
 * Builds the settings window for the hover above/below routine: a wrapped description whose text
 * includes the routine's current RelativeHoverAltitude, followed by a slider that edits that same
 * value.
 */
using System;
using SeltaVel.Core.Serialisation.Parameters.Prototypes;
using SeltaVel.Localisation;
using SeltaVel.Localisation.Runtime.FileManagers.Files;
using SeltaVel.Ui.Consoles;
using SeltaVel.Ui.Consoles.Getters;
using SeltaVel.Ui.Consoles.Interpretters.Subjective;
using SeltaVel.Ui.Consoles.Interpretters.Subjective.Numbers;
using SeltaVel.Ui.Consoles.Segments;
using SeltaVel.Ui.Displayer;
using SeltaVel.Ui.Displayer.Types;
using SeltaVel.Ui.Tips;

namespace SeltaVel.Ai.Modules.Behaviour
{
    public class BehaviourSitAboveOrBelowUi : BaseRoutineUi<BehaviourSitAboveOrBelow>
    {
        /// <summary>
        /// This static field hides any same-named field in a base class, so `_locFile` here refers
        /// to this routine's own localisation file.
        /// </summary>
        public static ILocFile _locFile = Loc.GetFile("AI_Modules_Behaviour_SitAboveOrBelowUI");

        public BehaviourSitAboveOrBelowUi(BehaviourSitAboveOrBelow focus)
          : base(focus)
        {
        }

        protected override ConsoleWindow BuildInterface(string suggestedName = "")
        {
            // The localised title replaces any suggestedName the caller passed; the literal is the
            // fallback text if the key is missing.
            ConsoleWindow consoleWindow = base.BuildInterface(BehaviourSitAboveOrBelowUi._locFile.Get("WindowTitle", "Hover above/below", true));
            // The description is a lambda over the focus, so the {0} is filled from
            // RelativeHoverAltitude whenever the text is produced rather than captured now; with a
            // value of 50 it reads "hover 50m above the target".
            consoleWindow.Screen.CreateStandardSegment(InsertPosition.ZeroCursor).AddInterpretter(new SubjectiveDisplay<BehaviourSitAboveOrBelow>(this._focus, M.m<BehaviourSitAboveOrBelow>(I => BehaviourSitAboveOrBelowUi._locFile.Format("Display_ASimpleRoutine", "A simple routine that tries to hover {0}m above the target and face the direction that the target is moving.", I.RelativeHoverAltitude)), M.m<BehaviourSitAboveOrBelow>(new ToolTip(BehaviourSitAboveOrBelowUi._locFile.Get("Display_ASimpleRoutine_Tip", "The description of how the hover above/below routine works", true), 200f)))
            {
                WrapText = new bool?(true)
            });
            // The slider finds its value through the property name the lambda returns, so this
            // string must match the property on BehaviourSitAboveOrBelow.
            consoleWindow.Screen.CreateStandardSegment().AddInterpretter<SubjectiveFloatClampedWithNub<Var<float>>>(Quick.SliderNub<BehaviourSitAboveOrBelow>(this._focus, (Func<BehaviourSitAboveOrBelow, string>) (I => "RelativeHoverAltitude"), (Func<float, string>) null));
            return consoleWindow;
        }
    }
}
