/*
 * Feeds raw 8-byte reports to DeviceStatusCallback.CallbackFunction and drains both channels to
 * see what was written where. Reports starting with 0x03 or 0xE6 give status events, and the kind
 * is chosen by byte 2. Reports starting with 0xE2 give wheel events, with the direction in byte 4.
 * One source value with byte 5 set is dropped entirely. Bad input throws and writes nothing.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Altevex.BackgroundProcess.DeviceCallback;
using Altevex.BackgroundProcess.DeviceCallback.Events;
using Altevex.SharedCore.Messaging.Channels;
using Microsoft.Extensions.Logging.Abstractions;
using Xunit;

namespace Altevex.Tests.BackgroundProcess
{
    /// <summary>
    /// The rules the pushes rest on: the device's 8-byte report, as DeviceStatusCallback hands it
    /// to DeviceEventFactory, becomes a status event (profile, DPI level, connection, battery) on
    /// the status channel or a wheel event on the callback channel.
    /// </summary>
    public class DeviceEventDecodingTests
    {
        /// <summary>
        /// xUnit builds a new instance per test, so each test starts with empty channels.
        /// </summary>
        private readonly CommandChannel<DeviceCallbackEvent> _callbackChannel = new CommandChannel<DeviceCallbackEvent>();
        private readonly CommandChannel<DeviceStatusChangedEvent> _statusChannel = new CommandChannel<DeviceStatusChangedEvent>();
        private readonly DeviceStatusCallback _callback;

        public DeviceEventDecodingTests()
        {
            _callback = new DeviceStatusCallback(_callbackChannel, _statusChannel, NullLogger<DeviceStatusCallback>.Instance);
        }

        /// <summary>
        /// Two different source bytes must both be read as a profile change taking the slot from
        /// byte 3.
        /// </summary>
        [Theory]
        [InlineData(0x20)]
        [InlineData(0x01)]
        public async Task A_profile_report_carries_the_slot_as_reported(byte source)
        {
            // Byte 0 is the report kind, byte 2 the source and byte 3 the value: here slot 2.
            await _callback.CallbackFunction(0x3a56, new byte[] { 0x03, 0, source, 2, 0, 0, 0, 0 });

            var status = Assert.Single(await Drain(_statusChannel));
            Assert.Equal(("3a56", CallbackActionType.ProfileChange, (int?)2, (int?)null, (ConnectionValue?)null),
                (status.DevicePid, status.ActionType, status.ActiveProfile, status.DpiLevel, status.ConnectionStatus));
            Assert.Empty(await Drain(_callbackChannel));
        }

        [Fact]
        public async Task A_dpi_report_carries_the_level_index()
        {
            // Source 0xB0 is a DPI change, and byte 3 (4) is the level index.
            await _callback.CallbackFunction(0x3a3a, new byte[] { 0x03, 0, 0xB0, 4, 0, 0, 0, 0 });

            var status = Assert.Single(await Drain(_statusChannel));
            Assert.Equal(("3a3a", CallbackActionType.DpiChange, (int?)4, (int?)null), (status.DevicePid, status.ActionType, status.DpiLevel, status.ActiveProfile));
        }

        [Fact]
        public async Task A_status_report_of_another_kind_is_unknown()
        {
            // Source 0x55 is unknown to both status kinds, yet each report still writes one
            // Unknown status event.
            await _callback.CallbackFunction(0x3a3a, new byte[] { 0x03, 0, 0x55, 4, 0, 0, 0, 0 });
            await _callback.CallbackFunction(0x3a3a, new byte[] { 0xE6, 0, 0x55, 0, 1, 0, 0, 0 });

            var statuses = await Drain(_statusChannel);
            Assert.Equal(2, statuses.Count);
            Assert.All(statuses, s => Assert.Equal(CallbackActionType.Unknown, s.ActionType));
        }

        [Theory]
        [InlineData(0, ConnectionValue.Disconnected)]
        [InlineData(1, ConnectionValue.Connected)]
        [InlineData(5, ConnectionValue.Connected)]
        public async Task A_link_report_is_connected_for_any_value_above_zero(byte value, ConnectionValue expected)
        {
            // Source 0x04 is the link, and byte 4 is its value. The PID comes out as four hex
            // digits, with 0x0012 written as "0012".
            await _callback.CallbackFunction(0x0012, new byte[] { 0xE6, 0, 0x04, 0, value, 0, 0, 0 });

            var status = Assert.Single(await Drain(_statusChannel));
            Assert.Equal(("0012", CallbackActionType.ConnectionStatus, (ConnectionValue?)expected), (status.DevicePid, status.ActionType, status.ConnectionStatus));
        }

        [Fact]
        public async Task A_battery_report_carries_no_value()
        {
            // Source 0x03 is the battery. Byte 4 (80) is not carried on the event.
            await _callback.CallbackFunction(0x3a3a, new byte[] { 0xE6, 0, 0x03, 0, 80, 0, 0, 0 });

            var status = Assert.Single(await Drain(_statusChannel));
            Assert.Equal((CallbackActionType.BatteryStatus, (ConnectionValue?)null, (int?)null), (status.ActionType, status.ConnectionStatus, status.ActiveProfile));
        }

        [Theory]
        [InlineData(1, CallbackActionType.EncoderWheel, WheelValue.WheelUp)]
        [InlineData(2, CallbackActionType.EncoderWheel, WheelValue.WheelDown)]
        [InlineData(3, CallbackActionType.Unknown, null)]
        public async Task A_wheel_report_goes_to_the_callback_channel_with_its_direction(byte direction, CallbackActionType type, WheelValue? wheel)
        {
            // Byte 4 gives the direction: 1 is up and 2 is down. Any other value still goes to the
            // callback channel, as Unknown with no wheel value.
            await _callback.CallbackFunction(0x3a3a, new byte[] { 0xE2, 0, 0, 0, direction, 0, 0, 0 });

            var callback = Assert.Single(await Drain(_callbackChannel));
            Assert.Equal(("3a3a", type, wheel, 0), (callback.DevicePid, callback.ActionType, callback.EncoderWheelValue, callback.ButtonNr));
            Assert.Empty(await Drain(_statusChannel));
        }

        [Fact]
        public async Task The_release_of_a_software_function_is_dropped_and_its_press_is_not()
        {
            // Source 241 with byte 5 set to 1 is dropped from both channels, on a wheel report and
            // on a status report alike.
            await _callback.CallbackFunction(0x3a3a, new byte[] { 0xE2, 0, 241, 0, 1, 1, 0, 0 });
            await _callback.CallbackFunction(0x3a56, new byte[] { 0x03, 0, 241, 2, 0, 1, 0, 0 });
            // Both channels are drained here, so the next drain sees only the press that follows.
            var afterRelease = (await Drain(_callbackChannel)).Count + (await Drain(_statusChannel)).Count;
            // The same wheel report with byte 5 at 0 passes as an ordinary wheel-up event.
            await _callback.CallbackFunction(0x3a3a, new byte[] { 0xE2, 0, 241, 0, 1, 0, 0, 0 });

            Assert.Equal(0, afterRelease);
            Assert.Equal(WheelValue.WheelUp, Assert.Single(await Drain(_callbackChannel)).EncoderWheelValue);
        }

        [Fact]
        public async Task A_report_with_an_unknown_first_byte_or_length_throws()
        {
            // 0x10 is no known report kind, and the second report has 7 bytes instead of 8. Both
            // must throw ArgumentException.
            await Assert.ThrowsAsync<ArgumentException>(() => _callback.CallbackFunction(0x3a3a, new byte[] { 0x10, 0, 0, 0, 1, 0, 0, 0 }));
            await Assert.ThrowsAsync<ArgumentException>(() => _callback.CallbackFunction(0x3a3a, new byte[] { 0xE2, 0, 0, 0, 1, 0, 0 }));

            Assert.Empty(await Drain(_callbackChannel));
            Assert.Empty(await Drain(_statusChannel));
        }

        /// <summary>
        /// Reads whatever arrives within 100 ms of the call and ends on the cancellation. Each call
        /// therefore takes about 100 ms, and an event written later is missed.
        /// </summary>
        private static async Task<List<T>> Drain<T>(CommandChannel<T> channel)
        {
            var items = new List<T>();
            using var wait = new CancellationTokenSource(100);
            try
            {
                await foreach (var item in channel.ReadAllAsync(wait.Token))
                {
                    items.Add(item);
                }
            }
            catch (OperationCanceledException)
            {
                // Nothing more was written.
            }
            return items;
        }
    }
}
