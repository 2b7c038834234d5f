using System.Collections.Generic;

namespace Altevex.WPF.Device.DeviceView.Models
{
    /// <summary>
    /// A mouse's DPI levels with the range and step the sensor allows.
    /// </summary>
    public class DpiConfigurationModel
    {
        /// <summary>
        /// Stands for a mouse whose DPI cannot be set: no levels, no range.
        /// </summary>
        public static readonly DpiConfigurationModel Invalid = new DpiConfigurationModel { Levels = new List<DpiLevelModel>() };

        public List<DpiLevelModel> Levels { get; set; }

        public int MinValue { get; set; }

        public int MaxValue { get; set; }

        public int DpiStep { get; set; }
    }
}
