using System.Collections.Generic;
using Altevex.AltevexApplication.DeviceMetadata.Models.Keyboard;
using Altevex.SharedCore.Entities;
using Altevex.SharedCore.Entities.KeyAssignment;
using Altevex.SharedCore.Entities.MouseConfiguration;

namespace Altevex.AltevexApplication.DeviceMetadata.Models;

/// <summary>
/// What a keyboard is: form factor, layout name and key layout, base image, the layers its keys can
/// be assigned on and its capabilities.
/// </summary>
public class StaticKeyboardInformation
{
    public FormFactor FormFactor { get; set; }
    public string Layout { get; set; }
    public KeyboardLayout KeyboardLayout { get; set; }
    public string BaseLayerImage { get; set; }
    public List<ButtonLayers> AvailableLayers { get; set; }
    public DeviceCapabilityInformation DeviceCapabilityInformation { get; set; }

    /// <summary>
    /// True when keys can be assigned on the primary layer (the PrimaryLayerAssignable capability).
    /// </summary>
    public bool PrimaryLayerAssignable => DeviceCapabilityInformation?.IsCapableOf(Capabilities.Keyboard.PrimaryLayerAssignable) == true;
}
