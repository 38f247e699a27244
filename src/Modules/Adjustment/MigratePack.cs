/*
 * Carries legacy adjustment settings into Adjustment.Migrate, which copies each non-null value
 * over the current setting and takes Type only while the target mode is unset.
 */
using SeltaVel.Core.Logger;
using System;
using System.Diagnostics;

namespace SeltaVel.Ai.Modules.Adjustment
{
    public class MigratePack
    {
        /// <summary>
        /// Depth, land height, turning circle and reverse start with values, so a fresh pack
        /// overwrites those settings unless they are set to null.
        /// </summary>
        public float? DepthOfWater { get; set; } = new float?(50f);

        public float? HeightOfLand { get; set; } = new float?(10f);

        public float? TurningCircle { get; set; } = new float?(50f);

        public bool? DisableReverse { get; set; } = new bool?(false);

        /// <summary>
        /// The three altitude limits start null, so Migrate leaves them untouched unless a value is
        /// assigned.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private float? _minimumAltitudeAboveLand = null;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private float? _minimumAltitudeAboveWater = null;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private float? _maximumAltitude = null;

        public float? MinimumAltitudeAboveLand
        {
            get
            {
                return this._minimumAltitudeAboveLand;
            }
            set
            {
                this._minimumAltitudeAboveLand = value;
            }
        }

        public float? MinimumAltitudeAboveWater
        {
            get
            {
                return this._minimumAltitudeAboveWater;
            }
            set
            {
                this._minimumAltitudeAboveWater = value;
            }
        }

        public float? MaximumAltitude
        {
            get
            {
                return this._maximumAltitude;
            }
            set
            {
                this._maximumAltitude = value;
            }
        }

        public AltRefType Type { get; }

        /// <summary>
        /// An Unset type is logged as an error but still stored, so Migrate then leaves an unset
        /// target mode unset.
        /// </summary>
        public MigratePack(AltRefType type)
        {
            if (type == AltRefType.Unset)
            {
                AdvLogger.LogError("Type should never be unset in the migrate pack", (LogOptions)26);
            }

            this.Type = type;
        }
    }
}
