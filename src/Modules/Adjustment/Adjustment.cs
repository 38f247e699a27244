/*
 * Turns weighted target points into the single point a vehicle steers toward, based on the
 * selected surface mode: on water, on land, above, or unset. Water and land modes first let the
 * surface-adjusting data reposition the targets. They then ask the sea-surface pathfinder for an
 * aim point built from the Options snapshot and clamp its height, while above mode takes the first
 * target directly. Height clamping applies collision warnings and the maximum altitude, then
 * floors from predicted terrain and water level, so the floors win. Settings come from user
 * sliders, from Migrate and SetDefault, which only fill an unset mode, and from ExternalMessage;
 * the Describe methods turn them into localised text.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SeltaVel.Ai.Interfaces;
using SeltaVel.Ai.Modules.Manoeuvre;
using SeltaVel.Ai.SeaSurfacePaths;
using SeltaVel.Core.Drawing;
using SeltaVel.Core.Enumerations;
using SeltaVel.Core.Handy.Collisions;
using SeltaVel.Core.HandyFlags;
using SeltaVel.Core.Help;
using SeltaVel.Core.Logger;
using SeltaVel.Core.Serialisation.Parameters.Prototypes;
using SeltaVel.Core.Threading.Callbacks;
using SeltaVel.Core.Widgets;
using SeltaVel.Localisation.Runtime.FileManagers.Files;
using SeltaVel.Localisation.Widgets;
using UnityEngine;
using SeltaVel.Pathfinding.Grids;

namespace SeltaVel.Ai.Modules.Adjustment
{
    public class Adjustment : PrototypeSystem, IAdjustment
    {
        /// <summary>
        /// Shared localisation file, loaded once by the static constructor and read by the Describe
        /// methods for their formatted text.
        /// </summary>
        public static ILocFile _locFile;

        static Adjustment()
        {
            Adjustment._locFile = SeltaVel.Localisation.Loc.GetFile("AI_Modules_Adjustment");
        }

        public Adjustment(uint uniqueId)
          : base(uniqueId)
        {
        }

        public IPlatformInterface PlatformInterface { get; set; }

        /// <summary>
        /// Pathfinder used by the water and land branches of Adjust; it must be assigned before
        /// Adjust runs in those modes, as it is called there without a null check.
        /// </summary>
        public ISeaSurfacePathfinding SeaSurfacePathfindTool = (ISeaSurfacePathfinding)null;
        /// <summary>
        /// Selects the branch taken by Adjust, CheckPointSuitsDepth, Options and the Describe
        /// methods; Unset makes Adjust return the first target unchanged.
        /// </summary>
        [Variable(0, "", "")]
        public Var<AltRefType> AltReferenceType { get; set; } = new Var<AltRefType>(AltRefType.Unset);

        [LocalSliderScraped(1, "###AI_Modules_Adjustment.Attribute_AltitudeAboveLand", "Min. altitude above land {0}m", "Minimum limits how low we we can go above land.", 0.0f, 2000f, 1f)]
        public VarFloatClamp MinimumAltitudeAboveLand { get; set; } = new VarFloatClamp(50f, 0.0f, 2000f, NoLimitMode.NoLimit);

        [LocalSliderScraped(2, "###AI_Modules_Adjustment.Attribute_AltitudeAboveWater", "Min. altitude above water {0}m", "Minimum limits how low we we can go above water. Setting negative allows travel underwater.", -300f, 2000f, 1f, 0.0f)]
        public VarFloatClamp MinimumAltitudeAboveWater { get; set; } = new VarFloatClamp(50f, -300f, 2000f, NoLimitMode.NoLimit);

        [LocalSliderScraped(3, "###AI_Modules_Adjustment.Attribute_Max", "Max. altitude {0}m", "Maximum altitude above sea level", -100f, 3000f, 1f, 0.0f)]
        public VarFloatClamp MaximumAltitude { get; set; } = new VarFloatClamp(400f, -100f, 3000f, NoLimitMode.NoLimit);

        /// <summary>
        /// Read only in OnWater mode: CheckPointSuitsDepth needs terrain at least this far below
        /// the water level, and Options passes it to the pathfinder.
        /// </summary>
        [LocalSliderScraped(4, "###AI_Modules_Adjustment.Attribute_WaterDepthRequired", "{0}m water depth required", "If you set this negative you'll be able to travel up onto the shore (-2 = shore of height 2m)", -50f, 100f, 1f, 0.0f)]
        public VarFloatClamp WaterDepthRequired { get; set; } = new VarFloatClamp(0.0f, -50f, 100f, NoLimitMode.NoLimit);

        /// <summary>
        /// Read only in OnLand mode: CheckPointSuitsDepth needs terrain at least this far above the
        /// water level, and Options passes it to the pathfinder.
        /// </summary>
        [LocalSliderScraped(5, "###AI_Modules_Adjustment.Attribute_LandHeightRequired", "{0}m land height required", "The height of land you need. If you set this to -2 you'll be able to pathfind through water 2 meters deep.", -20f, 50f, 1f, 0.0f)]
        public VarFloatClamp LandHeightRequired { get; set; } = new VarFloatClamp(0.0f, -20f, 50f, NoLimitMode.NoLimit);

        [LocalVariableScraped(6, "###AI_Modules_Adjustment.Attribute_AllowReverse", "Allow Reverse", "Uncheck this box if your vehicle cannot reverse.")]
        public Var<bool> AllowReverse { get; set; } = new Var<bool>(true);

        [LocalVariableScraped(7, "###AI_Modules_Adjustment.Attribute_AllowUpwindPathfinding", "Allow upwind pathfinding", "Sail boats often cannot travel upwind. Uncheck this box if your vehicle relies heavily on sails.")]
        public Var<bool> AllowUpwind { get; set; } = new Var<bool>(true);

        [LocalSliderScraped(8, "###AI_Modules_Adjustment.Attribute_TurningCircle", "Turning circle {0}m", "Estimate the size of the vehicle's turning circle. The more accurate the estimate the more accurate the pathhfinding will be", 20f, 2000f, 1f)]
        public VarFloatClamp TurningCircle { get; set; } = new VarFloatClamp(50f, 20f, 2000f, NoLimitMode.NoLimit);

        [LocalSliderScraped(9, "###AI_Modules_Adjustment.Attribute_TerrainHeightPredictionTime", "Terrain height prediction time {0}s", "The time used to estimate the terrain height in the future. For example, if you set this to 2 seconds, it will probe the terrain height under the vehicle 2 seconds in the future and use this to adjust the waypoint altitude to avoid hitting the terrain.", 0.5f, 10f, 0.1f)]
        public VarFloatClamp TerrainPredictionTime { get; set; } = new VarFloatClamp(2f, 0.5f, 10f, NoLimitMode.NoLimit);

        [Variable(10, "", "")]
        public Var<CollisionAvoidType> CollisionAvoidSettings { get; set; } = new Var<CollisionAvoidType>(CollisionAvoidType.AvoidAllObjects);

        /// <summary>
        /// Flags read by Adjust; with Paths set, each call queues a line from our position to the
        /// aim point.
        /// </summary>
        public AiDisplayOptions DisplayOptions = AiDisplayOptions.None;

        /// <summary>
        /// Builds a fresh options object on every read, so Adjust hands the pathfinder the current
        /// slider values. Depth applies only in OnWater mode, and land height and maximum height
        /// only in OnLand mode; every other mode gets -10000 for those fields.
        /// </summary>
        public SeaSurfacePathfindingOptions Options
        {
            get
            {
                return new SeaSurfacePathfindingOptions()
                {
                    AllowReverse = ((Var<bool>)this.AllowReverse).Us,
                    AllowUpwind = ((Var<bool>)this.AllowUpwind).Us,
                    TurningCircle = ((Var<float>)this.TurningCircle).Us,
                    DepthRequired = (AltRefType)AltReferenceType == AltRefType.OnWater ? ((Var<float>)this.WaterDepthRequired).Us : -10000f,
                    LandRequired = (AltRefType)AltReferenceType == AltRefType.OnLand ? ((Var<float>)this.LandHeightRequired).Us : -10000f,
                    MaximumHeightToGoToOnLand = (AltRefType)AltReferenceType == AltRefType.OnLand ? ((Var<float>)this.MaximumAltitude).Us : -10000f,
                    CollisionAvoidSettings = this.CollisionAvoidSettings.Us
                };
            }
        }

        public IAiMessenger Messenger { get; } = (IAiMessenger)new AiMessenger();

        /// <summary>
        /// Latest collision warning, if any; AdjustFlightAltitude swaps the target height for its
        /// AltitudeToMoveTo when avoidance is on, and ignores it when null.
        /// </summary>
        public CollisionWarning CollisionWarning { get; set; }

        /// <summary>
        /// Collects the aim-point lines queued by Adjust; see LineRender.
        /// </summary>
        private Adjustment.LineRender _lineRenderCallback = new Adjustment.LineRender();

        /// <summary>
        /// Returns the aim point and sets steerPoint.Reverse from the pathfinder's answer, or false
        /// in above and unset modes. Water and land modes need SeaSurfacePathfindTool and
        /// PlatformInterface assigned.
        /// </summary>
        public Vector3 Adjust(SteerPoint steerPoint, PointSeaSurfaceAdjustingData seaSurfaceAdjustingData, params PointWeight[] pointWeights)
        {
            bool reverse;
            Vector3 aimPoint;
            if ((AltRefType)AltReferenceType == AltRefType.OnWater)
            {
                // The surface data is configured with its mode and this vehicle's required depth
                // before Place, so placement uses that limit; the step is skipped when no data is
                // given or terrain height is not cared about.
                if (seaSurfaceAdjustingData != null && HandyFlag.CareAboutTerrainHeight)
                {
                    seaSurfaceAdjustingData.Configure(PointSeaSurfaceAdjustingData.Mode.Water, ((Var<float>)this.WaterDepthRequired).Us);
                    seaSurfaceAdjustingData.Place(steerPoint.OurPos, pointWeights, this.Messenger);
                }

                aimPoint = this.SeaSurfacePathfindTool.GetPointToAimFor(this.PlatformInterface, this.Options, this.DisplayOptions, out reverse, pointWeights);
                // The water path supplies only the horizontal aim; the height becomes the mean of
                // the targets' heights, which needs at least one weight since Average throws on an
                // empty sequence. Example: targets at heights 10 and 30 give 20 before clamping.
                aimPoint.y = pointWeights.Average(t => t.Point.y);
                aimPoint.y = this.AdjustFlightAltitude(steerPoint, aimPoint.y);
            }
            else if ((AltRefType)AltReferenceType == AltRefType.OnLand)
            {
                if (seaSurfaceAdjustingData != null && HandyFlag.CareAboutTerrainHeight)
                {
                    seaSurfaceAdjustingData.Configure(PointSeaSurfaceAdjustingData.Mode.Land, ((Var<float>)this.LandHeightRequired).Us);
                    seaSurfaceAdjustingData.Place(steerPoint.OurPos, pointWeights, this.Messenger);
                }

                aimPoint = this.SeaSurfacePathfindTool.GetPointToAimFor(this.PlatformInterface, this.Options, this.DisplayOptions, out reverse, pointWeights);
                // Unlike water mode, land mode keeps the height returned by the pathfinder before
                // clamping.
                aimPoint.y = this.AdjustFlightAltitude(steerPoint, aimPoint.y);
            }
            else if ((AltRefType)AltReferenceType == AltRefType.Above)
            {
                reverse = false;
                // Above mode uses only the first target and ignores any others; it is limited with
                // a bound of 100 around our position, then clamped like the surface modes.
                aimPoint = pointWeights.FirstOrDefault().Point;
                aimPoint = Vectors.UpperLimitOnDistance(aimPoint, steerPoint.OurPos, 100f);
                aimPoint.y = this.AdjustFlightAltitude(steerPoint, aimPoint.y);
            }
            else
            {
                reverse = false;
                // Unset mode returns the first target with no height adjustment and no distance
                // limit.
                aimPoint = pointWeights.FirstOrDefault().Point;
            }

            if (this.DisplayOptions.HasFlag(AiDisplayOptions.Paths))
            {
                this._lineRenderCallback.Enqueue(steerPoint.OurPos, aimPoint);
            }

            steerPoint.Reverse = reverse;
            // A NaN point is logged together with the mode and the first target, but is still
            // returned.
            if (Vectors.HasNan(aimPoint))
            {
                AdvLogger.LogError(string.Format("The adjusted point has a NaN in it | {0}. {1}. point 0 was {2}.", aimPoint.ToString(), AltReferenceType.Us, pointWeights[0].Point), (LogOptions)26);
            }

            return aimPoint;
        }

        /// <summary>
        /// Tests whether the ground under a point meets the mode's depth or height limit; above and
        /// unset modes always pass. Example in water mode with water level 0 and depth 5: terrain
        /// at -6 passes and terrain at -3 fails, while depth -2 lets terrain up to 2 pass.
        /// </summary>
        public bool CheckPointSuitsDepth(Vector3 aimPoint)
        {
            if ((AltRefType)AltReferenceType == AltRefType.OnWater)
            {
                if ((double)this.PlatformInterface.GetTerrainAltitude(aimPoint) <= (double)this.PlatformInterface.GetWaterLevel(aimPoint) - (double)((Var<float>)this.WaterDepthRequired).Us)
                {
                    return true;
                }
            }
            else if ((AltRefType)AltReferenceType == AltRefType.OnLand)
            {
                // Example with water level 0 and land height 3: terrain at 4 passes and 2 fails;
                // land height -2 lets terrain down to -2 pass.
                if ((double)this.PlatformInterface.GetTerrainAltitude(aimPoint) - (double)((Var<float>)this.LandHeightRequired).Us >= (double)this.PlatformInterface.GetWaterLevel(aimPoint))
                {
                    return true;
                }
            }
            else
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Copies legacy settings in, and a null pack does nothing. The mode is taken only while
        /// still Unset, whereas every present value overwrites the current setting, so calling this
        /// after user edits replaces them.
        /// </summary>
        public void Migrate(MigratePack adjustments)
        {
            if (adjustments == null)
            {
                return;
            }

            if ((AltRefType)AltReferenceType == AltRefType.Unset)
            {
                AltReferenceType.Us = adjustments.Type;
            }

            if (adjustments.DepthOfWater.HasValue)
            {
                ((Var<float>)this.WaterDepthRequired).Us = (float)adjustments.DepthOfWater.Value;
            }

            if (adjustments.HeightOfLand.HasValue)
            {
                ((Var<float>)this.LandHeightRequired).Us = (float)adjustments.HeightOfLand.Value;
            }

            if (adjustments.TurningCircle.HasValue)
            {
                ((Var<float>)this.TurningCircle).Us = (float)adjustments.TurningCircle.Value;
            }

            if (adjustments.DisableReverse.HasValue)
            {
                // The pack stores the opposite sense, so true there turns reverse off.
                this.AllowReverse.Us = !adjustments.DisableReverse.Value;
            }

            if (adjustments.MinimumAltitudeAboveLand.HasValue)
            {
                ((Var<float>)this.MinimumAltitudeAboveLand).Us = (float)adjustments.MinimumAltitudeAboveLand.Value;
            }

            if (adjustments.MinimumAltitudeAboveWater.HasValue)
            {
                ((Var<float>)this.MinimumAltitudeAboveWater).Us = (float)adjustments.MinimumAltitudeAboveWater.Value;
            }

            if (adjustments.MaximumAltitude.HasValue)
            {
                ((Var<float>)this.MaximumAltitude).Us = (float)adjustments.MaximumAltitude.Value;
            }
        }

        /// <summary>
        /// Sets the mode only while it is still Unset, so an explicit or migrated choice is kept;
        /// passing Unset or any value other than the three modes leaves it unchanged.
        /// </summary>
        public void SetDefault(AltRefType type)
        {
            if (AltReferenceType.Us != AltRefType.Unset)
            {
                return;
            }

            if (type == AltRefType.Above)
            {
                AltReferenceType.Us = AltRefType.Above;
            }
            else if (type == AltRefType.OnLand)
            {
                AltReferenceType.Us = AltRefType.OnLand;
            }
            else
            {
                if (type != AltRefType.OnWater)
                    return;
                AltReferenceType.Us = AltRefType.OnWater;
            }
        }

        /// <summary>
        /// Order matters: the collision warning and the maximum altitude act first, then the
        /// terrain and water floors raise the result, so the floors win. Example: target 500,
        /// maximum 400, highest terrain 380, minimum above land 50, water level 0 with minimum 50
        /// gives 500, then 400, then 430, then 430.
        /// </summary>
        private float AdjustFlightAltitude(SteerPoint steerPoint, float pointY)
        {
            //this bit is to manage not riding over enemies
            if (this.CollisionAvoidSettings.Us != CollisionAvoidType.None && this.CollisionWarning != null)
            {
                // With FriendlyOnly, only our own and friendly teams move the altitude; any other
                // non-None setting obeys every warning.
                if (this.CollisionAvoidSettings.Us == CollisionAvoidType.FriendlyOnly)
                {
                    if (this.PlatformInterface.GetTeamRelationship(this.CollisionWarning.OtherObjectTeam) != TeamRelationship.Hostile)
                    {
                        pointY = this.CollisionWarning.AltitudeToMoveTo;
                    }
                }
                else
                {
                    pointY = this.CollisionWarning.AltitudeToMoveTo;
                }
            }

            pointY = Mathf.Min(pointY, ((Var<float>)this.MaximumAltitude).Us);

            //first find from short duration whether it is higher from a terrain variable which we can use to abort
            float maxTerrainAlong;
            // Probes terrain now and after the prediction time; only the higher of the two terrain
            // heights is used here.
            float a = GetAltitudeAboveTerrainInFuture(steerPoint, ((Var<float>)this.TerrainPredictionTime).Us, out maxTerrainAlong);

            pointY = Math.Max(pointY, maxTerrainAlong + this.MinimumAltitudeAboveLand.Us);

            //this is the minimum altitude we need to go above water
            pointY = Mathf.Max(pointY, this.PlatformInterface.GetWaterLevel(steerPoint.OurPos) + this.MinimumAltitudeAboveWater.Us);

            return pointY;
        }

        /// <summary>
        /// Returns the lower of the current and the future altitude above terrain
        /// </summary>
        /// <param name="p">The steering point representing the vehicle</param>
        /// <param name="t">The duration over which to look</param>
        public float GetAltitudeAboveTerrainInFuture(SteerPoint p, float t, out float maxTerrainAlt)
        {
            //calculate the position in the future over the terrain
            Vector3 futurePos = p.OurPos + p.OurVelocity * t;
            // Extrapolates linearly along the current velocity and probes terrain at both ends
            // only, not between. Example: y 100, velocity (10,-5,0) and t 2 give future y 90;
            // terrain 40 there and 20 now give clearances 50 and 80, so 50 is returned and
            // maxTerrainAlt is 40.
            float futureTerrainAlt = this.PlatformInterface.GetTerrainAltitude(futurePos);
            float currentTerrainAlt = this.PlatformInterface.GetTerrainAltitude(p.OurPos);


            //get the altitude above terrain now and in the future.  The lower value is the one we need to use
            float futureClearance = futurePos.y - futureTerrainAlt;
            float currentClearance = p.OurPos.y - currentTerrainAlt;
            // The higher terrain sample becomes the floor reference for AdjustFlightAltitude.
            maxTerrainAlt = Mathf.Max(futureTerrainAlt, currentTerrainAlt);

            return Mathf.Min(futureClearance, currentClearance);
        }

        /// <summary>
        /// Above mode text omits the surface-conversion sentence. The water minimum is shown as a
        /// magnitude with above or below chosen by its sign, so -20 reads as 20m below.
        /// </summary>
        public string DescribeAltitudeClamping()
        {
            if ((AltRefType)AltReferenceType == AltRefType.Above)
            {
                return Adjustment._locFile.Format("Return_AltitudeLimited", "Waypoints have their altitude <<limited to {0}m>>. Following this they are adjusted so that they are <<at least {1}m above land>> and finally adjusted so that they are <<{2}m {3} the wave level>>.", this.MaximumAltitude, this.MinimumAltitudeAboveLand, Math.Abs((float)this.MinimumAltitudeAboveWater), (((Var<float>)this.MinimumAltitudeAboveWater).Us >= 0.0f ? Adjustment._locFile.Get("String_Above", "above", true) : Adjustment._locFile.Get("String_Below", "below", true)));
            }

            return Adjustment._locFile.Format("Return_WaypointsConverted", "<<Waypoints are converted to ocean/terrain height due to surface pathfinding>>. Waypoints then have their altitude <<limited to {0}m>>. Following this they are adjusted so that they are <<at least {1}m above land>> and finally adjusted so that they are <<{2}m {3} the wave level>>.", this.MaximumAltitude, this.MinimumAltitudeAboveLand, Math.Abs((float)this.MinimumAltitudeAboveWater), (((Var<float>)this.MinimumAltitudeAboveWater).Us >= 0.0f ? Adjustment._locFile.Get("String_Above", "above", true) : Adjustment._locFile.Get("String_Below", "below", true)));
        }

        /// <summary>
        /// Grid size and step count come from PathfindingGridManager's conversion of the turning
        /// circle, so the text follows any change there.
        /// </summary>
        public string DescribeTurningCircle()
        {
            return Adjustment._locFile.Format("Return_TurningCircle", "Vehicle has a turning circle of {0} meters. It will use a pathfinding grid size of {1}m which equates to a step size on the full resolution grid of {2} elements.", this.TurningCircle, PathfindingGridManager.TurningCircleToStepSizeInMetres((float)this.TurningCircle), PathfindingGridManager.TurningCircleToGridElements((float)this.TurningCircle));
        }

        /// <summary>
        /// A negative requirement is shown negated as the depth or height allowed on the other
        /// surface, e.g. land height -2 reads as water no deeper than 2m. Above and unset modes
        /// give an empty string.
        /// </summary>
        public string DescribePathingHeightsAndDepths()
        {
            if ((AltRefType)AltReferenceType == AltRefType.OnLand)
            {
                if ((double)((Var<float>)this.LandHeightRequired).Us >= 0.0)
                {
                    return Adjustment._locFile.Format("Return_TankStayOnLand", "Tank will stay on land with a height above water greater than {0}m.", this.LandHeightRequired);
                }
                else
                {
                    return Adjustment._locFile.Format("Return_TankStayOnLandAndShallowWater", "Tank can travel on land <<and in water no deeper than {0}m>>.", -(float)this.LandHeightRequired);
                }
            }
            else if ((AltRefType)AltReferenceType == AltRefType.OnWater)
            {
                if ((double)((Var<float>)this.WaterDepthRequired).Us >= 0.0)
                    return Adjustment._locFile.Format("Return_StayOnWater", "Ship will stay on water with a depth greater than {0}m.", this.WaterDepthRequired);
                else
                    return Adjustment._locFile.Format("Return_ShipStayOnWaterAndShallowLand", "Ship will stay on water <<and land no deeper than {0}m>>.", -(float)this.WaterDepthRequired);
            }

            return "";
        }

        /// <summary>
        /// Lets other modules overwrite the three altitude limits at run time; other message types
        /// are ignored.
        /// </summary>
        public void ExternalMessage(MessageType type, float val)
        {
            switch (type)
            {
                case MessageType.MinimumAltitudeOverLand:
                    this.MinimumAltitudeAboveLand.Us = val;
                    break;
                case MessageType.MinimumAltitudeOverWater:
                    this.MinimumAltitudeAboveWater.Us = val;
                    break;
                case MessageType.MaximumAltitude:
                    this.MaximumAltitude.Us = val;
                    break;
            }
        }

        /// <summary>
        /// Draws each queued pair of points, our position then aim point, as a green line of width
        /// 2.
        /// </summary>
        public class LineRender : CallbackJustObjects<Vector3, Vector3>
        {
            protected override void ApplyTo(Vector3 toApply, Vector3 toApply2)
            {
                VectorLines.i.Current.Line(toApply, toApply2, Color.green, 2f, true);
            }
        }
    }
}
