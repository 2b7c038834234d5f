using System.IO;

namespace Altevex.Tests
{
    /// <summary>
    /// The stand-in USB list (the file ALTEVEX_USB_DEVICES names): the plugged-in devices, one a
    /// line.
    /// </summary>
    public static class UsbList
    {
        /// <summary>Lists the devices as plugged in, replacing the file in one step (a new file renamed over the old one).</summary>
        public static void Write(string file, params string[] deviceIds)
        {
            var next = file + ".next";
            File.WriteAllLines(next, deviceIds);
            File.Move(next, file, true);
        }
    }
}
