/*
 * Implements the volume change notifier with a method that accepts every notification and does
 * nothing with it.
 */
namespace Altevex.BackgroundProcess.Services
{
    public class DummyVolumeChangeNotifier : Altevex.SharedCore.Abstractions.IVolumeChangeNotifier
    {
        #region Methods

        public void NotifyVolumeChange(int pid, double newVolume, bool muteStatus, Altevex.SharedCore.Abstractions.VolumeChangeSource source)
        {
        }

        #endregion
    }
}
