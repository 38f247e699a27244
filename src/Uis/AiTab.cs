/*
 * An abstract screen over one IAi that gives its derived tabs shared building blocks for listing
 * AI routines and showing routine capacity. ListCurrent adds three cells per routine to a caller's
 * table: a delete button or a blank spacer, an icon button and a name button. The caller supplies
 * delegates for selecting, testing selection and deleting, so the same layout works for any
 * routine kind. ListCapacity adds a usage bar for the pack's routine slots, and PopUp hands a
 * routine to the governing VehicleAiUi. All text comes from one localisation file loaded in the
 * static constructor.
 */
using System;
using System.Linq;
using SeltaVel.Ai.Interfaces;
using SeltaVel.Ai.Modules;
using SeltaVel.Core;
using SeltaVel.Core.Widgets;
using SeltaVel.Localisation;
using SeltaVel.Localisation.Runtime.FileManagers.Files;
using SeltaVel.Ui.Consoles;
using SeltaVel.Ui.Consoles.Getters;
using SeltaVel.Ui.Consoles.Interpretters;
using SeltaVel.Ui.Consoles.Interpretters.Simple;
using SeltaVel.Ui.Consoles.Interpretters.Subjective.Buttons;
using SeltaVel.Ui.Consoles.Interpretters.Subjective.Buttons.Custom;
using SeltaVel.Ui.Consoles.Interpretters.Subjective.Numbers;
using SeltaVel.Ui.Consoles.Segments;
using SeltaVel.Ui.Consoles.Styles;
using SeltaVel.Ui.Displayer;
using SeltaVel.Ui.Elements;
using SeltaVel.Ui.Tips;
using UnityEngine;

namespace SeltaVel.Ai.Uis
{
	public abstract class AiTab : SuperScreen<IAi>
	{
	
		/// <summary>
		/// Runs once before the type is first used, so every later lookup through _locFile sees a
		/// loaded file.
		/// </summary>
		static AiTab()
		{
			AiTab._locFile = Loc.GetFile("AI_UIs_AiTab");
		}
	
		protected AiTab(ConsoleWindow window, IAi focus) : base(window, focus)
		{
		}
	
		/// <summary>
		/// The window's governing UI must be a VehicleAiUi. With any other type the as-cast yields
		/// null and the call cannot run.
		/// </summary>
		protected void PopUp(IAiBase b)
		{
			(base.Window._governingUi as VehicleAiUi).PopThisUp(b);
		}
	
		/// <summary>
		/// Adds one row's worth of cells for a routine. fnSelect runs on left click, isSelected
		/// drives the highlight and the "(active)" text, and fnDelete runs before the screen is
		/// rebuilt.
		/// </summary>
		protected void ListCurrent(ScreenSegmentTable table, IAiBase routine, Action<IAiBase> fnSelect, Func<IAiBase, bool> isSelected, Action<IAiBase> fnDelete)
		{
			// Uses the larger of the two style sizes so buttons fit either measure. For example, a
			// key size of 24 and a style height of 30 give a 30-pixel square for the first two
			// cells.
			float buttonSize = Mathf.Max((float)ConsoleStyles.Instance.HudKeyDimension, ConsoleStyles.Instance.HeightOfCommonStyles);
			PixelSizing heightPrescribed = new PixelSizing(buttonSize, Dimension.Height);
			PixelSizing widthPrescribed = new PixelSizing(buttonSize, Dimension.Width);
			// A routine counts as supplied by a simple AI card when either the behaviour or the
			// manoeuvre Guid of any of the focus's simple AIs equals the routine's id Guid.
			ISimpleAI isimpleAI = this._focus.SimpleAIs.FirstOrDefault((ISimpleAI I) => I.BehaviourGuid.Equals(routine.OurId.Guid) || I.ManeouvreGuid.Equals(routine.OurId.Guid));
			bool hardCodedForSimpleAi = isimpleAI != null;
			// Card-supplied routines get no delete button. An empty cell of the same prescribed
			// size takes its place so the columns stay aligned.
			if (!hardCodedForSimpleAi)
			{
				SubjectiveButtonSpecialDelete<IAiBase> subjectiveButtonSpecialDelete = new SubjectiveButtonSpecialDelete<IAiBase>(routine, M.m<IAiBase>(new ToolTip(AiTab._locFile.Get("Button_DeleteThisRoutine", "Delete this routine", true), 200f)), M.m<IAiBase>(""), delegate(IAiBase I)
				{
					fnDelete(I);
					// Rebuilds after the caller's delete so the removed routine no longer appears
					// in the table.
					base.TriggerRebuild();
				}, new string[0]);
				subjectiveButtonSpecialDelete.PrescribedHeight = heightPrescribed;
				subjectiveButtonSpecialDelete.PrescribedWidth = widthPrescribed;
				table.AddInterpretter<SubjectiveButtonSpecialDelete<IAiBase>>(subjectiveButtonSpecialDelete);
			}
			else
			{
				Empty empty = new Empty();
				empty.PrescribedHeight = heightPrescribed;
				empty.PrescribedWidth = widthPrescribed;
				table.AddInterpretter<Empty>(empty);
			}
			// Icon button built from the routine's IconGuid. Left click runs fnSelect, and right
			// click opens the routine's editor as a switchable GUI.
			SubjectiveButtonSpecialUiDefinition<IAiBase> subjectiveButtonSpecialUiDefinition = new SubjectiveButtonSpecialUiDefinition<IAiBase>(routine, M.m<IAiBase>((IAiBase I) => new ToolTip(AiTab._locFile.Get("Button_OpenEditor_Tip", "Left click to select and right click to open an editor for this routine", true), 200f)), M.m<IAiBase>((IAiBase I) => AiTab._locFile.Get("Button_OpenEditor", "Open editor", true)), fnSelect, M.m<IAiBase>((IAiBase I) => new UiDef("def", (Guid)I.IconGuid)), new string[0])
			{
				fnEffectRightClick = delegate(IAiBase I)
				{
					I.LaunchUi(GuiActivateType.MakeSwitchable);
				}
			};
			subjectiveButtonSpecialUiDefinition.PrescribedHeight = heightPrescribed;
			subjectiveButtonSpecialUiDefinition.PrescribedWidth = widthPrescribed;
			SubjectiveButtonSpecialUiDefinition<IAiBase> subjectiveButtonSpecialUiDefinition2 = table.AddInterpretter<SubjectiveButtonSpecialUiDefinition<IAiBase>>(subjectiveButtonSpecialUiDefinition);
			// Set on the instance returned by AddInterpretter, so the icon's selected look follows
			// the caller's isSelected test.
			subjectiveButtonSpecialUiDefinition2.fnIsSelectedOverride = M.m<IAiBase>(isSelected);
			// The label is recomputed through the getter, so the "(active)" marker and the
			// simple-AI note track the current state without a rebuild.
			SubjectiveButton<IAiBase> subjectiveButton = new SubjectiveButton<IAiBase>(routine, M.m<IAiBase>((IAiBase I) => AiTab._locFile.Format("OpenButton", "{0} {1}\t<color=green>{2}</color>", new object[]
			{
				I.OurId.Name,
				hardCodedForSimpleAi ? AiTab._locFile.Get("SimpleAI", "(provided by simple AI card)", true) : "",
				isSelected(I) ? AiTab._locFile.Get("Active", "(active)", true) : ""
			})), M.m<IAiBase>((IAiBase I) => new ToolTip(AiTab._locFile.Get("Button_OpenEditor_Tip", "Left click to select and right click to open an editor for this routine", true), 200f)), M.m<IAiBase>((IAiBase I) => AiTab._locFile.Get("Button_OpenEditor", "Open editor", true)), fnSelect, new string[0])
			{
				fnEffectRightClick = delegate(IAiBase I)
				{
					I.LaunchUi(GuiActivateType.MakeSwitchable);
				}
			};
			subjectiveButton.TextColor = M.m<IAiBase>((IAiBase I) => isSelected(I) ? Color.cyan : Color.white);
			// Only the height is fixed here, which leaves the width of this name cell to the
			// table.
			subjectiveButton.PrescribedHeight = heightPrescribed;
			table.AddInterpretter<SubjectiveButton<IAiBase>>(subjectiveButton);
		}

		protected void ListCapacity()
		{
			// An Available value of uint.MaxValue is treated as having no limit, and then the
			// whole section is left out.
			if (this._focus.Pack.RoutineAvailability.Available < uint.MaxValue)
			{
				base.CreateHeader(AiTab._locFile.Get("Header_RoutineUsage", "Routine usage and availability", true), new ToolTip(AiTab._locFile.Get("Header_RoutineUsage_Tip", "The number of behaviour and additional routines you can use is determined by the number of AI cards your mainframe has", true), 200f), 0);
				ScreenSegmentStandard screenSegmentStandard = base.CreateStandardSegment(0);
				// Bar from 0 to Available with Used as the value and a step of 1. With 2 used of
				// 5, the text reads "2 routines used. Maximum of 5 routines available…". The
				// setter delegate is empty, so the bar only shows the value.
				SubjectiveFloatClampedWithBar<AvailabilityCounter> subjectiveFloatClampedWithBar = screenSegmentStandard.AddInterpretter<SubjectiveFloatClampedWithBar<AvailabilityCounter>>(new SubjectiveFloatClampedWithBar<AvailabilityCounter>(M.m<AvailabilityCounter>(0f), M.m<AvailabilityCounter>((AvailabilityCounter I) => (float)I.Available), M.m<AvailabilityCounter>((AvailabilityCounter I) => (float)I.Used), M.m<AvailabilityCounter>(1f), this._focus.Pack.RoutineAvailability, M.m<AvailabilityCounter>(delegate(AvailabilityCounter I)
				{
					if (I.IsFull)
					{
						return AiTab._locFile.Get("Return_BuildMoreAiCards", "CAPACITY FULL. BUILD MORE AI CARDS TO ADD MORE ROUTINES.", true);
					}
					return AiTab._locFile.Format("Return_PlaceMoreCards", "{0} routines used. Maximum of {1} routines available. Place more cards to increase availability.", new object[]
					{
						I.Used,
						I.Available
					});
				}), delegate(AvailabilityCounter I, float f)
				{
				}, null, M.m<AvailabilityCounter>(new ToolTip(AiTab._locFile.Get("Tip_InCardslotsConnected", "The more cards you have in cardslots (connected to the AI Mainframe) the more behaviour and additional routines you can add. You can have as many manoeuvre routines as you lik.", true), 200f)), new string[0]));
				subjectiveFloatClampedWithBar.TextColor = M.m<AvailabilityCounter>((AvailabilityCounter I) => I.IsFull ? Color.red : Color.white);
				// The value cannot be edited, so only the bar and its text are shown.
				subjectiveFloatClampedWithBar.DisplayTextBox = false;
			}
		}
	
		public static ILocFile _locFile;
	}
}
