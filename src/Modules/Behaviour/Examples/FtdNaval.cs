/*
 * Wraps the naval routine from FtdLegacyCommon as a sea-based behaviour. Move forwards the
 * broadside band, nominal angle and minimum distance to CloseAndBoardside whenever the target is
 * valid. GetDefaultAdjustments copies the depth, turning circle and reverse settings into an
 * on-water MigratePack. The settings are Var wrappers read at each call, so edits made through
 * NavalAiUi apply on the next Move.
 */
using System;
using SeltaVel.Ai.Modules.Adjustment;
using SeltaVel.Ai.Modules.Behaviour.Examples.Ftd;
using SeltaVel.Ai.Modules.Manoeuvre;
using SeltaVel.Ai.Targetting;
using SeltaVel.Core.Modding;
using SeltaVel.Core.Serialisation.Parameters.Prototypes;
using SeltaVel.Core.Widgets;
using SeltaVel.Localisation;
using SeltaVel.Localisation.Runtime.FileManagers.Files;
using SeltaVel.Localisation.Widgets;
using SeltaVel.Ui.Consoles;
using SeltaVel.Ui.Displayer;
using UnityEngine;

namespace SeltaVel.Ai.Modules.Behaviour.Examples
{
	[AiBehaviour("###AI_Modules_Behaviour_FtdNaval.Attribute_Naval", "49e15100-516c-41c4-a598-583688e93753", "Naval", "Drive into range and broadside the enemy", RoutineUsage.SeaBased)]
	public class FtdNaval : FtdLegacyCommon
	{
		public FtdNaval()
		{
			// Swaps the default icon identifier used for this behaviour.
			IconGuid.AlterDefault(new Guid("0da4880d-37da-4242-95ec-effb232c0f36"));
		}

		public override bool Move(IAdjustment adjustment, IManoeuvre manoeuvre, SteerPoint p, TargetPositionInfo target, AiDisplayOptions display)
		{
			if (target.Valid)
			{
				// Lower is passed as the enter distance and Upper as the leave distance, matching
				// the description on BroadsideDistance, where x is enter below and y is leave
				// above.
				CloseAndBoardside(manoeuvre, p, target, adjustment, BroadsideDistance.Lower, BroadsideDistance.Upper, (float)NominalBroadsideAngle, (float)MinimumBroadsideDistanceToMaintain);
				return true;
			}
			return false;
		}

		public override IConsoleUi LaunchUi(GuiActivateType activationType)
		{
			NavalAiUi navalAiUi = new NavalAiUi(this);
			navalAiUi.ActivateGui(activationType);
			return navalAiUi;
		}

		public override MigratePack GetDefaultAdjustments()
		{
			// All three nullable fields are set, and each reads the current value of its setting
			// through Us.
			return new MigratePack(AltRefType.OnWater)
			{
				DepthOfWater = new float?(DepthRequirement.Us),
				TurningCircle = new float?(TurningCircle.Us),
				DisableReverse = new bool?(DisableReverse.Us)
			};
		}

		public static ILocFile _locFile = Loc.GetFile("AI_Modules_Behaviour_FtdNaval");

		[LocalVariableScraped(0u, "###AI_Modules_Behaviour_FtdNaval.Attribute_Enter/LeaveBroadside", "Enter / Leave broadside", "x is enter below, y is leave above")]
		public VarVector2Pair BroadsideDistance
		{
			get;
			set;
		} = new VarVector2Pair(new Vector2(200f, 300f), 10f);

		/// <summary>
		/// Registered by index with empty label strings, unlike the localised slot 0.
		/// </summary>
		[Variable(1u, "", "")]
		public Var<float> MinimumBroadsideDistanceToMaintain
		{
			get;
			set;
		} = new Var<float>(100f);

		[Variable(2u, "", "")]
		public Var<float> NominalBroadsideAngle
		{
			get;
			set;
		} = new Var<float>(75f);

		[Variable(3u, "", "")]
		public Var<float> IdleApproachDistance
		{
			get;
			set;
		} = new Var<float>(50f);

		[Variable(4u, "", "")]
		public Var<float> TurningCircle
		{
			get;
			set;
		} = new Var<float>(100f);

		[Variable(5u, "", "")]
		public Var<float> DepthRequirement
		{
			get;
			set;
		} = new Var<float>(10f);

		[Variable(6u, "", "")]
		public Var<bool> DisableReverse
		{
			get;
			set;
		} = new Var<bool>(false);
	}
}
