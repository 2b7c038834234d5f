/*
 * Contract searching below a root key path, returning a dictionary whose values hold one string,
 * or a pair for two key names.
 */
using System;
using System.Collections.Generic;

namespace Altevex.SharedCore.Abstractions
{
    public interface IRegistryValueSearcher
    {
        IDictionary<string, string> SubKeySearch(string rootKeyPath, string keyName);

        IDictionary<string, Tuple<string, string>> SubKeySearch(string rootKeyPath, string keyName1, string keyName2);
    }
}
