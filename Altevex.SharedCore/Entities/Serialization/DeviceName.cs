namespace Altevex.SharedCore.Entities.Serialization;

/// <summary>
/// A device's display name in two parts, e.g. ("KONE", "XP") with the full name "KONE XP".
/// </summary>
public class DeviceName
{
    public DeviceName(string name, string suffix)
    {
        Name = name;
        Suffix = suffix;
    }

    public string Name { get; }

    public string Suffix { get; }

    /// <summary>
    /// Both parts joined by a space; an empty part adds no space.
    /// </summary>
    public string FullName => string.IsNullOrEmpty(Suffix) ? Name : string.IsNullOrEmpty(Name) ? Suffix : $"{Name} {Suffix}";
}
