using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Media;

namespace Altevex.WPF.Wpf3d
{
    /// <summary>
    /// Mouse position helpers. Mouse.GetPosition is stale while a drag and drop runs, so the
    /// position is read from the system cursor instead.
    /// </summary>
    public static class MouseUtils
    {
        [StructLayout(LayoutKind.Sequential)]
        private struct Win32Point
        {
            public int X;
            public int Y;
        }

        [DllImport("user32.dll")]
        [return: MarshalAs(UnmanagedType.Bool)]
        private static extern bool GetCursorPos(ref Win32Point point);

        /// <summary>
        /// The cursor position relative to the given visual.
        /// </summary>
        public static Point CorrectGetPosition(Visual relativeTo)
        {
            var point = new Win32Point();
            GetCursorPos(ref point);
            return relativeTo.PointFromScreen(new Point(point.X, point.Y));
        }
    }
}
