/*
 * Turns encoder wheel events from a device callback channel into software audio adjustments, and
 * runs as a hosted background service. For each wheel event it loads the device's active profile
 * and finds the function assigned to that wheel's button. The third byte of that function's code
 * picks a software function type. The matching Change method reads the current level from the
 * device's audio communicator, moves it one step, clamps it to 0..1 and writes it back. It usually
 * also switches the feature on. Every handled event ends with the resulting value being broadcast
 * to all SignalR clients, or 0 when nothing was changed.
 */
using Microsoft.AspNetCore.SignalR;
using Microsoft.Extensions.Hosting;
using Altevex.BackgroundProcess.DeviceCallback;
using Altevex.BackgroundProcess.DeviceCallback.Events;
using Altevex.BackgroundProcess.DeviceProfiles.Abstractions;
using Altevex.BackgroundProcess.KeyAssignment;
using Altevex.BackgroundProcess.SignalR;
using Altevex.SharedCore.Abstractions;
using Altevex.SharedCore.Abstractions.SignalR;
using Altevex.SharedCore.Entities;
using Altevex.SharedCore.Messaging.Channels;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace Altevex.BackgroundProcess.Services
{
    public class SoftwareFunctionService : BackgroundService
    {
        /// <summary>
        /// Gives the per-device audio communicator for a PID; every Change method gets it again for
        /// each event rather than caching it here.
        /// </summary>
        private readonly IAudioDeviceHandler _audioDeviceHandler;
        private readonly ICommandChannelReader<DeviceCallbackEvent> _deviceCallbackChannel;
        private readonly IReadOnlyProfileRepository _repository;
        /// <summary>
        /// Pushes each wheel result to every connected client of the device callback hub.
        /// </summary>
        private readonly IHubContext<DeviceCallbackHub, IDeviceCallbackHubClient> _callbackHub;

        public SoftwareFunctionService(IAudioDeviceHandler audioDeviceHandler, ICommandChannelReader<DeviceCallbackEvent> deviceCallbackChannel, IReadOnlyProfileRepository repository, IHubContext<DeviceCallbackHub, IDeviceCallbackHubClient> callbackHub)
        {
            _audioDeviceHandler = audioDeviceHandler;
            _deviceCallbackChannel = deviceCallbackChannel;
            _repository = repository;
            _callbackHub = callbackHub;
        }

        protected override async Task ExecuteAsync(CancellationToken stoppingToken)
        {
            // HandleChannelItem is the per-event callback, and stoppingToken is passed so the
            // host's shutdown reaches the reader.
            var deviceCallbackTask = _deviceCallbackChannel.ReadFromChannelAndHandle(HandleChannelItem, stoppingToken);

            // Waiting on the reader task keeps ExecuteAsync, and so the service, running for as
            // long as the reader does.
            await Task.WhenAll(deviceCallbackTask);
        }

        /// <summary>
        /// Both catch blocks swallow exceptions from the profile lookup, the device calls or the
        /// hub send, so this handler returns to the reader without throwing.
        /// </summary>
        private async Task HandleChannelItem(DeviceCallbackEvent command)
        {
            // Any other action type, such as a plain button press, is ignored and nothing is
            // broadcast.
            if (command.ActionType != CallbackActionType.EncoderWheel) return;

            try
            {
                var activeProfile = await _repository.GetActiveDeviceProfile(command.DevicePid);
                // A null configuration is mapped to the NotFound sentinel, so one comparison
                // covers both the missing and the not-found case.
                var configuration = activeProfile.AssignmentConfiguration ?? AssignmentProfileConfiguration.NotFound;

                if (configuration != AssignmentProfileConfiguration.NotFound)
                {
                    // The lookup key pairs the wheel's ButtonNr with 0; when no assignment exists,
                    // GetValueOrDefault yields null and the event is dropped silently.
                    var assignment = configuration.FunctionAssignments.GetValueOrDefault(new AssignmentLookupKey(command.ButtonNr, 0));
                    if (assignment != null)
                    {
                        // GetBytes follows the machine's byte order. On a little-endian machine,
                        // index 2 holds bits 16 to 23 of FunctionCode, e.g. 0x00030000 gives bytes
                        // 00 00 03 00 and type 3.
                        var functionCode = BitConverter.GetBytes(assignment.Function.FunctionCode);
                        var functionType = functionCode[2];
                        // The cast does not check the byte, so a value that matches no case below
                        // leaves newOutputVal at 0 and still broadcasts.
                        SoftwareFunctionType softwareFunctionType = (SoftwareFunctionType)functionType;

                        // Stays 0 when no case matches or the chosen handler throws, and that 0 is
                        // what clients receive.
                        double newOutputVal = 0;
                        try
                        {
                            switch (softwareFunctionType)
                            {
                                case SoftwareFunctionType.Mute:
                                    // The Mute type does not toggle mute; it steps the Windows
                                    // input volume and unmutes the input.
                                    newOutputVal = await ChangeMicVolume(command.DevicePid, command.EncoderWheelValue);
                                    break;
                                case SoftwareFunctionType.BassBoost:
                                    newOutputVal = await ChangeBassBoostLevel(command.DevicePid, command.EncoderWheelValue);
                                    break;
                                case SoftwareFunctionType.TrebleBoost:
                                    newOutputVal = await ChangeTrebleBoostLevel(command.DevicePid, command.EncoderWheelValue);
                                    break;
                                case SoftwareFunctionType.MicMonitor:
                                    newOutputVal = await ChangeMicMonitor(command.DevicePid, command.EncoderWheelValue);
                                    break;
                                case SoftwareFunctionType.ChatMixer:
                                    newOutputVal = await ChangeChatMix(command.DevicePid, command.EncoderWheelValue);
                                    break;
                                case SoftwareFunctionType.DialogLevel:
                                    newOutputVal = await ChangeDialogLevel(command.DevicePid, command.EncoderWheelValue);
                                    break;
                                case SoftwareFunctionType.SuperHumanHearing:
                                    newOutputVal = await ChangeSuperHumanHearing(command.DevicePid, command.EncoderWheelValue);
                                    break;
                                case SoftwareFunctionType.NoiseGate:
                                    newOutputVal = await ChangeNoiseGateLevel(command.DevicePid, command.EncoderWheelValue);
                                    break;
                            }
                        }
                        catch (Exception ex)
                        {

                        }
                        finally
                        {
                            // Being in finally, the message goes out even after a handler failure,
                            // carrying the last value assigned.
                            await _callbackHub.Clients.All.SendEncoderWheelCallback(new EncoderWheelSignalRMessage(command.DevicePid, softwareFunctionType, newOutputVal));
                        }
                    }
                }
            }
            catch { }
        }

        /// <summary>
        /// Every Change method has the same contract: a null wheel value returns 0 without touching
        /// the device, otherwise it returns the clamped level it wrote.
        /// </summary>
        private async Task<double> ChangeNoiseGateLevel(string pid, WheelValue? encoderWheelValue)
        {
            if (encoderWheelValue == null) return 0;

            var audioComm = await _audioDeviceHandler.GetOrCreate(pid);

            var noiseGateLevel = await audioComm.GetNoiseGateLevel();

            double newNoiseGateLevel = ChangeValue(noiseGateLevel, encoderWheelValue.Value);

            await audioComm.SetNoiseGateLevel(newNoiseGateLevel);
            // The gate is switched on after the level is written, so a turn also turns the feature
            // on, even when it is already at 0.
            await audioComm.SetNoiseGateOnOff(true);

            return newNoiseGateLevel;
        }

        private async Task<double> ChangeBassBoostLevel(string pid, WheelValue? encoderWheelValue)
        {
            if (encoderWheelValue == null) return 0;

            var audioComm = await _audioDeviceHandler.GetOrCreate(pid);

            var bassBoostLevel = await audioComm.GetBassBoostLevel();

            double newBassBoostLevel = ChangeValue(bassBoostLevel, encoderWheelValue.Value);

            await audioComm.SetBassBoostLevel(newBassBoostLevel);
            // The bass boost is switched on after the level is written, so any turn leaves the
            // effect active.
            await audioComm.SetBassBoostOnOff(true);

            return newBassBoostLevel;
        }

        private async Task<double> ChangeMicVolume(string pid, WheelValue? encoderWheelValue)
        {
            if (encoderWheelValue == null) return 0;

            var audioComm = await _audioDeviceHandler.GetOrCreate(pid);

            var micLevel = await audioComm.GetWindowsDeviceInputVolume();

            double newMicVolume = ChangeValue(micLevel, encoderWheelValue.Value);

            // The input is unmuted before the volume is set, so turning the wheel always makes the
            // microphone audible again.
            await audioComm.SetWindowsDeviceInputMute(false);
            await audioComm.SetWindowsDeviceInputVolume(newMicVolume);

            return newMicVolume;
        }

        private async Task<double> ChangeMicMonitor(string pid, WheelValue? encoderWheelValue)
        {
            if (encoderWheelValue == null) return 0;

            var audioComm = await _audioDeviceHandler.GetOrCreate(pid);

            var monitorLevel = await audioComm.GetMicMonitor();

            double newMicMonitor = ChangeValue(monitorLevel, encoderWheelValue.Value);

            await audioComm.SetMicMonitor(newMicMonitor);
            // Monitoring is activated after the new level is stored.
            await audioComm.SetMicMonitorActive(true);

            return newMicMonitor;
        }

        private async Task<double> ChangeTrebleBoostLevel(string pid, WheelValue? encoderWheelValue)
        {
            if (encoderWheelValue == null) return 0;

            var audioComm = await _audioDeviceHandler.GetOrCreate(pid);

            var trebleLevel = await audioComm.GetTrebleBoostLevel();

            var newTrebleBoostLevel = ChangeValue(trebleLevel, encoderWheelValue.Value);

            await audioComm.SetTrebleBoostLevel(newTrebleBoostLevel);
            // The treble boost is switched on after the level is written, so any turn leaves the
            // effect active.
            await audioComm.SetTrebleBoostOnOff(true);

            return newTrebleBoostLevel;
        }

        private async Task<double> ChangeSuperHumanHearing(string pid, WheelValue? encoderWheelValue)
        {
            if (encoderWheelValue == null) return 0;

            var audioComm = await _audioDeviceHandler.GetOrCreate(pid);

            var trebleLevel = await audioComm.GetSuperHumanHearingLevel();

            var newTrebleBoostLevel = ChangeValue(trebleLevel, encoderWheelValue.Value);

            // Unlike the other handlers, this one activates the feature before writing the level,
            // and it passes 1 as the active flag.
            await audioComm.SetSuperHumanHearingActive(1);
            await audioComm.SetSuperHumanHearingLevel(newTrebleBoostLevel);

            return newTrebleBoostLevel;
        }

        private async Task<double> ChangeDialogLevel(string pid, WheelValue? encoderWheelValue)
        {
            if (encoderWheelValue == null) return 0;

            var audioComm = await _audioDeviceHandler.GetOrCreate(pid);

            var dialogueLevel = await audioComm.GetGameDialogueBoostLevel();

            var newDialogueBoostLevel = ChangeValue(dialogueLevel, encoderWheelValue.Value);

            // Dialogue boost is switched on with 1d before the level is written.
            await audioComm.SetGameDialogueBoost(1d);
            await audioComm.SetGameDialogueBoostLevel(newDialogueBoostLevel);

            return newDialogueBoostLevel;
        }

        private async Task<double> ChangeChatMix(string pid, WheelValue? encoderWheelValue)
        {
            if (encoderWheelValue == null) return 0;

            var audioComm = await _audioDeviceHandler.GetOrCreate(pid);

            var chatMix = await audioComm.GetChannelMix();

            var newChatMixVal = ChangeValue(chatMix, encoderWheelValue.Value);

            // Only the mix is written; there is no on/off switch for this function.
            await audioComm.SetChannelMix(newChatMixVal);

            return newChatMixVal;
        }

        /// <summary>
        /// WheelDown subtracts the shared step size and any other wheel value adds it, then the
        /// result is clamped to minVal..maxVal, which defaults to 0..1. If the step were 0.05 and
        /// the old value 0.02, WheelDown would give -0.03 and return 0.
        /// </summary>
        private double ChangeValue(double oldValue, WheelValue encoderWheelValue, double minVal = 0, double maxVal = 1)
        {
            var newValue = encoderWheelValue == WheelValue.WheelDown ? oldValue - SharedStaticFields.EncoderWheelStepSize : oldValue + SharedStaticFields.EncoderWheelStepSize;

            return Math.Clamp(newValue, minVal, maxVal);
        }
    }
}
