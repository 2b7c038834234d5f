/*
 * Checks the running background process's container and database against what the start needs.
 * Three tests resolve services from the shared host: the profile repository must come wrapped in
 * the headset export decorator. Paired reader and writer interfaces must resolve to one instance.
 * The SQLite file must contain a table for every entity type of DeviceConfigStorageContext.
 */
using System.Linq;
using System.Reflection;
using Altevex.BackgroundProcess.DeviceCallback.Events;
using Altevex.BackgroundProcess.DeviceProfiles.Abstractions;
using Altevex.BackgroundProcess.DeviceProfiles.Services;
using Altevex.BackgroundProcess.LocalData;
using Altevex.SharedCore.Abstractions;
using Altevex.SharedCore.Messaging.Channels;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;
using Xunit;

namespace Altevex.Tests.BackgroundProcess
{
    /// <summary>
    /// The rules the start rests on: registrations resolve as ServiceCompositionRoot says, and the
    /// database has every table of its context.
    /// </summary>
    [Collection(BackgroundProcessCollection.Name)]
    public class CompositionTests
    {
        private readonly BackgroundProcessHost _host;

        public CompositionTests(BackgroundProcessHost host)
        {
            _host = host;
        }

        [Fact]
        public void Profile_updates_go_through_the_headset_export_decorator_to_the_repository()
        {
            var repository = _host.Host.Services.GetRequiredService<IUpdateProfileRepository>();
            // Reflection finds the decorator's one private instance field of type
            // IUpdateProfileRepository. Single throws if the decorator has none or two. GetValue
            // throws before the IsType check if the resolved object is not the decorator at all.
            var inner = typeof(HeadphonesConfigurationExportDecorator).GetFields(BindingFlags.Instance | BindingFlags.NonPublic)
                .Single(f => f.FieldType == typeof(IUpdateProfileRepository)).GetValue(repository);

            Assert.IsType<HeadphonesConfigurationExportDecorator>(repository);
            Assert.IsType<DeviceProfileRepository>(inner);
        }

        [Fact]
        public void Mapped_services_are_the_instances_they_are_mapped_to()
        {
            var services = _host.Host.Services;

            // One shared instance behind both interfaces is what lets the reader see what the
            // writer wrote.
            Assert.Same(services.GetRequiredService<IPortNegotiationWriter>(), services.GetRequiredService<IPortNegotiationReader>());
            Assert.Same(services.GetRequiredService<ICommandChannelWriter<DeviceStatusChangedEvent>>(), services.GetRequiredService<ICommandChannelReader<DeviceStatusChangedEvent>>());
        }

        [Fact]
        public void The_database_has_every_table_of_its_context()
        {
            using var context = _host.Host.Services.GetRequiredService<DeviceConfigStorageContext>();
            var connection = context.Database.GetDbConnection();
            // GetDbConnection does not open the connection, so it is opened by hand before the raw
            // query.
            connection.Open();
            using var command = connection.CreateCommand();
            // sqlite_master is SQLite's own catalog of tables.
            command.CommandText = "SELECT name FROM sqlite_master WHERE type = 'table'";
            using var reader = command.ExecuteReader();
            var tables = new System.Collections.Generic.List<string>();
            while (reader.Read())
            {
                tables.Add(reader.GetString(0));
            }

            // Only missing tables fail. Extra tables in the file are allowed.
            Assert.All(context.Model.GetEntityTypes().Select(e => e.GetTableName()), table => Assert.Contains(table, tables));
        }
    }
}
