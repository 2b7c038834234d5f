using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using Altevex.SharedCore.Entities;
using Microsoft.Extensions.DependencyInjection;

namespace Altevex.Tests.BackgroundProcess
{
    /// <summary>
    /// What the stand-in device holds, read through the getters of the platform library the
    /// running host has loaded (the same library in the same process, so the same device state);
    /// two setters arrange what a device may hold before a test.
    /// </summary>
    internal sealed class StandInDeviceLibrary
    {
        private const int MacroNameSize = 72;
        private const int MacroDataSize = 12 * 1024;
        private const int MacroActionSize = 6;

        private readonly IntPtr _library;

        public StandInDeviceLibrary(BackgroundProcessHost host)
        {
            var options = host.Host.Services.GetRequiredService<LocalDataStorageOptions>();
            _library = NativeLibrary.Load(Path.Combine(options.PlatformDllPath, "v1", "libStandInDevice.so"));
        }

        public int CurrentProfile(int pid) => Export<GetCurrentProfile>()(pid);

        public int ProfileCount(int pid) => Export<GetProfileCount>()(pid);

        public int LightEffect(int pid, int profile) => Export<GetLightEffect>()(pid, profile);

        public int LightSpeed(int pid, int profile) => Export<GetLightSpeed>()(pid, profile);

        public int LightBrightness(int pid, int profile) => Export<GetLightBrightness>()(pid, profile);

        /// <summary>Gives a profile slot a firmware effect, as the device may hold one.</summary>
        public bool SetLightEffect(int pid, int profile, int effect) => Export<SetLightEffectExport>("SetLightEffect")(pid, profile, effect) != 0;

        /// <summary>Gives every LED of a profile slot one colour, as the device may hold it.</summary>
        public bool SetLeds(int pid, int profile, Color color, int count)
        {
            byte[] Channel(byte value) => Enumerable.Repeat(value, count).ToArray();
            return Export<SetLedData>()(pid, profile, Channel(color.R), Channel(color.G), Channel(color.B), Channel(color.A)) != 0;
        }

        public int KeyData(int pid, int profile, int key, int layer) => unchecked((int)Export<GetKeyData>()(pid, profile, (byte)key, (byte)layer));

        /// <summary>What the LEDs of the current profile show (the direct colours while direct control is on).</summary>
        public Color[] Leds(int pid, int count)
        {
            var r = new byte[count];
            var g = new byte[count];
            var b = new byte[count];
            var a = new byte[count];
            Export<GetLedData>()(pid, CurrentProfile(pid), r, g, b, a);
            return Enumerable.Range(0, count).Select(i => Color.FromArgb(a[i], r[i], g[i], b[i])).ToArray();
        }

        /// <summary>The macro a key holds: its name, loop count and its key actions' bytes.</summary>
        public (string Name, ushort LoopCount, byte[] Data) Macro(int pid, int key, int layer)
        {
            var name = new byte[MacroNameSize];
            var data = new byte[MacroDataSize];
            Export<GetMacro>()(pid, CurrentProfile(pid), (byte)key, (byte)layer, out _, out _, name, out var loopCount, out var count, out _, data);
            return (Encoding.ASCII.GetString(name, 0, Array.IndexOf(name, (byte)0)), loopCount, data.Take(count * MacroActionSize).ToArray());
        }

        private T Export<T>(string name = null) where T : Delegate =>
            Marshal.GetDelegateForFunctionPointer<T>(NativeLibrary.GetExport(_library, name ?? typeof(T).Name));

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate int GetCurrentProfile(int pid);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate int GetProfileCount(int pid);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate int GetLightEffect(int pid, int profile);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate int GetLightSpeed(int pid, int profile);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate int GetLightBrightness(int pid, int profile);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate int SetLightEffectExport(int pid, int profile, int effect);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate uint GetKeyData(int pid, int profile, byte key, byte layer);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate int SetLedData(int pid, int profile, byte[] r, byte[] g, byte[] b, byte[] a);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate int GetLedData(int pid, int profile, byte[] r, byte[] g, byte[] b, byte[] a);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate int GetMacro(int pid, int profile, byte key, byte layer, out byte type, out byte activate,
            byte[] name, out ushort loopCount, out ushort keyInfoCount, out byte timeBase, byte[] data);
    }
}
