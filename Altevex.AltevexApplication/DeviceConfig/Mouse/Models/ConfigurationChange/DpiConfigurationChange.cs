/*
 * Describes requested DPI changes as immutable value objects for a configurator to read. A
 * DpiConfigurationChange pairs an axis selector with one or more level/value pairs. Whether it is
 * treated as a whole-table write or a single-level write depends only on how many pairs it holds.
 * LevelDpi is the pair itself, and DpiLevelConfigurationChange carries just the level to switch
 * to.
 */
using Altevex.AltevexApplication.DeviceConfig.Mouse.Models.Configuration;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Altevex.AltevexApplication.DeviceConfig.Mouse.Models.ConfigurationChange
{
    /// <summary>
    /// Interpreted by count: more than one LevelDpi is an all-level request and exactly one is a
    /// single-level request. An empty sequence also counts as single-level, so a consumer that
    /// calls Single on it throws.
    /// </summary>
    public class DpiConfigurationChange
    {
        /// <summary>
        /// The sequence is stored as given, without copying, so a lazily evaluated sequence is
        /// enumerated again every time IsChangeRequestForAllLayers or LevelDpiChanges is read; pass
        /// a materialized list if the source is costly or can change.
        /// </summary>
        public DpiConfigurationChange(DpiAxis axis, IEnumerable<LevelDpi> levelDpiChanges)
        {
            Axis = axis;
            LevelDpiChanges = levelDpiChanges;
        }

        /// <summary>
        /// Gets a value indicating whether this instance is change request for all layers.
        /// </summary>
        /// <value><c>true</c> if this instance is change request for all layers; otherwise, <c>false</c>.</value>
        public bool IsChangeRequestForAllLayers => LevelDpiChanges.Count() > 1;

        /// <summary>
        /// Gets the axis.
        /// </summary>
        /// <value>The axis.</value>
        public DpiAxis Axis { get; }
        /// <summary>
        /// Gets the level dpi changes.
        /// </summary>
        /// <value>The level dpi changes.</value>
        public IEnumerable<LevelDpi> LevelDpiChanges { get; }

        /// <summary>
        /// Reads Axis as a bit mask in which bit value 1 selects X. For example, an axis whose
        /// integer value is 3 gives true here and in HasChangeForAxisY, while 2 gives false here.
        /// </summary>
        public bool HasChangeForAxisX => ((1 & (int)Axis) == 1);

        /// <summary>
        /// Bit value 2 selects Y, so an axis whose integer value is 1 returns false here and a
        /// consumer checking this skips the Y write.
        /// </summary>
        public bool HasChangeForAxisY => ((2 & (int)Axis) == 2);

    }

    /// <summary>
    /// Class LevelDpi.
    /// </summary>
    public class LevelDpi
    {
        /// <summary>
        /// Pairs a level index with its DPI value; neither is range-checked here, so the limits are
        /// left to whatever receives them.
        /// </summary>
        public LevelDpi(int level, int sensitivity)
        {
            Level = level;
            DpiSensitivity = sensitivity;
        }

        /// <summary>
        /// Gets the level.
        /// </summary>
        /// <value>The level.</value>
        public int Level { get; }

        /// <summary>
        /// Gets the dpi sensitivity.
        /// </summary>
        /// <value>The dpi sensitivity.</value>
        public int DpiSensitivity { get; }
    }

    /// <summary>
    /// Class DpiLevelConfigurationChange.
    /// Contains information which to change about the base dpi level.
    /// </summary>
    public class DpiLevelConfigurationChange
    {
        /// <summary>
        /// Holds only the target level index, and no bounds check is made when it is constructed.
        /// </summary>
        public DpiLevelConfigurationChange(int activeLevel)
        {
            ActiveLevel = activeLevel;
        }

        /// <summary>
        /// Gets the new active level.
        /// The setting for this level will be copied to the base.
        /// </summary>
        /// <value>The active level.</value>
        public int ActiveLevel { get; }
    }
}
