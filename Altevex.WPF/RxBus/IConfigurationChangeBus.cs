using System;
using Altevex.SharedCore.Entities.MouseConfiguration.ConfigurationChange;

namespace Altevex.WPF.RxBus
{
    /// <summary>
    /// Hands configuration changes to the device, dropping changes that a newer one of the same
    /// kind replaces within a short time. The result handler of the change that is sent is told
    /// how it went.
    /// </summary>
    public interface IConfigurationChangeBus
    {
        void ChangeDpiConfiguration(Guid id, DpiConfigurationChange change, ConfigurationResultHandler<bool> resultHandler = null);

        /// <summary>
        /// Makes the level at the given index the device's current DPI level.
        /// </summary>
        void ChangeDpiLevelConfiguration(Guid id, int selectedDpiLevel, ConfigurationResultHandler<bool> resultHandler = null);
    }
}
