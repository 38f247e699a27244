/*
 * Runs each time Run is called while Enabled is true. It measures the signed horizontal angle
 * between base.C.Forward and the wind direction, and reads the roll. It turns these into four
 * numbers sent to the custom tags sailposition, sailhaul, sailroll and roll. The size of the angle
 * picks a sail band, and its sign picks a side. Roll sets both a sail-reduction value and a
 * normalised roll value.
 */
using System;
using SeltaVel.Ai.Modules.Additional.Examples.Uis;
using SeltaVel.Core.Help;
using SeltaVel.Core.Modding;
using SeltaVel.Core.Serialisation.Parameters.Prototypes;
using SeltaVel.Core.Timing;
using SeltaVel.Localisation;
using SeltaVel.Localisation.Runtime.FileManagers.Files;
using SeltaVel.Ui.Consoles;
using SeltaVel.Ui.Displayer;
using UnityEngine;

namespace SeltaVel.Ai.Modules.Additional.Examples
{
    [AiAdditional("###AI_Modules_Additional_AiVehicleAdditionalRoutineSailing.Attribute_Sailing", "5e5e4d67-6ea6-41a8-b5d5-46ad46f4f494", "Sailing", "Sends messages to four custom tags that you can use to controls your spin blocks and sail winches.", RoutineUsage.Flying)]
    public class AiVehicleAdditionalRoutineSailing : AdditionalAbsract
    {
        public static ILocFile _locFile;

        static AiVehicleAdditionalRoutineSailing()
        {
            _locFile = Loc.GetFile("AI_Modules_Additional_AiVehicleAdditionalRoutineSailing");
        }

        public AiVehicleAdditionalRoutineSailing()
        {
            IconGuid.AlterDefault(new Guid("ca10fae1-0757-493c-8913-cd2407d0d83b"));
        }

        public override void Run(ISectorTimeStep dt)
        {
            if (!Enabled)
            {
                return;
            }

            // find wind direction
            Vector3 forward = base.C.Forward;
            Vector3 direction = base.C.GetWind().Direction;
            
            // The angle is signed and measured around world up. Its sign later picks the side, and
            // its size picks the band.
            float angleToWind = Angles.SignedAngleInPlane(forward, direction, Vector3.up);
            float sailPosition = 0f;
            // The side has the opposite sign to the angle: 30 degrees gives -1. Mathf.Sign(0) is
            // 1, so a zero angle also gives -1.
            float side = -Mathf.Sign(angleToWind);

            angleToWind = Mathf.Abs(angleToWind);
            // The bands are: under 15 degrees gives 1; 15 to under 60 gives 0.6; 60 to under 100
            // gives 0.5; 100 and over gives 0.
            if (angleToWind < 15f)
            {
                sailPosition = 1f;
            }
            else if (angleToWind < 60f)
            {
                sailPosition = 0.6f;
            }
            else if (angleToWind < 100f)
            {
                sailPosition = 0.5f;
            }
            else
            {
                sailPosition = 0f;
            }

            // Roll is wrapped into -180..180, so the 45 and 90 degree points below apply on both
            // sides.
            float roll = Angles.FixRot180To180(base.C.Roll.FDeg);
            float absRoll = Mathf.Abs(roll);

            // sailposition carries the band times the side, and sailhaul carries its complement.
            // For example, an angle of 30 degrees sends -0.6 and 0.4.
            base.C.MakeRequestToCustomTag("sailposition", sailPosition * side);
            base.C.MakeRequestToCustomTag("sailhaul", 1f - sailPosition);
            // The interpolation maps 0 degrees of roll to 1 and 45 degrees to 0. The clamp then
            // keeps the result between 0.05 and 1.
            base.C.MakeRequestToCustomTag("sailroll", Mathf.Clamp(Interp.TwoPoints(0f, 45f, 1f, 0f, absRoll), 0.05f, 1f));
            // This maps a roll of -90 degrees to -1 and +90 degrees to +1.
            base.C.MakeRequestToCustomTag("roll", Interp.TwoPoints(-90f, 90f, -1f, 1f, roll));
        }

        public override IConsoleUi LaunchUi(GuiActivateType activationType)
        {
            SailingUi sailingUi = new SailingUi(this);
            ((SeltaVel.Ui.Displayer.Types.GuiAbstractBase)sailingUi).ActivateGui(activationType);
            return sailingUi;
        }
    }
}
