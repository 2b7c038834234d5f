#region Using Directives

using Altevex.AltevexApplication.DeviceMetadata.Models.Serialization;

using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

using System;
using System.Reflection;

#endregion

namespace Altevex.Infrastructure.Serialization
{
    /// <summary>
    /// Represents an object that controls the serialization of device resource objects.
    /// </summary>
    public class DeviceResourceContractResolver : DefaultContractResolver
    {
        /// <summary>
        /// Gets the singleton instance of this object.
        /// </summary>
        public static readonly DeviceResourceContractResolver Instance = new DeviceResourceContractResolver();

        /// <summary>
        /// Initializes a new instance of the <see cref="DeviceResourceContractResolver"/> class.
        /// </summary>
        public DeviceResourceContractResolver()
        {
            NamingStrategy = new CamelCaseNamingStrategy();
        }

        protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
        {
            var property = base.CreateProperty(member, memberSerialization);

            // The name is compared ignoring case because the naming strategy may already have
            // turned it into camel case.
            if (property.DeclaringType == typeof(DeviceResourceDto) && property.PropertyName.Equals("MainDisplayData", StringComparison.OrdinalIgnoreCase))
            {
                // MainDisplayData on DeviceResourceDto is never written to JSON, whatever its
                // casing.
                property.ShouldSerialize = _ => false;
            }

            return property;
        }
    }
}
