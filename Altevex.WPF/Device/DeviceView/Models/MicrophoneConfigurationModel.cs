/*
 * Wraps the static microphone information for the device view in a single settable property.
 */
using Altevex.AltevexApplication.DeviceMetadata.Models;

namespace Altevex.WPF.Device.DeviceView.Models
{
    public class MicrophoneConfigurationModel : DeviceConfigurationUiModel
    {
        public StaticMicrophoneInformation MicrohponeInformation { get; set; }
    }
}
