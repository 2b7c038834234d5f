/*
 * Converts a device FunctionAssignment into a client IKeyAssignment, and back again; the reverse
 * direction also needs the button id and ButtonLayers layer.
 */
using Altevex.SharedCore.Entities.KeyAssignment;

namespace Altevex.AltevexApplication.DeviceConfig.ButtonAssignment.Abstractions;

public interface IFunctionAssignmentConverter
{
    IKeyAssignment GetClientAssignmentFromFunctionAssignment(FunctionAssignment functionAssignment);
    FunctionAssignment GetFunctionAssignmentFromKeyAssignment(int buttonId, ButtonLayers layer, IKeyAssignment keyAssignment);
}
