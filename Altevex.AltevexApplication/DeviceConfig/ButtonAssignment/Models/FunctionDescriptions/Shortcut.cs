/*
 * Describes a keyboard shortcut assignment made of modifier flags, a key and a delay byte. Its
 * display name is built from these unless one is given. Setting Modifiers also rebuilds the split
 * modifier list that ModifiersList and the built name read. Code packs type, modifiers, key and
 * delay into one int: CompareTo orders by it, and IsSameShortcut compares it without the delay
 * byte. Equals also checks both names, while the hash covers only modifiers and key, a subset of
 * those fields.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Altevex.AltevexApplication.DeviceConfig.ButtonAssignment.Models.FunctionDescriptions.Abstractions;
using Altevex.SharedCore.Entities;
using Altevex.SharedCore.Entities.KeyAssignment;

namespace Altevex.AltevexApplication.DeviceConfig.ButtonAssignment.Models.FunctionDescriptions;

public class Shortcut : IShortcut
{
    private List<Modifiers> _modifiersList;
    private Modifiers _modifiers;

    /// <summary>
    /// Passing an empty function name makes FunctionName build its text from the modifiers and key.
    /// </summary>
    public Shortcut(Modifiers modifiers, KeyboardCharacter key, byte delay, string groupName) : this(modifiers, key, delay, groupName, "")
    {
    }

    public Shortcut(Modifiers modifiers, KeyboardCharacter key, byte delay, string groupName, string functionName) : this(modifiers, key, delay, groupName, functionName, 59666)
    {
    }

    private string _functionName = "";

    public Shortcut(Modifiers modifiers, KeyboardCharacter key, byte delay, string groupName, string functionName, int iconFontCode)
    {
        // This goes through the Modifiers setter, which fills _modifiersList. FunctionName and
        // ModifiersList read that list, so it must be assigned before either is used.
        Modifiers = modifiers;
        Key = key;
        Delay = delay;
        GroupName = groupName;
        FunctionName = functionName;
        IconCode = iconFontCode;
    }

    public string GroupName { get; set; }

    public string Label => FunctionName;

    public int IconCode { get; }

    public string FunctionName
    {
        // With no stored name, the modifier names are joined by " + " and the key text follows,
        // giving "M1 + M2 + key" for two modifiers. With no modifiers, only the key's text is
        // returned.
        get => _functionName=="" ? ModifiersList.Count > 0 ?
            string.Join(" + ", ModifiersList) + " + " + Key
            : Key.ToString() : _functionName;
        set =>_functionName =value;
    }

    /// <summary>
    /// Wraps the internal list in a new read-only view on each call rather than copying it.
    /// </summary>
    public IReadOnlyCollection<Modifiers> ModifiersList => new ReadOnlyCollection<Modifiers>(_modifiersList);
    public Modifiers Modifiers
    {
        get => _modifiers;
        set
        {
            _modifiers = value;
            _modifiersList = ModifiersToList(value);
        }
    }

    public KeyboardCharacter Key { get; }
    public byte Delay { get; }
    public KeyAssignmentType Type => KeyAssignmentType.Shortcut;
    public DeviceFamily SupportedDevices => DeviceFamily.MorphicDevice;
    public int Code => ToComparisonCode();
    /// <summary>
    /// Function type byte of a shortcut in a function code, as the firmware and the key assignment
    /// code read it (0x06).
    /// </summary>
    private const int ShortcutFunctionType = 0x06;

    private int ToComparisonCode()
    {
        // Packs type into bits 24–31, modifiers into 16–23, key code into 8–15 and delay into 0–7.
        // For example, modifiers 0x02, key code 0x04 and delay 10 give 0x0602040A.
        return ShortcutFunctionType << 24 | (int)Modifiers << 16 | Key.Code << 8 | Delay;
    }

    public override bool Equals(object? other) => Equals(other as IShortcut);
    public override int GetHashCode() => (Modifiers, Key).GetHashCode();
    /// <summary>
    /// A null other sorts before this one. Otherwise the order follows Code, so modifiers outrank
    /// key, and key outranks delay.
    /// </summary>
    public int CompareTo(IShortcut other) => other is null ? 1 : Code.CompareTo(other.Code);
    public bool Equals(IShortcut? other)
    {
        if (other is null)
        {
            return false;
        }
        return other.Key == Key && other.Modifiers == Modifiers && other.Delay == Delay && other.FunctionName == FunctionName && other.GroupName == GroupName;
    }
    public bool IsSameShortcut(int code)
    {
        // Masking off bits 0–7 drops the delay, so 0x0602040A and 0x06020414 count as the same
        // shortcut.
        long thisCode = Code & 0xFFFFFF00;
        long otherCode = code & 0xFFFFFF00;
        return thisCode == otherCode;
    }

    /// <summary>
    /// Each AND isolates one flag, so the list always keeps the order controls, alts, shifts, then
    /// GUIs, however the value was built. Zero results are dropped, and Distinct removes repeated
    /// values.
    /// </summary>
    private List<Modifiers> ModifiersToList(Modifiers modifierCode)
    {
        List<Modifiers> lstResult = new List<Modifiers>();
        lstResult.Add(modifierCode & Modifiers.LeftControl);
        lstResult.Add(modifierCode & Modifiers.RightControl);
        lstResult.Add(modifierCode & Modifiers.LeftAlt);
        lstResult.Add(modifierCode & Modifiers.RightAlt);
        lstResult.Add(modifierCode & Modifiers.LeftShift);
        lstResult.Add(modifierCode & Modifiers.RightShift);
        lstResult.Add(modifierCode & Modifiers.LeftGui);
        lstResult.Add(modifierCode & Modifiers.RightGui);
        //filter none and duplicated modifiers
        return lstResult.Where(x => x > 0).Distinct().ToList();

    }

}
