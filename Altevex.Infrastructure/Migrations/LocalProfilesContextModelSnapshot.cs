/*
 * Records the model of LocalProfilesContext as the migrations currently describe it, and EF
 * compares this against the context to find what changed when a new migration is added. It matches
 * the target model of AddLocalConfigCacheTable entry for entry, so the context model has not moved
 * since that migration. Editing it by hand would make the next migration's differences wrong.
 */
using System;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Altevex.Infrastructure.LocalData.Storage;

namespace Altevex.Infrastructure.Migrations
{
    [DbContext(typeof(LocalProfilesContext))]
    class LocalProfilesContextModelSnapshot : ModelSnapshot
    {
        protected override void BuildModel(ModelBuilder modelBuilder)
        {
            modelBuilder
                .HasAnnotation("ProductVersion", "3.1.13");

            modelBuilder.Entity("Altevex.Infrastructure.LocalData.Storage.Models.DeviceConfigurationCache", b =>
            {
                b.Property<Guid>("Id")
                    .ValueGeneratedOnAdd()
                    .HasColumnType("TEXT");

                b.Property<int>("ConfigurationType")
                    .HasColumnType("INTEGER");

                b.Property<string>("DevicePid")
                    .HasColumnType("TEXT");

                b.Property<string>("Payload")
                    .HasColumnType("TEXT");

                b.Property<DateTimeOffset>("Timestamp")
                    .HasColumnType("TEXT");

                b.HasKey("Id");

                b.ToTable("StoredDeviceConfiguration");
            });

            // The assignment is declared in two blocks: the first maps its own columns and key to
            // SoftwareFunctions, and the second attaches the owned SoftwareFunction, whose columns
            // go into that same table.
            modelBuilder.Entity("Altevex.Infrastructure.LocalData.Storage.SoftwareFunctionAssignment", b =>
            {
                b.Property<int>("Id")
                    .ValueGeneratedOnAdd()
                    .HasColumnType("INTEGER");

                b.Property<int>("ButtonNr")
                    .HasColumnType("INTEGER");

                b.Property<int>("Pid")
                    .HasColumnType("INTEGER");

                b.HasKey("Id");

                b.ToTable("SoftwareFunctions");
            });

            modelBuilder.Entity("Altevex.Infrastructure.LocalData.Storage.SoftwareFunctionAssignment", b =>
            {
                b.OwnsOne("Altevex.AltevexApplication.Models.KeyAssignmentModels.SoftwareFunctions.SoftwareFunction",
                    "Function", b1 =>
                    {
                        b1.Property<int>("SoftwareFunctionAssignmentId")
                            .HasColumnType("INTEGER");

                        b1.Property<string>("AdditionalInfo")
                            .HasColumnType("TEXT");

                        b1.Property<string>("FunctionName")
                            .HasColumnType("TEXT");

                        b1.Property<int>("SoftwareFunctionType")
                            .HasColumnType("INTEGER");

                        // Because the foreign key also serves as the owned key, each assignment is
                        // limited to one function. Any change to OwnsOne in the context needs a
                        // new migration so that this block stays in step.
                        b1.HasKey("SoftwareFunctionAssignmentId");

                        b1.ToTable("SoftwareFunctions");

                        b1.WithOwner()
                            .HasForeignKey("SoftwareFunctionAssignmentId");
                    });
            });
        }
    }
}
