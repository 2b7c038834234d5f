/*
 * Wraps a native audio-effects shell library behind a singleton that holds five connection
 * handles: a type A and a C_NX render connection for each of a game stream and a chat stream, plus
 * one capture connection. Construction fills three lookup tables (parameters, sub-presets and
 * meters), each recording whether an ID is capture, its effect type and its stream. Every public
 * setter and getter looks the ID up there, checks the value and endpoint, and picks a handle from
 * that record. Initialize must run before parameter, sub-preset, meter or camera-list calls,
 * because the handles stay zero until then; Disconnect releases them and is also run by Initialize
 * and by the finalizer. Meter data is exposed through pinned float arrays whose addresses are
 * registered at Initialize, camera preview frames are read from a named shared-memory section by a
 * nested helper, and native change notifications return through a static callback that raises two
 * events.
 */
using System;
using System.Collections.Generic;
using System.Windows.Media.Imaging;
using System.IO.MemoryMappedFiles;
using System.Runtime.InteropServices;

namespace MaxxAudioTB_API
{
    public class WavesAPI
    {

        #region public type def
        /// <summary>
        /// Public stream selector whose numeric values match EndPointInternal one for one (Default
        /// 0 with Both 0, Game 1, Chat 2), which is what lets the converters below use a plain
        /// cast. Default means the parameter's own table entry decides the stream.
        /// </summary>
        public enum EndPoint
        {
            Default = 0,
            Game = 1,
            Chat = 2,
            /// <summary>
            /// Names the audio layer uses. global and active are Game: the only endpoint that every
            /// parameter they name accepts for both set and get (Default cannot read a parameter
            /// defined for Both, such as the capture EQ). mic is Chat, the voice stream.
            /// </summary>
            global = Game,
            active = Game,
            mic = Chat
        }

        /// <summary>
        /// Interprets the error word read from the shared-memory info block; the raw unsigned value
        /// is cast straight to this enum, so 0 reads as Success, 1 as CameraIsInUse and so on up to
        /// 5, and any other value becomes an unnamed member.
        /// </summary>
        public enum CameraPreviewErrorCode
        {
            Unknown = -1,
            Success,
            CameraIsInUse,
            DeviceIsDetached,
            MediaTypeNotSupported,
            CameraNotAvailable,
            CameraIsUninitialized
        }

        /// <summary>
        /// Signature of both public events; the value is the number passed with the native change
        /// notification.
        /// </summary>
        public delegate void ChangeNotificationCallback(double value);

        /// <summary>
        /// PopulateCameraDeviceList sets Count equal to the length of aCameraDevices.
        /// </summary>
        public struct CameraDevices
        {
            public int Count;
            public CameraDevice[] aCameraDevices;
        };

        /// <summary>
        /// Marshaled one-to-one from the native camera list; the by-value string gives the struct a
        /// fixed size of 260 bytes under default ANSI marshaling, and that size is the stride
        /// between list entries.
        /// </summary>
        public struct CameraDevice
        {
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 260)]
            public string DeviceFriendlyName;

            public override string ToString()
            {
                return this.DeviceFriendlyName;
            }
        };

        /// <summary>
        /// Count is the count word read from the chunk header, and aDevices is allocated with
        /// exactly that many entries.
        /// </summary>
        public struct Devices
        {
            public int Count;
            public Device[] aDevices;
        };

        /// <summary>
        /// Fixed-size record read from an endpoint chunk: two 260-character by-value strings make
        /// 520 bytes with default ANSI marshaling, so consecutive records sit 520 bytes apart after
        /// the chunk's 4-byte count.
        /// </summary>
        public struct Device
        {
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 260)]
            public string FriendlyName;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 260)]
            public string EndpointIDString;
        };

        /// <summary>
        /// Frame geometry is fixed: 640 × 480 pixels × 3 bytes = 921,600 bytes are read from shared
        /// memory and laid out as Bgr24 with a 1,920-byte row stride.
        /// </summary>
        public struct PreviewImage
        {
            public const int Width = 640;
            public const int Height = 480;
            public const int Channels = 3;

            public BitmapSource Source;
            /// <summary>
            /// Taken from the info block, which is read before the pixels, not from the pixel data
            /// itself.
            /// </summary>
            public CameraPreviewErrorCode ErrorCode;
        };

        /// <summary>
        /// One row of the sub-preset table, holding the three fields GetWFXConnection needs to pick
        /// a handle.
        /// </summary>
        private struct SubTypeInfo
        {
            public bool IsCapture { get; set; }
            public Type Type { get; set; }
            public EndPointInternal EndPointInternal { get; set; }
        };

        /// <summary>
        /// One row of the parameter table; Range is what OutOfRange checks and
        /// GetParameterRangeValue returns.
        /// </summary>
        private struct Control
        {
            public bool IsCapture { get; set; }
            public Type Type { get; set; }
            public EndPointInternal EndPointInternal { get; set; }
            public DataRange Range { get; set; }
        };

        /// <summary>
        /// ArrayLength sizes the pinned float buffer registered for the meter; GUIParam is the
        /// parameter GetMeterValues reads before handing that buffer out.
        /// </summary>
        private struct MeterInfo
        {
            public bool IsCapture { get; set; }
            public Type Type { get; set; }
            public EndPointInternal EndPointInternal { get; set; }
            public int ArrayLength { get; set; }
            public int GUIParam { get; set; }
        };
        #endregion

        #region private type def 
        /// <summary>
        /// Chooses the connection family: SFX uses the C_NX handles and MFX the type A render
        /// handles. Both makes the setters write to both families, but GetWFXConnection and
        /// GetParameter match no branch for it.
        /// </summary>
        private enum Type
        {
            Both = 0,
            MFX = 1,
            SFX = 2
        };

        /// <summary>
        /// Stream a table entry belongs to. Both lets SetParameter write the chat and game handles
        /// in turn, but makes a read with the Default endpoint throw.
        /// </summary>
        private enum EndPointInternal
        {
            Both = 0,
            Game = 1,
            Chat = 2
        };
        #endregion

        #region members
        /// <summary>
        /// Filled once by the constructor and only read afterwards; Dictionary.Add throws on a
        /// repeated key, so each ID can be added only once in the Build methods.
        /// </summary>
        Dictionary<uint, Control> _paramsDefinition = new Dictionary<uint, Control>(); // key is the parameter ID
        Dictionary<uint, SubTypeInfo> _subTypeDefinition = new Dictionary<uint, SubTypeInfo>(); // key is the subType ID
        Dictionary<uint, MeterInfo> _meterDefinition = new Dictionary<uint, MeterInfo>(); // key is the meter ID

        /// <summary>
        /// Native connection handles, where IntPtr.Zero means not connected. IsInitialized requires
        /// all five to be set, and Disconnect resets each one to zero after releasing it.
        /// </summary>
        IntPtr m_WFXHandleTypeA_Render_Chat = IntPtr.Zero;
        IntPtr m_WFXHandleTypeA_Render_Game = IntPtr.Zero;
        IntPtr m_WFXHandleTypeA_Capture = IntPtr.Zero;
        IntPtr m_WFXHandleTypeC_NX_Game = IntPtr.Zero;
        IntPtr m_WFXHandleTypeC_NX_Chat = IntPtr.Zero;


        /// <summary>
        /// Pins for the meter arrays, kept so UnRegisterMeters can unpin them; RegisterMeterArray
        /// adds an entry for each meter whose connection is open.
        /// </summary>
        private Dictionary<APIMeterValueType, GCHandle> _metersUnManagedBuffers = new Dictionary<APIMeterValueType, GCHandle>();
        /// <summary>
        /// Arrays handed out by GetMeterValues; RegisterMeters creates this dictionary, so it stays
        /// null until a call to it passes the initialization check.
        /// </summary>
        private Dictionary<APIMeterValueType, float[]> _metersShareData;
        #endregion

        #region internal camera preview image class
        /// <summary>
        /// Reads camera preview frames from a named shared-memory section laid out as a bitmap info
        /// header, then a CameraInfo block, then raw pixels. Offsets come from the marshaled sizes
        /// of the two structs (40 and 20 bytes), so the pixels start at byte 60.
        /// </summary>
        class CameraPreviewImage
        {
            #region members
            /// <summary>
            /// Cached marshaled sizes, static so every instance shares them; zero means the size
            /// has not been computed yet.
            /// </summary>
            static private long m_HeaderSize = 0;
            static private long m_InfoSize = 0;

            /// <summary>
            /// Name of the shared section in the global namespace; MemoryMappedFile.OpenExisting
            /// throws if no process has created it.
            /// </summary>
            const string m_WavesNxImageMemory = "Global\\Waves_Nx_Image_Memory";
            #endregion

            #region type def
            /// <summary>
            /// Five 32-bit words (20 bytes); only ErrorCode is read by this code.
            /// </summary>
            private struct CameraInfo
            {
                public UInt32 ErrorCode;
                public UInt32 Data2;
                public UInt32 Data3;
                public UInt32 Data4;
                public UInt32 Data5;
            }

            /// <summary>
            /// Used here to size the header region at the start of the section, which is 40 bytes
            /// in sequential layout.
            /// </summary>
            private struct BitmapInfoHeader
            {
                public UInt32 biSize;
                public Int32 biWidth;
                public Int32 biHeight;
                public UInt16 biPlanes;
                public UInt16 biBitCount;
                public UInt32 biCompression;
                public UInt32 biSizeImage;
                public Int32 biXPelsPerMeter;
                public Int32 biYPelsPerMeter;
                public UInt32 biClrUsed;
                public UInt32 biClrImportant;

                /// <summary>
                /// Sets biSize to the struct's own marshaled size, which is 40.
                /// </summary>
                public void Init()
                {
                    this.biSize = (uint)Marshal.SizeOf(this);
                }
            };

            #endregion

            #region Constructor
            /// <summary>
            /// Computes both cached sizes up front, so the offset arithmetic in the readers never
            /// works with zero.
            /// </summary>
            public CameraPreviewImage()
            {
                m_HeaderSize = GetHeaderSize();
                m_InfoSize = GetInfoSize();

            }
            #endregion

            #region public API
            /// <summary>
            /// Performs two separate reads, the info block first and then the pixels, each opening
            /// the mapping on its own, so the error code and the frame do not come from a single
            /// open. Any failure to open or read the mapping propagates as an exception.
            /// </summary>
            public PreviewImage GetPreviewImage()
            {
                string mapName = m_WavesNxImageMemory;
                int width = PreviewImage.Width;
                int height = PreviewImage.Height;
                int channels = PreviewImage.Channels;

                CameraInfo cameraInfo = GetCameraInfoData(mapName);

                byte[] bytes = GetPreviewImageData(mapName, width, height, channels); // 640 * 480 data, 3 Channels

                CameraPreviewErrorCode errorCode = (CameraPreviewErrorCode)cameraInfo.ErrorCode;
                BitmapSource source = BitmapSourceFromArray(bytes, width, height, channels);
                return new PreviewImage { Source = source, ErrorCode = errorCode };
            }
            #endregion

            #region Private functions
            private CameraPreviewErrorCode GetErrorCode()
            {
                return (CameraPreviewErrorCode)GetCameraInfoData(m_WavesNxImageMemory).ErrorCode;
            }

            /// <summary>
            /// Opens the named section read-only on every call and returns the bytes of the view
            /// that starts at offset and spans size bytes; for a frame that is offset 60 with size
            /// 921,600.
            /// </summary>
            private byte[] GetMemoryData(string mapName, long offset, long size)
            {
                byte[] data = new byte[0];
                using (MemoryMappedFile mmf = MemoryMappedFile.OpenExisting(mapName, MemoryMappedFileRights.Read))
                {
                    using (MemoryMappedViewStream viewStream = mmf.CreateViewStream(offset, size, MemoryMappedFileAccess.Read))
                    {
                        using (System.IO.BinaryReader sr1 = new System.IO.BinaryReader(viewStream))
                        {
                            // point to pixel data
                            data = sr1.ReadBytes((int)(sr1.BaseStream.Length));
                        }
                    }
                }

                return data;
            }

            /// <summary>
            /// Maps the channel count to a WPF pixel format (1 to Gray8, 3 to Bgr24, 4 to Bgr32)
            /// and copies the buffer in with a stride of ch × w bytes. For 3 channels at 640 pixels
            /// wide that is 1,920 bytes per row, so data must hold at least h × stride bytes.
            /// </summary>
            private BitmapSource BitmapSourceFromArray(byte[] data, int w, int h, int ch)
            {
                System.Windows.Media.PixelFormat format = System.Windows.Media.PixelFormats.Default;

                if (ch == 1) format = System.Windows.Media.PixelFormats.Gray8; //grayscale
                if (ch == 3) format = System.Windows.Media.PixelFormats.Bgr24; //RGB
                if (ch == 4) format = System.Windows.Media.PixelFormats.Bgr32; //RGBA

                var bmp = new WriteableBitmap(w, h, 96, 96, format, null); //use picture dpi
                bmp.WritePixels(new System.Windows.Int32Rect(0, 0, w, h), data, ch * w, 0);

                return bmp;
            }

            /// <summary>
            /// The pixels follow the header and the info block: 640 × 480 × 3 = 921,600 bytes, read
            /// from offset 40 + 20 = 60.
            /// </summary>
            private byte[] GetPreviewImageData(string mapName, int width, int height, int channels)
            {
                long imageSize = width * height * channels;
                long offset = m_HeaderSize + m_InfoSize;
                return GetMemoryData(mapName, offset, imageSize);
            }

            /// <summary>
            /// Reads the 20-byte info block at offset 40, copies it into temporary unmanaged
            /// memory, marshals it back as a CameraInfo, and frees the temporary block straight
            /// after.
            /// </summary>
            private CameraInfo GetCameraInfoData(string mapName)
            {
                CameraInfo? cameraInfo = null;
                long size = m_InfoSize;
                long offset = m_HeaderSize;
                byte[] bytes = GetMemoryData(mapName, offset, size);

                IntPtr intPtr = System.Runtime.InteropServices.Marshal.AllocHGlobal((int)size);
                if (IntPtr.Zero != intPtr)
                {
                    System.Runtime.InteropServices.Marshal.Copy(bytes, 0, intPtr, (int)size);
                    cameraInfo = (CameraInfo)System.Runtime.InteropServices.Marshal.PtrToStructure(
                        intPtr, typeof(CameraInfo));
                    System.Runtime.InteropServices.Marshal.FreeHGlobal(intPtr);
                }

                return cameraInfo.Value;
            }

            /// <summary>
            /// Lazy getter that computes the size only while the cached value is still zero;
            /// GetInfoSize below follows the same pattern.
            /// </summary>
            private long GetHeaderSize()
            {
                if (0 == m_HeaderSize)
                {
                    m_HeaderSize = Marshal.SizeOf(typeof(BitmapInfoHeader));
                }
                return m_HeaderSize;
            }

            private long GetInfoSize()
            {
                if (0 == m_InfoSize)
                {
                    m_InfoSize = Marshal.SizeOf(typeof(CameraInfo));
                }
                return m_InfoSize;
            }
            #endregion
        };

        #endregion

        /// <summary>
        /// Created along with the singleton; its constructor only computes sizes, so the shared
        /// section is not touched until the first preview request.
        /// </summary>
        CameraPreviewImage _CameraPreviewImage = new CameraPreviewImage();

        #region API members
        /// <summary>
        /// Eager singleton: the private constructor runs once, when the type is first used, so the
        /// lookup tables exist before any caller can reach the instance.
        /// </summary>
        static WavesAPI _instance = new WavesAPI();

        /// <summary>
        /// Raised from the native change callback: the camera event for parameter 50003 and the IMU
        /// search event for 50006.
        /// </summary>
        public event ChangeNotificationCallback CameraDeviceChangeCallback;
        public event ChangeNotificationCallback IMUSearchingCallback;

        #endregion

        #region API methods
        /// <summary>
        /// Only builds the three lookup tables; no native connection is opened until Initialize.
        /// </summary>
        private WavesAPI()
        {
            BuildParameters();
            BuildSubTypes();
            BuildMeters();
        }

        //singleton access
        public static WavesAPI GetInstance()
        {
            return _instance;
        }

        // destructor
        ~WavesAPI()
        {
            // Releases any open connections and unpins the meter buffers when the object is
            // finalized.
            this.Disconnect();
        }
        /// <summary>
        /// Sub-presets 0 to 7 go to the SFX game (C_NX) connection, 8, 9 and 11 to 16 go to the MFX
        /// chat (A render) connection, and 10 goes to the MFX game connection; none of them is
        /// capture. SetSubPreset's switch has a case for every ID added here.
        /// </summary>
        private void BuildSubTypes()
        {
            // sTbRoomCorrection = 0,...,
            AddSubType(0, false, Type.SFX, EndPointInternal.Game);

            // sTbWindowsEffect
            AddSubType(1, false, Type.SFX, EndPointInternal.Game);

            // sTbWindowsEffect2
            AddSubType(2, false, Type.SFX, EndPointInternal.Game);

            // sTbSoundClarity
            AddSubType(3, false, Type.SFX, EndPointInternal.Game);

            // sTbEqualizer
            AddSubType(4, false, Type.SFX, EndPointInternal.Game);

            // sTbRoomFocus
            AddSubType(5, false, Type.SFX, EndPointInternal.Game);

            // sTbGaming
            AddSubType(6, false, Type.SFX, EndPointInternal.Game);

            // sTbCustom
            AddSubType(7, false, Type.SFX, EndPointInternal.Game);

            // MFX system-wide modes
            AddSubType(8, false, Type.MFX, EndPointInternal.Chat);
            AddSubType(9, false, Type.MFX, EndPointInternal.Chat);

            // The only MFX sub-preset on the game stream, so it resolves to the A render game
            // handle rather than the chat one.
            AddSubType(10, false, Type.MFX, EndPointInternal.Game);

            AddSubType(11, false, Type.MFX, EndPointInternal.Chat);
            AddSubType(12, false, Type.MFX, EndPointInternal.Chat);
            AddSubType(13, false, Type.MFX, EndPointInternal.Chat);
            AddSubType(14, false, Type.MFX, EndPointInternal.Chat);
            AddSubType(15, false, Type.MFX, EndPointInternal.Chat);
            AddSubType(16, false, Type.MFX, EndPointInternal.Chat);
        }

        // Waves defined values for the parameters
        private void BuildParameters()
        {
            // SFX App NX settings
            //150 TensorChannels [0-1]
            AddParam(150, false, Type.SFX, EndPointInternal.Game, 0, 1, 1, 0);

            //151 TensorMixValue = 50
            AddParam(151, false, Type.SFX, EndPointInternal.Game, 0, 100, 1, 50);


            // MFX App settings
            //9 TensorEnable [0-1]
            AddParam(9, false, Type.MFX, EndPointInternal.Game, 0, 1, 1, 0);

            //7 TensorMixValue
            AddParam(7, false, Type.MFX, EndPointInternal.Game, 0, 100, 1, 0);

            //6 m_HPFBypass [0-1]
            AddParam(6, false, Type.MFX, EndPointInternal.Game, 0, 1, 1, 0);

            //4 HPFTransition [0-100]
            AddParam(4, false, Type.MFX, EndPointInternal.Game, 0, 100, 1, 50);

            //13 CrossSumm = 0 [0-1]
            AddParam(13, false, Type.MFX, EndPointInternal.Game, 0, 1, 1, 0);


            //2785 ClipGainBug [0-1 step 0.01]
            AddParam(2785, false, Type.SFX, EndPointInternal.Game, 0, 1, 0.01, 0);

            //2047 FrontWidth [0-100 step 1]
            AddParam(2047, false, Type.SFX, EndPointInternal.Game, 0, 100, 1, 17);

            //2044 FrontBalance = 0 [0-1 step 1]
            AddParam(2044, false, Type.SFX, EndPointInternal.Game, 0, 1, 1, 0);

            //2414 Azimuthal angle target [0-180 step 1]
            AddParam(2414, false, Type.SFX, EndPointInternal.Game, 0, 180, 1, 60);

            //2415 Azimuthal angle surround [0-180 step 1]
            AddParam(2415, false, Type.SFX, EndPointInternal.Game, 0, 180, 1, 90);

            //47 Low gain
            AddParam(47, false, Type.MFX, EndPointInternal.Both, -18, 18, 0.1, 0);

            //57 Low to Med
            AddParam(57, false, Type.MFX, EndPointInternal.Both, -18, 18, 0.1, 0);

            //67 Med gain
            AddParam(67, false, Type.MFX, EndPointInternal.Both, -18, 18, 0.1, 0);

            //77 Med to high
            AddParam(77, false, Type.MFX, EndPointInternal.Both, -18, 18, 0.1, 0);

            //87 High to Air
            AddParam(87, false, Type.MFX, EndPointInternal.Both, -18, 18, 0.1, 0);

            //97 Air Gain
            AddParam(97, false, Type.MFX, EndPointInternal.Both, -18, 18, 0.1, 0);

            //107 CrossLow
            AddParam(107, false, Type.MFX, EndPointInternal.Both, -18, 18, 0.1, 0);

            //117 CrossLowMid
            AddParam(117, false, Type.MFX, EndPointInternal.Both, -18, 18, 0.1, 0);

            //127 CrossMidHigh
            AddParam(127, false, Type.MFX, EndPointInternal.Both, -18, 18, 0.1, 0);

            //137 CrossHighAir
            AddParam(137, false, Type.MFX, EndPointInternal.Both, -18, 18, 0.1, 0);

            //1167 Low gain
            AddParam(1167, true, Type.MFX, EndPointInternal.Both, -18, 18, 0.1, 0);

            //1177 Low to Med
            AddParam(1177, true, Type.MFX, EndPointInternal.Both, -18, 18, 0.1, 0);

            //1187 Med gain
            AddParam(1187, true, Type.MFX, EndPointInternal.Both, -18, 18, 0.1, 0);

            //1197 Med to high
            AddParam(1197, true, Type.MFX, EndPointInternal.Both, -18, 18, 0.1, 0);

            //1207 High to Air
            AddParam(1207, true, Type.MFX, EndPointInternal.Both, -18, 18, 0.1, 0);

            //1217 Air Gain
            AddParam(1217, true, Type.MFX, EndPointInternal.Both, -18, 18, 0.1, 0);

            //1227 CrossLow
            AddParam(1227, true, Type.MFX, EndPointInternal.Both, -18, 18, 0.1, 0);

            //1237 CrossLowMid
            AddParam(1237, true, Type.MFX, EndPointInternal.Both, -18, 18, 0.1, 0);

            //1247 CrossMidHigh
            AddParam(1247, true, Type.MFX, EndPointInternal.Both, -18, 18, 0.1, 0);

            //1257 CrossHighAir
            AddParam(1257, true, Type.MFX, EndPointInternal.Both, -18, 18, 0.1, 0);

            //2772 DeEsserGain
            AddParam(2772, false, Type.MFX, EndPointInternal.Both, -1, 1, 0.01, 0);

            //1116 NoiseGate_Threshold_Switch[0-1]
            AddParam(1116, true, Type.MFX, EndPointInternal.Both, 0, 1, 1, 0);

            //1122 NoiseGate_Thresh[-140-30]
            AddParam(1122, true, Type.MFX, EndPointInternal.Both, -140, -30, 1, -140);

            //1121 NoiseGate_ReleaseTime[0-20]
            AddParam(1121, true, Type.MFX, EndPointInternal.Both, 0, 20, 0.1, 0);

            //2408 Target Distance
            AddParam(2408, false, Type.SFX, EndPointInternal.Game, 35, 75, 0.1, 55);

            //2409 Surround Distance
            AddParam(2409, false, Type.SFX, EndPointInternal.Game, 15, 40, 0.1, 25);

            //2420 EnableFlow
            AddParam(2420, false, Type.SFX, EndPointInternal.Game, 0, 1, 1, 0);

            //50000 EqPreAmp
            AddParam(50000, false, Type.SFX, EndPointInternal.Game, -1, 10, 1, 0);

            //50004 DenseToggle
            AddParam(50004, false, Type.SFX, EndPointInternal.Game, 0, 1, 1, 0);

            //50005 FocusToggle
            AddParam(50005, false, Type.SFX, EndPointInternal.Game, 0, 1, 1, 0);

            //50007 ConsoleRumbleToggle
            AddParam(50007, false, Type.SFX, EndPointInternal.Game, 0, 1, 1, 0);
        }

        /// <summary>
        /// Maps meter ID to array length and GUI parameter: 1 to (4, 50002), 0 to (1, 50001), 2 to
        /// (1, 50005), all on the SFX game connection. Lookups cast the meter type enum to uint, so
        /// its values must equal these IDs or GetMeterInfo throws.
        /// </summary>
        private void BuildMeters()
        {
            AddMeter(1, false, Type.SFX, EndPointInternal.Game, 4, 50002);
            AddMeter(0, false, Type.SFX, EndPointInternal.Game, 1, 50001);
            AddMeter(2, false, Type.SFX, EndPointInternal.Game, 1, 50005);
        }

        /// <summary>
        /// Packs one table row and stores it under its ID; the range record repeats the ID in its
        /// Parameter field.
        /// </summary>
        private void AddParam(uint paramId, bool isCapture, Type type, EndPointInternal endPointInternal, double min, double max, double step, double defaultValue)
        {
            Control definition = new Control { IsCapture = isCapture, Type = type, EndPointInternal = endPointInternal,
                Range = new DataRange { Parameter = paramId, Min = min, Max = max, Step = step, DefaultValue = defaultValue } };
            _paramsDefinition.Add(paramId, definition);
        }

        /// <summary>
        /// Stores one sub-preset row; a duplicate ID throws from Dictionary.Add.
        /// </summary>
        private void AddSubType(uint subTypeId, bool isCapture, Type type, EndPointInternal endPointInternal)
        {
            SubTypeInfo info = new SubTypeInfo { IsCapture = isCapture, Type = type, EndPointInternal = endPointInternal };
            _subTypeDefinition.Add(subTypeId, info);
        }

        /// <summary>
        /// Stores one meter row; a duplicate ID throws from Dictionary.Add.
        /// </summary>
        private void AddMeter(uint meterId, bool isCapture, Type type, EndPointInternal endPointInternal, int nArrayLength, int nGUIParam)
        {
            MeterInfo info = new MeterInfo { 
                IsCapture = isCapture, 
                Type = type, 
                EndPointInternal = endPointInternal, 
                ArrayLength = nArrayLength, 
                GUIParam = nGUIParam 
            };
            _meterDefinition.Add(meterId, info);
        }
        //probe if initialized
        public bool IsInitialized()
        {
            // True only when all five handles are nonzero, so a single failed connection in
            // Initialize makes the whole API report itself as uninitialized.
            return (IntPtr.Zero != m_WFXHandleTypeA_Render_Game && IntPtr.Zero != m_WFXHandleTypeC_NX_Game && 
                IntPtr.Zero != m_WFXHandleTypeA_Render_Chat && IntPtr.Zero != m_WFXHandleTypeC_NX_Chat && 
                IntPtr.Zero != m_WFXHandleTypeA_Capture);
        }

        //initialize the API, connects the API to the module
        public bool Initialize( string strRenderEndpointIdstring, string strCaptureEndpointIdstring, bool bRegisterPresetChangedCallback = true)
        {
            //load the dll
            string strDll = "";

            // An empty endpoint string throws before any library is loaded; the comparison is
            // against "" only, so a null string passes this check.
            if ("" == strRenderEndpointIdstring)
            {
                throw new Exception("Invalid Render Endpoint ID String.");
            }

            if ("" == strCaptureEndpointIdstring)
            {
                throw new Exception("Invalid Capture Endpoint ID String.");
            }

            // Only a 64-bit process (IntPtr.Size of 8) is accepted; a 32-bit process gets an
            // exception and no library is loaded.
            if (8 == IntPtr.Size)
            {
                //64 bit
                strDll = "MaxxAudioAPOShell64.dll";
            }
            else
            {
                //32 bit
                throw new Exception("Version supports only 64 bit configuration");
            }

            // Once the library loads, existing connections are closed first, so a repeated
            // Initialize starts from zero handles and unpinned meter buffers.
            if ( MaxxAudioAPOShellCS.Native.WavesFXAPI.LoadDll( strDll ) )
            {
                //disconnect any module currentyl attached
                this.Disconnect();

                // Create APO Endpoint join string
                string strAPOEndpointJoinStringRender = "MaxxAudioClientTB;" + strRenderEndpointIdstring;
                // Both render connection types use the render string and differ only by connection
                // type and the GAME or CHAT tag; the capture connection uses the capture string
                // with an empty tag.
                string strAPOEndpointJoinStringCapture = "MaxxAudioClientTB;" + strCaptureEndpointIdstring;

                //connect to the APO proper - apo  ptrs are created for the different EP and connections
                m_WFXHandleTypeA_Render_Game = MaxxAudioAPOShellCS.Native.WavesFXAPI.WavesFX_Initialize(strAPOEndpointJoinStringRender, (int)MaxxAudioAPOShellCS.Native.WavesFXAPI.WAVES_CONNECTION_TYPE.A, "GAME");
                m_WFXHandleTypeC_NX_Game = MaxxAudioAPOShellCS.Native.WavesFXAPI.WavesFX_Initialize(strAPOEndpointJoinStringRender, (int)MaxxAudioAPOShellCS.Native.WavesFXAPI.WAVES_CONNECTION_TYPE.C_NX, "GAME");
                m_WFXHandleTypeA_Render_Chat = MaxxAudioAPOShellCS.Native.WavesFXAPI.WavesFX_Initialize(strAPOEndpointJoinStringRender, (int)MaxxAudioAPOShellCS.Native.WavesFXAPI.WAVES_CONNECTION_TYPE.A, "CHAT");
                m_WFXHandleTypeC_NX_Chat = MaxxAudioAPOShellCS.Native.WavesFXAPI.WavesFX_Initialize(strAPOEndpointJoinStringRender, (int)MaxxAudioAPOShellCS.Native.WavesFXAPI.WAVES_CONNECTION_TYPE.C_NX, "CHAT");
                m_WFXHandleTypeA_Capture = MaxxAudioAPOShellCS.Native.WavesFXAPI.WavesFX_Initialize(strAPOEndpointJoinStringCapture, (int)MaxxAudioAPOShellCS.Native.WavesFXAPI.WAVES_CONNECTION_TYPE.Capture_A, "");

                // Carries this instance to the static callback, which unmarshals it from the
                // user-data pointer and dispatches to OnValueCallbackFromAPIToLayer.
                MaxxAudioAPOShellCS.Native.WavesFXAPI.CallBackData callBackData = new MaxxAudioAPOShellCS.Native.WavesFXAPI.CallBackData();
                callBackData.data = this;
                // Change notifications are registered on the C_NX game connection only, so the
                // camera and IMU events depend on that handle opening.
                if (IntPtr.Zero != m_WFXHandleTypeC_NX_Game)
                {
                    MaxxAudioAPOShellCS.Native.WavesFXAPI.WavesFX_RegisterChangeNotification(m_WFXHandleTypeC_NX_Game,
                        new MaxxAudioAPOShellCS.Native.WavesFXAPI.WAVES_CALLBACK_PARAMETER_CHANGED_Delegate(WAVES_CALLBACK_PARAMETER_CHANGED),
                        callBackData);
                }

                // register for meter changed callbacks

                RegisterMeters();
            }
            else
            {
                // A load failure throws; existing connections are left open because Disconnect
                // runs only after a successful load.
                throw new Exception("Failed loading dll:  " + strDll + " ");
            }
            // Success means all five connections opened, and a failed connection does not throw
            // here. RegisterMeters, called just above, registers nothing under the same condition.
            return this.IsInitialized();
        }

        //disconnect the connection to the module
        public bool Disconnect()
        {
            // Results are ANDed, so one failed release makes the return false, yet every open
            // handle is still released and zeroed. The meter pins are freed last, after the
            // connections they were registered with are closed.
            bool bRes = true;
            if (IntPtr.Zero != m_WFXHandleTypeA_Render_Game)
            {
                bRes &= MaxxAudioAPOShellCS.Native.WavesFXAPI.WavesFX_Uninitialize(m_WFXHandleTypeA_Render_Game);	//then set to zero
                m_WFXHandleTypeA_Render_Game = IntPtr.Zero;
            }
            if (IntPtr.Zero != m_WFXHandleTypeC_NX_Game)
            {
                bRes &= MaxxAudioAPOShellCS.Native.WavesFXAPI.WavesFX_Uninitialize(m_WFXHandleTypeC_NX_Game);	//then set to zero
                m_WFXHandleTypeC_NX_Game = IntPtr.Zero;
            }
            if (IntPtr.Zero != m_WFXHandleTypeA_Render_Chat)
            {
                bRes &= MaxxAudioAPOShellCS.Native.WavesFXAPI.WavesFX_Uninitialize(m_WFXHandleTypeA_Render_Chat);	//then set to zero
                m_WFXHandleTypeA_Render_Chat = IntPtr.Zero;
            }
            if (IntPtr.Zero != m_WFXHandleTypeC_NX_Chat)
            {
                bRes &= MaxxAudioAPOShellCS.Native.WavesFXAPI.WavesFX_Uninitialize(m_WFXHandleTypeC_NX_Chat);	//then set to zero
                m_WFXHandleTypeC_NX_Chat = IntPtr.Zero;
            }
            if (IntPtr.Zero != m_WFXHandleTypeA_Capture)
            {
                bRes &= MaxxAudioAPOShellCS.Native.WavesFXAPI.WavesFX_Uninitialize(m_WFXHandleTypeA_Capture);	//then set to zero
                m_WFXHandleTypeA_Capture = IntPtr.Zero;
            }
            UnRegisterMeters();

            return bRes;
        }

        /// <summary>
        /// Inclusive range check that throws instead of returning true; for example, 18.0 passes
        /// for parameter 47 (range −18 to 18), while 18.1 throws.
        /// </summary>
        private bool OutOfRange(double value, DataRange range)
        {
            bool outOfRange = false;
            if ( (value > range.Max) || (value < range.Min) )
            {
                outOfRange = true;
                throw new Exception(string.Format("Parameter value {0} out of range ({1} - {2}", value, range.Min, range.Max));
            }
            return outOfRange;
        }
        /// <summary>
        /// convert from external EndPoint enum to internal EndPoint enum
        /// </summary>
        /// <param name="endpoint"></param>
        /// <returns></returns>
        private EndPointInternal ToInternalEndpoint(EndPoint endPoint)
        {
            // Plain numeric cast, which is correct only while both enums keep the values 0, 1 and
            // 2 in the same order (Default to Both).
            return (EndPointInternal)endPoint;
        }
        /// <summary>
        /// convert from internal EndPoint enum to external EndPoint enum
        /// </summary>
        /// <param name="endpoint"></param>
        /// <returns></returns>
        private EndPoint ToExternalEndpoint(EndPointInternal endPoint)
        {
            // Same cast in the other direction, so an internal Both comes back as
            // EndPoint.Default.
            return (EndPoint)endPoint;
        }
        /// <summary>
        /// validate endpoint
        /// </summary>
        /// <param name="endPoint"></param>
        /// <param name="internalEndPoint"></param>
        /// <returns></returns>
        bool IsLegalEP(EndPoint endPoint, EndPointInternal internalEndPoint)
        {
            // Accepts Default, an exact match, or any request against a Both entry, and throws for
            // every other combination; for example, Chat against the Game-only parameter 2047
            // throws.
            bool bIsLegal = true;
            if ((EndPoint.Default != endPoint) && (ToInternalEndpoint(endPoint) != internalEndPoint) &&
                (EndPointInternal.Both!= internalEndPoint))
            {
                bIsLegal = false;
                throw new Exception(string.Format("EndPoint {0} does not fit internal configuration", endPoint));
            }
            return bIsLegal;
        }

        /// <summary>
        /// Narrows a Both entry to the requested stream only for IDs 47 to 137, the render EQ
        /// block; every other ID keeps its table endpoint. For example, parameter 67 with Chat
        /// yields Chat and with Default yields Both, while 2772 (Both) with Chat still yields Both,
        /// so SetParameter writes it to both streams.
        /// </summary>
        EndPointInternal ExtractEndPoint(ref Control control, EndPoint ExternalEndPoint, uint parameter)
        {
            EndPointInternal endPoint = control.EndPointInternal;
            if (IsLegalEP(ExternalEndPoint, endPoint))
            {
                if ((EndPoint.Default != ExternalEndPoint) && (parameter >= 47 && parameter <= 137))
                {
                    if (ExternalEndPoint == EndPoint.Game)
                    {
                        endPoint = EndPointInternal.Game;
                    }
                    if (ExternalEndPoint == EndPoint.Chat)
                    {
                        endPoint = EndPointInternal.Chat;
                    }
                }
            }

            return endPoint;
        }

        //set a parameter value
        public bool SetParameter(uint parameter, double value, EndPoint ExternalEndPoint = EndPoint.Default)
        {
            // Steps run in order: lookup (throws on an unknown ID), range check (throws), endpoint
            // resolution (throws on a mismatch), then dispatch. Capture parameters go to the
            // capture handle whatever endpoint is given, and return false if that handle is zero.
            bool bRes = false;

            Control control = this.GetControl(parameter);

            if (this.OutOfRange(value, control.Range))
                return false;

            EndPointInternal endPoint = ExtractEndPoint(ref control, ExternalEndPoint, parameter);

            if (control.IsCapture)
            {
                if (IntPtr.Zero != m_WFXHandleTypeA_Capture)
                    bRes = MaxxAudioAPOShellCS.Native.WavesFXAPI.WavesFX_SetParameter(m_WFXHandleTypeA_Capture, parameter, value);
            }
            else
            {
                switch (endPoint)
                {
                    case EndPointInternal.Chat:
                        bRes = SetParameterForChat(control.Type, parameter, value);
                        break;
                    case EndPointInternal.Game:
                        bRes = SetParameterForGame(control.Type, parameter, value);
                        break;
                    // Chat is written first; the && skips the game write when the chat write
                    // fails, so the result is true only if both succeed.
                    case EndPointInternal.Both:
                        bRes = SetParameterForChat(control.Type, parameter, value);
                        bRes = bRes && SetParameterForGame(control.Type, parameter, value);
                        break;
                }
            }

            return bRes;
        }

        /// <summary>
        /// SFX writes go to the C_NX game handle and MFX writes to the A render game handle; when
        /// the type is Both, the returned flag reflects only the last write made.
        /// </summary>
        private bool SetParameterForGame(Type type, uint parameter, double value)
        {
            bool bResSet = false;
            if (type == Type.SFX || type == Type.Both)
            {
                //SFX Type can get both NX and A parameters
                bResSet = MaxxAudioAPOShellCS.Native.WavesFXAPI.WavesFX_SetParameter(m_WFXHandleTypeC_NX_Game, parameter, value);

                // Parameter 2420 is mirrored onto 2419 with the same value, and the return value
                // then reflects only the 2419 write.
                if (parameter == 2420)
                {
                    //keep Gate in sync with PARAM_WAVES_EFFECTS_GAME_FLOW_BYPASS
                    bResSet = MaxxAudioAPOShellCS.Native.WavesFXAPI.WavesFX_SetParameter(m_WFXHandleTypeC_NX_Game, 2419, value);
                }
            }
            if (type == Type.MFX || type == Type.Both)
            {
                //MFX Type get just A parameters
                bResSet = MaxxAudioAPOShellCS.Native.WavesFXAPI.WavesFX_SetParameter(m_WFXHandleTypeA_Render_Game, parameter, value);
            }
            return bResSet;
        }

        /// <summary>
        /// Same routing as the game setter but with the chat handles, and with no 2420 mirroring.
        /// </summary>
        private bool SetParameterForChat(Type type, uint parameter, double value)
        {
            bool bResSet = false;
            if (type == Type.SFX || type == Type.Both)
            {
                //SFX Type can get both NX and A parameters
                bResSet = MaxxAudioAPOShellCS.Native.WavesFXAPI.WavesFX_SetParameter(m_WFXHandleTypeC_NX_Chat, parameter, value);
            }
            if (type == Type.MFX || type == Type.Both)
            {
                //MFX Type get just A parameters
                bResSet = MaxxAudioAPOShellCS.Native.WavesFXAPI.WavesFX_SetParameter(m_WFXHandleTypeA_Render_Chat, parameter, value);
            }

            return bResSet;
        }

        /// <summary>
        /// validate endpoint for getter
        /// </summary>
        /// <param name="endPoint"></param>
        /// <param name="parameter"></param>
        /// <returns></returns>
        EndPoint ValidateGetterEndPoint(uint parameter, EndPoint externalEndPoint, Control control)
        {
            // With Default, a single-stream entry resolves to its own stream and a Both entry
            // throws, because a read must name one handle. An explicit stream must match the entry
            // unless the entry is Both. For example, 2047 with Default resolves to Game, 47 with
            // Default throws, and 47 with Chat resolves to Chat.
            if (EndPoint.Default == externalEndPoint)
            {
                if (EndPointInternal.Both == control.EndPointInternal)
                {
                    throw new Exception("Cannot get parameter from default endpoint when parameter is defined to both endpoints");
                }
                return ToExternalEndpoint(control.EndPointInternal);
            }
            else // specified endpoint
            {
                if (ToExternalEndpoint(control.EndPointInternal) != externalEndPoint &&
                    EndPointInternal.Both != control.EndPointInternal)
                {
                    throw new Exception(string.Format("Input endpoint {0} does not match internal configuration", externalEndPoint));
                }
            }

            return externalEndPoint;
        }

        /// <summary>
        /// Unlike SetParameter, the endpoint has no default and the value is not range-checked.
        /// Capture parameters are read from the capture handle whatever stream is passed. A failed
        /// read returns 0, which looks the same as a stored 0.
        /// </summary>
        public double GetParameter(uint parameter, EndPoint externalEndPoint)
        {
            bool bRes = false;
            double value = 0;
            Control control = this.GetControl(parameter);

            externalEndPoint = ValidateGetterEndPoint(parameter, externalEndPoint, control);

            if (control.IsCapture)
            {
                bRes = MaxxAudioAPOShellCS.Native.WavesFXAPI.WavesFX_GetParameter(m_WFXHandleTypeA_Capture, parameter, ref value);
            }
            else
            {
                if (control.Type == Type.SFX)
                {
                    //SFX Type can get both NX and A parameters
                    if (EndPoint.Game == externalEndPoint)
                    {
                        bRes = MaxxAudioAPOShellCS.Native.WavesFXAPI.WavesFX_GetParameter(m_WFXHandleTypeC_NX_Game, parameter, ref value);
                    }
                    if (EndPoint.Chat == externalEndPoint)
                    {
                        bRes = MaxxAudioAPOShellCS.Native.WavesFXAPI.WavesFX_GetParameter(m_WFXHandleTypeC_NX_Chat, parameter, ref value);
                    }
                }
                else if (control.Type == Type.MFX)
                {
                    //MFX Type get just A parameters
                    if (EndPoint.Game == externalEndPoint)
                    {
                        bRes = MaxxAudioAPOShellCS.Native.WavesFXAPI.WavesFX_GetParameter(m_WFXHandleTypeA_Render_Game, parameter, ref value);
                    }
                    if (EndPoint.Chat == externalEndPoint)
                    {
                        bRes = MaxxAudioAPOShellCS.Native.WavesFXAPI.WavesFX_GetParameter(m_WFXHandleTypeA_Render_Chat, parameter, ref value);
                    }
                }
            }

            if (!bRes)
            {
                return 0; // failure to get the value
            }
            return value;
        }

        /// <summary>
        /// An unknown ID throws, so every public parameter call fails with an exception rather than
        /// returning false for an unsupported ID.
        /// </summary>
        private Control GetControl(uint parameter)
        {
            Control control;
            // find the control that has the parameter
            if (_paramsDefinition.TryGetValue(parameter, out control))
            {
                return control;
            }
            throw new Exception(string.Format("Parameter {0} not supported", parameter));
        }

        /// <summary>
        /// Sub-preset counterpart of GetControl: an ID not added by BuildSubTypes throws.
        /// </summary>
        private SubTypeInfo GetSubPresetInfo(uint parameter)
        {
            SubTypeInfo subPresetInfo;
            // find the control that has the parameter
            if (_subTypeDefinition.TryGetValue(parameter, out subPresetInfo))
            {
                return subPresetInfo;
            }
            throw new Exception(string.Format("Sub Preset {0} not supported", parameter));
        }

        /// <summary>
        /// Meter counterpart of GetControl: an ID other than 0, 1 or 2 throws.
        /// </summary>
        private MeterInfo GetMeterInfo(uint parameter)
        {
            MeterInfo meterInfo;
            // find the control that has the parameter
            if (_meterDefinition.TryGetValue(parameter, out meterInfo))
            {
                return meterInfo;
            }
            throw new Exception(string.Format("Meter ID {0} not supported", parameter));
        }
        /// <summary>
        /// Returns the range recorded by BuildParameters; an unknown ID throws.
        /// </summary>
        public DataRange GetParameterRangeValue(uint parameter)
        {
            return this.GetControl(parameter).Range;
        }

        /// <summary>
        /// Accepts exactly 0 or 1; any other value, 0.5 included, throws.
        /// </summary>
        private bool SubtypeValueSupported(double value)
        {
            bool out_value = true; // success

            if ((value != 0) && (value != 1))
            {
                out_value= false;
                throw new Exception(string.Format("Parameter value {0} out of range : 0 or 1", value));
            }
            return out_value;
        }

        // set the subPreset types 
        public bool SetSubPreset(uint subPreset, double value = 1)
        {
            // Builds two bit masks, with bit n standing for sub-preset n, and sends them to the
            // sub-preset's connection. IDs 0, 4, 8 and 10 toggle on their own with value 1 or 0.
            // The rest form exclusive groups ({1,2,3}, {5,6,7}, {9,11,12}, {13,14,15,16}) in which
            // the chosen ID is enabled and its partners disabled whatever the value, so
            // SetSubPreset(2, 0) still enables 2.
            bool bRes = false; // result

            SubTypeInfo subType = GetSubPresetInfo(subPreset); // lookup

            if (SubtypeValueSupported(value))
            {
                EndPointInternal endPointInternal = subType.EndPointInternal;
                int typeToBeEnabled = 0, typeToBeDisabled = 0;

                switch (subPreset)
                {
                    case 1:
                        typeToBeEnabled = PresetType(1);
                        typeToBeDisabled = PresetType(2) | PresetType(3);
                        break;

                    case 3:
                        typeToBeEnabled = PresetType(3);
                        typeToBeDisabled = PresetType(1) | PresetType(2);
                        break;

                    case 2:
                        typeToBeEnabled = PresetType(2);
                        typeToBeDisabled = PresetType(3) | PresetType(1);
                        break;
                    case 0:
                        if (1 == value)
                        {
                            typeToBeEnabled = PresetType(0);
                            typeToBeDisabled = 0;
                        }
                        else
                        {
                            typeToBeEnabled = 0;
                            typeToBeDisabled = PresetType(0);
                        }
                        break;
                    
                    case 4:
                        if (1 == value)
                        {
                            typeToBeEnabled = PresetType(4);
                            typeToBeDisabled = 0;
                        }
                        else
                        {
                            typeToBeEnabled = 0;
                            typeToBeDisabled = PresetType(4);
                        }
                        break;

                    case 5:
                        // For example, sub-preset 5 gives an enable mask of 1 << 5 = 32 and a
                        // disable mask of 64 | 128 = 192.
                        typeToBeEnabled = PresetType(5);
                        typeToBeDisabled = PresetType(6) | PresetType(7);
                        break;

                    case 6:
                        typeToBeEnabled = PresetType(6);
                        typeToBeDisabled = PresetType(5) | PresetType(7);
                        break;

                    case 7:
                        typeToBeEnabled = PresetType(7);
                        typeToBeDisabled = PresetType(6) | PresetType(5);
                        break;
                    case 8:
                        if (1 == value)
                        {
                            typeToBeEnabled = PresetType(8);
                            typeToBeDisabled = 0;
                        }
                        else
                        {
                            typeToBeEnabled = 0;
                            typeToBeDisabled = PresetType(8);
                        }
                        break;

                    case 9:
                        typeToBeEnabled = PresetType(9);
                        typeToBeDisabled = PresetType(11) | PresetType(12);
                        break;

                    case 11:
                        typeToBeEnabled = PresetType(11);
                        typeToBeDisabled = PresetType(9) | PresetType(12);
                        break;

                    case 12:
                        typeToBeEnabled = PresetType(12);
                        typeToBeDisabled = PresetType(9) | PresetType(11);
                        break;

                    case 13: // MFX Chat Soundbase3_a
                        typeToBeEnabled = PresetType(13);
                        typeToBeDisabled = PresetType(14) | PresetType(15) | PresetType(16);
                        break;

                    case 14: // MFX Chat Soundbase3_b
                        typeToBeEnabled = PresetType(14);
                        typeToBeDisabled = PresetType(13) | PresetType(15) | PresetType(16);
                        break;

                    case 15: // MFX Chat Soundbase3_c
                        typeToBeEnabled = PresetType(15);
                        typeToBeDisabled = PresetType(13) | PresetType(14) | PresetType(16);
                        break;

                    case 16: // MFX Chat Soundbase3_d
                        typeToBeEnabled = PresetType(16);
                        typeToBeDisabled = PresetType(13) | PresetType(14) | PresetType(15);
                        break;

                    case 10:
                        if (1 == value)
                        {
                            typeToBeEnabled = PresetType(10);
                            typeToBeDisabled = 0;
                        }
                        else
                        {
                            typeToBeEnabled = 0;
                            typeToBeDisabled = PresetType(10);
                        }
                        break;
                }

                // An ID without a case leaves both masks at zero, so nothing is sent and the
                // result stays false.
                if ((typeToBeEnabled != 0) || (typeToBeDisabled != 0))
                {
                    bRes = SetSubtype((uint)typeToBeEnabled, (uint)typeToBeDisabled, subType);
                }
            }
            return bRes;
        }

        IntPtr GetConnectionForSubPreset(SubTypeInfo subType)
        {
            return GetWFXConnection(subType.IsCapture, subType.Type, subType.EndPointInternal);
        }
        IntPtr GetConnectionForMeter(MeterInfo meter)
        {
            return GetWFXConnection(meter.IsCapture, meter.Type, meter.EndPointInternal);
        }

        /// <summary>
        /// Capture takes precedence over the type; otherwise SFX picks a C_NX handle and MFX an A
        /// render handle for the given stream. A Both type or a Both stream matches no branch and
        /// yields IntPtr.Zero, which callers treat as no connection.
        /// </summary>
        IntPtr GetWFXConnection(bool bIsCapture, Type apoType, EndPointInternal epInternal)
        {
            IntPtr wfxConnection = IntPtr.Zero;
            if (bIsCapture)
            {
                wfxConnection = this.m_WFXHandleTypeA_Capture;
            }
            else
            {
                if (Type.SFX == apoType)
                {
                    if (EndPointInternal.Game == epInternal)
                    {
                        wfxConnection = this.m_WFXHandleTypeC_NX_Game;
                    }
                    if (EndPointInternal.Chat == epInternal)
                    {
                        wfxConnection = this.m_WFXHandleTypeC_NX_Chat;
                    }
                }
                if (Type.MFX == apoType)
                {
                    if (EndPointInternal.Game == epInternal)
                    {
                        wfxConnection = this.m_WFXHandleTypeA_Render_Game;
                    }
                    if (EndPointInternal.Chat == epInternal)
                    {
                        wfxConnection = this.m_WFXHandleTypeA_Render_Chat;
                    }
                }
            }
            return wfxConnection;
        }

        /// <summary>
        /// Sends the enable mask as the type word and the disable mask as the clear word, with −1
        /// for the two leading arguments as GetSubPreset also passes; a zero connection returns
        /// false without any native call.
        /// </summary>
        bool SetSubtype(uint nSubTypeToBeEnabled, uint nSubTypeToBeDisabled, SubTypeInfo subType)
        {
            bool bRes = false;

            IntPtr targetConnection = GetConnectionForSubPreset(subType);

            // perform set
            if (IntPtr.Zero != targetConnection)
            {
                uint anFXType = 0;
                anFXType |= (nSubTypeToBeEnabled);

                bRes = MaxxAudioAPOShellCS.Native.WavesFXAPI.WavesFX_Preset_SetTypeEx(targetConnection, -1, -1, anFXType, nSubTypeToBeDisabled);
            }

            return bRes;
        }

        //get the state of a subpreset. If subpreset is part of grouped subpreset type, the return value will be true for all the subpresets of the group
        public bool GetSubPreset(uint subPresetToFind)
        {
            // Reads the connection's current type mask and tests bit n; for example, a mask of
            // 0x22 reports sub-presets 1 and 5 as on. A zero connection or a failed read returns
            // false.
            SubTypeInfo info = GetSubPresetInfo(subPresetToFind); // lookup

            bool bRes = false;
            bool bFound = false;

            //determine the state from the type set in the appropriate PFX 
            IntPtr endpoint = GetConnectionForSubPreset(info);
            if (IntPtr.Zero != endpoint)
            {
                uint anFXType = 0;

                //load the type from the FX
                bRes = MaxxAudioAPOShellCS.Native.WavesFXAPI.WavesFX_Preset_GetType(endpoint, -1, -1, ref anFXType);

                if ((anFXType & PresetType((int)subPresetToFind)) != 0)
                {
                    bFound = true;
                }
            }

            if (!bRes)
            {
                return false;
            }
            return bFound;
        }

        /// <summary>
        /// Get the render and capture endpoints
        /// </summary>
        /// <param name="renderDevices"></param>
        /// <param name="captureDevices"></param>
        /// <param name="bDisplayItems"></param>
        /// <returns></returns>
        public bool PopulateEndpointIDStrings(ref Devices renderDevices, ref Devices captureDevices, bool bDisplayItems = false)
        {
            //load dll
            if (MaxxAudioAPOShellCS.Native.WavesFXAPI.LoadDll("MaxxAudioAPOShell64.dll"))
            {
                // Uses its own temporary type A game connection carrying only the client tag, so
                // it works before Initialize and leaves the instance handles alone; that
                // connection is released after both lists are read. The method returns true even
                // when the load or the connection fails, leaving the lists as they were passed in.
                IntPtr wfx = MaxxAudioAPOShellCS.Native.WavesFXAPI.WavesFX_Initialize("MaxxAudioClientTB", (int)(MaxxAudioAPOShellCS.Native.WavesFXAPI.WAVES_CONNECTION_TYPE.A), "GAME");
                if (IntPtr.Zero != wfx)
                {
                    LoadDeviceList(wfx, (uint)MaxxAudioAPOShellCS.Native.WavesFXAPI.WAVES_GET_CHUNK_ID.A_GET_ENDPOINTS, ref renderDevices, bDisplayItems);

                    LoadDeviceList(wfx, (uint)MaxxAudioAPOShellCS.Native.WavesFXAPI.WAVES_GET_CHUNK_ID.Capture_A_GET_ENDPOINTS, ref captureDevices, bDisplayItems);
                    MaxxAudioAPOShellCS.Native.WavesFXAPI.WavesFX_Uninitialize(wfx);
                }
            }
            return true;
        }

        public PreviewImage GetCameraPreviewImage()
        {
            try
            {
                // Exceptions, such as a missing shared section, are written to the console and
                // rethrown.
                return _CameraPreviewImage.GetPreviewImage();
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
                throw ex;
            }
        }

        public bool PopulateCameraDeviceList(ref CameraDevices cameraDevices)
        {
            bool bSts = false;

            // Needs the C_NX game connection; without it the method returns false and leaves
            // cameraDevices unchanged.
            if (IntPtr.Zero != (this.m_WFXHandleTypeC_NX_Game))
            {
                try
                {
                    //initialize data
                    IntPtr ptrCamDevList = IntPtr.Zero;
                    UInt64 nCamDevListSize = 0;

                    //get the chunk into the camera devices chunk
                    bSts = MaxxAudioAPOShellCS.Native.WavesFXAPI.WavesFX_GetChunk(this.m_WFXHandleTypeC_NX_Game, (uint)MaxxAudioAPOShellCS.Native.WavesFXAPI.WAVES_GET_CHUNK_ID.CAMERA_DEVICE_LIST, ptrCamDevList, ref nCamDevListSize);

                    // The first call passes a null buffer and only reports the count. The buffer
                    // is then sized as count × struct size, 260 bytes per camera under ANSI
                    // marshaling, so 3 cameras take 780 bytes.
                    if (bSts && (0 < nCamDevListSize))
                    {
                        ptrCamDevList = Marshal.AllocHGlobal((int)(nCamDevListSize) * Marshal.SizeOf(typeof(CameraDevice)));
                    }

                    //perform the actual get the first time
                    if (IntPtr.Zero != ptrCamDevList)
                    {
                        // The second call fills the buffer; entries lie back to back from its
                        // start with no leading count word, unlike the endpoint list.
                        if (MaxxAudioAPOShellCS.Native.WavesFXAPI.WavesFX_GetChunk(this.m_WFXHandleTypeC_NX_Game, (uint)MaxxAudioAPOShellCS.Native.WavesFXAPI.WAVES_GET_CHUNK_ID.CAMERA_DEVICE_LIST, ptrCamDevList, ref nCamDevListSize))
                        {
                            int nDeviceStructSize = Marshal.SizeOf<CameraDevice>(new CameraDevice());

                            // populate the device array
                            cameraDevices.Count = (int)nCamDevListSize;
                            cameraDevices.aCameraDevices = new CameraDevice[nCamDevListSize];

                            for (int i = 0; i < (int)(nCamDevListSize); i++) //loop over the cameras
                            {
                                int iDevice4Offset = nDeviceStructSize * i;
                                IntPtr ptrDevice = new IntPtr(ptrCamDevList.ToInt64() + iDevice4Offset);
                                cameraDevices.aCameraDevices[i] = (CameraDevice)Marshal.PtrToStructure(ptrDevice, typeof(CameraDevice));
                            }

                            // True only when at least one camera was read.
                            bSts = (0 < cameraDevices.aCameraDevices.Length);
                        }

                        // Freed whether or not the second call succeeded.
                        Marshal.FreeHGlobal(ptrCamDevList);
                    }
                }
                catch (Exception ex)
                {
                    Console.WriteLine(ex.Message);
                    throw ex;
                }
            }
            return bSts;
        }

        /// <summary>
        /// Reads the meter's GUI parameter (for example 50002 for meter 1) to confirm its
        /// connection answers, discards that value, and returns the registered array. That array is
        /// the same pinned instance that was registered, not a copy, so its contents can change
        /// after return. Returns null when the connection is zero or the read fails; an ID outside
        /// the meter table throws.
        /// </summary>
        public float[] GetMeterValues( APIMeterValueType meterType)
        {            
            double result = 0;
            MeterInfo info = GetMeterInfo((uint)(meterType));
            IntPtr targetConnection = GetConnectionForMeter(info);

            float[] returnValue = null;

            if (IntPtr.Zero != targetConnection)
            {
                if (Convert.ToBoolean(MaxxAudioAPOShellCS.Native.WavesFXAPI.WavesFX_GetParameter(targetConnection, (uint)info.GUIParam, ref result)))
                {
                    // query share memory to copy the latest data, do not call WavesFX_VendorSpecific unless absolutely necessary
                    returnValue = GetMeterShareData(meterType);
                }
            }
            return returnValue;
        }
        /// <summary>
        /// Needs all five connections, and replaces the array dictionary on each call that gets
        /// past that check. It returns only the result of the last registration, so failures of the
        /// first two are not reported.
        /// </summary>
        private bool RegisterMeters()
        {
            if (!IsInitialized())
            {
                return false;
            }
            // instead of query memory every time, query it once, register callback to enable notification, and copy data out from callback function.
            _metersShareData = new Dictionary<APIMeterValueType, float[]>();
            RegisterMeterArray(APIMeterValueType.Meter_NX_MainHeadPosition);
            RegisterMeterArray(APIMeterValueType.Meter_NX_TrackingStatus);
            return RegisterMeterArray(APIMeterValueType.Meter_BLE_ConnectionStatus);
        }

        /// <summary>
        /// Allocates ArrayLength floats, pins them so their address stays fixed while the handle
        /// lives, and passes that address and its byte length (4 × ArrayLength, so 16 for meter 1)
        /// to the connection along with the meter ID. The array and its pin are stored before the
        /// native call, so UnRegisterMeters frees the pin even if registration fails.
        /// </summary>
        private bool RegisterMeterArray(APIMeterValueType meterType)
        {
            MeterInfo info = GetMeterInfo((uint)(meterType));
            IntPtr targetConnection = GetConnectionForMeter(info);
            if (IntPtr.Zero == targetConnection)
            {
                return false;
            }

            float[] shareMemory = new float[info.ArrayLength];
            _metersShareData[meterType] = shareMemory;
            GCHandle gch = GCHandle.Alloc(shareMemory, GCHandleType.Pinned);
            _metersUnManagedBuffers[meterType] = gch;

            IntPtr data = Marshal.UnsafeAddrOfPinnedArrayElement(shareMemory, 0);
            // get the raw byte buffer
            uint dataLength = (uint)(sizeof(float) * shareMemory.Length);

            return MaxxAudioAPOShellCS.Native.WavesFXAPI.WavesFX_VendorSpecific(targetConnection, (uint)MaxxAudioAPOShellCS.Native.WavesFXAPI.WAVES_GET_CHUNK_ID.REGISTER_GUI_MEMORY, (uint)meterType, data, dataLength);
        }

        /// <summary>
        /// Frees every pin and empties the pin table; the array dictionary is left as it is, so
        /// arrays already returned stay ordinary managed arrays.
        /// </summary>
        private void UnRegisterMeters()
        {
            if (null != _metersUnManagedBuffers)
            {
                foreach (var pair in _metersUnManagedBuffers)
                {
                    pair.Value.Free();
                }
                _metersUnManagedBuffers.Clear();
            }
        }

        // Query Nx and BLE meters
        private float[] GetMeterShareData(APIMeterValueType meterType)
        {
            // Throws for a meter that the last RegisterMeters run did not register.
            float[] data;
            if (_metersShareData.TryGetValue(meterType, out data))
            {
                return data;
            }
            throw new Exception("Meter " + meterType.ToString() + " not supported");
        }

        /// <summary>
        /// Fills devices from the given chunk and, when asked, prints them numbered from 1 in the
        /// form "1. name: id"; an empty list prints nothing, not even the heading.
        /// </summary>
        void LoadDeviceList(IntPtr wfx, uint nDeviceType, ref Devices devices, bool bDisplayItems)
        {
            if (IntPtr.Zero != (wfx))
            {
                PopulateEndpointIDStrings(wfx, nDeviceType, ref devices);
                if (bDisplayItems)
                {
                    if (0 >= devices.Count)
                    {
                        return;
                    }
                    if ((uint)MaxxAudioAPOShellCS.Native.WavesFXAPI.WAVES_GET_CHUNK_ID.A_GET_ENDPOINTS == nDeviceType)
                    {
                        Console.WriteLine("Render devices:");
                    }
                    else
                    {
                        Console.WriteLine("Capture devices:");
                    }

                    for (int i = 0; i < devices.Count; i++)
                    {
                        Console.WriteLine(string.Format("\t{0}. {1}: {2}", i + 1, devices.aDevices[i].FriendlyName,
                            devices.aDevices[i].EndpointIDString));
                    }
                }
            }
        }

        /// <summary>
        /// populate the devices structure array
        /// </summary>
        /// <param name="wfx">open connection type A</param>
        /// <param name="nChunkType">type of chunk</param>
        /// <param name="devices">resultant devices structure</param>
        /// <returns></returns>
        bool PopulateEndpointIDStrings(IntPtr wfx, uint nChunkType, ref Devices devices)
        {
            // Two-call pattern: the first call with a null buffer reports the byte size, the
            // buffer is allocated to that size, and a second call fills it. The buffer holds a
            // 4-byte device count followed by fixed 520-byte records, so record i begins at 4 +
            // 520 × i (byte 1,044 for the third). Returns true only if at least one device was
            // read; the buffer is freed either way, and exceptions are logged and rethrown.
            bool bSts = false;
            try
            {
                //initialize data
                IntPtr intPtr = IntPtr.Zero;
                UInt64 nDataSize = 0;

                //get the chunk into the devices chunk
                bSts = MaxxAudioAPOShellCS.Native.WavesFXAPI.WavesFX_GetChunk(wfx, nChunkType, intPtr, ref nDataSize);

                if (bSts && (0 < nDataSize))
                {
                    intPtr = Marshal.AllocHGlobal((int)(nDataSize));
                }

                //perform the actual get the first time
                if (IntPtr.Zero != intPtr)
                {
                    if (MaxxAudioAPOShellCS.Native.WavesFXAPI.WavesFX_GetChunk(wfx, nChunkType, intPtr, ref nDataSize))
                    {
                        //get the device count and move on to the elements
                        int nDeviceCount = (int)Marshal.PtrToStructure(intPtr, typeof(int));
                        int nDeviceStructSize = Marshal.SizeOf<Device>(new Device());

                        // populate the device array
                        devices.Count = nDeviceCount;
                        devices.aDevices = new Device[nDeviceCount];

                        for (int i = 0; i < nDeviceCount; i++)
                        {
                            int iDevice4Offset = 4 + nDeviceStructSize * i;
                            IntPtr ptrDevice = new IntPtr(intPtr.ToInt64() + iDevice4Offset);
                            devices.aDevices[i] = (Device)Marshal.PtrToStructure(ptrDevice, typeof(Device));
                        }

                        bSts = (0 < devices.aDevices.Length);
                    }

                    Marshal.FreeHGlobal(intPtr);
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
                throw ex;
            }
            return bSts;
        }

        /// <summary>
        /// Recovers the instance by unmarshaling the user-data pointer into CallBackData and
        /// checking that its data field holds a WavesAPI. The ID goes through Convert.ToInt32,
        /// which throws for values above int.MaxValue, and any exception is logged and rethrown.
        /// </summary>
        private static void WAVES_CALLBACK_PARAMETER_CHANGED(uint nFuture, double dFuture, IntPtr pUserData)
        {
            try
            {
                // convert to struct
                object callbackData = System.Runtime.InteropServices.Marshal.PtrToStructure(pUserData, typeof(MaxxAudioAPOShellCS.Native.WavesFXAPI.CallBackData));

                if (callbackData.GetType() == typeof(MaxxAudioAPOShellCS.Native.WavesFXAPI.CallBackData))
                {
                    MaxxAudioAPOShellCS.Native.WavesFXAPI.CallBackData _callBack = (MaxxAudioAPOShellCS.Native.WavesFXAPI.CallBackData)callbackData;
                    if (_callBack.data.GetType() == typeof(WavesAPI))
                    {
                        ((WavesAPI)(_callBack.data)).OnValueCallbackFromAPIToLayer(Convert.ToInt32(nFuture), dFuture);
                    }
                }
            }
            catch (Exception ex)
            {
                // debug
                Console.WriteLine(ex.Message);
                throw ex;
            }
        }

        /// <summary>
        /// Dispatches by ID: 50003 raises CameraDeviceChangeCallback, and 50006 raises
        /// IMUSearchingCallback, where a nonzero value means the search is still running and 0
        /// means it is done. Other IDs are ignored. Each event is raised only when a handler is
        /// attached, and the console message is written either way.
        /// </summary>
        private void OnValueCallbackFromAPIToLayer(int parameter, double value)
        {
            if (parameter.Equals(50003))
            {
                if (this.CameraDeviceChangeCallback != null)
                {
                    this.CameraDeviceChangeCallback(value);
                }
                Console.WriteLine("Number Of Camera Devices Change");
            }
            else if (parameter.Equals(50006))
            {
                if (this.IMUSearchingCallback != null)
                {
                    this.IMUSearchingCallback(value);
                }
                if (0 != value)
                {
                    Console.WriteLine(string.Format("Searching IMU Devices...{0}", value));
                }
                else
                {
                    Console.WriteLine("Done searching IMU Devices");
                }
            }
        }
#endregion //API functions

        /// <summary>
        /// Bit for a sub-preset ID, computed as 1 &lt;&lt; n: 5 gives 32 and 16 gives 65,536. C#
        /// masks an int shift count to 5 bits, so an ID above 31 would wrap around.
        /// </summary>
        private static int PresetType(int _index_)
        {
            return 1 << _index_;
        }
    }
}
