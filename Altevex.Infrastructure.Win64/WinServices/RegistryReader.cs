/*
 * Reads string values and subkey names from the Windows registry, and searches the direct subkeys
 * of a root key for named values. The searcher works only through the IRegistryValueReader
 * interface. It reads one or two values from each subkey and keeps only the subkeys where every
 * value it asked for is non-empty.
 */
using System;
using System.Collections.Generic;
using Microsoft.Win32;
using Altevex.SharedCore.Abstractions;

namespace Altevex.Infrastructure.Win64.WinServices
{
    public class RegistryReader : IRegistryValueReader
    {
        /// <summary>
        /// Returns the raw object; Registry.GetValue gives null when the key is missing and the
        /// empty string default when the value is missing.
        /// </summary>
        public static object GetFromRegistry()
        {
            return Registry.GetValue(
                @"HKEY_LOCAL_MACHINE\SOFTWARE\Microsoft\Cryptography",
                "MachineGuid",
                ""
            );
        }

        public string ReadStringValue(string keyName, string valueName)
        {
            return Registry.GetValue(keyName, valueName, string.Empty) as string;
        }

        public string ReadStringValue(string keyName, string valueName, string defaultValue)
        {
            // Registry.GetValue returns null for a missing key, so the next line falls back to
            // defaultValue in that case too.
            var regContent = Registry.GetValue(keyName, valueName, defaultValue);
            regContent ??= defaultValue;
            // Non-string data is turned into text, so a DWORD holding 5 comes back as "5".
            return regContent is string value ? value : regContent?.ToString() ?? defaultValue;
        }

        public string[] GetSubKeyNames(string keyPath)
        {
            // Registry.LocalMachine wants a path relative to the hive, so the 19-character
            // "HKEY_LOCAL_MACHINE\" prefix is cut off; other paths are used as given.
            var cleanedPath = keyPath.StartsWith(@"HKEY_LOCAL_MACHINE\")
                ? keyPath.Substring(19)
                : keyPath;
            using var key = Registry.LocalMachine.OpenSubKey(cleanedPath);
            if (key == null)
            {
                return null;
            }

            var names = key.GetSubKeyNames();
            // An empty list is reported as null, the same as a missing key.
            return names.Length != 0 ? names : null;
        }
    }

    public class RegistryValueSearcher : IRegistryValueSearcher
    {
        private readonly IRegistryValueReader _reader;

        public RegistryValueSearcher(IRegistryValueReader reader)
        {
            _reader = reader;
        }

        /// <summary>
        /// Returns null, not an empty dictionary, when the root is missing, has no subkeys or no
        /// subkey holds a non-empty value.
        /// </summary>
        public IDictionary<string, string> SubKeySearch(string rootKeyPath, string keyName)
        {
            IDictionary<string, string> resultDict = null;
            var subKeys = _reader.GetSubKeyNames(rootKeyPath);
            if (subKeys == null)
            {
                return null;
            }

            foreach (var sub in subKeys)
            {
                var path = rootKeyPath + @"\" + sub ;
                var result = _reader.ReadStringValue(path, keyName, null);
                if (string.IsNullOrEmpty(result))
                {
                    continue;
                }

                resultDict ??= new Dictionary<string, string>();
                resultDict.Add(sub, result);
            }

            return resultDict;
        }

        /// <summary>
        /// A subkey is kept only if both values are present and non-empty.
        /// </summary>
        public IDictionary<string, Tuple<string, string>> SubKeySearch(string rootKeyPath, string keyName1, string keyName2)
        {
            IDictionary<string, Tuple<string, string>> resultDict = null;
            var subKeys = _reader.GetSubKeyNames(rootKeyPath);
            if (subKeys == null)
            {
                return null;
            }
            
            foreach (var sub in subKeys)
            {
                var path = rootKeyPath + @"\" + sub;
                var result1 = _reader.ReadStringValue(path, keyName1, null);
                var result2 = _reader.ReadStringValue(path, keyName2, null);
                
                if (string.IsNullOrEmpty(result1) || string.IsNullOrEmpty(result2))
                {
                    continue;
                }

                resultDict ??= new Dictionary<string, Tuple<string, string>>();
                resultDict.Add(sub, new Tuple<string, string>(result1, result2));
            }


            return resultDict;
        }
    }
}
