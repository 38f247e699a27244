/*
 * Builds a console window that edits an AI routine. It has a name field bound to OurId.Name and an
 * icon table that reads the selection through Is and changes it through Set. Two protected helpers
 * add sections for manoeuvre routines. The first adds sliders and a toggle for general settings.
 * The second adds a grid of the six control axes, showing each usage text with a button that opens
 * a controller editor on the matching control in the routine's common variables. Localised text
 * comes from one file that the static constructor loads.
 */
using SeltaVel.Ai.Uis;
using SeltaVel.Localisation;
using SeltaVel.Localisation.Runtime.FileManagers.Files;
using SeltaVel.Modding;
using SeltaVel.Ui.Consoles;
using SeltaVel.Ui.Consoles.Getters;
using SeltaVel.Ui.Consoles.Interpretters.Simple;
using SeltaVel.Ui.Consoles.Interpretters.Subjective.Numbers;
using SeltaVel.Ui.Consoles.Interpretters.Subjective.Texts;
using SeltaVel.Ui.Consoles.Segments;
using SeltaVel.Ui.Displayer;
using SeltaVel.Ui.Tips;


namespace SeltaVel.Ai.Modules
{
    using SeltaVel.Ai.Modules.Behaviour.Examples.Ui;
    using SeltaVel.Ai.Modules.Manoeuvre;

    public class BaseRoutineUi<T> : ConsoleUi<T> where T:AiBaseAbstract
    {
        /// <summary>
        /// Static fields in a generic class exist once per closed type, so the static constructor
        /// loads this file once for each T.
        /// </summary>
        public static ILocFile _locFile; 

        static BaseRoutineUi()
        {
            _locFile = Loc.GetFile("AI_Modules_BaseRoutineUI");
        }

        public BaseRoutineUi(T focus) : base(focus) 
        {
        }

        protected override ConsoleWindow BuildInterface(string suggestedName = "")
        {
            var window = NewWindow(0, suggestedName, WindowSizing.GetCentralLarge());
            window.DisplayTextPrompt = false;

            var screen = window.Screen.CreateStandardSegment();

            // The getter shows the current name and the setter writes the typed text back. The
            // change-description lambda formats the old and new names.
            screen.AddInterpretter(new TextInput<T>(_focus,
                    M.m<T>(I => I.OurId.Name),
                    M.m<T>(_locFile.Get("Input_Name", "<<Name>>")),
                    M.m<T>(new ToolTip(_locFile.Get("Input_Name_Tip", "Name this behaviour"))),
                    (I, s) => I.OurId.Name = s,
                    (I, s) => _locFile.Format("Input_Name_Tip_Change", "Rename behaviour from {0} to {1}", I.OurId.Name, s),
                    s => s,
                    (I, s) => null, "name"));

            // The table lists only elements that are not part of a face, not tagged unselectable,
            // and available to AI. Is marks the selected one, and a click calls Set, which also
            // clears the routine's cached linked element.
            window.Screen.CreateIconSelectorTableSegment(15, 8, Configured.i.UiElements.UiElementList, t => t.IsNotPartOfAFace && !t.IsTaggedAsUnselectable && t.IsAvailableForAi, t => _focus.Is(t.ComponentId.Guid), t => _focus.Set(t.ComponentId.Guid));

            return window;
        }
        
		protected void DisplayGeneralManoeuvreSettings(ConsoleWindow window, ManoeuvreAbstract focus)
		{
			window.Screen.CreateHeader(_locFile.Get("Header_GeneralSettings", "General settings"), new ToolTip(_locFile.Get("Header_GeneralSettings_Tip", "Configure the general behaviour of the manoeuvre routine"))).SpaceAbove = 20f;

			var table = window.Screen.CreateTableSegment(2, 2); table.SqueezeTable = false;

			// The slider is bound by property name; nameof keeps that name checked by the compiler
			// if the property is renamed.
			var wanderDistance = table.AddInterpretter(Quick.Slider<ManoeuvreAbstract>(focus, f => nameof(ManoeuvreAbstract.WanderDistance), null));
			wanderDistance.ToolTipCode = "wander distance";

			var orderReached = table.AddInterpretter(Quick.Slider<ManoeuvreAbstract>(focus, f => nameof(ManoeuvreAbstract.OrderReachedThreshold), null));
			orderReached.ToolTipCode = "order reached";

			// Toggles between steering by velocity and steering by forward direction.
			var useVelocity = table.AddInterpretter(Quick.Toggle<ManoeuvreAbstract>(focus, f => nameof(ManoeuvreAbstract.IsUsingVelocityInsteadOfForward)));
			useVelocity.ToolTipCode = "use velocity instead";
        }

        protected void DescribeControlModules(ConsoleWindow window, ManoeuvreAbstract focus)
        {
            window.Screen.CreateHeader(_locFile.Get("Header_ControlModuleUsage", "Control module usage"), new ToolTip(_locFile.Get("Header_ControlModuleUsage_Tip", "See which of the six control modules are used and how they are used"))).SpaceAbove = 20f;

            // Cells are added as three usage displays, then their three buttons, and the same
            // again for the translation axes.
            var table2 = window.Screen.CreateTableSegment(3, 4); table2.SqueezeTable = false;
            
            // Each usage text is formatted once, when the window is built, so it does not update
            // while the window stays open.
            table2.AddInterpretter(StringDisplay.Quick(_locFile.Format("Display_Roll", "ROLL\n{0}", focus.RollUsage)));
            table2.AddInterpretter(StringDisplay.Quick(_locFile.Format("Display_Pitch", "PITCH\n{0}", focus.PitchUsage)));
            table2.AddInterpretter(StringDisplay.Quick(_locFile.Format("Display_Yaw", "YAW\n{0}", focus.YawUsage)));

            // The lambda reads focus.Common when clicked, so it opens the editor on whatever
            // common variables Setup last assigned.
            table2.AddInterpretter(Button.Quick(_locFile.Get("Button_Open", "Open"), new ToolTip(_locFile.Get("Button_Open_Tip", "Open the controller editor")), () => new VariableControllerUi("Roll", UiPidType.Roll).ActivateGui(focus.Common.RollControl, GuiActivateType.FullscreenOverlay)));
            table2.AddInterpretter(Button.Quick(_locFile.Get("Button_Open", "Open"), new ToolTip(_locFile.Get("Button_Open_Tip2", "Open the controller editor")), () => new VariableControllerUi("Pitch", UiPidType.Pitch).ActivateGui(focus.Common.PitchControl, GuiActivateType.FullscreenOverlay)));
            table2.AddInterpretter(Button.Quick(_locFile.Get("Button_Open", "Open"), new ToolTip(_locFile.Get("Button_Open_Tip2", "Open the controller editor")), () => new VariableControllerUi("Yaw", UiPidType.Yaw).ActivateGui(focus.Common.YawControl, GuiActivateType.FullscreenOverlay)));

            table2.AddInterpretter(StringDisplay.Quick(_locFile.Format("Display_Forward", "FORWARD\n{0}", focus.ForwardUsage)));
            table2.AddInterpretter(StringDisplay.Quick(_locFile.Format("Display_Strafe", "STRAFE\n{0}", focus.StrafeUsage)));
            table2.AddInterpretter(StringDisplay.Quick(_locFile.Format("Display_Hover", "HOVER\n{0}", focus.HoverUsage)));

            // Forward uses ForwardBackwardControl with UiPidType.Forwards; the other axes use the
            // control of the same name.
            table2.AddInterpretter(Button.Quick(_locFile.Get("Button_Open", "Open"), new ToolTip(_locFile.Get("Button_Open_Tip2", "Open the controller editor")), () => new VariableControllerUi("Forward", UiPidType.Forwards).ActivateGui(focus.Common.ForwardBackwardControl, GuiActivateType.FullscreenOverlay)));
            table2.AddInterpretter(Button.Quick(_locFile.Get("Button_Open", "Open"), new ToolTip(_locFile.Get("Button_Open_Tip2", "Open the controller editor")), () => new VariableControllerUi("Strafe", UiPidType.Strafe).ActivateGui(focus.Common.StrafeControl, GuiActivateType.FullscreenOverlay)));
            table2.AddInterpretter(Button.Quick(_locFile.Get("Button_Open", "Open"), new ToolTip(_locFile.Get("Button_Open_Tip2", "Open the controller editor")), () => new VariableControllerUi("Hover", UiPidType.Hover).ActivateGui(focus.Common.HoverControl, GuiActivateType.FullscreenOverlay)));
        }
	}
}
