/*
 * Shared Newtonsoft settings that write camelCase property names and enums as strings. Default
 * returns the same instance on every access, so a change made through it affects every caller.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using System.Collections.Generic;

namespace Altevex.BackgroundProcess.LocalData.Serialization
{
    public static class SerializationSettings
    {
        public static JsonSerializerSettings Default => _serializerSettings;
        private static readonly JsonSerializerSettings _serializerSettings = new JsonSerializerSettings
        {
            ContractResolver = new DefaultContractResolver()
            {
                NamingStrategy = new CamelCaseNamingStrategy(),
            },
            Converters = new List<JsonConverter>
            {
                new Newtonsoft.Json.Converters.StringEnumConverter()
            }
        };
    }
}
