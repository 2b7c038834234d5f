/*
 * Wraps the static mousepad information for the device view in a single settable property.
 */
using Altevex.AltevexApplication.DeviceMetadata.Models;

namespace Altevex.WPF.Device.DeviceView.Models
{
    public class MousepadConfigurationModel : DeviceConfigurationUiModel
    {
        public StaticMousepadInformation MousepadInformation { get; set; }
    }
}
