/*
 * One cached device configuration row: a serialized payload stored per device PID, with its
 * configuration type and a timestamp.
 */
using System;

namespace Altevex.Infrastructure.LocalData.Storage.Models
{
    public class DeviceConfigurationCache
    {
        public Guid Id { get; set; }

        public string DevicePid { get; set; }

        public DateTimeOffset Timestamp { get; set; }

        public CachedConfigurationType ConfigurationType { get; set; }

        public string Payload { get; set; }
    }
}
