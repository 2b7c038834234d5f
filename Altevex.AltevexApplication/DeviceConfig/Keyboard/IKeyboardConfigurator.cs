/*
 * Reads a keyboard's configuration by device Guid into a KeyboardConfiguration.
 */
using System;
using System.Threading.Tasks;

using Altevex.AltevexApplication.DeviceConfig.Keyboard.Models;

namespace Altevex.AltevexApplication.DeviceConfig.Keyboard;

public interface IKeyboardConfigurator
{
    Task<KeyboardConfiguration> GetConfiguration(Guid deviceId);
}
