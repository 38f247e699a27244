/*
 * Builds the circle-at-distance settings window on top of KeepDistanceUi. It takes the
 * distance/altitude segment from the base and adds an approach angle slider, then adds a roll
 * block and an evasion block. Last comes the altitude reference dropdown, joined in one segment by
 * a dropdown choosing which side faces the enemy. The side menu is filled in the constructor and
 * bound to the focus's PreferredSide.
 */
using System;
using SeltaVel.Localisation;
using SeltaVel.Localisation.Runtime.FileManagers.Files;
using SeltaVel.Ui.Consoles;
using SeltaVel.Ui.Consoles.Getters;
using SeltaVel.Ui.Consoles.Interpretters.Simple;
using SeltaVel.Ui.Consoles.Interpretters.Subjective.Numbers;
using SeltaVel.Ui.Consoles.Segments;
using SeltaVel.Ui.Displayer;
using SeltaVel.Ui.Displayer.Types;
using SeltaVel.Ui.Layouts.DropDowns;
using UnityEngine;

namespace SeltaVel.Ai.Modules.Behaviour.Ui
{
  public class CircleAtDistanceUi : KeepDistanceUi<BehaviourCircleAtDistance>
  {
    public static ILocFile _locFile = Loc.GetFile("AI_Modules_Behaviour_CircleAtDistanceUI");
    /// <summary>
    /// Created in the field initialiser and filled in the constructor, so its three items exist
    /// before BuildInterface uses it.
    /// </summary>
    protected DropDownMenuAlt<SideOptions> _sideOptionsSelect = new DropDownMenuAlt<SideOptions>(TextAnchor.MiddleCenter);

    public CircleAtDistanceUi(BehaviourCircleAtDistance focus)
    : base(focus)
    {
      // The order of items here sets the dropdown order: Both first, then Left, then Right.
      this._sideOptionsSelect.SetItems(new DropDownMenuAltItem<SideOptions>[3]
      {
        new DropDownMenuAltItem<SideOptions>()
        {
          Name = _locFile.Get("DropDown_UseBothSides", "Use both sides"),
          ToolTip = _locFile.Get("DropDown_UseBothSides_Tip", "Can turn both sides towards the enemy"),
          ObjectForAction = SideOptions.Both
        },
        new DropDownMenuAltItem<SideOptions>()
        {
          Name = _locFile.Get("DropDown_LeftSideOnly", "Left side only"),
          ToolTip = _locFile.Get("DropDown_LeftSideOnly_Tip", "Only turns the left side towards the enemy"),
          ObjectForAction = SideOptions.Left
        },
        new DropDownMenuAltItem<SideOptions>()
        {
          Name = _locFile.Get("DropDown_RightSideOnly", "Right side only"),
          ToolTip = _locFile.Get("DropDown_RightSideOnly_Tip", "Only turns the right side towards the enemy"),
          ObjectForAction = SideOptions.Right
        }
      });
    }

    protected override ConsoleWindow BuildInterface(string suggestedName = "")
    {
      // This class's own `_locFile` hides the base field of the same name, so the title key is
      // looked up in the circle-at-distance file.
      ConsoleWindow consoleWindow = base.BuildInterface(_locFile.Get("WindowTitle", "Circle at distance"));
      consoleWindow.DisplayTextPrompt = false;
      // Appends the minimum approach angle slider to the end of the segment that
      // BuildDistanceAltitudeSegment returns, instead of opening a new one.
      this.BuildDistanceAltitudeSegment(consoleWindow).AddInterpretter(Quick.Slider<BehaviourCircleAtDistance>(this._focus, (Func<BehaviourCircleAtDistance, string>)(t => "MinApproachAngle"), (Func<float, string>) null));
      // Roll settings get their own block, spaced 20 below the previous one.
      ScreenSegmentStandard segment1 = consoleWindow.Screen.CreateStandardSegment();
      segment1.SpaceAbove = 20f;
      segment1.AddInterpretter(Quick.Slider<BehaviourCircleAtDistance>(this._focus, (Func<BehaviourCircleAtDistance, string>)(t => "RollToTarget"), (Func<float, string>) null));
      segment1.AddInterpretter(Quick.Slider<BehaviourCircleAtDistance>(this._focus, (Func<BehaviourCircleAtDistance, string>)(t => "RollWithinAzi"), (Func<float, string>) null));
      // The evasion offsets and the azimuth limit form a third block with the same spacing.
      ScreenSegmentStandard segment2 = consoleWindow.Screen.CreateStandardSegment();
      segment2.SpaceAbove = 20f;
      segment2.AddInterpretter(Quick.Slider<BehaviourCircleAtDistance>(this._focus, (Func<BehaviourCircleAtDistance, string>) (t => "EvasionTopOffset"), (Func<float, string>) null));
      segment2.AddInterpretter(Quick.Slider<BehaviourCircleAtDistance>(this._focus, (Func<BehaviourCircleAtDistance, string>) (t => "EvasionBottomOffset"), (Func<float, string>) null));
      segment2.AddInterpretter(Quick.Slider<BehaviourCircleAtDistance>(this._focus, (Func<BehaviourCircleAtDistance, string>) (t => "EvadeWithinAzi"), (Func<float, string>) null));
      // The side dropdown goes into the segment that BuildAltitudeOptionsSegment returns, after
      // the altitude dropdown. Its lambdas select the item equal to PreferredSide and write the
      // choice back to PreferredSide.
      this.BuildAltitudeOptionsSegment(consoleWindow).AddInterpretter<DropDown<BehaviourCircleAtDistance, SideOptions>>(new DropDown<BehaviourCircleAtDistance, SideOptions>(this._focus, this._sideOptionsSelect, (Func<BehaviourCircleAtDistance, SideOptions, bool>) ((I, f) => (SideOptions) I.PreferredSide == f), (Action<BehaviourCircleAtDistance, SideOptions>) ((I, f) => I.PreferredSide.Us = f)));
      return consoleWindow;
    }
  }
}
