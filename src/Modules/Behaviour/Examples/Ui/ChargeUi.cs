/*
 * Builds the charge behaviour's settings window: four sliders for its engage and disengage
 * thresholds, then a line showing whether it is charging. Text comes from a localisation file
 * loaded once, when the type is first used.
 */
using SeltaVel.Localisation;
using SeltaVel.Localisation.Runtime.FileManagers.Files;
using SeltaVel.Ui.Consoles;
using SeltaVel.Ui.Consoles.Getters;
using SeltaVel.Ui.Consoles.Interpretters.Subjective;
using SeltaVel.Ui.Consoles.Interpretters.Subjective.Numbers;
using SeltaVel.Ui.Displayer.Types;


namespace SeltaVel.Ai.Modules.Behaviour.Examples.Ui
{
  public class ChargeUi : BaseRoutineUi<BehaviourCharge>
  {
	public static ILocFile _locFile;

	/// <summary>
	/// The static constructor runs before any instance exists, so _locFile is ready when
	/// BuildInterface first runs.
	/// </summary>
	static ChargeUi()
	{
	  _locFile = Loc.GetFile( "AI_Modules_Behaviour_ChargeUI" );
	}

	public ChargeUi( BehaviourCharge focus ) : base( focus )
	{
	}

	protected override ConsoleWindow BuildInterface( string suggestedName = "" )
	{
	  ConsoleWindow consoleWindow = base.BuildInterface( _locFile.Get( "WindowTitle", "Charge" ) );

	  // Each slider receives the property's name as a string through nameof, not the property
	  // value. The last line shows the charging text while Charging is true and the disengaging
	  // text otherwise.
	  consoleWindow.Screen.CreateStandardSegment().
		AddInterpretter( Quick.Slider( _focus, I => nameof( I.DisengagePossibleBelow ) ) ).
		AddInterpretter( Quick.Slider( _focus, I => nameof( I.DisengageWhenRangeIncreasesBy ) ) ).
		AddInterpretter( Quick.Slider( _focus, I => nameof( I.EngageAbove ) ) ).
		AddInterpretter( Quick.Slider( _focus, I => nameof( I.DisableAdjusterBelow ) ) ).
		AddInterpretter( SubjectiveDisplay<BehaviourCharge>.Quick( _focus, 
		  M.m<BehaviourCharge>( I => I.Charging ? _locFile.Get( "Display_CurrentState_Charging", "<<Charging!>>" ) : _locFile.Get( "Display_CurrentState_Disengaging", "Disengaging" ) ),
		  _locFile.Get( "Display_CurrentState_Tip", "The current state of the behaviour" ) ) );

	  return consoleWindow;
	}
  }
}
