/*
 * Provides the "Additional" tab of an AI console. It lists the focused AI's packages whose routine
 * type is Additional, and lets each one be toggled, edited or removed. While routine slots remain
 * free, a button opens AddAdditionalUi. Selecting the tab pops up the first additional routine, if
 * one exists, and always rebuilds the screen. Localised strings come from one file loaded by the
 * static constructor.
 */
using SeltaVel.Localisation;
using SeltaVel.Localisation.Runtime.FileManagers.Files;
using SeltaVel.Ai.Modules;
using SeltaVel.Ai.Modules.Additional;
using SeltaVel.Ui.Displayer;
using SeltaVel.Ui.Consoles;
using SeltaVel.Ui.Consoles.Getters;
using SeltaVel.Ui.Consoles.Interpretters.Simple;
using SeltaVel.Ui.Consoles.Interpretters.Subjective.Buttons;
using System;
using System.Linq;

namespace SeltaVel.Ai.Uis
{
    public class AdditionalTab : AiTab
    {
        public static ILocFile _locFile;

        static AdditionalTab()
        {
            AdditionalTab._locFile = Loc.GetFile("AI_UIs_AdditionalTab");
        }

        /// <summary>
        /// Builds a new Content, title plus tooltip, on every get.
        /// </summary>
        public override SeltaVel.Ui.Consoles.Content Name
        {
            get
            {
                return new SeltaVel.Ui.Consoles.Content(AdditionalTab._locFile.Get("Section_Additional", "Additional", true), new SeltaVel.Ui.Tips.ToolTip(AdditionalTab._locFile.Get("Section_Additional_Tip", "Create and customise additional routines", true), 200f));
            }
        }

        public AdditionalTab(ConsoleWindow window, IAi focus)
            : base(window, focus)
        {
            // A get-only auto-property can only be assigned in the constructor. FirstOrDefault
            // gives null when no Additional package exists, so the popup is skipped but the
            // rebuild still runs.
            OnSelectTab = delegate
            {
                AiBaseAbstract aiBaseAbstract = _focus.Pack.Packages.FirstOrDefault((AiBaseAbstract t) => t.RoutineType == AiRoutineType.Additional);
                if (aiBaseAbstract != null)
                {
                    PopUp(aiBaseAbstract);
                }
                TriggerScreenRebuild();
            };
        }

        public override Action OnSelectTab
        {
            get;
        }

        /// <summary>
        /// Content is added in display order: explanation, header, usage note, the routine table,
        /// the add button, then the capacity listing.
        /// </summary>
        public override void Build()
        {
            CreateStandardSegment(InsertPosition.Pre).AddInterpretter(StringDisplay.Quick(AdditionalTab._locFile.Get("Display_SpecialRoutines", "Additionals are special routines that run whenever they are active. Multiple additionals can be active at a time. Each additional requires an extra \"Behaviours and Additional Routines\" card to be attached to the mainframe.", true)));
            CreateHeader(AdditionalTab._locFile.Get("Header_SelectedAdditionalRoutines", "Selected Additional Routines", true), new SeltaVel.Ui.Tips.ToolTip(AdditionalTab._locFile.Get("Header_SelectedAdditionalRoutines_Tip", "See all additional controllers you have made for your vehicle", true), 200f), InsertPosition.Pre).SpaceAbove = 30f;
            CreateStandardSegment(InsertPosition.Pre).AddInterpretter(StringDisplay.Quick(AdditionalTab._locFile.Get("Display_SelectedAdditionalRoutines", "Selected additional routines are displayed here. Right click them to open the editor, and left click them to toggle whether they are enabled or not.", true)));
            // Three columns by ten rows, with the table order set to Column.
            var screenSegmentTable = CreateTableSegment(3, 10);
            screenSegmentTable.eTableOrder = SeltaVel.Ui.Consoles.Segments.ScreenSegmentTable.TableOrder.Column;
            // A deferred query, so each Build reads the current package list.
            var enumerable = from t in _focus.Pack.Packages
                             where t.RoutineType == AiRoutineType.Additional
                             select t;
            using (var enumerator = enumerable.GetEnumerator())
            {
                while (enumerator.MoveNext())
                {
                    var m = enumerator.Current;
                    // Three callbacks. The first flips Enabled and then pops the routine up. The
                    // second reports Enabled through a bool conversion. The third removes the
                    // package and passes null to PopUp.
                    ListCurrent(screenSegmentTable, m, delegate(IAiBase I)
                    {
                        (I as IAiVehicleAdditionalRoutine).Enabled.Toggle();
                        PopUp(I);
                    }, (IAiBase I) => (bool)(I as IAiVehicleAdditionalRoutine).Enabled, delegate(IAiBase I)
                    {
                        _focus.Pack.RemovePackage(I as AiBaseAbstract);
                        PopUp(null);
                    });
                }
            }
            // When slots are free, the label formats used and available, e.g. 2 and 5 gives "2 out
            // of 5 slots used". When full, it shows the capacity message and a tooltip about
            // building more cards.
            screenSegmentTable.AddInterpretter(new SubjectiveButton<IAi>(_focus, M.m<IAi>((IAi I) => (!I.Pack.RoutineAvailability.IsFull) ? _locFile.Format("Button_IsFull_AddAdditionalRoutine", "Add additional routine. {0} out of {1} slots used", I.Pack.RoutineAvailability.Used, I.Pack.RoutineAvailability.Available) : _locFile.Get("Button_IsFull_CapacityFull", "Capacity full. Build more AI cards to add more routines", true)), M.m<IAi>((IAi I) => I.Pack.RoutineAvailability.IsFull ? new SeltaVel.Ui.Tips.ToolTip(_locFile.Get("Button_IsFull_CapacityFull_Tip", "Build more 'Behaviours and Additional Routines' card blocks inserted in card slots to add more additional routines", true), 200f) : new SeltaVel.Ui.Tips.ToolTip(_locFile.Get("Button_IsFull_AddAdditionalRoutine_Tip", "Add a new additional routine to the AI", true), 200f)), null, delegate(IAi I)
            {
                // Capacity is rechecked on click, so a full AI opens nothing even though the
                // button stays present.
                if (!I.Pack.RoutineAvailability.IsFull)
                {
                    // Hands over the window's governing UI and this tab so the add dialog can
                    // reach both.
                    new AddAdditionalUi(_focus, Window._governingUi, this).ActivateGui(SeltaVel.Ui.Displayer.GuiActivateType.Run);
                }
            })
            {
                // The button fades out while capacity is full.
                FadeOut = M.m<IAi>((IAi I) => I.Pack.RoutineAvailability.IsFull)
            });
            // The capacity listing comes after the add button.
            ListCapacity();
        }
    }
}
