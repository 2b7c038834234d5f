/*
 * Changes mouse settings through the configuration change bus and the mouse configurator, then
 * reads the whole mouse configuration back from the same configurator and compares it field by
 * field. For the keyboard, one key is written straight through the device's firmware
 * communication, and the keyboard configurator must read both layers with that key in place.
 * Changed turns the bus's callback-style result into an awaitable bool with a ten-second limit.
 * Ids the app does not list, and a device of the wrong family, end in KeyNotFoundException.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Altevex.AltevexApplication.Abstractions;
using Altevex.AltevexApplication.DeviceConfig.Keyboard;
using Altevex.AltevexApplication.DeviceConfig.Mouse;
using Altevex.SharedCore.Entities.DeviceConfiguration;
using Altevex.SharedCore.Entities.KeyAssignment;
using Altevex.SharedCore.Entities.MouseConfiguration.Configuration;
using Altevex.SharedCore.Entities.MouseConfiguration.ConfigurationChange;
using Altevex.WPF.RxBus;
using Microsoft.Extensions.DependencyInjection;
using Xunit;
using Xunit.Abstractions;

namespace Altevex.Tests.UiJobs
{
    /// <summary>
    /// The settings tab's mouse and keyboard settings: the configurators talk to the device
    /// in-process (the device library loaded by the app), so they are read back in-process.
    /// </summary>
    [Collection(UiJobsCollection.Name)]
    public class DeviceSettingsTests
    {
        private readonly UiJobsFixture _fixture;

        public DeviceSettingsTests(UiJobsFixture fixture, ITestOutputHelper output)
        {
            _fixture = fixture;
            fixture.Output = output;
        }

        [Fact]
        public async Task Mouse_settings_set_from_the_settings_tab_are_read_back_from_the_device()
        {
            var mouse = await _fixture.DeviceId(UiJobsFixture.MousePid);
            var configurator = _fixture.Services.GetRequiredService<IMouseConfigurator>();
            var bus = _fixture.Services.GetRequiredService<IConfigurationChangeBus>();

            // The DPI wheel goes through the throttled change bus, as its view model does.
            Assert.True(await Changed(handler => bus.ChangeDpiConfiguration(mouse,
                DpiConfigurationChange.CreateForSingleDpiLevel(DpiAxis.X, new LevelDpi(1, 2400)), handler)));
            // Level 3 becomes the active DPI level; the read-back below expects SensorDpi.Level to
            // be 3.
            Assert.True(await Changed(handler => bus.ChangeDpiLevelConfiguration(mouse, 3, handler)));
            Assert.True(await configurator.ChangePollingRateConfiguration(mouse, 250));
            Assert.True(await configurator.ChangeAngleSnapingConfiguration(mouse, AngleSnappingConfigurationChange.SetActive));
            Assert.True(await configurator.ChangeLiftoffDistanceConfiguration(mouse, LiftoffDistanceConfigurationChange.VeryLow));
            // Zero debounce is not carried by the application layer: it answers false and reads inactive.
            Assert.False(await configurator.ChangeZeroDebounceConfiguration(mouse, true));

            var configuration = await configurator.GetMouseConfiguration(mouse);
            // ValueX is indexed by level: level 1 was set to 2400 on the X axis.
            Assert.Equal(2400, configuration.SensorDpi.ValueX[1]);
            Assert.Equal(3, configuration.SensorDpi.Level.Value);
            Assert.Equal(250, configuration.PollingRateConfiguration.Rate);
            Assert.True(configuration.AngleSnappingConfiguration.Active);
            // The enum's numeric value is what the configuration stores as the lift-off level.
            Assert.Equal((int)LiftoffDistanceConfigurationChange.VeryLow, configuration.LiftOffDistance.Level);
            Assert.False(configuration.ZeroDebounceConfiguration.Active);

            // A device the app does not list is refused.
            await Assert.ThrowsAsync<KeyNotFoundException>(() => configurator.ChangePollingRateConfiguration(Guid.NewGuid(), 500));
        }

        [Fact]
        public async Task The_keyboard_configuration_reads_every_key_of_both_layers_from_the_device()
        {
            var keyboard = await _fixture.DeviceId(UiJobsFixture.KeyboardPid);
            // The cast to KeyboardConfigurator throws InvalidCastException if the container
            // registers a different implementation.
            var configurator = (KeyboardConfigurator)_fixture.Services.GetRequiredService<IKeyboardConfigurator>();
            var numLock = _fixture.Services.GetRequiredService<IKeyAssignmentCollection>().KeyboardKeyAssignments
                .OfType<Altevex.AltevexApplication.DeviceConfig.ButtonAssignment.Models.FunctionDescriptions.Abstractions.SimplePreset>()
                .First(preset => preset.FunctionName == "NUM LOCK");
            // The key as the device holds it (what the background process would have written).
            var device = await _fixture.Services.GetRequiredService<IDeviceStateCollections>().GetFirmwareCommunicationForPid(UiJobsFixture.KeyboardPid);
            // Key 7 on the Shift layer gets NUM LOCK's code directly, bypassing the configurator,
            // so the read below proves the value comes from the device.
            Assert.True(await device.SetKeyData(7, numLock.Code, ButtonLayers.Shift));

            var configuration = await configurator.GetConfiguration(keyboard);

            Assert.Equal(new[] { ButtonLayers.Normal, ButtonLayers.Shift }, configuration.Configuration.AssignmentLayers.Keys.OrderBy(layer => layer));
            // Both layers carry 104 entries each, one per key index.
            Assert.All(configuration.Configuration.AssignmentLayers.Values, layer => Assert.Equal(104, layer.KeyAssignments.Count));
            // The null-conditional makes an empty slot at index 7 fail the comparison instead of
            // throwing.
            Assert.Equal("NUM LOCK", configuration.Configuration.AssignmentLayers[ButtonLayers.Shift].KeyAssignments[7]?.FunctionName);
            // Automatic standby is not carried: each change answers false and it reads inactive.
            Assert.False(await configurator.ChangeAutomaticStandbyActiveState(keyboard, ActiveState.Active));
            // This configuration was read before the change attempt, so it shows the device's
            // state and not the refused change.
            Assert.False(configuration.AutomaticStandbyConfiguration.Active);

            // A mouse is no keyboard.
            await Assert.ThrowsAsync<KeyNotFoundException>(async () => await configurator.GetConfiguration(await _fixture.DeviceId(UiJobsFixture.MousePid)));
        }

        /// <summary>
        /// Builds a handler whose onSuccess completes the task with the device's answer and whose
        /// onError faults it, then hands that handler to the change call.
        /// </summary>
        private static async Task<bool> Changed(Action<ConfigurationResultHandler<bool>> change)
        {
            // RunContinuationsAsynchronously keeps the awaiting test code from running inline on
            // whichever thread invokes the handler.
            var result = new TaskCompletionSource<bool>(TaskCreationOptions.RunContinuationsAsynchronously);
            // TrySet ignores any second callback once the first has settled the task.
            change(new ConfigurationResultHandler<bool> { onSuccess = value => result.TrySetResult(value), onError = error => result.TrySetException(error) });
            // WaitAsync throws TimeoutException if neither callback fires within ten seconds.
            return await result.Task.WaitAsync(TimeSpan.FromSeconds(10));
        }
    }
}
