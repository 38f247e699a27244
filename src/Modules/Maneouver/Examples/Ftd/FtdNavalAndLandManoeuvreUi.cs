/*
 * Builds the settings window for the naval and land manoeuvre routine. It takes the window from
 * the base class under a localised title, then stacks a description text, the shared manoeuvre
 * settings, a header with a tooltip, a table of four routine-specific controls, and finally the
 * control module descriptions. Sections appear in the order they are added, so moving a call moves
 * its section on screen.
 */
namespace SeltaVel.Ai.Modules.Maneouver.Examples.Ftd
{
    using Localisation;
    using Localisation.Runtime.FileManagers.Files;
    using Manoeuvre;
    using Manoeuvre.Examples.Ftd;
    using Ui.Consoles;
    using Ui.Consoles.Interpretters.Simple;
    using Ui.Consoles.Interpretters.Subjective.Choices;
    using Ui.Consoles.Interpretters.Subjective.Numbers;
    using static Ui.Consoles.Interpretters.Subjective.Numbers.Quick;
    using Ui.Consoles.Segments;
    using Ui.Tips;

    public class FtdNavalAndLandManoeuvreUi : BaseRoutineUi<FtdNavalAndLandManoeuvre>
    {
        public static ILocFile _locFile;

        /// <summary>
        /// Runs once, before the first use of the class, so _locFile is loaded before any window is
        /// built; the field is public and shared by all instances.
        /// </summary>
        static FtdNavalAndLandManoeuvreUi()
        {
            _locFile = Loc.GetFile("AI_Modules_Manoeuvre_FtdNavalAndLandUI");
        }

        public FtdNavalAndLandManoeuvreUi(FtdNavalAndLandManoeuvre focus) : base(focus)
        {
        }

        protected override ConsoleWindow BuildInterface(string suggestedName = "")
        {
            // The title is looked up in the localisation file, with the English text passed along
            // as the default.
            var consoleWindow = base.BuildInterface(_locFile.Get("WindowTitle", "Naval and Land"));
            var segment = consoleWindow.Screen.CreateStandardSegment(InsertPosition.Here);
            segment.AddInterpretter(StringDisplay.Quick(_locFile.Get("Display_ThisManoeuvreRoutineHas", "This manoeuvre routine has been used by ships and tanks in FTD for years. If the roll controller is set to PID it will control roll. It will try to keep pitch under control to avoid flipping the vehicle. We have recently added the ability to control hover height and pitch actively by controlling the 'hover axis' and 'pitch axis'.")));


            DisplayGeneralManoeuvreSettings(consoleWindow, _focus);


            consoleWindow.Screen.CreateHeader(_locFile.Get("Header_SpecificSettings", "Specific settings"), new ToolTip(_locFile.Get("Header_SpecificSettings_Tip","Configure the specific behaviour of the manoeuvre routine"), 200)).SpaceAbove = 20;

            var settingsTable = consoleWindow.Screen.CreateTableSegment(2, 4);
            settingsTable.SqueezeTable = false;
            // Each lambda ignores its argument and returns the setting's member name as a string;
            // it never reads the property value.
            settingsTable.AddInterpretter(Toggle<FtdNavalAndLandManoeuvre>(_focus, I => "AllowHover"));
            settingsTable.AddInterpretter(Toggle<FtdNavalAndLandManoeuvre>(_focus, I => "UsePitchControls"));
            settingsTable.AddInterpretter(SliderFromMiddle<FtdNavalAndLandManoeuvre>(_focus, I => "IdealPitch"));
            settingsTable.AddInterpretter(SliderFromMiddle<FtdNavalAndLandManoeuvre>(_focus, I => "TarryDistance"));


            DescribeControlModules(consoleWindow, _focus);


            return consoleWindow;
        }
    }
}
