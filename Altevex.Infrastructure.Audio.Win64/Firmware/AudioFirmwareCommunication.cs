/*
 * Talks to a USB HID audio device. Initialize finds the writable interface that matches a vendor
 * and product id, then starts a background loop that reads reports and never stops on its own.
 * That loop passes each report to ProcessPayload, which updates the cached connection status and
 * the two level bytes. The public getters and setters only write commands and then read or ignore
 * those cached fields, so each of them needs Initialize to have finished first. Both setters send
 * nothing while the cached status is Disconnected.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Device.Net;
using Hid.Net.Windows;
using Altevex.SharedCore.Entities;

namespace Altevex.Infrastructure.Audio.Win64.Firmware
{
    public class AudioFirmwareCommunication
    {
        /// <summary>
        /// Set only by Initialize and null until then, so every other method depends on Initialize
        /// having run.
        /// </summary>
        private IDevice _hidDevice;
        /// <summary>
        /// Raw level bytes from the last successful settings reply; the read loop writes them and
        /// the getters read them.
        /// </summary>
        private byte _micMonitorLevelSetting;
        private byte _toneVolumeLevelSetting;

        private Task _hidReaderTask;

        /// <summary>
        /// Written by the read loop from status reports, settings replies or any read exception,
        /// and read by the public calls.
        /// </summary>
        private DeviceState.ConnectionStatus _connectionStatus;

        /// <summary>
        /// The offsets below index into the 64-byte reports that ProcessPayload handles.
        /// </summary>
        private const byte Success = 0x02;
        private const int SuccessIndex = 3;
        private const byte ConnectionStatusCommand = 0xE6;
        private const byte GetSettingsCommand = 0xA1;
        private const byte ConnectionStatusValueIndex = 4;
        private const byte HeadsetConnectedValue = 0x05;

        private const int GetSettingsResponse_PayloadStart = 4;
        private const int GetSettingResponse_MicMontorLevelIndex = 5;
        private const int GetSettingResponse_ToneLevelIndex = 6;
        private const int GetSettingResponse_ConnectionStatusIndex = 11;

        private CancellationToken _readTaskCancellationToken;

        public async Task<bool> Initialize(int pid, int vid)
        {
	       
            WindowsHidDeviceFactory.Register(null,null);

            var hidDeviceFilter = new List<FilterDeviceDefinition>
            {
                new FilterDeviceDefinition
                {
                    DeviceType=DeviceType.Usb,
                    VendorId = Convert.ToUInt32(vid),
                    ProductId = Convert.ToUInt32(pid),
                }
            };

            // Only the first filter is used, and the First call below throws
            // InvalidOperationException when no matching definition has a non-zero write buffer.
            var hidDevices = await DeviceManager.Current.GetConnectedDeviceDefinitionsAsync(hidDeviceFilter.First());
            // The device which has a non-zero WriteBufferSize is the control interface
            IDevice device = DeviceManager.Current.GetDevice(hidDevices.First(x => x.WriteBufferSize != 0));

            _hidDevice = device;

            await _hidDevice.InitializeAsync();

            // The token comes from a local source that nothing else holds, so the read loop runs
            // until the process ends.
            var cancellationTokenSource = new CancellationTokenSource();
            _readTaskCancellationToken = cancellationTokenSource.Token;
            // Reads one report at a time and waits 10 ms between reads. A failed read is logged
            // and marks the device Disconnected, and the loop then keeps trying.
            _hidReaderTask = Task.Run(async () =>
            {
                while (!_readTaskCancellationToken.IsCancellationRequested)
                {
                    try
                    {
                        var result = await _hidDevice.ReadAsync();
                        ProcessPayload(result);
                    }
                    catch (Exception ex)
                    {
                        System.Console.WriteLine(ex.Message);
                        _connectionStatus = DeviceState.ConnectionStatus.Disconnected;
                    }
                    await Task.Delay(10);
                }
            }, _readTaskCancellationToken);

            // Returns as soon as the loop has started, before any report has been read, so the
            // cached status still holds the field's initial value.
            return true;
        }

        /// <summary>
        /// Sends a settings request and returns the cached status at once without waiting for the
        /// reply. The reply updates the field later, so a change only appears on a later call.
        /// </summary>
        public async Task<DeviceState.ConnectionStatus> GetConnectionStatus(int pid)
        {
            await _hidDevice.WriteAsync(StaticFirmwareCommunicationValues.GetDeviceSettingsCommand.PadTo64BitArray());
            return _connectionStatus;
        }

        public async Task<double> GetMicMonitor(int pid)
        {
            // Divides the byte cached from an earlier reply. For example, a stored 12 over
            // MicMonitorMaxValue 24 gives 0.5. Returns 0 when the cached status is Disconnected.
            return await GetAllDeviceSettings()
                ? (double) _micMonitorLevelSetting / StaticFirmwareCommunicationValues.MicMonitorMaxValue  
                : 0;
        }

        public async Task<double> GetToneVolume(int pid)
        {
            if (_connectionStatus == DeviceState.ConnectionStatus.Disconnected)
                return 0;

            return await GetAllDeviceSettings()
                ? (double)_toneVolumeLevelSetting / StaticFirmwareCommunicationValues.ToneVolumeMaxValue
                : 0;
        }

        public async Task<bool> SetMicMonitor(int pid, double micMonitorLevel)
        {
            if (_connectionStatus == DeviceState.ConnectionStatus.Disconnected)
                return false;
            // Scales a level from 0 to 1 to the device range and truncates. For example, 0.5 × 24
            // = 12, and 0.3 × 24 = 7.2 becomes 7.
            var microphoneMonitorValue =
                (byte) (StaticFirmwareCommunicationValues.AsDouble(StaticFirmwareCommunicationValues.MicMonitorMaxValue) * micMonitorLevel);

            var command = StaticFirmwareCommunicationValues.MicMonitorLevelCommand.PadTo64BitArray();
            // The value goes in the first byte after the 4-byte command prefix, which is index 4;
            // the rest of the report stays zero.
            command[StaticFirmwareCommunicationValues.MicMonitorLevelCommand.Length] = microphoneMonitorValue;
            await _hidDevice.WriteAsync(command);
            return true;
        }

        public async Task<bool> SetToneVolume(int pid, double toneVolumeLevel)
        {
            if (_connectionStatus == DeviceState.ConnectionStatus.Disconnected)
                return false;

            // Uses OtherToneVolumeMaxValue, which is 11. For example, a level of 0.5 gives 5.5,
            // truncated to 5.
            var toneVolumeValue =
                (byte)(StaticFirmwareCommunicationValues.AsDouble(StaticFirmwareCommunicationValues.OtherToneVolumeMaxValue) * toneVolumeLevel);

            var command = StaticFirmwareCommunicationValues.OtherToneLevelCommand.PadTo64BitArray();
            command[StaticFirmwareCommunicationValues.OtherToneLevelCommand.Length] = toneVolumeValue;

            await _hidDevice.WriteAsync(command);
            return true;
        }

        /// <summary>
        /// Only writes the request. A true result means the request was sent, not that new values
        /// have arrived.
        /// </summary>
        private async Task<bool> GetAllDeviceSettings()
        {
            if (_connectionStatus == DeviceState.ConnectionStatus.Disconnected)
                return false;

            await _hidDevice.WriteAsync(StaticFirmwareCommunicationValues.GetDeviceSettingsCommand.PadTo64BitArray());
            return true;
        }

        /// <summary>
        /// Handles only 64-byte reports, with byte 0 choosing the handler; reports of any other
        /// length are logged and ignored.
        /// </summary>
        private void ProcessPayload(byte[] payload)
        {
            System.Console.WriteLine(string.Join(", ", payload.ToList().ConvertAll(x => x.ToString("x2"))));

            if (payload.Length == 64)
            {
                if (payload[0] == ConnectionStatusCommand)
                {
                    
                    var currentState = payload[ConnectionStatusValueIndex] > 0
                        ? DeviceState.ConnectionStatus.Connected
                        : DeviceState.ConnectionStatus.Disconnected;

                    // This check runs before the field is updated, so the follow-up command goes
                    // out only on a change from Disconnected to Connected, not on every status
                    // report.
                    if (_connectionStatus == DeviceState.ConnectionStatus.Disconnected &&
                        currentState == DeviceState.ConnectionStatus.Connected)
                    {
                        FinishInitialization();
                    }

                    _connectionStatus = currentState;

                }

                if (payload[0] == GetSettingsCommand)
                {
                    // The fields change only when byte 3 holds Success; otherwise the previous
                    // cached values stay.
                    if (payload[SuccessIndex] == Success)
                    {
                        _connectionStatus = payload[GetSettingResponse_ConnectionStatusIndex] > 0
                            ? DeviceState.ConnectionStatus.Connected
                            : DeviceState.ConnectionStatus.Disconnected;
                        _micMonitorLevelSetting = payload[GetSettingResponse_MicMontorLevelIndex];
                        _toneVolumeLevelSetting = payload[GetSettingResponse_ToneLevelIndex];
                    }
                }
            }
        }

        private void FinishInitialization()
        {
            // This write is not awaited, so the read loop carries on without waiting for it to
            // finish.
            _hidDevice.WriteAsync(StaticFirmwareCommunicationValues.MicMonitorEncoderDisableCommand.PadTo64BitArray());
        }
    }
}
