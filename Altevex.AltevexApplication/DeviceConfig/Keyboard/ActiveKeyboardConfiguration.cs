/*
 * Holds one assignment layer per button layer for the active keyboard setup; the constructor keeps
 * a reference to the dictionary it is given rather than copying it.
 */
using System.Collections.Generic;
using Altevex.AltevexApplication.DeviceConfig.ButtonAssignment.Models;
using Altevex.SharedCore.Entities.KeyAssignment;

namespace Altevex.AltevexApplication.DeviceConfig.Keyboard;

public class ActiveKeyboardConfiguration
{
    public ActiveKeyboardConfiguration(Dictionary<ButtonLayers, AssignmentLayer> assignmentLayers)
    {
        AssignmentLayers = assignmentLayers;
    }

    public Dictionary<ButtonLayers, AssignmentLayer> AssignmentLayers { get; }
}
