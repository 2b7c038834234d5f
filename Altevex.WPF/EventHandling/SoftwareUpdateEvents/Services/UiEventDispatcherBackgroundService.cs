/*
 * Runs in the background: it waits a configured startup delay, then, if the app dispatcher is to
 * be used, polls every 2.5 seconds until the WPF application dispatcher exists, and then hands
 * each user notification event read from the command channel to HandleUserEvent. For each event it
 * gets a workflow factory for the payload from the factory provider, builds the workflow, and
 * awaits it to completion. It runs the workflow on the UI thread through the dispatcher when
 * UseAppDispatcher is set, and on the current thread otherwise. Exceptions from building or
 * running a workflow are logged and not rethrown.
 */
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;
using Altevex.AltevexApplication.SoftwareUpdate.WorkflowAbstractions;
using Altevex.SharedCore.Messaging.Channels;
using Altevex.WPF.Abstractions;
using Altevex.WPF.EventHandling.SoftwareUpdateEvents.Services.Configuration;
using System;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading;

namespace Altevex.WPF.EventHandling.SoftwareUpdateEvents.Services
{
    /// <summary>
    /// Listens to user notification events and dispatches an event handler on the UI thread.
    /// </summary>
    public class UiEventDispatcherBackgroundService : BackgroundService
    {
        private readonly ICommandChannelReader<UserNotificationRequiredEvent> _channel;
        private readonly ILogger<UiEventDispatcherBackgroundService> _logger;
        private readonly UiNotificationServiceOptions _options;
        private readonly IWorkflowFactoryProvider _workflowFactoryProvider;

        /// <summary>
        /// Read again on every access, so it stays null until a WPF Application exists and is never
        /// cached.
        /// </summary>
        private Dispatcher _dispatcher => Application.Current?.Dispatcher;

        public UiEventDispatcherBackgroundService(
            ICommandChannelReader<UserNotificationRequiredEvent> channel,
            ILogger<UiEventDispatcherBackgroundService> logger,
            IOptions<UiNotificationServiceOptions> options,
            IWorkflowFactoryProvider workflowFactoryProvider)
        {
            _channel = channel;
            _logger = logger;
            _options = options.Value;

            _workflowFactoryProvider = workflowFactoryProvider;
        }

        /// <inheritdoc/>
        protected override async Task ExecuteAsync(CancellationToken stoppingToken)
        {
            // Get an initial delay shorter than the schedule + interval configured
            await Task.Delay(_options.NotificationStartupDelayMs);

            if (_options.UseAppDispatcher)
            {
                // Polling only stops when the dispatcher appears; cancelling stoppingToken makes
                // Task.Delay throw and ends ExecuteAsync before the channel is read.
                while (_dispatcher == null)
                {
                    await Task.Delay(2500, stoppingToken).ConfigureAwait(false);
                }
            }

            // As soon as the first payload is available to read, begin processing it on the ui thread
            await _channel.ReadFromChannelAndHandle(
                HandleUserEvent,
                stoppingToken);
        }

        private async Task HandleUserEvent(UserNotificationRequiredEvent arg)
        {
            // The factory is obtained outside the try, so only building and running the workflow
            // fall under the catch below; for an unsupported payload type the
            // NotSupportedException is thrown by workflowFactory() and is logged there.
            Func<IAwaitableWorkflow> workflowFactory = _workflowFactoryProvider.CreateWorkflowFactory(arg.Payload);
            try
            {
                // For a firmware event seen again within the deduplication window, this is an
                // EmptyWorkflow rather than a real update flow.
                IAwaitableWorkflow workflow = workflowFactory();

                if (_options.UseAppDispatcher)
                {
                    // The async lambda becomes a Func<Task>, so Invoke runs it on the UI thread up
                    // to its first await and returns its Task; awaiting that Task waits for the
                    // whole workflow before the next event is handled.
                    await _dispatcher.Invoke(async () =>
                    {
                        await workflow.StartAndAwaitAsync().ConfigureAwait(false);
                    });
                }
                else
                {
                    _logger.LogWarning("No dispatcher available, starting workflow on the current thread. This should happen only in tests");
                    await workflow.StartAndAwaitAsync().ConfigureAwait(false);
                }
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "An error occured during the workflow execution");
            }
        }
    }
}
