using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace MaxxAudioAPOShellCS.Native
{
    /// <summary>
    /// Entry points of the 64-bit MaxxAudio APO shell library. LoadDll loads the library by name
    /// first; every other call then works on a connection handle returned by WavesFX_Initialize,
    /// and reports success as a Win32 BOOL rather than throwing.
    /// </summary>
    public static class WavesFXAPI
    {
        /// <summary>
        /// The only shell library the API supports (WavesAPI refuses 32-bit processes).
        /// </summary>
        private const string DllName = "MaxxAudioAPOShell64.dll";

        /// <summary>
        /// Connection types passed to WavesFX_Initialize: the type A render connection, the type C
        /// (NX) render connection and the type A capture connection. Numbered in the A, B, C,
        /// capture order of the TB effect keys in APORegistryPath; B is not opened by the API.
        /// </summary>
        public enum WAVES_CONNECTION_TYPE
        {
            A = 0,
            C_NX = 2,
            Capture_A = 3
        }

        /// <summary>
        /// Chunk ids for WavesFX_GetChunk, equal to the MaxxAudioTB_API.ChunkType ids, and the
        /// vendor-specific command that hands the module a meter buffer (the id after them).
        /// </summary>
        public enum WAVES_GET_CHUNK_ID : uint
        {
            A_GET_ENDPOINTS = MaxxAudioTB_API.ChunkType.RenderEndpointIDString,
            Capture_A_GET_ENDPOINTS = MaxxAudioTB_API.ChunkType.CaptureEndpointIDString,
            CAMERA_DEVICE_LIST = MaxxAudioTB_API.ChunkType.CameraDevicesList,
            REGISTER_GUI_MEMORY = 0x4
        }

        /// <summary>
        /// User data handed back to the change callback as pUserData. The object travels as a COM
        /// IUnknown, so PtrToStructure in the callback gives back the same managed instance.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct CallBackData
        {
            [MarshalAs(UnmanagedType.IUnknown)]
            public object data;
        }

        /// <summary>
        /// Raised by the module when a parameter changes: nFuture is the parameter id, dFuture its
        /// new value and pUserData the CallBackData given at registration.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate void WAVES_CALLBACK_PARAMETER_CHANGED_Delegate(uint nFuture, double dFuture, IntPtr pUserData);

        /// <summary>
        /// A registered callback and its unmanaged user data, kept per connection so the delegate
        /// is not collected and the data stays valid while the module can call back.
        /// </summary>
        private class ChangeNotification
        {
            public WAVES_CALLBACK_PARAMETER_CHANGED_Delegate Callback;
            public IntPtr UserData;
        }

        private static readonly object s_lock = new object();
        private static IntPtr s_hModule = IntPtr.Zero;
        private static readonly Dictionary<IntPtr, ChangeNotification> s_notifications = new Dictionary<IntPtr, ChangeNotification>();

        /// <summary>
        /// Loads the shell library by name (searched like a DllImport of this assembly), so the
        /// imports below bind to it. Loading is done once; later calls report whether it is loaded.
        /// </summary>
        public static bool LoadDll(string strDll)
        {
            lock (s_lock)
            {
                if (IntPtr.Zero == s_hModule)
                {
                    IntPtr hModule;
                    if (NativeLibrary.TryLoad(strDll, typeof(WavesFXAPI).Assembly, null, out hModule))
                    {
                        s_hModule = hModule;
                    }
                }
                return IntPtr.Zero != s_hModule;
            }
        }

        /// <summary>
        /// Opens a connection to the effect of an endpoint. The join string is the client tag,
        /// optionally followed by ";" and the endpoint id; the context is "GAME", "CHAT" or empty.
        /// Returns IntPtr.Zero when the connection cannot be made.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
        public static extern IntPtr WavesFX_Initialize(string strEndpointJoinString, int nConnectionType, string strContext);

        [DllImport(DllName, EntryPoint = "WavesFX_Uninitialize", CallingConvention = CallingConvention.Cdecl)]
        private static extern bool WavesFX_Uninitialize_Native(IntPtr wfx);

        /// <summary>
        /// Closes a connection and then releases the change notification registered on it.
        /// </summary>
        public static bool WavesFX_Uninitialize(IntPtr wfx)
        {
            bool bRes = WavesFX_Uninitialize_Native(wfx);
            ReleaseChangeNotification(wfx);
            return bRes;
        }

        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
        public static extern bool WavesFX_SetParameter(IntPtr wfx, uint nParameter, double dValue);

        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
        public static extern bool WavesFX_GetParameter(IntPtr wfx, uint nParameter, ref double dValue);

        /// <summary>
        /// Sets the bits of nTypeToEnable and clears the bits of nTypeToDisable in the preset type
        /// mask. WavesAPI passes -1 for both preset arguments.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
        public static extern bool WavesFX_Preset_SetTypeEx(IntPtr wfx, int nPresetGroup, int nPreset, uint nTypeToEnable, uint nTypeToDisable);

        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
        public static extern bool WavesFX_Preset_GetType(IntPtr wfx, int nPresetGroup, int nPreset, ref uint nType);

        /// <summary>
        /// Called with a zero buffer it returns the size of the chunk in nDataSize; called again
        /// with a buffer of that size it fills the buffer.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
        public static extern bool WavesFX_GetChunk(IntPtr wfx, uint nChunkId, IntPtr pData, ref UInt64 nDataSize);

        /// <summary>
        /// Vendor command with an id and a caller-owned buffer of nDataSize bytes (for
        /// REGISTER_GUI_MEMORY: the meter id and the pinned meter array the module writes into).
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.Cdecl)]
        public static extern bool WavesFX_VendorSpecific(IntPtr wfx, uint nCommand, uint nId, IntPtr pData, uint nDataSize);

        [DllImport(DllName, EntryPoint = "WavesFX_RegisterChangeNotification", CallingConvention = CallingConvention.Cdecl)]
        private static extern bool WavesFX_RegisterChangeNotification_Native(IntPtr wfx, WAVES_CALLBACK_PARAMETER_CHANGED_Delegate callback, IntPtr pUserData);

        /// <summary>
        /// Registers the parameter change callback of a connection. The user data is copied to
        /// unmanaged memory and, with the delegate, kept until the connection is uninitialized or
        /// registered again.
        /// </summary>
        public static bool WavesFX_RegisterChangeNotification(IntPtr wfx, WAVES_CALLBACK_PARAMETER_CHANGED_Delegate callback, CallBackData userData)
        {
            ReleaseChangeNotification(wfx);

            IntPtr pUserData = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(CallBackData)));
            Marshal.StructureToPtr(userData, pUserData, false);

            lock (s_lock)
            {
                s_notifications[wfx] = new ChangeNotification { Callback = callback, UserData = pUserData };
            }
            return WavesFX_RegisterChangeNotification_Native(wfx, callback, pUserData);
        }

        private static void ReleaseChangeNotification(IntPtr wfx)
        {
            ChangeNotification notification;
            lock (s_lock)
            {
                if (!s_notifications.TryGetValue(wfx, out notification))
                {
                    return;
                }
                s_notifications.Remove(wfx);
            }
            Marshal.DestroyStructure(notification.UserData, typeof(CallBackData));
            Marshal.FreeHGlobal(notification.UserData);
        }
    }
}
