/*
 * Base for preset button functions: a derived class passes numeric group and function ids with
 * display text and an icon, and Code packs the two ids into one integer. Equality and hashing both
 * use group name, function name and Code, so they stay consistent with each other.
 */
using Altevex.SharedCore.Entities;
using Altevex.SharedCore.Entities.KeyAssignment;

namespace Altevex.AltevexApplication.DeviceConfig.ButtonAssignment.Models.FunctionDescriptions.Abstractions;

public abstract class SimplePreset : ISimplePreset
{
    private readonly byte _groupId;
    private readonly byte _functionId;

    public abstract DeviceFamily SupportedDevices { get; }

    protected SimplePreset(int id, int groupId, string groupName, string functionName, int iconCode)
    {
        // Both ids are cut to a byte by the casts, so an id of 300 is stored as 44.
        _functionId = (byte) id;
        _groupId = (byte)groupId;
        GroupName = groupName;
        FunctionName = functionName;
        IconCode = iconCode;
    }

    public int Code
    {
        get => CreateKeyCodeSequence(_groupId, _functionId);
        private set {}
    }

    public string GroupName { get; }
    public string FunctionName { get; }
    public string Label => FunctionName;
    public int IconCode { get; }

    public KeyAssignmentType Type => KeyAssignmentType.Preset;

    public bool Equals(ISimplePreset? other)
    {
        if (other is null)
        {
            return false;
        }
        return GroupName == other.GroupName && FunctionName == other.FunctionName && Code == other.Code;
    }

    public override bool Equals(object? other) => Equals(other as ISimplePreset);
    public override int GetHashCode() => (GroupName, FunctionName, Code).GetHashCode();

    /// <summary>
    /// Group fills bits 24–31 and function bits 16–23, and the low 16 bits stay zero. For example,
    /// group 3 and function 5 give 0x03050000. A group of 0x80 or more sets the sign bit, so Code
    /// is negative.
    /// </summary>
    public static int CreateKeyCodeSequence(byte group, byte function)
    {
        return (group << 24 | function << 16 | 0 << 8 | 0);
    }
}
