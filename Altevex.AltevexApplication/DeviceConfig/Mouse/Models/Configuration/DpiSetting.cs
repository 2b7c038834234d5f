/*
 * Describes DPI state as a selected level wrapped in its own object, plus separate integer lists
 * for the X and Y axes.
 */
using System.Collections.Generic;

namespace Altevex.AltevexApplication.DeviceConfig.Mouse.Models.Configuration
{
    public class DpiLevelSetting
    {
        public int Value { get; set; }
    }

    public class DpiSetting
    {
        public DpiLevelSetting Level { get; set; }
        public List<int> ValueX { get; set; }
        public List<int> ValueY { get; set; }
    }
}
