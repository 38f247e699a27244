/*
 * A land AI behaviour that drives toward a target and then circles it broadside. It exposes its
 * tuning values as scraped local variables. Move is the per-call entry point: it gives up on an
 * invalid target, holds still when the target is very close, and otherwise passes the bracket,
 * angle and minimum distance to CloseAndBoardside from FtdLegacyCommon. GetDefaultAdjustments
 * turns the depth, reverse and turning-circle settings into an on-land adjustment pack. LaunchUi
 * opens a LandAiUi window bound to this instance.
 */
using SeltaVel.Core.Modding;
using SeltaVel.Core.Serialisation.Parameters.Prototypes;
using SeltaVel.Ai.Modules.Adjustment;
using SeltaVel.Ai.Modules.Manoeuvre;
using SeltaVel.Ai.Targetting;
using SeltaVel.Ui.Consoles;
using SeltaVel.Ui.Displayer;
using UnityEngine;


using SeltaVel.Ai.Modules.Behaviour.Examples.Ui;
using SeltaVel.Localisation.Widgets;

namespace SeltaVel.Ai.Modules.Behaviour.Examples.Ftd
{
    [AiBehaviour("###AI_Modules_Behaviour_FtdLand.Attribute_TankBroadside", "e3db5c6b-8b23-445a-9495-62d3fd2938ce", "Tank broadside", "Drive into range and begin to circle the enemy", RoutineUsage.LandAirAndSea)]
	public class FtdLand : FtdLegacyCommon
	{
        /// <summary>
        /// Shared by every instance; the static constructor loads it once, before the type is first
        /// used.
        /// </summary>
        public static Localisation.Runtime.FileManagers.Files.ILocFile _locFile;

        static FtdLand () {
			_locFile = Localisation.Loc.GetFile("AI_Modules_Behaviour_FtdLand");
		}

        /// <summary>
        /// The bracket defaults to a lower bound of 200 and an upper bound of 300, which Move hands
        /// on as the closest and farthest broadside ranges.
        /// </summary>
        [LocalVariableScraped(0U, "###AI_Modules_Behaviour_FtdLand.Attribute_EnterBroadside", "Enter broadside", "")]
        public VarVector2Pair BroadsideBracket { get; set; } = new VarVector2Pair(new Vector2(200f, 300f), 10f);

		[LocalVariableScraped(1U, "###AI_Modules_Behaviour_FtdLand.Attribute_MinimumBroadsideDistance", "Minimum broadside distance", "")]
		public Var<float> MinimumBroadsideDistanceToMaintain { get; set; } = new Var<float>(100f);
		[LocalVariableScraped(2U, "###AI_Modules_Behaviour_FtdLand.Attribute_NominalBroadsideAngle", "Nominal broadside angle", "")]
		public Var<float> NominalBroadsideAngle { get; set; } = new Var<float>(75f);
		[LocalVariableScraped(3U, "###AI_Modules_Behaviour_FtdLand.Attribute_IdleApproachDistance", "Idle approach distance", "")]
		public Var<float> IdleApproachDistance { get; set; } = new Var<float>(50f);
		[LocalVariableScraped(4U, "###AI_Modules_Behaviour_FtdLand.Attribute_TurningCircle", "Turning circle", "")]
		public Var<float> TurningCircle { get; set; } = new Var<float>(100f);
		[LocalVariableScraped(5U, "###AI_Modules_Behaviour_FtdLand.Attribute_DepthRequirement", "Depth requirement", "")]
		public Var<float> DepthRequirement { get; set; } = new Var<float>(10f);
		[LocalVariableScraped(6U, "###AI_Modules_Behaviour_FtdLand.Attribute_DisableReverse", "Disable reverse", "")]
		public Var<bool> DisableReverse { get; set; } = new Var<bool>(false);
		[LocalVariableScraped(7U, "###AI_Modules_Behaviour_FtdLand.Attribute_CeaseMovementBelow", "Cease movement below", "")]
		public Var<float> CeaseMovementBelow { get; set; } = new Var<float>(10f);

		public FtdLand ()
		{
		    // Replaces only the icon's default, so an icon the user has already chosen is left as
		    // it is.
		    IconGuid.AlterDefault(new System.Guid("84dc0754-d102-4c22-9b6b-dee8e7270b7b"));
		}

		public override bool Move ( IAdjustment adjustment, IManoeuvre manoeuvre, SteerPoint p, TargetPositionInfo target, AiDisplayOptions display ) {
			// An invalid target yields false, and no steering is done for it.
			if (!target.Valid) {
				return false;
			}

			// With the default of 10, a target at range 8 returns true at once and the steer point
			// is left untouched, so the craft stops manoeuvring.
			if(target.Range < (float) this.CeaseMovementBelow) {
				return true;
			}

			// With the defaults this requests a broadside between 200 and 300, at a nominal angle
			// of 75, never closer than 100.
			this.CloseAndBoardside(manoeuvre, p, target, adjustment, this.BroadsideBracket.Lower, this.BroadsideBracket.Upper, (float) this.NominalBroadsideAngle, (float) this.MinimumBroadsideDistanceToMaintain);
			return true;
		}

        public override IConsoleUi LaunchUi ( GuiActivateType activationType ) {
            LandAiUi temp = new LandAiUi(this);
            temp.ActivateGui(activationType);
            return temp;
        }

        /// <summary>
        /// Only three of the settings go into the pack; DepthRequirement is stored as the pack's
        /// HeightOfLand.
        /// </summary>
        public override MigratePack GetDefaultAdjustments () {
			return new MigratePack(AltRefType.OnLand) {
				HeightOfLand = (float) this.DepthRequirement,
				DisableReverse = (bool) this.DisableReverse,
				TurningCircle = (float) this.TurningCircle
			};
		}
	}
}
