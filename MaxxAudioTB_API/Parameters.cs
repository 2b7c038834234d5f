/*
 * Integer identifiers for adjustable audio and head-tracking settings, grouped by feature: game
 * boosts, spatial presets, two ten-band equalizers, microphone gate and boost, and camera or
 * sensor tracking. They are plain compile-time constants, so callers pass or compare the numbers
 * directly. Members marked internal can be used only inside this assembly.
 */
namespace MaxxAudioTB_API
{
    public class Parameters
    {
        /// <summary>
        /// The dialog boost pair is written in decimal (150 and 151, that is 0x96 and 0x97), unlike
        /// the hexadecimal values around it.
        /// </summary>
        public const int GameDialogBoostOnOff = 150;
        public const int GameDialogBoostIntensity = 151;
        public const int GameTrebleBoostOnOff = 0x000009;
        public const int GameTrebleBoostIntensity = 0x000007;
        public const int GameBassBoostOnOff = 0x000006;
        public const int GameBassBoostIntensity = 0x000004;
        public const int GameStereoWidenerOnOff = 0x00000D;
        public const int SHHVolume = 0x00000AE1;

        public const int WavesNxPresetsAmbience = 0x000007FF;
        public const int WavesNxPresetsStereoAngle = 0x0000096E;
        public const int WavesNxPresetsSurroundAngle = 0x0000096F;
        public const int WavesNxSweetSpot = 0x000007FC;
        
        /// <summary>
        /// Game EQ band identifiers step by 10: band 1 is 0x2F (47), band 2 is 0x39 (57), and so on
        /// up to band 10 at 0x89 (137).
        /// </summary>
        public const int GameEQBand1Gain = 0x00002f;
        public const int GameEQBand2Gain = 0x000039;
        public const int GameEQBand3Gain = 0x000043;
        public const int GameEQBand4Gain = 0x00004d;
        public const int GameEQBand5Gain = 0x000057;
        public const int GameEQBand6Gain = 0x000061;
        public const int GameEQBand7Gain = 0x00006b;
        public const int GameEQBand8Gain = 0x000075;
        public const int GameEQBand9Gain = 0x00007f;
        public const int GameEQBand10Gain = 0x000089;

        /// <summary>
        /// Microphone EQ bands use the same stride of 10, running from 0x48F (1167) to 0x4E9
        /// (1257).
        /// </summary>
        public const int MicrophoneEQBand1Gain = 0x00048F;
        public const int MicrophoneEQBand2Gain = 0x000499;
        public const int MicrophoneEQBand3Gain = 0x0004A3;
        public const int MicrophoneEQBand4Gain = 0x0004AD;
        public const int MicrophoneEQBand5Gain = 0x0004B7;
        public const int MicrophoneEQBand6Gain = 0x0004C1;
        public const int MicrophoneEQBand7Gain = 0x0004CB;
        public const int MicrophoneEQBand8Gain = 0x0004D5;
        public const int MicrophoneEQBand9Gain = 0x0004DF;
        public const int MicrophoneEQBand10Gain = 0x0004E9;
        
        public const int GameChatMix = 0x000AD4;
        public const int NoiseGateOnOff = 0x00045C;
        public const int NoiseGateThreshold = 0x000462;
        public const int MicBoostIntensity = 0x000461;

        // WavesNX
        public const int NxHeadCircumference = 0x000968;
        public const int NxHeadInterAuralArc = 0x000969;
        public const int CameraTracking = 0x000974;

        /// <summary>
        /// Tracking identifiers occupy 0xC350 (50000) through 0xC357 (50007); TrackingRate holds
        /// the highest value even though it is declared before TrackingMode.
        /// </summary>
        public const int NxCameraDevice = 0x0000C350;
        /// <summary>
        /// Callers outside this assembly cannot use the internal identifiers; the public ones in
        /// this block are the camera device, tracking rate, tracking mode and connection state.
        /// </summary>
        internal const int NxTrackerStatus = 0x0000C351;
        internal const int NxMainHeadChanged = 0x0000C352;
        internal const int NumOfCameraDevices = 0x0000C353;
        public const int TrackingRate = 0x0000C357;
        public const int TrackingMode = 0x0000C354;

        public const int BLEConnectionState = 0x0000C355;
        internal const int SearchIMUDevices = 0x0000C356;


    }
}
