/*
 * Contract for reading registry string values, optionally with a default, and listing subkey
 * names.
 */
namespace Altevex.SharedCore.Abstractions
{
    public interface IRegistryValueReader
    {
        string ReadStringValue(string keyName, string valueName);

        string ReadStringValue(string keyName, string valueName, string defaultValue);

        string[] GetSubKeyNames(string keyPath);
    }
}
