/*
 * Deploys balloons through base.C when the height of the centre of mass above the water drops
 * below AltitudeLimits.Lower, and severs them once it rises above Upper. Run never calls the
 * balloon methods itself. It only sets DeployState, and only when Net.NotClient; the change action
 * then deploys or severs. While deployed, it also asks for full forward thrust when pitch is under
 * -25 degrees. It levels roll through the shared roll controller while pitch is within 40 degrees.
 * The change actions are hooked in OnPlatformInterfaceAssigned, so changes made before that call
 * trigger nothing.
 */
using System;
using SeltaVel.Ai.Interfaces;
using SeltaVel.Ai.Modules.Additional.Examples.Uis;
using SeltaVel.Ai.Modules.Manoeuvre.Examples.Ftd;
using SeltaVel.Core;
using SeltaVel.Core.Logger;
using SeltaVel.Core.Modding;
using SeltaVel.Core.Serialisation.Parameters.Prototypes;
using SeltaVel.Core.Timing;
using SeltaVel.Core.Units;
using SeltaVel.Core.Widgets;
using SeltaVel.Localisation;
using SeltaVel.Localisation.Runtime.FileManagers.Files;
using SeltaVel.Localisation.Widgets;
using SeltaVel.Ui.Consoles;
using SeltaVel.Ui.Displayer;
using UnityEngine;

namespace SeltaVel.Ai.Modules.Additional.Examples
{
    [AiAdditional("###AI_Modules_Additional_FtdWaterStart.Attribute_FtdWaterStart", "44fea1ed-79e2-45f9-b0bf-8ec94834a051", "FTD Water Start", "Deploys balloons in the water", RoutineUsage.Flying)]
    public class FtdWaterStart : AdditionalAbsract
    {
        /// <summary>
        /// Undetermined is the starting value, which is never saved. Run and the change actions
        /// move between Deployed and Idle.
        /// </summary>
        public enum DeploymentState
        {
            Undetermined,
            Deployed,
            Idle
        }

        public static ILocFile _locFile;

        /// <summary>
        /// Run reads Lower and Upper from this pair as a band in metres above the water level. The
        /// defaults are 10 and 15.
        /// </summary>
        [LocalVariableScraped(0u, "###AI_Modules_Additional_FtdWaterStart.Attribute_Altitude", "Altitude to start", "")]
        public VarVector2Pair AltitudeLimits { get; set; } = new VarVector2Pair(new Vector2(10f, 15f), 1f);

        /// <summary>
        /// This is excluded from auto-save. When a value is read back from serialisation,
        /// OnStateChanged severs the balloons and forces the state to Idle.
        /// </summary>
        [VariableModifier(SaveModifier.DontAutoSave)]
        [LocalVariableScraped(1u, "###AI_Modules_Additional_FtdWaterStart.Attribute_State", "State", "")]
        public Var<DeploymentState> DeployState { get; set; } = new Var<DeploymentState>(DeploymentState.Undetermined);

        /// <summary>
        /// Run only acts when this differs from the enum's default value.
        /// </summary>
        public enumWaterStartType Type = enumWaterStartType.balloon;

        static FtdWaterStart()
        {
            _locFile = Loc.GetFile("AI_Modules_Additional_FtdWaterStart");
        }

        public FtdWaterStart()
        {
            IconGuid.AlterDefault(new Guid("5f0caa0e-332f-4a08-b7fa-25e917d348b7"));
        }

        /// <summary>
        /// Both change actions call into base.C, so they are hooked here rather than in the
        /// constructor.
        /// </summary>
        protected override void OnPlatformInterfaceAssigned()
        {
            Enabled.SetChangeAction(OnEnabled);
            DeployState.SetChangeAction(OnStateChanged);
        }

        private void OnStateChanged(DeploymentState newState, DeploymentState oldState, ChangeFunctionCallType reason)
        {
            // While loading, an Undetermined or Deployed value severs every balloon. Any loaded
            // value is then pushed to Idle through ControlSyncType.
            if (reason == ChangeFunctionCallType.ReadingFromSerialisation)
            {
                if (newState == DeploymentState.Undetermined)
                {
                    base.C.SeverAllBalloons();
                }
                else if (newState == DeploymentState.Deployed)
                {
                    base.C.SeverAllBalloons();
                }

                DeployState.ControlSyncType(DeploymentState.Idle);
            }
            else if (reason != ChangeFunctionCallType.ReadingFromSerialisation)
            {
                if (newState == DeploymentState.Deployed)
                {
                    base.C.DeployAllBalloons();
                }
                else if (newState == DeploymentState.Idle)
                {
                    base.C.SeverAllBalloons();
                }
                else
                {
                    AdvLogger.LogError("Why are we setting to Undetermined state?");
                }
            }
        }

        /// <summary>
        /// Turning the routine off at runtime, but not while loading, sets the state to Idle.
        /// OnStateChanged then severs the balloons.
        /// </summary>
        private void OnEnabled(bool enabledNow, bool enabledOld, ChangeFunctionCallType changeType)
        {
            if (changeType != ChangeFunctionCallType.ReadingFromSerialisation && !enabledNow)
            {
                DeployState.Us = DeploymentState.Idle;
            }
        }

        public override IConsoleUi LaunchUi(GuiActivateType activationType)
        {
            WaterStartUi waterStartUi = new WaterStartUi(this);
            ((SeltaVel.Ui.Displayer.Types.GuiAbstractBase)waterStartUi).ActivateGui(activationType);
            return waterStartUi;
        }

        public override void Run(ISectorTimeStep dt)
        {
            // This is negative when the centre of mass is below the local water surface.
            float altitude = base.C.CentreOfMass.y - base.C.GetWaterLevel(base.C.CentreOfMass);
            if (Type != default(enumWaterStartType))
            {
                if (DeployState.Us != DeploymentState.Deployed)
                {
                    // With the defaults, an altitude of 8 is below 10, so the host sets Deployed
                    // if base.C reports balloons left to deploy.
                    if (altitude < AltitudeLimits.Lower)
                    {
                        if (Net.NotClient && base.C.HasBalloonsToDeploy())
                        {
                            DeployState.Us = DeploymentState.Deployed;
                        }
                    }
                }
                else
                {
                    if (DeployState.Us != DeploymentState.Deployed)
                    {
                        return;
                    }
                    // With the defaults, an altitude of 16 is above 15, so the host returns to
                    // Idle. Clients return without changing anything.
                    if (altitude > AltitudeLimits.Upper)
                    {
                        if (Net.NotClient)
                        {
                            DeployState.Us = DeploymentState.Idle;
                        }
                        return;
                    }

                    Angle pitch = base.C.Pitch;
                    // While deployed and pitched nose-up past 25 degrees, full forward thrust is
                    // requested.
                    if (pitch.Minus180To180.FDeg < -25f)
                    {
                        base.C.MakeRequest(AiControlType.ThrustForward, 1f);
                    }

                    pitch = base.C.Pitch;
                    // Roll is only corrected towards 0 while the pitch magnitude is under 40
                    // degrees.
                    if (Mathf.Abs(pitch.Minus180To180.FDeg) < 40f)
                    {
                        RollTo(0f);
                    }
                }
            }
        }

        /// <summary>
        /// Passes the target roll, the measured roll in -180..180 and the cached game time into
        /// Common.RollControl. It then turns the signed output into one roll request.
        /// </summary>
        public void RollTo(float rollTo)
        {
            if (base.C != null)
            {
                float measurement;
                Angle roll = base.C.Roll;
                measurement = roll.Minus180To180.FDeg;

                var rollControl = base.Common.RollControl;
                float timeCache = GameTimer.Instance.TimeCache;
                float correction = rollControl.NewMeasurement(rollTo, measurement, timeCache);
                // A negative output requests RollRight at its magnitude; zero or positive requests
                // RollLeft. For example, -0.3 gives RollRight 0.3, and 0.2 gives RollLeft 0.2.
                if (correction < 0f)
                {
                    base.C.MakeRequest(AiControlType.RollRight, -correction);
                }
                else
                {
                    base.C.MakeRequest(AiControlType.RollLeft, correction);
                }
            }
        }
    }
}
