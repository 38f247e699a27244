/*
 * Supplies localised help texts that describe how the default roll, pitch, hover and yaw
 * controllers are used, including their fake set point and 'none' controller options. Each text is
 * looked up under its own key in one localisation file, with the English wording passed as the
 * default.
 */
namespace SeltaVel.Ai.Modules.Manoeuvre
{
    using Localisation;
    using Localisation.Runtime.FileManagers.Files;
    using Ui.Displayer;

    public static class DefaultPidUsage
    {
        public static ILocFile _locFile;

        /// <summary>
        /// Loads the localisation file once, before any of the texts below can be read.
        /// </summary>
        static DefaultPidUsage()
        {
            _locFile = Loc.GetFile("AI_Modules_Manoeuvre_DefaultPidUsage");
        }

        /// <summary>
        /// This property is expression-bodied, so the lookup runs again on every read rather than
        /// being cached; the same holds for the other three texts.
        /// </summary>
        public static string DefaultRoll => _locFile.Get("String_DefaultRoll", "The roll controller is used to set the roll of the vehicle to 0°. By using a fake set point in the roll control module you can select a different angle to permanently roll at. By selecting a constant output from the 'none' controller you can select a constant drive for the roll response axis.");

        public static string DefaultPitch => _locFile.Get("String_DefaultPitch", "The pitch controller is used to pitch the vehicle up/down so that it will correctly reach the waypoint. By using a fake set point in the pitch control module you can select a constant pitch angle. By selecting a constant output from the 'none' controller you can select a constant drive for the pitch response axis.");

        public static string DefaultHover => _locFile.Get("String_DefaultHover", "The hover controller is used to move us so that we are at the same altitude as our waypoint. A fake set point can be used to specify a constant alternative altitude to aim for. A constant output from the 'none' controller would provide a constant value for the hover response axis");

        public static string ZeroBasedYaw => _locFile.Get("String_ZeroBasedYaw", "The yaw controller is used to turn the vehicle so that it is facing the next waypoint, but also factoring in the desired rotation of the vehicle at that waypoint. A fake set point will provide a permanent offset to the angle and a constant output from the 'none' controller will constantly drive the yaw response axis with the same constant value.");
    }
}
