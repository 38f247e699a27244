/*
 * Console window for adding a manoeuvre to the focused AI. Each manoeuvre type from the plugin
 * loader whose Usage includes InternalNotStandard gets a button. Clicking one adds an instance to
 * the AI and closes this window. It then rebuilds the parent tab so the new entry appears and asks
 * the governing vehicle AI window to pop up the new manoeuvre's editor.
 */
using System.Collections.Generic;
using SeltaVel.Ai.Modules;
using SeltaVel.Ai.Modules.Manoeuvre;
using SeltaVel.Core.Modding;
using SeltaVel.Localisation.Runtime.FileManagers.Files;
using SeltaVel.Modding;
using SeltaVel.Ui.Consoles;
using SeltaVel.Ui.Consoles.Getters;
using SeltaVel.Ui.Consoles.Interpretters.Simple;
using SeltaVel.Ui.Consoles.Interpretters.Subjective.Buttons;
using SeltaVel.Ui.Consoles.Segments;
using SeltaVel.Ui.Tips;

namespace SeltaVel.Ai.Uis
{
	public class AddManeouvre : ConsoleUi<IAi>
	{
		public static ILocFile _locFile = Localisation.Loc.GetFile("AI_UIs_AddManeouvre");

		/// <summary>
		/// The governing UI is kept only so PopUp can reach it; the parent tab is kept for the
		/// rebuild after adding.
		/// </summary>
		private IConsoleWindowToGoverningUi _governingUi;

		private ConsoleUiScreen _parentTab;

		public AddManeouvre(IAi focus, IConsoleWindowToGoverningUi governingUi, ConsoleUiScreen parentTab) : base(focus)
		{
			_governingUi = governingUi;
			_parentTab = parentTab;
		}

		protected override ConsoleWindow BuildInterface(string suggestedName = "")
		{
			ConsoleWindow window = NewWindow(0, _locFile.Get("WindowTitle", "Add maneouvre"), WindowSizing.GetLhs());
			window.DisplayTextPrompt = false;
			window.Screen.CreateHeader(_locFile.Get("Header_AvailableManeouvres", "Available maneouvres"), new ToolTip(_locFile.Get("Header_AvailableManeouvres_Tip", "Create new selectable maneouvres by clicking one of the options below"), 200f)).SpaceAbove = 30f;
			window.Screen.CreateStandardSegment().AddInterpretter(StringDisplay.Quick(_locFile.Get("Display_ManeouvreTypeButton", "Click a maneouvre type button to add an instance of it to the AI. Once added, you'll be able to edit it, or select it as the active maneouvre.")));
			List<AiManoeuvre> manoeuvres = PluginLoader.Instance.Classes.AiManoeuvres;
			// The table is one column wide with one row reserved per loaded manoeuvre type.
			ScreenSegmentTable table = window.Screen.CreateTableSegment(1, manoeuvres.Count);
			for (int i = 0; i < manoeuvres.Count; i++)
			{
				AiManoeuvre manoeuvre = manoeuvres[i];
				if (manoeuvre.Usage.HasFlag(RoutineUsage.InternalNotStandard))
				{
					// The button's label and tips use the manoeuvre's name and description. Its
					// click handler runs in order: add the manoeuvre, close this window, rebuild
					// the tab, then pop up the editor for the added instance.
					table.AddInterpretter(new SubjectiveButton<AiManoeuvre>(manoeuvre, M.mEvalOnce((AiManoeuvre I) => _locFile.Format("Button_Add", "Add <<{0}>>", I.Name)), M.mEvalOnce((AiManoeuvre I) => new ToolTip(I.Description, 200f)), M.mEvalOnce((AiManoeuvre I) => _locFile.Format("Button_Add_Tip", "Add a {0} maneouvre module", I.Name)), delegate(AiManoeuvre I)
					{
						IManoeuvre addedManoeuvre = _focus.UiOnly.AddManoeuvre(I);
						window.CloseWindow();
						_parentTab.TriggerRebuild();
						PopUp(window, addedManoeuvre);
					})).ToolTipCode = manoeuvre.Identifier.ToString();
				}
			}
			return window;
		}

		/// <summary>
		/// Passes the manoeuvre to the governing window's PopThisUp, which replaces any editor
		/// already popped up there.
		/// </summary>
		protected void PopUp(ConsoleWindow window, IAiBase b)
		{
			(_governingUi as VehicleAiUi).PopThisUp(b);
		}
	}
}
