namespace Altevex.SharedCore.Abstractions
{
    /// <summary>
    /// Values from 128 up are audio wheel functions and those below are launch actions. Unknown is
    /// 255, so the value fits in one byte.
    /// </summary>
    public enum SoftwareFunctionType
    {
        Quicklaunch = 1,
        ShortcutCmdLine = 2,
        ShortcutDesktopLink = 3,
        ShortcutStartMenuLink = 4,
        OpenDocument = 5,
        OpenFolder = 6,
        OpenWebsite = 7,
        MuteMicrophone = 8,
        OpenDesktop = 9,
        MicMonitoring = 128,
        MicVolume = 129,
        BassBoostLevel = 130,
        TrebleBoostLevel = 131,
        DialogLevel = 132,
        GameChatMix = 133,
        ShhVolume = 134, // Super human hearing
        NoiseGate = 135,
        Unknown = 255,
        /// <summary>
        /// Other names for the functions above. OpenExternalProgram is Quicklaunch. Mute changes
        /// the microphone volume. The HEADSET_ names are the headset wheel functions; the mic
        /// sidetone is mic monitoring and focus assist is the dialog level.
        /// </summary>
        OpenExternalProgram = Quicklaunch,
        MicMonitor = MicMonitoring,
        Mute = MicVolume,
        BassBoost = BassBoostLevel,
        TrebleBoost = TrebleBoostLevel,
        ChatMixer = GameChatMix,
        SuperHumanHearing = ShhVolume,
        HEADSET_MIC_SIDETONE_LEVEL = MicMonitoring,
        HEADSET_MICROPHONE_VOLUME = MicVolume,
        HEADSET_BASS_BOOST = BassBoostLevel,
        HEADSET_TREBLE_BOOST = TrebleBoostLevel,
        HEADSET_FOCUS_ASSIST_LEVEL = DialogLevel,
        HEADSET_GAME_CHAT_MIX = GameChatMix,
        HEADSET_SUPERHUMAN_HEARING_VOLUME = ShhVolume,
        HEADSET_NOISE_GATE_LEVEL = NoiseGate
    }
}
