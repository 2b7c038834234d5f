using System.Collections.Generic;

namespace Altevex.SharedCore.Entities.MouseConfiguration.Configuration
{
    /// <summary>
    /// The active DPI level.
    /// </summary>
    public class DpiLevelSetting
    {
        public int Value { get; set; }
    }

    /// <summary>
    /// The DPI of every level per axis, index = level, and the active level.
    /// </summary>
    public class DpiSetting
    {
        public DpiLevelSetting Level { get; set; }

        public List<int> ValueX { get; set; }

        public List<int> ValueY { get; set; }
    }
}
