/*
 * Constant identifiers 1 to 3 that mark which kind of data a chunk carries.
 */
using System;

namespace MaxxAudioTB_API
{
    public class ChunkType
    {
        public const UInt32 RenderEndpointIDString = 0x1;
        public const UInt32 CaptureEndpointIDString = 0x2;
        public const UInt32 CameraDevicesList = 0x3;
    }
}
