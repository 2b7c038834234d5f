/*
 * Collects WPF hosting options through chained calls and turns them into a
 * WpfApplicationContext<T>. Without calls the defaults are no lifetime propagation, the default
 * ShutdownMode value (OnLastWindowClose), and no shared service provider. Each Build call creates
 * a new context from the current settings.
 */
using System;
using System.Windows;

namespace Altevex.WPF.WpfApplication.Hosting
{
    public class WpfContextBuilder
    {
        private bool _propagateLifetimeToHost;
        /// <summary>
        /// Left unset, this holds the enum's zero value, OnLastWindowClose.
        /// </summary>
        private ShutdownMode _shutdownMode;
        private bool _shouldUseCommonServiceProvider = false;

        public WpfContextBuilder PropagateLifetimeToHost()
        {
            _propagateLifetimeToHost = true;
            return this;
        }

        public WpfContextBuilder WithShutdownMode(ShutdownMode shutdownMode)
        {
            _shutdownMode = shutdownMode;
            return this;
        }

        public WpfContextBuilder UseCommonServiceProvider()
        {
            _shouldUseCommonServiceProvider = true;
            return this;
        }

        /// <summary>
        /// The provider is used only when UseCommonServiceProvider was called; otherwise it is
        /// ignored.
        /// </summary>
        public IWpfApplicationContext Build<T>(IServiceProvider provider) where T : Application, new()
        {
            var c = new WpfApplicationContext<T>()
            {
                PropagateLifetimeToHost = _propagateLifetimeToHost,
                ShutdownMode = _shutdownMode,
            };

            if (_shouldUseCommonServiceProvider)
            {
                c.UseCommonServiceProvider(provider);
            }

            return c;
        }
    }
}
