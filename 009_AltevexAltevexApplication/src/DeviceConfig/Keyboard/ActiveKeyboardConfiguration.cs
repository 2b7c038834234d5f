using System.Collections.Generic;
using Altevex.AltevexApplication.DeviceConfig.KeyAssignment.Models;
using Altevex.AltevexApplication.Models.KeyAssignmentModels;

namespace Altevex.AltevexApplication.DeviceConfig.Keyboard;

/// <summary>
/// Holds the key assignment layers of the active keyboard configuration, keyed by layer.
/// </summary>
public class ActiveKeyboardConfiguration
{
    public ActiveKeyboardConfiguration(Dictionary<KeyAssignmentLayer, AssignmentLayer> assignmentLayers)
    {
        // Stores the given dictionary as is, so later changes by the caller are visible here.
        AssignmentLayers = assignmentLayers;
    }

    public Dictionary<KeyAssignmentLayer, AssignmentLayer> AssignmentLayers { get; }
}
