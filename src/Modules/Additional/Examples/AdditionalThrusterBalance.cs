/*
 * Runs thruster balancing through base.C whenever a one-second game-time ticker fires. Only the
 * first of these calls passes true; every later call passes false. LaunchUi builds and activates
 * AdditionalThrusterBalanceUi around this instance.
 */
using System;
using SeltaVel.Core.Modding;
using SeltaVel.Core.Timing;
using SeltaVel.Core.Widgets;
using SeltaVel.Ui.Consoles;
using SeltaVel.Ui.Consoles.Getters;
using SeltaVel.Ui.Consoles.Interpretters.Simple;
using SeltaVel.Ui.Consoles.Segments;
using SeltaVel.Ui.Displayer;

namespace SeltaVel.Ai.Modules.Additional.Examples
{
    [AiAdditional("###AI_Modules_Additional_ThrusterBalanceUI.Attribute_ThrusterBalancing", "910c50b0-b0ed-4c92-8ab5-4eb747237635", "Thruster balancing", "Balances the thrusters to improve steady flight and handle damage to propulsion.", RoutineUsage.Ground)]
    public class AdditionalThrusterBalance : AdditionalAbsract
    {
        private readonly ITicker _ticker = new Ticker_GameTime(1f);

        /// <summary>
        /// Stays false until the first balancing call, so only that call gets true.
        /// </summary>
        private bool _doneOnce = false;

        public AdditionalThrusterBalance()
        {
            IconGuid.AlterDefault(new Guid("dddd3d89-0934-4854-94bb-079b01c0f486"));
        }

        public override void Run(ISectorTimeStep dt)
        {
            if (_ticker.CheckAndReset())
            {
                // !_doneOnce is true only on the first tick that fires, because the flag is set
                // straight after the call.
                base.C.BalanceThrusters(!_doneOnce);
                _doneOnce = true;
            }
        }

        /// <summary>
        /// Wraps this routine in its UI, activates it with the caller's activation type, then
        /// returns it.
        /// </summary>
        public override IConsoleUi LaunchUi(GuiActivateType activationType)
        {
            AdditionalThrusterBalanceUi additionalThrusterBalanceUi = new AdditionalThrusterBalanceUi(this);
            ((SeltaVel.Ui.Displayer.Types.GuiAbstractBase)additionalThrusterBalanceUi).ActivateGui(activationType);
            return additionalThrusterBalanceUi;
        }
    }
}
