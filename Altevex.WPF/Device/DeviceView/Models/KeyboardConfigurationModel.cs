/*
 * Carries a keyboard's fixed device information and its button assignments per layer, plus a
 * settable standby setting.
 */
using Altevex.AltevexApplication.DeviceConfig.ButtonAssignment.Models;
using Altevex.AltevexApplication.DeviceMetadata.Models;
using Altevex.SharedCore.Entities.KeyAssignment;
using System.Collections.Generic;

namespace Altevex.WPF.Device.DeviceView.Models
{
    public class KeyboardConfigurationModel : DeviceConfigurationUiModel
    {
        /// <summary>
        /// Both arguments are stored as given, and the dictionary is kept by reference, so later
        /// edits by its owner show through LayerAssignments.
        /// </summary>
        public KeyboardConfigurationModel(StaticKeyboardInformation keyboardInformation,
            Dictionary<ButtonLayers, AssignmentLayer> layerAssignments)
        {
            KeyboardInformation = keyboardInformation;
            LayerAssignments = layerAssignments;
        }

        public StaticKeyboardInformation KeyboardInformation { get; }

        public Dictionary<ButtonLayers, AssignmentLayer> LayerAssignments { get; }

        public AutomaticStandbyConfigurationModel AutomaticStandbyConfigurationModel { get; set; }
    }
}
