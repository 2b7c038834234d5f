/*
 * Controls playback volume, microphone volume and sidetone (mic monitor) of one headset through
 * static TbWinAudio calls. Each call identifies the device by a fixed vendor id and the product id
 * stored by Initialize. Initialize must therefore run before the other methods; until then the
 * product id and part ids are 0. All methods complete synchronously and wrap their result in an
 * already finished task.
 */
using System.Threading.Tasks;

namespace Altevex.Infrastructure.Audio.Win64
{
    public class WindowsCommunication
    {
        // Define the Product ID on startup, this will be used for all the Communication functions
        private const int EvvezoVid = 7805; // Evvezo Vendor ID, the same for all devices
        /// <summary>
        /// Narrowed from the int given to Initialize. The explicit cast keeps only the low 16 bits,
        /// so 70000 would become 4464.
        /// </summary>
        private ushort _pid;
        /// <summary>
        /// These two part ids are used only by the sidetone methods.
        /// </summary>
        private uint _volumePartId;
        private uint _mutePartId;

        /// <summary>
        /// Always completes with true. Any result from InitializeCOM is not used.
        /// </summary>
        public Task<bool> Initialize(int pid, uint volumePartId, uint mutePartId)
        {
            TbWinAudio.InitializeCOM();
            _pid = (ushort)pid;
            _volumePartId = volumePartId;
            _mutePartId = mutePartId;

            return Task.FromResult(true);
        }

        public Task<bool> SetOutputVolume(double volume)
        {
            // The double is narrowed to float. The returned task carries true whatever the call
            // did.
            TbWinAudio.SetPlaybackVolume(EvvezoVid, _pid, (float)volume);
            return Task.FromResult(true);
        }
        public Task<bool> SetInputVolume(double volume)
        {
            TbWinAudio.SetMicVolume(EvvezoVid, _pid, (float)volume);
            return Task.FromResult(true);
        }
        public Task<double> GetOutputVolume()
        {
            float level = 0;
            // The level stays 0 if the call does not write to it, so 0 is returned in that case.
            TbWinAudio.GetPlaybackVolume(EvvezoVid, _pid, ref level);
            return Task.FromResult((double)level);
        }
        public Task<double> GetInputVolume()
        {
            float level = 0;
            TbWinAudio.GetMicVolume(EvvezoVid, _pid, ref level);
            return Task.FromResult((double)level);
        }
        public Task<bool> SetOutputMute(bool mute)
        {
            TbWinAudio.SetPlaybackMuted(EvvezoVid, _pid, mute);
            return Task.FromResult(true);
        }
        public Task<bool> SetInputMute(bool mute)
        {
            TbWinAudio.SetMicMuted(EvvezoVid, _pid, mute);
            return Task.FromResult(true);
        }
        public Task<bool> GetOutputMute()
        {
            bool mute = false;
            TbWinAudio.GetPlaybackMuted(EvvezoVid, _pid, ref mute);
            return Task.FromResult(mute);
        }
        public Task<bool> GetInputMute()
        {
            bool mute = false;
            TbWinAudio.GetMicMuted(EvvezoVid, _pid, ref mute);
            return Task.FromResult(mute);
        }

        public Task<bool> SetMicMonitorValue(double value)
        {
            // Sidetone calls also take the stored volume and mute part ids.
            TbWinAudio.SetSidetoneVolume(EvvezoVid, _pid, _volumePartId, _mutePartId, (float)value);
            return Task.FromResult(true);
        }
        public Task<bool> SetMicMonitorEnable(bool enable)
        {
            // TbWinAudio takes a muted flag, so enabling the monitor passes false.
            TbWinAudio.SetSidetoneMuted(EvvezoVid, _pid, _volumePartId, _mutePartId, !enable);
            return Task.FromResult(true);
        }
        public Task<double> GetMicMonitor()
        {
            float level = 0;
            TbWinAudio.GetSidetoneVolume(EvvezoVid, _pid, _volumePartId, _mutePartId, ref level);
            return Task.FromResult((double)level);
        }
        public Task<bool> GetMicMonitorEnable()
        {
            bool level = false;
            TbWinAudio.GetSidetoneMuted(EvvezoVid, _pid, _volumePartId, _mutePartId, ref level);
            // The muted flag read back is inverted so that true means enabled, matching
            // SetMicMonitorEnable.
            return Task.FromResult(!level);
        }

    }
}
