/*
 * Behaviours tab of the AI console for one IAi. When it is built and each time it is selected, it
 * pops up the pack's selected behaviour if there is one and asks for a screen rebuild. Build lays
 * out a gif, help text and a table that lists each Behaviour-type package through the base
 * ListCurrent. The delegates it passes read and write the pack's SelectedBehaviourId and remove
 * packages. The table ends with an add button, followed by the shared capacity section.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SeltaVel.Ai.Modules;
using SeltaVel.Ai.Modules.Behaviour;
using SeltaVel.Core.Gifs.Reader;
using SeltaVel.Localisation;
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
	public class BehaviourTab : AiTab
	{

		public override Content Name
		{
			get
			{
				return new Content(BehaviourTab._locFile.Get("Section_Behaviours", "Behaviours", true), new ToolTip(BehaviourTab._locFile.Get("Section_Behaviours_Tip", "Create and customise behaviours", true), 200f));
			}
		}
	
		static BehaviourTab()
		{
			BehaviourTab._locFile = Loc.GetFile("AI_UIs_BehaviourTab");
		}

		public BehaviourTab(ConsoleWindow window, IAi focus) : base(window, focus)
		{
			// OnSelectTab is a get-only property, so it can only be assigned here. Calling it at
			// once shows the current behaviour when the tab is first created.
			this.OnSelectTab = delegate()
			{
				IBehaviour selectedBehaviour;
				// With no selected behaviour nothing pops up, but the rebuild still happens.
				if (this._focus.Pack.GetSelectedBehaviour(out selectedBehaviour))
				{
					this.PopUp(selectedBehaviour);
				}
				base.TriggerScreenRebuild();
			};
			this.OnSelectTab();
		}

		public override Action OnSelectTab { get; }

		public override void Build()
		{
			base.AddSegment<ScreenSegmentGif>(new ScreenSegmentGif(this, new GifReaderResources("Gifs/AI UI/Behaviour")), 0);
			base.CreateStandardSegment(0).AddInterpretter<StringDisplay>(StringDisplay.Quick(BehaviourTab._locFile.Get("Display_StillFollowPatrolOrders", "Behaviours are special autonomous routines that the vehicle can perform. Only one behaviour can be active at a time. Each behaviour requires an extra \"Behaviours and Additional Routines\" card to be attached to the mainframe. If you don't have a behaviour the vehicle can still follow Patrol orders and move in fleet formation (using the manoeuvre routine of the next tab).", true)));
			base.CreateHeader(BehaviourTab._locFile.Get("Header_SelectedBehaviours", "Selected Behaviours", true), new ToolTip(BehaviourTab._locFile.Get("Header_SelectedBehaviours_Tip", "See all behaviours you have made for your vehicle", true), 200f), 0).SpaceAbove = 30f;
			base.CreateStandardSegment(0).AddInterpretter<StringDisplay>(StringDisplay.Quick(BehaviourTab._locFile.Get("Display_SelectedBehaviours", "Selected behaviours are displayed here. Right click them to open the editor, and left click them to make them the active behaviour.", true)));
			ScreenSegmentTable screenSegmentTable = base.CreateTableSegment(3, 10);
			screenSegmentTable.eTableOrder = ScreenSegmentTable.TableOrder.PushToHorizon;
			// Filters the pack's packages lazily. The list is read once, in the loop below, during
			// this build.
			IEnumerable<AiBaseAbstract> behaviours = this._focus.Pack.Packages.Where((AiBaseAbstract t) => t.RoutineType == AiRoutineType.Behaviour);
			foreach (AiBaseAbstract aiBaseAbstract in behaviours)
			{
				base.ListCurrent(screenSegmentTable, aiBaseAbstract, delegate(IAiBase I)
				{
					// Storing this routine's UniqueId makes it the active behaviour. The
					// isSelected test compares against the same id, so the highlight follows
					// whichever id was stored last.
					this._focus.Pack.SelectedBehaviourId.Us = I.UniqueId;
					this.PopUp(I);
				}, (IAiBase I) => this._focus.Pack.SelectedBehaviourId.Us == I.UniqueId, delegate(IAiBase I)
				{
					this._focus.Pack.RemovePackage(I as AiBaseAbstract);
					// After removal, passing null clears any popup that may still show the removed
					// routine. ListCurrent then triggers the rebuild.
					this.PopUp(null);
				});
			}
			// The label shows slot usage, for example "Add behaviour. 2 out of 5 slots used". When
			// the pack is full, both the label and the tooltip switch to the capacity-full text.
			SubjectiveButton<IAi> subjectiveButton = screenSegmentTable.AddInterpretter<SubjectiveButton<IAi>>(new SubjectiveButton<IAi>(this._focus, M.m<IAi>((IAi I) => I.Pack.RoutineAvailability.IsFull ? BehaviourTab._locFile.Get("Button_IsFull_CapacityFull", "Capacity full. Build more AI cards to add more routines", true) : BehaviourTab._locFile.Format("Button_IsFull_AddBehaviour", "Add behaviour. {0} out of {1} slots used", new object[]
			{
				I.Pack.RoutineAvailability.Used,
				I.Pack.RoutineAvailability.Available
			})), M.m<IAi>((IAi I) => I.Pack.RoutineAvailability.IsFull ? new ToolTip(BehaviourTab._locFile.Get("Button_IsFull_CapacityFull_Tip", "Build more 'Behaviours and Additional Routines' card blocks inserted in card slots to add more behaviours", true), 200f) : new ToolTip(BehaviourTab._locFile.Get("Button_IsFull_AddBehaviour_Tip", "Add a new behaviour to the AI", true), 200f)), null, delegate(IAi I)
			{
				// Clicks do nothing while capacity is full. Otherwise the add window opens,
				// receiving the focus, the governing UI and this tab.
				if (!I.Pack.RoutineAvailability.IsFull)
				{
					new AddBehaviourWindow(this._focus, this.Window._governingUi, this).ActivateGui(GuiActivateType.MakeSwitchable);
				}
			}, new string[0]));
			subjectiveButton.FadeOut = M.m<IAi>((IAi I) => I.Pack.RoutineAvailability.IsFull);
			subjectiveButton.ToolTipCode = "add behaviour";
			base.ListCapacity();
		}

		/// <summary>
		/// This field hides AiTab._locFile, so inside this class _locFile means this separate file,
		/// loaded by the static constructor above.
		/// </summary>
		public static ILocFile _locFile;
	}
}
