/*
 * Builds the manoeuvre tab of the vehicle AI window. It lists every manoeuvre package of the
 * focused AI in a three-column table. Each entry has callbacks to select it and open its editor,
 * to report whether it is the selected one, and to remove it. The add button opens an AddManeouvre
 * window, handing over the governing UI and this tab so that window can rebuild the tab after
 * adding. Selecting the tab pops up the editor of the currently selected manoeuvre, if any, then
 * rebuilds the screen.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SeltaVel.Ai.Modules;
using SeltaVel.Ai.Modules.Manoeuvre;
using SeltaVel.Core.Gifs.Reader;
using SeltaVel.Localisation.Runtime.FileManagers.Files;
using SeltaVel.Ui.Consoles;
using SeltaVel.Ui.Consoles.Getters;
using SeltaVel.Ui.Consoles.Interpretters.Simple;
using SeltaVel.Ui.Consoles.Interpretters.Subjective.Buttons;
using SeltaVel.Ui.Consoles.Segments;
using SeltaVel.Ui.Displayer;
using SeltaVel.Ui.Tips;


namespace SeltaVel.Ai.Uis
{
	public class ManoeuvreTab : AiTab
	{
		public static ILocFile _locFile = Localisation.Loc.GetFile("AI_UIs_ManoeuvreTab");

		public override Content Name
		{
			get
			{
				// "MANTAB" is the tab's code, alongside its localised title and tooltip.
				return new Content(_locFile.Get("Section_Manoeuvre", "Manoeuvre"), new ToolTip(_locFile.Get("Section_Manoeuvre_Tip", "Create and customise manoeuvres"), 200f), "MANTAB");
			}
		}

		public override Action OnSelectTab { get; }

		/// <summary>
		/// Creates the Manoeuvre UI tab
		/// </summary>
		/// <param name="window">Window to build on</param>
		/// <param name="focus">Vehicle that is being editted</param>
		public ManoeuvreTab(ConsoleWindow window, IAi focus) : base(window, focus)
		{
			// Runs when the tab is chosen: if a manoeuvre is selected its editor is popped up, and
			// the screen is rebuilt either way.
			OnSelectTab = delegate
			{
				if (_focus.Pack.GetSelectedManoeuvre(out var manoeuvre))
				{
					PopUp(manoeuvre);
				}
				TriggerScreenRebuild();
			};
		}

		public override void Build()
		{
			AddSegment<ScreenSegmentGif>(new ScreenSegmentGif(this, new GifReaderResources("Gifs/AI UI/Manoeuvre")));
			CreateStandardSegment().AddInterpretter(StringDisplay.Quick(_locFile.Get("Display_ActiveManoeuvreRoutineGoverns", "The active manoeuvre routine governs how the AI will control the vehicle (propulsion systems, etc) to achieve the goal of the active behaviour / patrol waypoint / fleet formation waypoint. You can add as many as you like (they don't require any special cards) but can only have one manoeuvre routine active at a time.")));
			CreateHeader(_locFile.Get("Header_SelectedManoeuvreControllers", "Selected Manoeuvre Controllers"), new ToolTip(_locFile.Get("Header_SelectedManoeuvreControllers_Tip", "See all Manoeuvre controllers you have made for your vehicle"), 200f)).SpaceAbove = 30f;
			CreateStandardSegment().AddInterpretter(StringDisplay.Quick(_locFile.Get("Display_SelectedManoeuvreRoutines", "Selected manoeuvre routines are displayed here. Right click them to open the editor, and left click them to make them the active manoeuvre routine.")));
			ScreenSegmentTable table = CreateTableSegment(3, 10);
			// Entries fill left to right, then top to bottom.
			table.eTableOrder = ScreenSegmentTable.TableOrder.LeftTopRight;
			// Only packages whose routine type is Manoeuvre are listed; other routine types live
			// on other tabs.
			IEnumerable<AiBaseAbstract> current = from t in _focus.Pack.Packages
				where t.RoutineType == AiRoutineType.Manoeuvre
				select t;
			foreach (AiBaseAbstract item in current)
			{
				ListCurrent(table, item, delegate(IAiBase I)
				{
					// Selecting stores the item's unique id as the selected manoeuvre, which the
					// second callback compares against.
					_focus.Pack.SelectedManoeuvreId.Us = I.UniqueId;
					PopUp(I);
				}, (IAiBase I) => _focus.Pack.SelectedManoeuvreId.Us == I.UniqueId, delegate(IAiBase I)
				{
					// Removing a package calls PopUp with null for the popped-up editor.
					_focus.Pack.RemovePackage(I as AiBaseAbstract);
					PopUp(null);
				});
			}
			table.AddInterpretter(new SubjectiveButton<IAi>(_focus, M.m((IAi I) => _locFile.Get("Button_AddManeouvre", "Add maneouvre")), M.m((IAi I) => new ToolTip(_locFile.Get("Button_AddManeouvre_Tip", "Add a new maneouvre to the AI"), 200f)), null, delegate(IAi I)
			{
				// The add window receives this tab so it can trigger a rebuild once a manoeuvre is
				// added.
				new AddManeouvre(_focus, base.Window._governingUi, this).ActivateGui(GuiActivateType.Add);
			})
			{
				ToolTipCode = "add manoeuvre"
			});
		}
	}
}
