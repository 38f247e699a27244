/*
 * Builds the ADJUSTMENTS tab of a console window, which edits one Adjustment object. The static
 * constructor loads the localisation file. The instance constructor fills two drop-down menus with
 * vehicle-type and collision-avoidance choices. Build then appends segments top to bottom, each
 * with InsertPosition.LastElement, so the order of calls is the on-screen order. The controls read
 * and write the focused Adjustment: drop-downs through lambdas, sliders and toggles through
 * member-name strings. The sea and land sections carry display conditions on AltReferenceType, so
 * only the one matching the selected vehicle type is shown.
 */
using SeltaVel.Ai.Modules.Adjustment;
using SeltaVel.Core;
using SeltaVel.Core.Enumerations;
using SeltaVel.Core.Gifs.Reader;
using SeltaVel.Core.Serialisation.Parameters.Prototypes;
using SeltaVel.Localisation;
using SeltaVel.Localisation.Runtime.FileManagers.Files;
using SeltaVel.Ui.Consoles;
using SeltaVel.Ui.Consoles.Getters;
using SeltaVel.Ui.Consoles.Interpretters;
using SeltaVel.Ui.Consoles.Interpretters.Simple;
using SeltaVel.Ui.Consoles.Interpretters.Subjective;
using SeltaVel.Ui.Consoles.Interpretters.Subjective.Choices;
using SeltaVel.Ui.Consoles.Interpretters.Subjective.Numbers;
using SeltaVel.Ui.Consoles.Segments;
using SeltaVel.Ui.Layouts.DropDowns;
using SeltaVel.Ui.Tips;
using UnityEngine;

namespace SeltaVel.Ai.Uis {
    /// <summary>
    /// Screen tab whose focus is the Adjustment being edited; every control built in Build reads
    /// and writes that same instance through _focus.
    /// </summary>
    public class AdjustmentTab : SuperScreen<Adjustment> {
        
        /// <summary>
        /// Every visible string comes from this file via Get(key, fallback, true), where the second
        /// argument is the English text used alongside the key.
        /// </summary>
        public static ILocFile _locFile;
        
        /// <summary>
        /// A static constructor runs before any instance is created, so _locFile is ready when the
        /// constructor and Build call _locFile.Get.
        /// </summary>
        static AdjustmentTab() {
            _locFile = Loc.GetFile("AI_UIs_AdjustmentTab");
        }
        
        /// <summary>
        /// Menu model for the vehicle-type drop-down. It is created empty, filled in the
        /// constructor, and handed to the DropDown interpretter in Build, so Build depends on the
        /// constructor having run SetItems first.
        /// </summary>
        private readonly DropDownMenuAlt<AltRefType> _typeDropDown = new DropDownMenuAlt<AltRefType>(TextAnchor.MiddleCenter);
        
        /// <summary>
        /// Menu model for collision avoidance, filled in the constructor and bound in Build the
        /// same way as _typeDropDown.
        /// </summary>
        private readonly DropDownMenuAlt<CollisionAvoidType> _avoidDropDown = new DropDownMenuAlt<CollisionAvoidType>(TextAnchor.MiddleCenter);
        
        public AdjustmentTab(ConsoleWindow window, Adjustment focus) : 
                base(window, focus) {
            // Each entry pairs a localised label and tooltip with the AltRefType in
            // ObjectForAction, which is the value the Build setter receives when that entry is
            // chosen. Adding a vehicle type means adding an entry here.
            this._typeDropDown.SetItems(new DropDownMenuAltItem<AltRefType>[] {
                        new DropDownMenuAltItem<AltRefType>() {
                                Name = _locFile.Get("DropDown_UnsetGathersFreshDefaults", "Unset (gathers fresh defaults)", true),
                                ToolTip = _locFile.Get("DropDown_UnsetGathersFreshDefaults_Tip", "A type has not been set. When unset the behaviours and manoeuvre routines will automatically populate new defaults.", true),
                                ObjectForAction = AltRefType.Unset},
                        new DropDownMenuAltItem<AltRefType>() {
                                Name = _locFile.Get("DropDown_OnWaterPathfindOceans", "On water (pathfind oceans, avoid other ships)", true),
                                ToolTip = _locFile.Get("DropDown_OnWaterPathfindOceans_Tip", "The vehicle moves on water, and needs a certain depth of water beneath it (which you can adjust)", true),
                                ObjectForAction = AltRefType.OnWater},
                        new DropDownMenuAltItem<AltRefType>() {
                                Name = _locFile.Get("DropDown_OnLandPathfindLand", "On land (pathfind land, avoid other ships)", true),
                                ToolTip = _locFile.Get("DropDown_OnLandPathfindLand_Tip", "The vehicle moves on land, and needs a certain height of land, otherwise it will drown", true),
                                ObjectForAction = AltRefType.OnLand},
                        new DropDownMenuAltItem<AltRefType>() {
                                Name = _locFile.Get("DropDown_InAirAltitudeCompensationOnly", "In air (altitude compensation only, collision avoidance)", true),
                                ToolTip = _locFile.Get("DropDown_InAirAltitudeCompensationOnly_Tip", "The vehicle flies or hovers, and can pass over land or water", true),
                                ObjectForAction = AltRefType.Above}});
            // Three avoidance choices, each carrying its CollisionAvoidType in ObjectForAction for
            // the setter in Build.
            this._avoidDropDown.SetItems(new DropDownMenuAltItem<CollisionAvoidType>[] {
                        new DropDownMenuAltItem<CollisionAvoidType>() {
                                Name = _locFile.Get("DropDown_CollisionAvoidanceOff", "Collision avoidance off", true),
                                ToolTip = _locFile.Get("DropDown_CollisionAvoidanceOff_Tip", "Don\'t try and dodge any vehicle", true),
                                ObjectForAction = CollisionAvoidType.DoNotAvoid},
                        new DropDownMenuAltItem<CollisionAvoidType>() {
                                Name = _locFile.Get("DropDown_AvoidAllVehicles", "Avoid all vehicles", true),
                                ToolTip = _locFile.Get("DropDown_AvoidAllVehicles_Tip", "Try and dodge all vehicles", true),
                                ObjectForAction = CollisionAvoidType.Everyone},
                        new DropDownMenuAltItem<CollisionAvoidType>() {
                                Name = _locFile.Get("DropDown_AvoidFriendlyVehicles", "Avoid friendly vehicles", true),
                                ToolTip = _locFile.Get("DropDown_AvoidFriendlyVehicles_Tip", "Try and avoid friendly vehicles but ignore enemy vehicles", true),
                                ObjectForAction = CollisionAvoidType.FriendlyOnly}});
        }
        
        public override Content Name {
            get {
                // A new Content is built on every read, so the tab title and tooltip are looked up
                // again each time rather than cached.
                return new Content(_locFile.Get("Section_Adjustments", "ADJUSTMENTS", true), new ToolTip(_locFile.Get("Section_Adjustments_Tip", "Configure the type of pathfinding and avoidance you want to use. Configure altitudes.", true), 200f), "ADJTAB");
            }
        }
        
        public override void Build() {
            // Added first, so the animated gif sits at the top of the tab above the introduction
            // text.
            this.AddSegment<ScreenSegmentGif>(new ScreenSegmentGif(this, new GifReaderResources("Gifs/AI UI/Adjustments")), InsertPosition.LastElement);
            ScreenSegmentStandard introSegment = this.CreateStandardSegment(InsertPosition.LastElement);
            // The introduction is one multi-line string whose lines start with '-' for its
            // examples.
            StringDisplay stringDisplay = introSegment.AddInterpretter<StringDisplay>(StringDisplay.Quick(_locFile.Get("Display_AdjustTheseWaypointsIn", "Behaviours pass waypoints to manoeuvre routines. This common pack of settings allow you to \'adjust\' these waypoints in a way specific to your vehicle. Examples include:\n-Pathfinding across oceans, avoiding land and other boats.\n-Pathfinding over land, avoiding oceans and other tanks.\n-Maintaining a certain altitude above the waves or land.\n-Maintaining a certain depth under the ocean.", true)));
            // Upper-left justification keeps the multi-line introduction reading like a paragraph
            // instead of being centred.
            stringDisplay.Justify = TextAnchor.UpperLeft;
            this.CreateHeader(_locFile.Get("Header_SelectVehicleType", "Select vehicle type", true), new ToolTip(_locFile.Get("Header_SelectVehicleType_Tip", "Select the type of vehicle you have. This will determine what options are available to you", true), 200f), InsertPosition.LastElement).SpaceAbove = 20f;
            ScreenSegmentStandard vehicleTypeSegment = this.CreateStandardSegment(InsertPosition.LastElement);
            vehicleTypeSegment.SqueezeSides = true;
            // The first lambda tells the drop-down which entry matches the focus's current
            // AltReferenceType. The second is called with the chosen entry's ObjectForAction.
            // Because the sea and land sections below test AltReferenceType, choosing an entry
            // here decides which of them is shown.
            DropDown<Adjustment, AltRefType> vehicleTypeDropDown = vehicleTypeSegment.AddInterpretter<DropDown<Adjustment, AltRefType>>(new DropDown<Adjustment, AltRefType>(this._focus, this._typeDropDown, (t, f) => t.AltReferenceType == f, delegate(Adjustment t, AltRefType f)
            {
                // The value is written into the existing AltReferenceType holder through Us, not
                // by replacing the property.
                t.AltReferenceType.Us = f;
            }));
            vehicleTypeDropDown.ToolTipCode = "vehicle type";
            this.CreateHeader(_locFile.Get("Header_CollisionAvoidance", "Collision avoidance", true), new ToolTip(_locFile.Get("Header_CollisionAvoidance_Tip", "Adjust your collision avoidance settings", true), 200f), InsertPosition.LastElement).SpaceAbove = 20f;
            ScreenSegmentStandard avoidanceSegment = this.CreateStandardSegment(InsertPosition.LastElement);
            avoidanceSegment.SqueezeSides = true;
            // Same pattern as the vehicle-type drop-down: match on CollisionAvoidSettings, and
            // write the choice through its Us.
            DropDown<Adjustment, CollisionAvoidType> avoidanceDropDown = avoidanceSegment.AddInterpretter<DropDown<Adjustment, CollisionAvoidType>>(new DropDown<Adjustment, CollisionAvoidType>(this._focus, this._avoidDropDown, (t, f) => t.CollisionAvoidSettings == f, delegate(Adjustment t, CollisionAvoidType f)
            {
                t.CollisionAvoidSettings.Us = f;
            }));
            this.CreateHeader(_locFile.Get("Header_AltitudeClamping", "Altitude clamping", true), new ToolTip(_locFile.Get("Header_AltitudeClamping_Tip", "Change the altitude clamping settings for waypoint altitudes", true), 200f), InsertPosition.LastElement).SpaceAbove = 20f;
            ScreenSegmentStandard altitudeSegment = this.CreateStandardSegment(InsertPosition.LastElement);
            // Sliders and toggles name their Adjustment member by a string literal returned from
            // the lambda. Renaming the member will not update these strings at compile time, so
            // they must be changed by hand.
            SubjectiveFloatClampedWithBar<Var<float>> aboveLandSlider = altitudeSegment.AddInterpretter<SubjectiveFloatClampedWithBar<Var<float>>>(Quick.Slider<Adjustment>(this._focus, (Adjustment I) => "MinimumAltitudeAboveLand", null));
            aboveLandSlider.ToolTipCode = "above land";
            SubjectiveFloatClampedWithBarFromMiddle<Var<float>> aboveWaterSlider = altitudeSegment.AddInterpretter<SubjectiveFloatClampedWithBarFromMiddle<Var<float>>>(Quick.SliderFromMiddle<Adjustment>(this._focus, (Adjustment I) => "MinimumAltitudeAboveWater", null));
            // This slider and the maximum-altitude slider below use the from-middle bar variant;
            // the above-land slider uses the plain bar.
            aboveWaterSlider.ToolTipCode = "above water";
            SubjectiveFloatClampedWithBarFromMiddle<Var<float>> maximumAltitudeSlider = altitudeSegment.AddInterpretter<SubjectiveFloatClampedWithBarFromMiddle<Var<float>>>(Quick.SliderFromMiddle<Adjustment>(this._focus, (Adjustment I) => "MaximumAltitude", null));
            maximumAltitudeSlider.ToolTipCode = "max alt";
            ScreenSegmentStandard clampingSegment = this.CreateStandardSegment(InsertPosition.LastElement);
            // The text comes from calling DescribeAltitudeClamping on the focus, so the
            // explanation follows from the current altitude settings rather than being fixed text.
            clampingSegment.AddInterpretter<SubjectiveDisplay<Adjustment>>(new SubjectiveDisplay<Adjustment>(this._focus, M.m<Adjustment>((Adjustment I) => I.DescribeAltitudeClamping()), M.m<Adjustment>(new ToolTip(_locFile.Get("Display_AltitudeClamping_Tip", "A description of how the altitude of waypoints is adjusted is given here", true), 200f))));
            // Display conditions are set per element. The header, table and description segment
            // each repeat the OnWater test, and changing only one of them would leave the others
            // shown or hidden on their own.
            this.CreateHeader(_locFile.Get("Header_SeaSurfacePath-Finding", "Sea surface path-finding", true), new ToolTip(_locFile.Get("Header_SeaSurfacePath-Finding_Tip", "Settings that help your ship stay away from both land and other vehicles navigating the sea", true), 200f), InsertPosition.LastElement).SetConditionalDisplay(() => this._focus.AltReferenceType == AltRefType.OnWater).SpaceAbove = 20f;
            // Table sized for the four controls added next: two toggles, then two sliders.
            ScreenSegmentTable waterTable = this.CreateTableSegment(2, 2);
            waterTable.SqueezeTable = false;
            waterTable.SetConditionalDisplay(() => this._focus.AltReferenceType == AltRefType.OnWater);
            // AllowReverse, AllowUpwind and TurningCircle are bound again in the land table. Both
            // tables edit the same members, so a value set under one vehicle type carries over
            // when the type is switched.
            waterTable.AddInterpretter<SubjectiveToggle<Var<bool>>>(Quick.Toggle<Adjustment>(this._focus, (Adjustment I) => "AllowReverse"));
            waterTable.AddInterpretter<SubjectiveToggle<Var<bool>>>(Quick.Toggle<Adjustment>(this._focus, (Adjustment I) => "AllowUpwind"));
            // The water section uses WaterDepthRequired where the land section uses
            // LandHeightRequired; these are the only controls that differ between the two tables.
            waterTable.AddInterpretter<SubjectiveFloatClampedWithBarFromMiddle<Var<float>>>(Quick.SliderFromMiddle<Adjustment>(this._focus, (Adjustment I) => "WaterDepthRequired", null));
            waterTable.AddInterpretter<SubjectiveFloatClampedWithBar<Var<float>>>(Quick.Slider<Adjustment>(this._focus, (Adjustment I) => "TurningCircle", null));
            ScreenSegmentStandard waterDescriptionSegment = this.CreateStandardSegment(InsertPosition.LastElement);
            waterDescriptionSegment.SetConditionalDisplay(() => this._focus.AltReferenceType == AltRefType.OnWater);
            // Both description lines call methods on the focus, so their text follows the current
            // turning circle and height or depth settings.
            waterDescriptionSegment.AddInterpretter<SubjectiveDisplay<Adjustment>>(SubjectiveDisplay<Adjustment>.Quick(this._focus, M.m<Adjustment>((Adjustment I) => I.DescribeTurningCircle()), _locFile.Get("Display_TurningCircle_Tip", "Description of the turning circle used for pathfinding", true)));
            waterDescriptionSegment.AddInterpretter<SubjectiveDisplay<Adjustment>>(SubjectiveDisplay<Adjustment>.Quick(this._focus, M.m<Adjustment>((Adjustment I) => I.DescribePathingHeightsAndDepths()), _locFile.Get("Display_HeightsAndDepths_Tip", "Description of the terrain usage limitations used for pathfinding", true)));
            // Land section mirroring the sea section, shown only when AltReferenceType is OnLand.
            // Any change to one section's layout usually needs making in the other as well.
            this.CreateHeader(_locFile.Get("Header_LandSurfacePath-Finding", "Land surface path-finding", true), new ToolTip(_locFile.Get("Header_LandSurfacePath-Finding_Tip", "Settings that help your tank stay away from both water and other vehicles navigating the land", true), 200f), InsertPosition.LastElement).SetConditionalDisplay(() => this._focus.AltReferenceType == AltRefType.OnLand).SpaceAbove = 20f;
            ScreenSegmentTable landTable = this.CreateTableSegment(2, 2);
            landTable.SqueezeTable = false;
            landTable.SetConditionalDisplay(() => this._focus.AltReferenceType == AltRefType.OnLand);
            landTable.AddInterpretter<SubjectiveToggle<Var<bool>>>(Quick.Toggle<Adjustment>(this._focus, (Adjustment I) => "AllowReverse"));
            landTable.AddInterpretter<SubjectiveToggle<Var<bool>>>(Quick.Toggle<Adjustment>(this._focus, (Adjustment I) => "AllowUpwind"));
            // Takes the table slot that WaterDepthRequired holds in the sea table, keeping the two
            // tables in the same layout.
            landTable.AddInterpretter<SubjectiveFloatClampedWithBarFromMiddle<Var<float>>>(Quick.SliderFromMiddle<Adjustment>(this._focus, (Adjustment I) => "LandHeightRequired", null));
            landTable.AddInterpretter<SubjectiveFloatClampedWithBar<Var<float>>>(Quick.Slider<Adjustment>(this._focus, (Adjustment I) => "TurningCircle", null));
            ScreenSegmentStandard landDescriptionSegment = this.CreateStandardSegment(InsertPosition.LastElement);
            landDescriptionSegment.SetConditionalDisplay(() => this._focus.AltReferenceType == AltRefType.OnLand);
            landDescriptionSegment.AddInterpretter<SubjectiveDisplay<Adjustment>>(SubjectiveDisplay<Adjustment>.Quick(this._focus, M.m<Adjustment>((Adjustment I) => I.DescribeTurningCircle()), _locFile.Get("Display_TurningCircle_Tip", "Description of the turning circle used for pathfinding", true)));
            landDescriptionSegment.AddInterpretter<SubjectiveDisplay<Adjustment>>(SubjectiveDisplay<Adjustment>.Quick(this._focus, M.m<Adjustment>((Adjustment I) => I.DescribePathingHeightsAndDepths()), _locFile.Get("Display_HeightsAndDepths_Tip", "Description of the terrain usage limitations used for pathfinding", true)));
            // Spacing of 40 instead of the 20 used above sets the extra options further apart from
            // the conditional sections.
            this.CreateHeader(_locFile.Get("Header_ExtraOptions", "Extra options", true), new ToolTip(_locFile.Get("Header_ExtraOptions_Tip", "Extra options you can play with", true), 200f), InsertPosition.LastElement).SpaceAbove = 40f;
            ScreenSegmentStandard extraSegment = this.CreateStandardSegment(InsertPosition.LastElement);
            // This slider has no display condition, so TerrainPredictionTime can be edited for
            // every vehicle type, including Unset and In air.
            extraSegment.AddInterpretter<SubjectiveFloatClampedWithBar<Var<float>>>(Quick.Slider<Adjustment>(this._focus, (Adjustment I) => "TerrainPredictionTime", null));
        }
    }
}
