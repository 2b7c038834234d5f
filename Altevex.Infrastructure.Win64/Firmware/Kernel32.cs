namespace Altevex.Infrastructure.Win64.Firmware;

using System;
using System.Runtime.InteropServices;
using System.Text;

/// <summary>
/// The library loading calls FirmwareCommunication makes, written on NativeLibrary so that a
/// device's platform library loads on Windows (LoadLibrary) and on Linux (dlopen) alike. As with
/// the Win32 calls, a failure returns IntPtr.Zero and leaves its error code for
/// Marshal.GetLastWin32Error.
/// </summary>
public static class Kernel32
{
    private const int ErrorModNotFound = 126;
    private const int ErrorProcNotFound = 127;
    private const int ErrorBadExeFormat = 193;

    /// <summary>
    /// GetKeyNameTextW of user32, looked up once; IntPtr.Zero where there is no user32.
    /// </summary>
    private static readonly Lazy<IntPtr> GetKeyNameTextW = new(() =>
        NativeLibrary.TryLoad("user32.dll", out var user32) && NativeLibrary.TryGetExport(user32, "GetKeyNameTextW", out var address)
            ? address
            : IntPtr.Zero);

    /// <summary>
    /// A library built for another architecture (or another system's format) sets 193, as
    /// Windows does; any other failure sets 126.
    /// </summary>
    public static IntPtr LoadLibrary(string lpFileName)
    {
        try
        {
            var handle = NativeLibrary.Load(lpFileName);
            Marshal.SetLastPInvokeError(0);
            return handle;
        }
        catch (BadImageFormatException)
        {
            Marshal.SetLastPInvokeError(ErrorBadExeFormat);
        }
        catch (DllNotFoundException e) when (e.Message.Contains("ELF") || e.Message.Contains("file too short"))
        {
            // dlopen's words for a file that is not a library of this system and architecture
            // ("invalid ELF header", "wrong ELF class", "file too short").
            Marshal.SetLastPInvokeError(ErrorBadExeFormat);
        }
        catch (DllNotFoundException)
        {
            Marshal.SetLastPInvokeError(ErrorModNotFound);
        }

        return IntPtr.Zero;
    }

    /// <summary>
    /// IntPtr.Zero when the library has no export of that name.
    /// </summary>
    public static IntPtr GetProcAddress(IntPtr hModule, string procName)
    {
        if (NativeLibrary.TryGetExport(hModule, procName, out var address))
        {
            return address;
        }

        Marshal.SetLastPInvokeError(ErrorProcNotFound);
        return IntPtr.Zero;
    }

    public static bool FreeLibrary(IntPtr hModule)
    {
        NativeLibrary.Free(hModule);
        return true;
    }

    /// <summary>
    /// The name the current keyboard layout gives the key in lParam, appended to lpString; returns
    /// its length. Where user32 is missing (not Windows), nothing is appended and 0 is returned,
    /// which is also how the Win32 call reports a failure.
    /// </summary>
    public static unsafe int GetKeyNameText(int lParam, StringBuilder lpString, int nSize)
    {
        var function = GetKeyNameTextW.Value;
        if (function == IntPtr.Zero || nSize <= 0)
        {
            Marshal.SetLastPInvokeError(ErrorProcNotFound);
            return 0;
        }

        var buffer = new char[nSize];
        int length;
        fixed (char* text = buffer)
        {
            length = ((delegate* unmanaged[Stdcall]<int, char*, int, int>)function)(lParam, text, nSize);
        }

        lpString.Append(buffer, 0, length);
        return length;
    }
}
