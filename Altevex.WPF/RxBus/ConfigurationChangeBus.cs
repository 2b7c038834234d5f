/*
 * Takes DPI and DPI-level change requests from callers and pushes each onto its own Rx subject,
 * throttled on the injected scheduler so that a burst of requests collapses to its latest one.
 * Once the quiet period passes, the surviving request goes to the mouse configurator, and the
 * outcome is reported through the request's optional result handler. The two streams are throttled
 * independently, so a DPI change never delays a level change. Callers return at once, and any
 * result arrives later on the scheduler's timing.
 */
using System;
using System.Reactive.Concurrency;
using System.Reactive.Subjects;
using Altevex.AltevexApplication.DeviceConfig.Mouse;
using Altevex.SharedCore.Entities.MouseConfiguration.ConfigurationChange;
using System.Reactive.Linq;
using System.Reactive.Threading.Tasks;

namespace Altevex.WPF.RxBus
{
    public class ConfigurationChangeBus : IConfigurationChangeBus
    {
        /// <summary>
        /// A request is forwarded only after this many milliseconds pass with no newer request on
        /// the same stream.
        /// </summary>
        const double DefaultEventThrottleMs = 500;
        private IMouseConfigurator _mouseConfigurator;
        /// <summary>
        /// Each request travels with its handler, so the handler of a request superseded within the
        /// window is never called.
        /// </summary>
        private readonly Subject<(ConfigurationChangeRequest<DpiConfigurationChange> changeEvent, ConfigurationResultHandler<bool> resultHandler)> _dpiSettingChangeEvent =
            new Subject<(ConfigurationChangeRequest<DpiConfigurationChange>, ConfigurationResultHandler<bool>)>();
        private readonly Subject<(ConfigurationChangeRequest<int>, ConfigurationResultHandler<bool>)> _dpiSettingLevelChangeEvent =
            new Subject<(ConfigurationChangeRequest<int>, ConfigurationResultHandler<bool>)>();
        public ConfigurationChangeBus(IScheduler scheduler, IMouseConfigurator mouseConfigurator)
        {
            _mouseConfigurator = mouseConfigurator;
            // For example, requests at 0, 200 and 400 ms forward only the 400 ms one, at about 900
            // ms.
            _dpiSettingChangeEvent
                .Throttle(TimeSpan.FromMilliseconds(DefaultEventThrottleMs), scheduler)
                .Subscribe(async (changeEvent) =>
            {
                // The catch passes configurator failures to the caller's handler instead of
                // leaving them inside the async lambda.
                try
                {
                    var success = await _mouseConfigurator.ChangeDpiConfiguration(changeEvent.changeEvent.id, changeEvent.changeEvent.change);
                    changeEvent.resultHandler?.onSuccess(success);
                }
                catch (Exception e)
                {
                    changeEvent.resultHandler?.onError(e);
                }

            });
            // The selected DPI level follows the same pattern with its own throttle, separate from
            // the DPI stream.
            _dpiSettingLevelChangeEvent.Throttle(TimeSpan.FromMilliseconds(DefaultEventThrottleMs), scheduler)
                .Subscribe(async (changeEvent) =>
                {
                    try
                    {
                        var success = await _mouseConfigurator.ChangeDpiLevelConfiguration(changeEvent.Item1.id, changeEvent.Item1.change);
                        changeEvent.Item2?.onSuccess(success);
                    }
                    catch(Exception e)
                    {
                        changeEvent.Item2?.onError(e);
                    }
                });
        }

        /// <summary>
        /// Returns immediately; the change is dropped if another DPI change arrives within the
        /// throttle window.
        /// </summary>
        public void ChangeDpiConfiguration(Guid id, DpiConfigurationChange change, ConfigurationResultHandler<bool> resultHandler = null)
        {
            _dpiSettingChangeEvent.OnNext((new ConfigurationChangeRequest<DpiConfigurationChange>
                {
                    id = id,
                    change = change
                },
                resultHandler));
        }

        public void ChangeDpiLevelConfiguration(Guid id, int selectedDpiLevel, ConfigurationResultHandler<bool> resultHandler = null)
        {
            _dpiSettingLevelChangeEvent.OnNext(( new ConfigurationChangeRequest<int>
                {
                    id = id,
                    change = selectedDpiLevel
                },
            resultHandler));
        }
    }

    public class ConfigurationChangeRequest<T>
    {
        public Guid id;
        public T change;
    }
    /// <summary>
    /// onSuccess receives the configurator's bool result, and onError receives any exception the
    /// configurator throws.
    /// </summary>
    public class ConfigurationResultHandler<T>
    {
        public delegate void onSuccessDelegate(T value);

        public delegate void onErrorDelegate(Exception e);
        public onSuccessDelegate onSuccess;
        public onErrorDelegate onError;
    }
}
