/*
 * Builds the settings window for the legacy point-and-maintain-distance behaviour. It has one
 * slider for the distance to keep and a drop-down for how to look at the target. The drop-down and
 * its two items are made in the constructor, and BuildInterface later binds them to the focus. Its
 * labels and tips come from a localisation file loaded once per type.
 */
using SeltaVel.Localisation;
using SeltaVel.Localisation.Runtime.FileManagers.Files;
using SeltaVel.Ui.Consoles;
using SeltaVel.Ui.Consoles.Getters;
using SeltaVel.Ui.Consoles.Interpretters.Simple;
using SeltaVel.Ui.Consoles.Interpretters.Subjective.Numbers;
using SeltaVel.Ui.Displayer.Types;
using SeltaVel.Ui.Layouts.DropDowns;
using SeltaVel.Ui.Tips;
using UnityEngine;


namespace SeltaVel.Ai.Modules.Behaviour.Examples.Ui
{
  public class PointAtAndMaintainDistanceLegacyUi : BaseRoutineUi<BehaviourPointAndMaintainDistanceLegacy>
  {
	public static ILocFile _locFile;

	static PointAtAndMaintainDistanceLegacyUi()
	{
	  _locFile = Loc.GetFile( "AI_Modules_Behaviour_PointAtAndMaintainDistanceLegacyUI" );
	}

	/// <summary>
	/// Each instance owns its menu, so every window gets its own items.
	/// </summary>
	private DropDownMenuAlt<LookOptions> _ddm = new DropDownMenuAlt<LookOptions>( TextAnchor.MiddleCenter );

	public PointAtAndMaintainDistanceLegacyUi( BehaviourPointAndMaintainDistanceLegacy focus ) : base( focus )
	{
	  // The items are filled once here, before any window is built. The two entries map to
	  // LookOptions.AtThem and LookOptions.Level, and their names and tips are looked up at
	  // construction time.
	  _ddm.SetItems( new DropDownMenuAltItem<LookOptions>
	  {
		Name = _locFile.Get( "DropDown_LookAtThem", "Look at them" ),
		ToolTip = _locFile.Get( "DropDown_LookAtThem_Tip", "Look at the target (allowing us to look upwards/downwards)" ),
		ObjectForAction = LookOptions.AtThem
	  }, new DropDownMenuAltItem<LookOptions>
	  {
		Name = _locFile.Get( "DropDown_LookLevelAtTarget", "Look level at target" ),
		ToolTip = _locFile.Get( "DropDown_LookLevelAtTarget_Tip", "Look at the target (but cancel pitch)" ),
		ObjectForAction = LookOptions.Level
	  } );
	}

	protected override ConsoleWindow BuildInterface( string suggestedName = "" )
	{
	  ConsoleWindow consoleWindow = base.BuildInterface( _locFile.Get( "WindowTitle", "Point at and maintain distance" ) );
	  // This turns off the window's text prompt, leaving only the slider and drop-down.
	  consoleWindow.DisplayTextPrompt = false;

	  // The slider spans 0 to 2000 and writes to DistanceToMaintain.Us. The drop-down marks as
	  // selected the item whose option equals the focus's LookDirection, and choosing an item
	  // writes that option to LookDirection.Us.
	  consoleWindow.Screen.CreateStandardSegment().AddInterpretter( new SubjectiveFloatClampedWithBar<BehaviourPointAndMaintainDistanceLegacy>( M.m<BehaviourPointAndMaintainDistanceLegacy>( 0.0f ),
		  M.m<BehaviourPointAndMaintainDistanceLegacy>( 2000f ), M.m<BehaviourPointAndMaintainDistanceLegacy>( I => I.DistanceToMaintain ), M.m<BehaviourPointAndMaintainDistanceLegacy>( 25f ), _focus, M.m<BehaviourPointAndMaintainDistanceLegacy>( I => _locFile.Format( "Option_Distance", "<<Distance>>: {0}", I.DistanceToMaintain ) ),
		  ( I, f ) => { I.DistanceToMaintain.Us = f; },
		  ( I, f ) => _locFile.Format( "Option_Distance_Change", "Change the distance to maintain from {0} to {1}", I.DistanceToMaintain, f ),
		  M.m<BehaviourPointAndMaintainDistanceLegacy>( new ToolTip( _locFile.Get( "Option_Distance_Tip", "Waypoints will always be this distance from the target" ) ) ), "distance" ) ).AddInterpretter(
		new DropDown<BehaviourPointAndMaintainDistanceLegacy, LookOptions>( _focus, _ddm, ( I, f ) => I.LookDirection == f, ( I, f ) => I.LookDirection.Us = f ) );

	  return consoleWindow;
	}
  }
}
