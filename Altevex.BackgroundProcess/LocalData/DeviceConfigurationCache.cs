/*
 * Row for one cached device configuration: a serialized payload keyed by device PID and
 * configuration type, with the time of its last write.
 */
using System;

namespace Altevex.BackgroundProcess.LocalData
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
