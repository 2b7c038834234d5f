/*
 * Declares a software-driven key assignment whose SoftwareFunctionType selects the action;
 * AdditionalInfo holds an extra argument for types that need one. The type values are explicit and
 * leave 0x02 to 0x04 unassigned.
 */
namespace Altevex.AltevexApplication.Models.KeyAssignmentModels.Abstractions;

public interface ISoftwareFunction : IKeyAssignment
{
    public bool IsAdditionalArgumentNeeded(SoftwareFunctionType type);
    uint Code { get; }
    SoftwareFunctionType SoftwareFunctionType { get; }
    string AdditionalInfo { get; set; }
}

public enum SoftwareFunctionType
{
    Quicklaunch = 0x01,
    OpenDocument = 0x05,
    OpenFolder = 0x06,
    OpenWebsite = 0x07,
    MuteMicrophone = 0x08,
    OpenDesktop = 0x09
}
