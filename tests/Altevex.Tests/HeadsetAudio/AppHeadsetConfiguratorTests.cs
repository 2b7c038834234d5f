using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Altevex.AltevexApplication.Abstractions;
using Altevex.AltevexApplication.ConfigureDevice.Profiles.Models;
using Altevex.AltevexApplication.DeviceConfig.Headset;
using Altevex.AltevexApplication.DeviceConfig.Headset.Models.Configuration;
using Altevex.AltevexApplication.DeviceConfig.Profiles.Abstractions;
using Altevex.SharedCore.Abstractions;
using Altevex.SharedCore.Entities.DeviceConfiguration;
using Altevex.SharedCore.Entities.DeviceProfiles;
using Altevex.SharedCore.Entities.DeviceProfiles.Audio;
using Altevex.Tests.BackgroundProcess;
using MediatR;
using Microsoft.Extensions.Logging.Abstractions;
using Xunit;

namespace Altevex.Tests.HeadsetAudio
{
    /// <summary>
    /// The WPF app's headset configurator (009) reads back what it sets: the headset's audio
    /// communication is a recorded one here that keeps each value a setter writes for its getter
    /// (the Windows audio stack is not reachable).
    /// </summary>
    public class AppHeadsetConfiguratorTests
    {
        /// <summary>
        /// The equalizer switch goes to the active profile and to the headset, which has no switch
        /// of its own: off as flat bands, on as the profile's bands; the configuration read from
        /// the headset then shows the state set, and so do the mute states.
        /// </summary>
        [Fact]
        public async Task The_configuration_read_from_the_headset_shows_the_equalizer_state_and_mute_states_set()
        {
            var stored = new Dictionary<string, object> { ["GetOutputEQ"] = new double[] { 1, 2, 3, 4, 5, 6, 7, 8, 9, 10 } };
            var (audio, _) = CallRecorder<IAudioCommunication>.Create((method, args) =>
            {
                if (method.ReturnType == typeof(string))
                {
                    return "endpoint";
                }
                if (method.Name.StartsWith("Set"))
                {
                    stored[method.Name.Replace("Set", "Get")] = args[0];
                }
                var type = method.ReturnType.GetGenericArguments().Single();
                var value = stored.TryGetValue(method.Name, out var kept) ? kept : type.IsValueType ? Activator.CreateInstance(type) : null;
                return typeof(Task).GetMethod(nameof(Task.FromResult)).MakeGenericMethod(type).Invoke(null, new[] { method.Name.StartsWith("Set") ? true : value });
            });
            var (devices, _) = CallRecorder<IDeviceStateCollections>.Create((method, args) =>
                method.Name == nameof(IDeviceStateCollections.GetPidFromDeviceId) ? Task.FromResult(0x3a3b) : (object)Task.FromResult(audio));
            var (mediator, _) = CallRecorder<IMediator>.Create((method, args) => Task.CompletedTask);
            var profileBands = Enumerable.Range(0, 10).ToDictionary(i => i, i => new EqualizerBand(i, -i));
            var (profiles, profileCalls) = CallRecorder<IDeviceProfileHttpClient>.Create((method, args) =>
                method.Name == nameof(IDeviceProfileHttpClient.GetActiveDeviceProfile)
                    ? Task.FromResult(new GenericDeviceProfile(new DeviceProfileMetadata(), null, new EqualizerConfiguration(true, profileBands, new SoundBoostConfiguration())))
                    : (object)Task.CompletedTask);
            var configurator = new HeadsetConfigurator(devices, mediator, NullLogger<HeadsetConfigurator>.Instance, profiles);
            var device = Guid.NewGuid();

            await configurator.ChangeWindowsInputMuteConfiguration(device, MuteState.Muted);
            await configurator.ChangeWindowsOutputMuteConfiguration(device, MuteState.Unmuted);
            await configurator.ChangeEqActiveState(device, false);
            var off = await configurator.GetConfiguration(device);
            await configurator.ChangeEqActiveState(device, true);
            var on = await configurator.GetConfiguration(device);

            Assert.Equal((MuteState.Muted, MuteState.Unmuted), (off.HeadsetSettings.VolumeConfiguration.InputMute, off.HeadsetSettings.VolumeConfiguration.OutputMute));
            Assert.Equal((false, 10), (off.EqualizerConfiguration.IsActive, off.EqualizerConfiguration.Bands.Values.Count(b => b.GainValue == 0)));
            Assert.True(on.EqualizerConfiguration.IsActive);
            Assert.Equal(profileBands.Values.Select(b => b.GainValue), on.EqualizerConfiguration.Bands.Values.Select(b => b.GainValue));
            Assert.Equal(new[] { "3a3b False", "3a3b True" }, profileCalls.CallsTo(nameof(IDeviceProfileHttpClient.UpdateEqualizerActiveState)));
        }
    }
}
