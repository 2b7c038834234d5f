/*
 * Numbers the kinds of device key assignment that open a document, a website or a file, starting
 * at 0.
 */
namespace Altevex.AltevexApplication.DeviceConfig.ButtonAssignment.Models.FunctionDescriptions
{
    public enum DeviceKeyAssignmentType : int
    {
        AssignmentOpenDocument = 0,
        AssignmentOpenWebsite = 1,
        AssignmentOpenFile = 2
    }
}
