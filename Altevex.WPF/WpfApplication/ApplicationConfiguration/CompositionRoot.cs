/*
 * Registers container services through a DryIoc registrator; the constructor runs all
 * registration, and RegisterChannels adds five in-process command channels, one per message type.
 * Each channel is a singleton stored under its writer interface, and its reader interface is
 * mapped onto that same registration, so producers and consumers of one message type share one
 * channel object. IsMediatorHandler builds a type filter that picks out MediatR handler and
 * pre-processor interfaces.
 */
using System;
using DryIoc;
using MediatR;
using MediatR.Pipeline;
using Altevex.Infrastructure.LocalData;
using Altevex.Infrastructure.LocalData.Storage.EfCore;
using Altevex.AltevexApplication.BackgroundUpdateCheck.Commands;
using Altevex.AltevexApplication.DeviceMetadata;
using Altevex.AltevexApplication.ExecuteProcess.Commands;
using Altevex.AltevexApplication.FirmwareUpdate.Commands;
using Altevex.SharedCore.Messaging.Channels;
using Altevex.WPF.EventHandling.SoftwareUpdateEvents;

namespace Altevex.WPF.WpfApplication.ApplicationConfiguration
{
    public partial class CompositionRoot
    {
        /// <summary>
        /// All registration happens during construction, so the registrator must accept
        /// registrations when this object is created.
        /// </summary>
        public CompositionRoot(IRegistrator registrator)
        {
            RegisterServices(registrator);
        }

        /// <summary>
        /// The same two steps repeat for each message type: register CommandChannel&lt;T&gt; as a
        /// singleton writer, then map the reader onto it.
        /// </summary>
        private static void RegisterChannels(IRegistrator registrator)
        {
            registrator.Register<ICommandChannelWriter<CheckForDeviceUpdateCommand>,
                CommandChannel<CheckForDeviceUpdateCommand>>(Reuse.Singleton);
            // RegisterMapping makes the reader resolve through the writer's registration, so both
            // interfaces yield one singleton instance. A separate Register call for the reader
            // would give it its own channel, and the writers' messages would never reach it.
            registrator.RegisterMapping<ICommandChannelReader<CheckForDeviceUpdateCommand>,
                ICommandChannelWriter<CheckForDeviceUpdateCommand>>();

            registrator.Register<ICommandChannelWriter<FirmwareUpdateCheckBackgroundRequest>,
                CommandChannel<FirmwareUpdateCheckBackgroundRequest>>(Reuse.Singleton);
            registrator.RegisterMapping<ICommandChannelReader<FirmwareUpdateCheckBackgroundRequest>,
                ICommandChannelWriter<FirmwareUpdateCheckBackgroundRequest>>();

            registrator.Register<ICommandChannelWriter<ExecuteProcessBackgroundRequest>,
                CommandChannel<ExecuteProcessBackgroundRequest>>(Reuse.Singleton);
            registrator.RegisterMapping<ICommandChannelReader<ExecuteProcessBackgroundRequest>,
                ICommandChannelWriter<ExecuteProcessBackgroundRequest>>();

            registrator.Register<ICommandChannelWriter<ScheduledUpdateCheckCommand>,
                CommandChannel<ScheduledUpdateCheckCommand>>(Reuse.Singleton);
            registrator.RegisterMapping<ICommandChannelReader<ScheduledUpdateCheckCommand>,
                ICommandChannelWriter<ScheduledUpdateCheckCommand>>();


            registrator.Register<ICommandChannelWriter<UserNotificationRequiredEvent>,
                CommandChannel<UserNotificationRequiredEvent>>(Reuse.Singleton);
            registrator.RegisterMapping<ICommandChannelReader<UserNotificationRequiredEvent>,
                ICommandChannelWriter<UserNotificationRequiredEvent>>();
        }

        /// <summary>
        /// Returns a filter on service types: a type passes only if it is an interface whose
        /// generic definition sits in MediatR's notification-handler or request-pre-processor
        /// namespace.
        /// </summary>
        private static Func<Type, bool> IsMediatorHandler()
        {
            Func<Type, bool> isInMediatrNamespace = type =>
            {
                // For a non-generic type GetGenericDefinitionOrNull yields null, so @namespace is
                // null and both comparisons fail. For
                // INotificationHandler<ConnectedDeviceAddedNotification> the definition is
                // INotificationHandler<>, whose namespace matches the first comparison.
                var @namespace = type.GetGenericDefinitionOrNull()?.Namespace;
                return @namespace == typeof(INotificationHandler<>).Namespace ||
                       @namespace == typeof(IRequestPreProcessor<>).Namespace;
            };

            // Registrator.Interfaces runs first, so concrete classes and base types are rejected
            // before any namespace check.
            return type => Registrator.Interfaces(type) && isInMediatrNamespace(type);
        }
    }
}
