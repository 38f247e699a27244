/*
 * Builds the settings window for the broadside behaviour. The window has a wrapped description and
 * then three sliders, for the angle and for the lower and upper bounds of the distance to keep.
 * The description is rebuilt from the focus's current values, so it follows any slider change.
 * Every label, tip and title comes from one shared localisation file, each looked up by key with
 * English text alongside.
 */
using SeltaVel.Localisation;
using SeltaVel.Localisation.Runtime.FileManagers.Files;
using SeltaVel.Ui.Consoles;
using SeltaVel.Ui.Consoles.Getters;
using SeltaVel.Ui.Consoles.Interpretters.Subjective;
using SeltaVel.Ui.Consoles.Interpretters.Subjective.Numbers;
using SeltaVel.Ui.Displayer.Types;
using SeltaVel.Ui.Tips;


namespace SeltaVel.Ai.Modules.Behaviour.Examples.Ui
{
  public class BroadsideUi : BaseRoutineUi<BehaviourBroadside>
  {
	/// <summary>
	/// This is loaded once by the static constructor and shared by every instance, so the file is
	/// fetched before any window is built.
	/// </summary>
	public static ILocFile _locFile;

	static BroadsideUi()
	{
	  _locFile = Loc.GetFile( "AI_Modules_Behaviour_BroadsideUI" );
	}

	public BroadsideUi( BehaviourBroadside focus ) : base( focus )
	{
	}

	protected override ConsoleWindow BuildInterface( string suggestedName = "" )
	{
	  // The base window is titled from the localised "WindowTitle" entry rather than from the
	  // suggested name, with "Broadside" as the English text.
	  ConsoleWindow consoleWindow = base.BuildInterface( _locFile.Get( "WindowTitle", "Broadside" ) );

	  // This segment goes directly below the title. The description's placeholders are filled in
	  // this order: upper distance as {0}, angle as {1}, lower distance as {2}. For example, an
	  // upper bound of 500, an angle of 90 and a lower bound of 300 read "below 500m", "angle of
	  // 90°" and "falls below 300m".
	  consoleWindow.Screen.CreateStandardSegment( InsertPosition.Belowtitle )
		.AddInterpretter( new SubjectiveDisplay<BehaviourBroadside>( 
		  _focus, 
		  M.m<BehaviourBroadside>( I => _locFile.Format( "Display_MinimumDistanceIsMaintained", "A simple routine that closes on the target until it is below {0}m and then turns to an angle of {1}°. If the distance falls below {2}m then it will ignore the angle requirement and use waypoints to try and ensure the minimum distance is maintained. By changing the angle you can change it from a 'Right broadside' (angle of 90°) to a 'Left broadside' (angle of -90°).", I.DistanceToMaintain.Upper, I.AngleToMaintain, I.DistanceToMaintain.Lower ) ), 
		  M.m<BehaviourBroadside>( new ToolTip( _locFile.Get( "Display_MinimumDistanceIsMaintained_Tip", "The description of how the broadside routine works" ) ) ) ) 
		{
		  // Wrapping is needed because the description is a long paragraph in one segment.
		  WrapText = true
		} );

	  // The angle slider spans -180 to 180 and writes to AngleToMaintain.Us. Each distance slider
	  // spans 0 to 5000 and writes straight to the Lower or Upper bound of DistanceToMaintain.
	  // Each change text shows the current value next to the proposed value f.
	  consoleWindow.Screen.CreateStandardSegment()
		.AddInterpretter( new SubjectiveFloatClampedWithBarFromMiddle<BehaviourBroadside>(
		  M.m<BehaviourBroadside>( -180.0f ),
		  M.m<BehaviourBroadside>( 180f ),
		  M.m<BehaviourBroadside>( I => I.AngleToMaintain ),
		  M.m<BehaviourBroadside>( 5f ),
		  M.m<BehaviourBroadside>( 0.0f ),
		  _focus,
		  M.m<BehaviourBroadside>( I => _locFile.Format( "Option_Angle", "Angle to maintain: {0}", I.AngleToMaintain ) ),
		  ( I, f ) => I.AngleToMaintain.Us = f,
		  ( I, f ) => _locFile.Format( "Option_Angle_Change", "Change the angle to maintain from {0} to {1}", I.AngleToMaintain, f ), 
		  M.m<BehaviourBroadside>( new ToolTip( _locFile.Get("Option_Angle_Tip", "90 (right broadside) and -90 (left broadside) are complete broadsides. Lower values will point your nose slightly in towards the target" ) ) ), 
		  "angle" ) ).
		AddInterpretter( new SubjectiveFloatClampedWithBar<BehaviourBroadside>( 
		  M.m<BehaviourBroadside>( 0.0f ), 
		  M.m<BehaviourBroadside>( 5000f ),
		  M.m<BehaviourBroadside>( I => I.DistanceToMaintain.Lower ), 
		  M.m<BehaviourBroadside>( 25f ), 
		  _focus, 
		  M.m<BehaviourBroadside>( I => _locFile.Format( "Option_MinimumDistance", "<<Minimum>> distance: {0}", I.DistanceToMaintain.Lower ) ), 
		  ( I, f ) => { I.DistanceToMaintain.Lower = f; },
		  ( I, f ) => _locFile.Format( "Option_MinimumDistance_Change", "Change the minimum distance to maintain from {0} to {1}", I.DistanceToMaintain.Lower, f ), 
		  M.m<BehaviourBroadside>( new ToolTip( _locFile.Get( "Option_MinimumDistance_Tip", "Waypoints will always be further away from the target than this number" ) ) ), 
		  "minimum" ) ).
		AddInterpretter( new SubjectiveFloatClampedWithBar<BehaviourBroadside>( 
		  M.m<BehaviourBroadside>( 0.0f ), 
		  M.m<BehaviourBroadside>( 5000f ), 
		  M.m<BehaviourBroadside>( I => I.DistanceToMaintain.Upper ), 
		  M.m<BehaviourBroadside>( 25f ), 
		  _focus, 
		  M.m<BehaviourBroadside>( I => _locFile.Format( "Option_MaximumDistance", "<<Maximum>> distance: {0}", I.DistanceToMaintain.Upper ) ), 
		  ( I, f ) => { I.DistanceToMaintain.Upper = f; },
		  ( I, f ) => _locFile.Format( "Option_MaximumDistance_Change", "Change the maximum distance to maintain from {0} to {1}", I.DistanceToMaintain.Upper, f ), 
		  M.m<BehaviourBroadside>( new ToolTip( _locFile.Get( "Option_MaximumDistance_Tip", "Waypoints will always be closer to the target than this number" ) ) ), 
		  "maximum" ) );

	  return consoleWindow;
	}
  }
}
