/*
 * Base for behaviours that hold a combat altitude and a choice of what that altitude is measured
 * from, and lets an external CombatAltitude message overwrite the altitude.
 */
using SeltaVel.Core.Modding;
using SeltaVel.Core.Serialisation.Parameters.Prototypes;
using SeltaVel.Localisation;
using SeltaVel.Localisation.Runtime.FileManagers.Files;
using SeltaVel.Localisation.Widgets;

namespace SeltaVel.Ai.Modules.Behaviour
{
    [AiBehaviour("###AI_Modules_Behaviour_WithAltitudeAbstract.Attribute_KeepDistance", "563f4605-8561-49f0-aa9a-dfa334415fdc", "Keep distance", "Base behavior for things playing keepaway", RoutineUsage.CombatOnly)]
    public abstract class BehaviourWithAltitudeAbstract : BehaviourAbstract
    {
        public static ILocFile _locFile = Loc.GetFile("AI_Modules_Behaviour_WithAltitudeAbstract");

        /// <summary>
        /// Starts at 200 within a range of -500 to 3000 with a step of 1, so negative altitudes are
        /// allowed.
        /// </summary>
        [LocalSliderScraped(1U, "###AI_Modules_Behaviour_WithAltitudeAbstract.Attribute_CombatAltitude", "<<Combat altitude>>: {0}m", "In combat will try to stay at this altitude", -500f, 3000f, 1f)]
        public VarFloatClamp PreferredAltitude { get; set; } = new VarFloatClamp( 200f, -500f, 3000f, NoLimitMode.Clamped);

        [LocalVariableScraped(2U, "###AI_Modules_Behaviour_WithAltitudeAbstract.Attribute_AltitudeType", "Altitude type", "")]
        public Var<AltitudeOptions> AltitudeType { get; set; } = new Var<AltitudeOptions>(AltitudeOptions.Absolute);

        /// <summary>
        /// The base handler always runs first, whatever the type. A CombatAltitude message is then
        /// consumed here and reports true even if the base did not handle it. Every other type
        /// returns the base result unchanged.
        /// </summary>
        public override bool ExternalMessage(MessageType type, float val)
        {
            bool baseHandled = base.ExternalMessage(type, val);
            if (type != MessageType.CombatAltitude)
                return baseHandled;
            // The message value becomes the stored setting directly, so a val of 150 makes 150 the
            // new preferred altitude.
            this.PreferredAltitude.Us = val;
            return true;
        }
    }
}
