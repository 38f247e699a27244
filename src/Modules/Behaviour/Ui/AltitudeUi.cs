/*
 * Shared base for settings windows of altitude-keeping behaviours. When constructed, it builds one
 * dropdown of the three AltitudeOptions. It also offers a helper that places that dropdown in a
 * new segment bound to the focus's AltitudeType. Subclasses either call the helper from their own
 * BuildInterface or reuse the menu field directly.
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
  public class AltitudeUi<T> : BaseRoutineUi<T> where T : BehaviourWithAltitudeAbstract
  {
    public static ILocFile _locFile = Loc.GetFile("AI_Modules_Behaviour_AltitudeUI");
    /// <summary>
    /// Created once per instance and read by subclasses when they build their own dropdown
    /// interpretters.
    /// </summary>
    protected DropDownMenuAlt<AltitudeOptions> _altitudeOptionsSelect;

    protected AltitudeUi(T focus) : base(focus)
    {
      InitAltitudeOptions();
    }
    
    

    protected void InitAltitudeOptions()
    {
      // Repeat calls return early, so an existing menu is kept and its items are set only once.
      if (_altitudeOptionsSelect != null)
        return;
      _altitudeOptionsSelect = new DropDownMenuAlt<AltitudeOptions>(TextAnchor.MiddleCenter);
      _altitudeOptionsSelect.SetItems(new[]
      {
        new DropDownMenuAltItem<AltitudeOptions>()
        {
          Name = _locFile.Get("DropDown_AltitudeRelativeToSeaLevel", "Altitude relative to sea level"),
          ToolTip = _locFile.Get("DropDown_AltitudeRelativeToSeaLevel_Tip", "Combat altitude is relative to the sea level"),
          ObjectForAction = AltitudeOptions.Absolute
        },
        new DropDownMenuAltItem<AltitudeOptions>()
        {
          Name = _locFile.Get("DropDown_AltitudeRelativeToTarget", "Altitude relative to target"),
          ToolTip = _locFile.Get("DropDown_AltitudeRelativeToTarget_Tip", "Combat altitude is relative to the target"),
          ObjectForAction = AltitudeOptions.Relative
        },
        new DropDownMenuAltItem<AltitudeOptions>()
        {
          Name = _locFile.Get("DropDown_IgnoreAltitude", "Ignore altitude"),
          ToolTip = _locFile.Get("DropDown_IgnoreAltitude_Tip", "Ignores combat altitude, leaving it up to adjustments to handle it (for ships)"),
          ObjectForAction = AltitudeOptions.Ignore
        }
      });
    }
    
    /// <summary>
    /// Adds a new segment spaced 20 below the previous one and returns it, so a caller can append
    /// more interpretters to the same block.
    /// </summary>
    protected ScreenSegmentStandard BuildAltitudeOptionsSegment(ConsoleWindow window)
    {
      ScreenSegmentStandard screenSegmentStandard = window.Screen.CreateStandardSegment();
      screenSegmentStandard.SpaceAbove = 20f;
      // The first lambda marks as selected the item whose value equals the current AltitudeType;
      // the second writes the chosen item's value back into AltitudeType.
      screenSegmentStandard.AddInterpretter(new DropDown<T, AltitudeOptions>(this._focus, this._altitudeOptionsSelect, (Func<T, AltitudeOptions, bool>) ((I, f) => (AltitudeOptions) I.AltitudeType == f), (Action<T, AltitudeOptions>) ((I, f) => I.AltitudeType.Us = f)));
      return screenSegmentStandard;
    }
  }
}
