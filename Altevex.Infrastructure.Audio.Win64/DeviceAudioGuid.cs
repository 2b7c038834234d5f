/*
 * Resolves a headset name to Windows Core Audio endpoints through NAudio. Among active endpoints
 * it takes the render and capture devices whose friendly name contains any given name, ignoring
 * case. It records their IDs and forwards their volume notifications through one callback tagged
 * Input or Output.
 */
using Microsoft.Extensions.Logging;
using Altevex.SharedCore.Abstractions;
using NAudio.CoreAudioApi;
using System;
using System.Linq;

namespace Altevex.Infrastructure.Audio.Win64
{
    public class DeviceAudioGuid
    {
        MMDeviceEnumerator _enumMMDevice = new MMDeviceEnumerator();
        private MMDevice _renderDevice; // playback
        private MMDevice _captureDevice; // record
        private readonly Action<double, bool, VolumeChangeSource> _volumeChangeAction;
        public string RenderDeviceID { get; }
        public string CaptureDeviceID { get; }

        public DeviceAudioGuid(Action<double, bool, VolumeChangeSource> volumeChangeAction, string friendlyName, params string[] additionalNames)
        {
            _volumeChangeAction = volumeChangeAction;

            // friendlyName is appended after any extra names and duplicates are dropped; with no
            // extras the list holds just friendlyName.
            var names = additionalNames.ToList();
            names.Add(friendlyName);
            var namesToUse = names.Distinct();
            foreach (var device in _enumMMDevice.EnumerateAudioEndPoints(DataFlow.All, DeviceState.Active))
            {
                if (namesToUse.Any(x => device.DeviceFriendlyName.Contains(x, StringComparison.InvariantCultureIgnoreCase)))
                {
                    if (device.DataFlow == DataFlow.Render)
                    {
                        RenderDeviceID = device.ID;
                        _renderDevice = device;
                        _renderDevice.AudioEndpointVolume.OnVolumeNotification += OnOutputVolumeNotification;
                    }
                    else if (device.DataFlow == DataFlow.Capture)
                    {
                        CaptureDeviceID = device.ID;
                        _captureDevice = device;
                        _captureDevice.AudioEndpointVolume.OnVolumeNotification += OnInputVolumeNotification;
                    }

                    // The scan stops once both IDs are set. Until then, a later matching endpoint
                    // of the same flow replaces the stored ID and also gets a handler attached. An
                    // ID with no match stays null.
                    if (RenderDeviceID is not null && CaptureDeviceID is not null) break;
                }
            }


        }

        private void OnInputVolumeNotification(AudioVolumeNotificationData data)
        {
            // MasterVolume is widened from float to double, and the callback is optional.
            _volumeChangeAction?.Invoke((double)data.MasterVolume, data.Muted, VolumeChangeSource.Input);
        }

        private void OnOutputVolumeNotification(AudioVolumeNotificationData data)
        {
            _volumeChangeAction?.Invoke((double)data.MasterVolume, data.Muted, VolumeChangeSource.Output);
        }
    }
}
