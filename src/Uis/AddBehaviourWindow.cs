/*
 * Builds a console window that lists the plugin-registered AI behaviour types as buttons. Clicking
 * one adds an instance to the focused AI, closes the window, rebuilds the parent tab, and then has
 * the governing UI pop the new behaviour up. The localisation file is loaded once, in the static
 * constructor, and shared by every instance. The governing UI and parent tab are stored at
 * construction and used only from the button callback and PopUp.
 */
using SeltaVel.Core;
using SeltaVel.Core.Modding;
using SeltaVel.Localisation;
using SeltaVel.Localisation.Runtime.FileManagers.Files;
using SeltaVel.Modding;
using SeltaVel.Ai.Modules;
using SeltaVel.Ai.Modules.Behaviour;
using SeltaVel.Ui.Displayer;
using SeltaVel.Ui.Consoles;
using SeltaVel.Ui.Consoles.Getters;
using SeltaVel.Ui.Consoles.Interpretters.Simple;
using SeltaVel.Ui.Consoles.Interpretters.Subjective.Buttons;
using SeltaVel.Ui.Tips;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace SeltaVel.Ai.Uis
{
    public class AddBehaviourWindow : ConsoleUi<IAi>
    {
        /// <summary>
        /// Shared by all instances and loaded once. Each lookup passes a key together with default
        /// English text.
        /// </summary>
        public static ILocFile _locFile;
        private IConsoleWindowToGoverningUi _governingUi;
        private ConsoleUiScreen _parentTab;

        static AddBehaviourWindow()
        {
            AddBehaviourWindow._locFile = Loc.GetFile("AI_UIs_AddBehaviourWindow");
        }

        public AddBehaviourWindow(IAi focus, IConsoleWindowToGoverningUi governingUi, ConsoleUiScreen parentTab)
            : base(focus)
        {
            _governingUi = governingUi;
            _parentTab = parentTab;
        }

        protected override ConsoleWindow BuildInterface(string suggestedName = "")
        {
            var window = base.NewWindow(0, AddBehaviourWindow._locFile.Get("WindowTitle", "Add behaviour", true), SeltaVel.Ui.Consoles.WindowSizing.GetLhs());
            window.DisplayTextPrompt = false;
            window.Screen.CreateHeader(AddBehaviourWindow._locFile.Get("Header_AvailableBehaviours", "Available behaviours", true), new SeltaVel.Ui.Tips.ToolTip(AddBehaviourWindow._locFile.Get("Header_AvailableBehaviours_Tip", "Create new selectable behaviours by clicking one of the options below", true), 200f), InsertPosition.Pre).SpaceAbove = 30f;
            window.Screen.CreateStandardSegment(InsertPosition.Pre).AddInterpretter(StringDisplay.Quick(AddBehaviourWindow._locFile.Get("Display_BehaviourTypeButton", "Click a behaviour type button to add an instance of it to the AI. Once added, you'll be able to edit it, or select it as the active behaviour.", true)));
            List<AiBehaviour> aiBehaviours = PluginLoader.Instance.Classes.AiBehaviours;
            // One column, with one row reserved per registered behaviour, including behaviours the
            // flag check below skips.
            var screenSegmentTable = window.Screen.CreateTableSegment(1, aiBehaviours.Count);
            for (int m = 0; m < aiBehaviours.Count; m++)
            {
                AiBehaviour aiBehaviour = aiBehaviours[m];
                // Only behaviours whose Usage includes the UiOnly flag get a button. Because this
                // is HasFlag, a Usage that combines UiOnly with other flags still passes.
                if (aiBehaviour.Usage.HasFlag(RoutineUsage.UiOnly))
                {
                    var screenSegmentTable2 = screenSegmentTable;
                    // The label reads "Add <<Name>>". The click callback adds the instance to the
                    // AI's UiOnly set, closes this window, and rebuilds the parent tab so the new
                    // behaviour is listed. Only then does it pop the new behaviour up.
                    var addButton = new SubjectiveButton<AiBehaviour>(aiBehaviour, M.mEvalOnce<AiBehaviour>((AiBehaviour I) => AddBehaviourWindow._locFile.Format("Button_Add", "Add <<{0}>>", I.Name)), M.mEvalOnce<AiBehaviour>((AiBehaviour I) => new SeltaVel.Ui.Tips.ToolTip(I.Description, 200f)), M.mEvalOnce<AiBehaviour>((AiBehaviour I) => AddBehaviourWindow._locFile.Format("Button_Add_Tip", "Add a {0} control module", I.Name)), delegate(AiBehaviour I)
                    {
                        IBehaviour behaviour = this._focus.UiOnly.AddBehaviour(I);
                        window.CloseWindow();
                        this._parentTab.TriggerRebuild();
                        PopUp(window, behaviour);
                    }, Array.Empty<string>());
                    // The ternary runs while the window is built, so the colour reflects whether
                    // routine capacity was full at that moment: grey if full, otherwise white.
                    addButton.TextColor = M.m<AiBehaviour>(this._focus.Pack.RoutineAvailability.IsFull ? Color.grey : Color.white);
                    var subjectiveButton = screenSegmentTable2.AddInterpretter(addButton);
                    // Tooltip code is the behaviour's identifier as text.
                    subjectiveButton.ToolTipCode = aiBehaviour.Identifier.ToString();
                }
            }
            return window;
        }

        /// <summary>
        /// Forwards the behaviour to the governing UI's PopThisUp. The governing UI must be a
        /// VehicleAiUi, otherwise `as` yields null and the call throws NullReferenceException.
        /// </summary>
        protected void PopUp(ConsoleWindow window, IAiBase b)
        {
            (_governingUi as VehicleAiUi).PopThisUp(b);
        }
    }
}
