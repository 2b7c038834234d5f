namespace Altevex.Infrastructure.Win64.Firmware;

using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

public partial class FirmwareCommunication
{
    /// <summary>
    /// How long an array handed to the platform library stays pinned. The pointer is taken before
    /// the native call and the array is read after it, with no hook in between, so the pin is
    /// released later: by the first GetPointerFromArray call after this time has passed. Device
    /// calls take milliseconds, far less than this.
    /// </summary>
    private static readonly TimeSpan PinnedArrayLifetime = TimeSpan.FromSeconds(10);

    /// <summary>
    /// Pins of every instance, oldest first; shared so that pins of a disposed instance are still
    /// released.
    /// </summary>
    private static readonly Queue<(GCHandle Handle, DateTime PinnedAt)> PinnedArrays = new();

    /// <summary>
    /// Address of the first element of the array, which stays pinned (the garbage collector does
    /// not move it) for PinnedArrayLifetime, so the library reads and writes the caller's array
    /// itself.
    /// </summary>
    private IntPtr GetPointerFromArray<T>(T[] array) where T : unmanaged
    {
        return GetPointerFromArray(ref array);
    }

    private IntPtr GetPointerFromArray<T>(ref T[] array) where T : unmanaged
    {
        var handle = GCHandle.Alloc(array, GCHandleType.Pinned);
        var now = DateTime.UtcNow;

        lock (PinnedArrays)
        {
            while (PinnedArrays.Count > 0 && now - PinnedArrays.Peek().PinnedAt > PinnedArrayLifetime)
            {
                PinnedArrays.Dequeue().Handle.Free();
            }

            PinnedArrays.Enqueue((handle, now));
        }

        return handle.AddrOfPinnedObject();
    }

    /// <summary>
    /// The character arrays of GetPointerFromString, as a char pointer.
    /// </summary>
    private unsafe char* GetPointerFromArray(char[] array)
    {
        return (char*)GetPointerFromArray<char>(ref array);
    }

    private unsafe char* GetPointerFromArray(ref char[] array)
    {
        return (char*)GetPointerFromArray<char>(ref array);
    }
}
