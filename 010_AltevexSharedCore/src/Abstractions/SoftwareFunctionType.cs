namespace Altevex.SharedCore.Abstractions
{
    /// <summary>
    /// Values from 128 up are audio wheel functions and those below are launch actions. Unknown is
    /// 255, so the value fits in one byte.
    /// </summary>
    public enum SoftwareFunctionType
    {
        Quicklaunch = 1,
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
        Unknown = 255
    }
}
