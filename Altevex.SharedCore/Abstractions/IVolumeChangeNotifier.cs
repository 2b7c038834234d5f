namespace Altevex.SharedCore.Abstractions
{
    public interface IVolumeChangeNotifier
    {
        /// <summary>
        /// pid is an int here, while other contracts use string product IDs.
        /// </summary>
        void NotifyVolumeChange(int pid, double newVolume, bool muteStatus, VolumeChangeSource source);
    }

    public enum VolumeChangeSource
    {
        Headset,
        Microphone,
        /// <summary>
        /// Other names: Output is the headset, Input the microphone.
        /// </summary>
        Output = Headset,
        Input = Microphone
    }
}
