/*
 * Runs a repeating two-leg attack loop. On the approach leg it flies at the target with a height
 * offset until it is inside the lower range bound. It then flies off along a fixed heading at
 * cruise altitude until it is past the upper bound or a timeout expires, and the cycle starts
 * again. The current leg, the time of the last switch and the captured heading persist between
 * Move calls, so each call advances the same cycle.
 */
using System;
using SeltaVel.Localisation;
using SeltaVel.Localisation.Widgets;
using UnityEngine;
using SeltaVel.FromTheDepths.Game.UserInterfaces;
using SeltaVel.Ui.Consoles;
using SeltaVel.Ui.Displayer;
using SeltaVel.Ai.Modules.Adjustment;
using SeltaVel.Ai.Modules.Behaviour;
using SeltaVel.Ai.Modules.Manoeuvre;
using SeltaVel.Ai.SeaSurfacePaths;
using SeltaVel.Ai.Targetting;
using SeltaVel.Core.Modding;
using CategoryAttribute = System.ComponentModel.CategoryAttribute;
using SeltaVel.Core.Serialisation.Parameters.Prototypes;
using SeltaVel.Localisation.Runtime.FileManagers.Files;
using SeltaVel.Core.Widgets;
namespace SeltaVel.Ai.Modules.Behaviour.Examples.Ftd
{
    [AiBehaviour("###AI_Modules_Behaviour_FtdAerial.Attribute_AerialBombing", "23c0085f-5daf-4056-856f-3afd3d6ecd3d", "Aerial bombing",
        "Fly towards the enemy, then fly away. Repeat!", RoutineUsage.Machine)]
    public class FtdAerial : BehaviourAbstract
    {

        public static ILocFile _locFile = Loc.GetFile("AI_Modules_Behaviour_FtdAerial");


        /// <summary>
        /// Only CombatAltitude is handled; it overwrites Upper, the fly-away altitude. Every other
        /// message type returns false as unhandled.
        /// </summary>
        public override bool ExternalMessage(MessageType type, float val)
        {

            var handled = false;

            switch (type)
            {
                case MessageType.CombatAltitude:
                    MinimumAndCruiseAltitude.Upper = val;
                    handled = true;
                    break;
            }
            return handled;
        }

        /// <summary>
        /// Lower becomes the altitude floor in GetDefaultAdjustments; Upper is the absolute height
        /// given to the fly-away goal.
        /// </summary>
        [LocalVariableScraped(1, "###AI_Modules_Behaviour_FtdAerial.Attribute_CruiseAltitude",
     "Min and Cruise altitude",
     "Minimum limits how low we go on the attack part. Cruise is used for flying away.")]
        public VarVector2Pair MinimumAndCruiseAltitude { get; set; } = new VarVector2Pair(new Vector2(20,75), 5);

        /// <summary>
        /// Ground-distance hysteresis: below Lower the run ends and the craft turns away, and above
        /// Upper it turns back. With the defaults it closes to under 50 and re-engages beyond 250.
        /// </summary>
        [Variable(3)]
        public VarVector2Pair BombingRunRangeBracket { get; set; } = new VarVector2Pair(new Vector2(50, 250), 50);

        public enum enumArielAIMode { towards, away }

        /// <summary>
        /// Limit on time spent on the away leg; once the time since the last switch exceeds it, the
        /// attack restarts even inside the range bracket.
        /// </summary>
        [Variable(5)]
        public Var<float> EngageOverrideTime { get; set; } = new Var<float>(15);

        [LocalSliderScraped(6, "###AI_Modules_Behaviour_FtdAerial.Attribute_FlyoverHeight", "Flyover height {0}m",
     "The altitude above or below the target that we will use on approach", -100, 1000, 1, 0)]
        public VarFloatClamp FlyoverHeight
        {
            get;
            set;
        } = new VarFloatClamp(0, -100, 1000);


        /// <summary>
        /// Starts on the approach leg; together with the two fields below this is the only state
        /// carried between calls.
        /// </summary>
        enumArielAIMode _mode = enumArielAIMode.towards;
        GameTime _modeChangeTime = new GameTime();
        /// <summary>
        /// Degrees, frozen at the moment the away leg begins so the whole escape keeps one
        /// direction.
        /// </summary>
        float _azimuthToFlyAwayAt;




        public FtdAerial()
        {
            IconGuid.AlterDefault(new Guid("d46264ae-b810-4cde-be25-33cd8deba841"));

        }

        public override IConsoleUi LaunchUi(GuiActivateType activationType)
        {
            AerialAiUi ui = new AerialAiUi(this);
            ui.ActivateGui(activationType);
            return ui;
        }

        /// <summary>
        /// With an invalid target no goal is set and false is returned; otherwise the attack loop
        /// runs and true is returned.
        /// </summary>
        public override bool Move(IAdjustment adjustment, IManoeuvre manoeuvre, SteerPoint p, TargetPositionInfo target,
            AiDisplayOptions display)
        {
            if (target.Valid)
            {
                return FlyUpCloseAndThenFlyAway(manoeuvre, p, target, adjustment, display);
            }

            return false;
        }

        private bool FlyUpCloseAndThenFlyAway(IManoeuvre Manoeuvre, SteerPoint p, TargetPositionInfo target, 
            IAdjustment pathfindTool, AiDisplayOptions display)
        {
            // The two mode checks run in sequence, not as else branches. On the call that switches
            // to away, the away block runs at once and its goal replaces the approach goal set
            // just before. A switch back to towards only steers at the target from the next call.
            if (_mode == enumArielAIMode.towards)
            {
                if (target.GroundDistance < BombingRunRangeBracket.Lower)
                {
                    _modeChangeTime.Now();
                    _mode = enumArielAIMode.away;
                    _azimuthToFlyAwayAt = C.Yaw.FDeg;
                }

                var goal = target.Position;
                // Example: a target at height 10 with the default offset 0 is aimed at directly,
                // while an offset of 100 makes the pass 100 above it.
                goal.y += FlyoverHeight;

                goal = pathfindTool.Adjust(p, null, new PointWeight(goal, 1));
                p.SetGoal(goal, SteerPoint.LargeDistance, true);

                Manoeuvre.GoHere(p);
            }

            if (_mode == enumArielAIMode.away)
            {
                if (target.GroundDistance > BombingRunRangeBracket.Upper || _modeChangeTime.Since > EngageOverrideTime)
                {
                    _modeChangeTime.Now();
                    _mode = enumArielAIMode.towards;
                }

                // The goal is 250 ahead of C.CentreOfMass along the captured azimuth, rotated
                // about the vertical axis only. Its height is then replaced by the cruise altitude
                // (default 75), not offset from the current height.
                var goal = C.CentreOfMass + Quaternion.Euler(0, _azimuthToFlyAwayAt, 0) * Vector3.forward * 250f;
                goal.y = MinimumAndCruiseAltitude.Upper;

                // Unlike the approach, the escape goal is adjusted with sea-surface data that
                // allows both moving the point between steer point and us and changing bearing
                // around us.
                goal = pathfindTool.Adjust(p,
                    new PointSeaSurfaceAdjustingData(AdjustmentOfSteerPointMethod.BetweenSteerPointAndUs |
                                                     AdjustmentOfSteerPointMethod.ChangeBearingAroundUs, null), new
                    PointWeight(goal, 1));
                p.SetGoal(goal, SteerPoint.LargeDistance, true);

                Manoeuvre.GoHere(p);
            }

            return true;
        }

        /// <summary>
        /// Minimum altitude above land and above water both come from the lower altitude value
        /// (default 20), and altitude is capped at 600.
        /// </summary>
        public override MigratePack GetDefaultAdjustments()
        {
            return new MigratePack(AltRefType.Above)
            {
                MinimumAltitudeAboveLand = MinimumAndCruiseAltitude.Lower,
                MinimumAltitudeAboveWater = MinimumAndCruiseAltitude.Lower,
                MaximumAltitude = 600,
            };
        }
    }
}
