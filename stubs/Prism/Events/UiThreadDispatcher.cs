// Stand-in for Prism 8's Prism.Events (package not served here): the UI-thread dispatch of its events, touching WPF types only where the Windows Desktop runtime is.
using System;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Windows;
using System.Windows.Threading;

namespace Prism.Events
{
    /// <summary>
    /// The WPF dispatcher for <see cref="ThreadOption.UIThread"/> subscribers. Where WPF is not
    /// there (no Windows Desktop runtime, so no WPF application and no UI thread), there is no
    /// dispatcher and subscribers are called on the publisher's thread. The WPF types are used
    /// only inside methods that are called when WindowsBase can be loaded.
    /// </summary>
    internal static class UiThreadDispatcher
    {
        private static readonly bool WpfAvailable = Type.GetType("System.Windows.Threading.Dispatcher, WindowsBase") != null;

        /// <summary>The dispatcher of the current thread (a Dispatcher), or null.</summary>
        public static object OfCurrentThread() => WpfAvailable ? DispatcherOfCurrentThread() : null;

        /// <summary>
        /// Posts the call to the given dispatcher, or else to the application's; false when there is
        /// neither.
        /// </summary>
        public static bool TryBeginInvoke(object dispatcher, Action call) => WpfAvailable && BeginInvoke(dispatcher, call);

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static object DispatcherOfCurrentThread() => Dispatcher.FromThread(Thread.CurrentThread);

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static bool BeginInvoke(object dispatcher, Action call)
        {
            var uiDispatcher = (Dispatcher)dispatcher ?? Application.Current?.Dispatcher;
            if (uiDispatcher == null)
                return false;
            uiDispatcher.BeginInvoke(call);
            return true;
        }
    }
}
