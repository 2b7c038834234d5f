/*
 * Holds fixed command prefixes and level maxima for the device, plus two extension helpers.
 * PadTo64BitArray turns a prefix into a full 64-byte report, and AsDouble widens a byte for
 * floating-point scaling.
 */
using System;

namespace Altevex.Infrastructure.Audio.Win64.Firmware
{
    public static class StaticFirmwareCommunicationValues
    {
        /// <summary>
        /// Each property builds a new array on every call, so a caller can change the result
        /// without affecting later calls.
        /// </summary>
        public static byte[] MicMonitorEncoderDisableCommand => new byte[] {0xDD, 0x07, 0x06, 0x0D};

        public static byte[] MicMonitorLevelCommand => new byte[] {0xA1, 0x07, 0x06, 0x02};

        public static byte[] ToneLevelCommand => new byte[] {0xA1, 0x07, 0x06, 0x03};

        public static byte[] OtherToneLevelCommand => new byte[] {0x98, 0x07, 0x06, 0x08};

        public static byte[] GetDeviceSettingsCommand => new byte[] { 0xA1, 0x07, 0x06, 0x20};

        public static byte[] GetDeviceSettingsCommandTx => new byte[] { 0xA1, 0x04, 0x06, 0x20};

        public static byte[] GetConnectionStatusCommand => new byte[] { 0xE6, 0x06, 0x03 };

        public static byte[] GetVersionCommand => new byte[] { 0x0B, 0x11 };

        /// <summary>
        /// These divisors and multipliers map levels from 0 to 1 to raw bytes and back.
        /// </summary>
        public static byte MicMonitorMaxValue => 0x18;

        public static byte ToneVolumeMaxValue => 0x0A;

        public static byte OtherToneVolumeMaxValue => 0x0B;

        public static double AsDouble(this byte b) => Convert.ToDouble(b);

        /// <summary>
        /// Copies the prefix into a zero-filled 64-element array. A prefix longer than 64 bytes
        /// throws IndexOutOfRangeException.
        /// </summary>
        public static byte[] PadTo64BitArray(this byte[] partialCommand)
        {
            var command = new byte[64];
            command.Initialize();
            for (var i = 0; i < partialCommand.Length; i++)
            {
                command[i] = partialCommand[i];
            }

            return command;
        }
    }
}
