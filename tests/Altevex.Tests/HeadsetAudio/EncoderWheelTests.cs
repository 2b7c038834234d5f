using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Altevex.AltevexApplication.DeviceConfig.ButtonAssignment.Collections;
using Altevex.BackgroundProcess.DeviceCallback;
using Altevex.BackgroundProcess.DeviceCallback.Events;
using Altevex.BackgroundProcess.DeviceProfiles.Abstractions;
using Altevex.BackgroundProcess.DeviceProfiles.Models;
using Altevex.BackgroundProcess.KeyAssignment;
using Altevex.BackgroundProcess.Services;
using Altevex.BackgroundProcess.SignalR;
using Altevex.SharedCore.Abstractions;
using Altevex.SharedCore.Abstractions.SignalR;
using Altevex.SharedCore.Entities;
using Altevex.SharedCore.Entities.DeviceProfiles;
using Altevex.SharedCore.Entities.KeyAssignment;
using Altevex.SharedCore.Messaging.Channels;
using Altevex.Tests.BackgroundProcess;
using Microsoft.AspNetCore.SignalR;
using Xunit;

namespace Altevex.Tests.HeadsetAudio
{
    /// <summary>
    /// The headset's encoder wheel in the background process (SoftwareFunctionService): the
    /// software function assigned to the wheel (button 0) picks the audio setting a turn steps, read
    /// from and written to the headset's audio communication (recorded here, as the Windows audio
    /// stack is not reachable), and the new value is pushed to the UI.
    /// </summary>
    public class EncoderWheelTests
    {
        /// <summary>
        /// Each headset function the WPF app offers for the wheel (009's list, its code as the app
        /// stores it) steps its own setting: a turn up from 0.5 reads the level, writes 0.55 and
        /// switches the setting on where it has a switch; the UI gets the function and 0.55.
        /// </summary>
        [Fact]
        public async Task Each_wheel_function_of_the_app_steps_its_own_audio_setting()
        {
            var functions = AssignmentCollectionsFactory.CreateSoftwareFunctionsList().Cast<SoftwareFunction>().ToList();
            var turned = new Dictionary<SoftwareFunctionType, string>();
            foreach (var function in functions)
            {
                var (calls, pushed) = await Turn(((IKeyAssignment)function).Code, 0.5, WheelValue.WheelUp);
                Assert.Equal((function.SoftwareFunctionType, 0.55), (pushed.Type, pushed.Value));
                turned[function.SoftwareFunctionType] = calls;
            }

            Assert.Equal(new Dictionary<SoftwareFunctionType, string>
            {
                [SoftwareFunctionType.BassBoostLevel] = "GetBassBoostLevel; SetBassBoostLevel 0.55; SetBassBoostOnOff True",
                [SoftwareFunctionType.TrebleBoostLevel] = "GetTrebleBoostLevel; SetTrebleBoostLevel 0.55; SetTrebleBoostOnOff True",
                [SoftwareFunctionType.DialogLevel] = "GetGameDialogueBoostLevel; SetGameDialogueBoost 1; SetGameDialogueBoostLevel 0.55",
                [SoftwareFunctionType.GameChatMix] = "GetChannelMix; SetChannelMix 0.55",
                [SoftwareFunctionType.ShhVolume] = "GetSuperHumanHearingLevel; SetSuperHumanHearingActive 1; SetSuperHumanHearingLevel 0.55",
                [SoftwareFunctionType.MicVolume] = "GetWindowsDeviceInputVolume; SetWindowsDeviceInputMute False; SetWindowsDeviceInputVolume 0.55",
                [SoftwareFunctionType.MicMonitoring] = "GetMicMonitor; SetMicMonitor 0.55; SetMicMonitorActive True",
                [SoftwareFunctionType.NoiseGate] = "GetNoiseGateLevel; SetNoiseGateLevel 0.55; SetNoiseGateOnOff True",
            }, turned);
        }

        /// <summary>
        /// A turn steps by 0.05 and stays within the 0..1 level scale: 0.98 turned up gives 1 and
        /// 0.03 turned down gives 0.
        /// </summary>
        [Fact]
        public async Task A_turn_past_either_end_of_the_level_scale_stops_at_the_end()
        {
            var chatMix = ((IKeyAssignment)new SoftwareFunction(SoftwareFunctionType.GameChatMix, "Game & Chat Mix")).Code;

            var up = await Turn(chatMix, 0.98, WheelValue.WheelUp);
            var down = await Turn(chatMix, 0.03, WheelValue.WheelDown);

            Assert.Equal(("GetChannelMix; SetChannelMix 1", 1d), (up.Calls, up.Pushed.Value));
            Assert.Equal(("GetChannelMix; SetChannelMix 0", 0d), (down.Calls, down.Pushed.Value));
        }

        /// <summary>
        /// One wheel turn of the headset with the given function on its wheel, from the given
        /// level: the audio calls made (joined by "; ") and the message pushed to the UI.
        /// </summary>
        private static async Task<(string Calls, EncoderWheelSignalRMessage Pushed)> Turn(int functionCode, double level, WheelValue wheel)
        {
            var (audio, recorder) = CallRecorder<IAudioCommunication>.Create((method, args) =>
                method.ReturnType == typeof(Task<double>) ? Task.FromResult(level) : Task.FromResult(true));
            var (handler, _) = CallRecorder<IAudioDeviceHandler>.Create((method, args) => Task.FromResult(audio));
            var profile = new DeviceProfile(new DeviceProfileMetadata { DevicePid = "3a3b" })
            {
                AssignmentConfiguration = AssignmentProfileConfiguration.FromFunctionAssignments(new[]
                {
                    new FunctionAssignment(0, ButtonLayers.Standard, new AssignmentFunction(functionCode))
                })
            };
            var (profiles, _) = CallRecorder<IReadOnlyProfileRepository>.Create((method, args) => Task.FromResult(profile));
            var pushed = new TaskCompletionSource<EncoderWheelSignalRMessage>();
            var (client, _) = CallRecorder<IDeviceCallbackHubClient>.Create((method, args) =>
            {
                pushed.TrySetResult((EncoderWheelSignalRMessage)args[0]);
                return Task.CompletedTask;
            });
            var (clients, _) = CallRecorder<IHubClients<IDeviceCallbackHubClient>>.Create((method, args) => client);
            var (hub, _) = CallRecorder<IHubContext<DeviceCallbackHub, IDeviceCallbackHubClient>>.Create((method, args) => clients);
            var channel = new CommandChannel<DeviceCallbackEvent>();
            var service = new SoftwareFunctionService(handler, channel, profiles, hub);

            await service.StartAsync(CancellationToken.None);
            await channel.WriteAsync(new DeviceCallbackEvent("3a3b", CallbackActionType.EncoderWheel, wheel, null, null));
            var message = await pushed.Task.WaitAsync(TimeSpan.FromSeconds(10));
            await service.StopAsync(CancellationToken.None);

            return (string.Join("; ", recorder.CallLines()), message);
        }
    }
}
