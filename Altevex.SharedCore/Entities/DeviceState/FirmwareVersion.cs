namespace Altevex.SharedCore.Entities.DeviceState
{
    /// <summary>
    /// The firmware version number a device reports; 0 or less means no version could be read.
    /// </summary>
    public class FirmwareVersion
    {
        public FirmwareVersion(int version)
        {
            Version = version;
        }

        /// <summary>
        /// Stands for a version that could not be read.
        /// </summary>
        public static FirmwareVersion UnkownVersion => new FirmwareVersion(-1);

        public int Version { get; }
    }
}
