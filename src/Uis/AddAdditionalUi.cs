/*
 * Builds a console window with one button for each additional-routine type flagged for creation.
 * Clicking a button adds an instance to the focused AI through its UI-only interface, closes this
 * window, rebuilds the parent tab and pops the new routine up through the governing vehicle AI UI.
 * The button text turns grey when the AI has no free routine slot.
 */
using System;
using System.Collections.Generic;
using SeltaVel.Ai.Modules;
using SeltaVel.Ai.Modules.Additional;
using SeltaVel.Core;
using SeltaVel.Core.Modding;
using SeltaVel.Localisation;
using SeltaVel.Localisation.Runtime.FileManagers.Files;
using SeltaVel.Modding;
using SeltaVel.Ui.Consoles;
using SeltaVel.Ui.Consoles.Getters;
using SeltaVel.Ui.Consoles.Interpretters.Simple;
using SeltaVel.Ui.Consoles.Interpretters.Subjective.Buttons;
using SeltaVel.Ui.Consoles.Segments;
using SeltaVel.Ui.Tips;
using UnityEngine;

namespace SeltaVel.Ai.Uis
{
	public class AddAdditionalUi : ConsoleUi<IAi>
	{
		public static ILocFile _locFile = Loc.GetFile("AI_UIs_AddAdditionalUI");

		private IConsoleWindowToGoverningUi _governingUi;

		private ConsoleUiScreen _parentTab;

		public AddAdditionalUi(IAi focus, IConsoleWindowToGoverningUi governingUi, ConsoleUiScreen parentTab)
			: base(focus)
		{
			_governingUi = governingUi;
			_parentTab = parentTab;
		}

		protected override ConsoleWindow BuildInterface(string suggestedName = "")
		{
			ConsoleWindow consoleWindow = NewWindow(0, _locFile.Get("WindowTitle", "Add additional routine"), WindowSizing.GetLhs());
			consoleWindow.DisplayTextPrompt = false;
			consoleWindow.Screen.CreateHeader(_locFile.Get("Header_AdditionalRoutines", "Available additional routines"), new ToolTip(_locFile.Get("Header_AdditionalRoutines_Tip", "Create new selectable additional routines by clicking one of the options below"))).SpaceAbove = 30f;
			consoleWindow.Screen.CreateStandardSegment().AddInterpretter(StringDisplay.Quick(_locFile.Get("Display_RoutineTypeButton", "Click a routine type button to add an instance of it to the AI. Once added, you'll be able to edit it, or select it as the active additional routine.")));
			List<AiAdditional> aiAdditionals = PluginLoader.Instance.Classes.AiAdditionals;
			// The table is sized for all definitions, though only those with the Creation flag get
			// a button.
			ScreenSegmentTable screenSegmentTable = consoleWindow.Screen.CreateTableSegment(1, aiAdditionals.Count);
			for (int i = 0; i < aiAdditionals.Count; i++)
			{
				AiAdditional definition = aiAdditionals[i];
				if (definition.Usage.HasFlag(RoutineUsage.Creation))
				{
					screenSegmentTable.AddInterpretter(new SubjectiveButton<AiAdditional>(definition, M.mEvalOnce((AiAdditional I) => _locFile.Format("Button_Add", "Add <<{0}>>", I.Name)), M.mEvalOnce((AiAdditional I) => new ToolTip(I.Description)), M.mEvalOnce((AiAdditional I) => _locFile.Format("Button_Add_Tip", "Add a {0} additional module", I.Name)), delegate(AiAdditional I)
					{
						// AddAdditional returns null when the pack has no free routine slot.
						IAiVehicleAdditionalRoutine a = ((IAi)_focus).UiOnly.AddAdditional(I);
						consoleWindow.CloseWindow();
						_parentTab.TriggerRebuild();
						PopUp(consoleWindow, a);
					})
					{
						// The colour is chosen once, when the window is built: grey if routine
						// capacity is already full, white otherwise.
						TextColor = M.m<AiAdditional>(_focus.Pack.RoutineAvailability.IsFull ? Color.grey : Color.white)
					});
				}
			}
			return consoleWindow;
		}

		protected void PopUp(ConsoleWindow window, IAiBase b)
		{
			(_governingUi as VehicleAiUi).PopThisUp(b);
		}
	}
}
