/*
 * Provides an editor window for a variable controller with two tabs, a PID graph and an info page.
 * The PID graph tab starts as the shown screen. Each frame, UpdateWhenActive checks which tab is
 * showing and passes that flag to the graph tab. Each fixed step, FixedUpdateWhenActive forwards
 * to the graph tab whichever tab is visible. BuildInterface must run first because it creates
 * _pidTab.
 */
#region Using

using SeltaVel.Ai.Uis;
using SeltaVel.Core.Control;
using SeltaVel.Core.Timing;
using SeltaVel.Localisation;
using SeltaVel.Ui.Consoles;
using SeltaVel.Ui.Consoles.Segments;
using SeltaVel.Ui.Consoles.Styles;
using SeltaVel.Ui.Examples.Pids;
using UnityEngine;

#endregion

// ReSharper disable once CheckNamespace
public class VariableControllerUi : ConsoleUi<VariableControllerMaster>
{
    public static SeltaVel.Localisation.Runtime.FileManagers.Files.ILocFile _locFile;

    static VariableControllerUi()
    {
        _locFile = Loc.GetFile("AI_UIs_VariableControllerUi");
    }

    public string TypeDescription { get; set; }

    public UiPidType PidType { get; }

    public override void SetGuiSettings()
    {
        base.SetGuiSettings();
        // Set after the base call, so the base settings are in place first and this value
        // overrides any QGui value they set.
        GuiSettings.QGui = true;
    }

    private PidGraphTab _pidTab;

    public VariableControllerUi(string name, UiPidType type)
    {
        TypeDescription = name;
        PidType = type;
    }

    protected override ConsoleWindow BuildInterface(string suggestedName = "")
    {
        // The title is the constructor's name followed by "Editor".
        var window = NewWindow(title: _locFile.Format("WindowTitle", "{0} Editor", TypeDescription), rectangle: new ScaledRectangle(10, 10, 600, 600));

        window.MinimumWindowWidth = new ScaledSizing(600, Dimension.X);
        window.MinimumWindowHeight = new ScaledSizing(600, Dimension.Y);
        window.BackgroundType = BackgroundType.Standard;

        window.DisplayTextPrompt = false;

        _pidTab = new PidGraphTab(window, _focus);

        var infoTab = new PidInfoTab(window);

        // Removes the screens NewWindow gave the window, so only the two tabs remain, in the order
        // graph, then info.
        window.AllScreens.Clear();

        window.AllScreens.Add(_pidTab);
        window.AllScreens.Add(infoTab);

        window.Screen = _pidTab;

        // ZeroCursor places this dark background segment at the start of the graph tab's content.
        var s = _pidTab.CreateStandardSegment(InsertPosition.ZeroCursor);

        s.BackgroundStyleWhereApplicable = ConsoleStyles.Instance.Styles.Segments.OptionalSegmentDarkBackground.Style;

        return window;
    }

    public override void UpdateWhenActive(ITimeStep dt)
    {
        // Compares by reference with the screen of the first window; this is false when the info
        // tab is shown.
        var active = _pidTab == Windows[0].Screen;

        _pidTab.UpdateWhenActive(dt, active);

        // The standard background is shown only with the graph tab.
        Windows[0].BackgroundType = active ? BackgroundType.Standard : BackgroundType.None;
    }

    public override void FixedUpdateWhenActive(ITimeStep t)
    {
        _pidTab.FixedUpdateWhenActive(t);
    }
}
