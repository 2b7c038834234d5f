/*
 * Declares the native entry points of TBWinAudio.dll through P/Invoke with the cdecl convention,
 * plus a helper that turns a status code into text. Each call picks the device by a ushort vid and
 * pid pair and reports success through the returned status. Read calls write their value into the
 * ref parameter. The sidetone calls also take the volume and mute part IDs.
 */
using System;
using System.Runtime.InteropServices;

namespace Altevex.Infrastructure.Audio.Win64
{
    internal static class TbWinAudio
    {
        /// <summary>
        /// Every declaration names the same library and convention. A missing DLL surfaces as
        /// DllNotFoundException on the first call, not when the class loads.
        /// </summary>
        [DllImport("TBWinAudio.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern TB_WINAUDIO_STATUS InitializeCOM();

        [DllImport("TBWinAudio.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern TB_WINAUDIO_STATUS UninitializeCOM();

        [DllImport("TBWinAudio.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern TB_WINAUDIO_STATUS GetPlaybackVolume(ushort vid, ushort pid, ref float percentage);

        [DllImport("TBWinAudio.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern TB_WINAUDIO_STATUS SetPlaybackVolume(ushort vid, ushort pid, float percentage);

        /// <summary>
        /// ref bool uses the default marshalling of bool as a four-byte Win32 BOOL.
        /// </summary>
        [DllImport("TBWinAudio.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern TB_WINAUDIO_STATUS GetPlaybackMuted(ushort vid, ushort pid, ref bool muted);

        [DllImport("TBWinAudio.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern TB_WINAUDIO_STATUS SetPlaybackMuted(ushort vid, ushort pid, bool muted);

        [DllImport("TBWinAudio.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern TB_WINAUDIO_STATUS GetMicVolume(ushort vid, ushort pid, ref float percentage);

        [DllImport("TBWinAudio.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern TB_WINAUDIO_STATUS SetMicVolume(ushort vid, ushort pid, float percentage);

        [DllImport("TBWinAudio.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern TB_WINAUDIO_STATUS GetMicMuted(ushort vid, ushort pid, ref bool muted);

        [DllImport("TBWinAudio.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern TB_WINAUDIO_STATUS SetMicMuted(ushort vid, ushort pid, bool muted);

        /// <summary>
        /// Sidetone calls need both part IDs even when they only read or set one of volume or mute.
        /// </summary>
        [DllImport("TBWinAudio.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern TB_WINAUDIO_STATUS GetSidetoneVolume(ushort vid, ushort pid, uint sideToneVolumePartId, uint sideToneMutePartId, ref float percentage);

        [DllImport("TBWinAudio.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern TB_WINAUDIO_STATUS SetSidetoneVolume(ushort vid, ushort pid, uint sideToneVolumePartId, uint sideToneMutePartId, float percentage);

        [DllImport("TBWinAudio.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern TB_WINAUDIO_STATUS GetSidetoneMuted(ushort vid, ushort pid, uint sideToneVolumePartId, uint sideToneMutePartId, ref bool muted);

        [DllImport("TBWinAudio.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern TB_WINAUDIO_STATUS SetSidetoneMuted(ushort vid, ushort pid, uint sideToneVolumePartId, uint sideToneMutePartId, bool muted);

        /// <summary>
        /// Only OK and the three not-found codes get their own names. FAILED_INIT (4) and any value
        /// outside the enum fall to the default and print as UNKNOWN_FAILURE.
        /// </summary>
        public static string String(TB_WINAUDIO_STATUS status)
        {
            switch (status)
            {
                case TB_WINAUDIO_STATUS.OK:
                    return "OK";

                case TB_WINAUDIO_STATUS.DEVICE_NOT_FOUND:
                    return "DEVICE_NOT_FOUND";

                case TB_WINAUDIO_STATUS.PART_NOT_FOUND:
                    return "PART_NOT_FOUND";

                case TB_WINAUDIO_STATUS.ENDPOINT_NOT_FOUND:
                    return "ENDPOINT_NOT_FOUND";

                default:
                    return "UNKNOWN_FAILURE";
            }
        }

        /// <summary>
        /// The enum is the marshalled return type, so each member's explicit value has to equal the
        /// integer the native function returns. An unlisted integer still converts and is handled
        /// by the default branch of String.
        /// </summary>
        public enum TB_WINAUDIO_STATUS
        {
            OK = 0,
            DEVICE_NOT_FOUND = 1,
            PART_NOT_FOUND = 2,
            ENDPOINT_NOT_FOUND = 3,
            FAILED_INIT = 4,
            UNKNOWN_FAILURE = 0xffff
        }
    }
}
