/*
 * Holds the current model of DeviceConfigStorageContext. EF Core compares this model with the
 * context's model when it generates the next migration, so any difference between the two becomes
 * that migration's Up and Down. The model is identical to the target model in the
 * AddProfilesAndMacros Designer file, which means no change is pending after that migration.
 * Entities are named by their type name as a string, so the snapshot does not depend on the entity
 * classes compiling.
 */
using System;
using Altevex.BackgroundProcess.LocalData;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;

namespace Altevex.BackgroundProcess.Migrations
{
    [DbContext(typeof(DeviceConfigStorageContext))]
    partial class DeviceConfigStorageContextModelSnapshot : ModelSnapshot
    {
        protected override void BuildModel(ModelBuilder modelBuilder)
        {
#pragma warning disable 612, 618
            // Records the version of the EF Core tools that wrote this snapshot. It has no effect
            // on the schema.
            modelBuilder.HasAnnotation("ProductVersion", "10.0.15");

            // The entity is addressed by its full type name. If the class is renamed or moved,
            // this string no longer matches, and the next generated migration will show the
            // change.
            modelBuilder.Entity("Altevex.BackgroundProcess.KeyAssignment.Macros.MacroDBRecord", b =>
                {
                    // The Guid key is generated by EF Core on add and stored in a TEXT column.
                    b.Property<Guid>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("TEXT");

                    b.Property<string>("MacroData")
                        .HasColumnType("TEXT");

                    b.Property<string>("Name")
                        .HasColumnType("TEXT");

                    // This key corresponds to PK_MacroRecords in the migration.
                    b.HasKey("Id");

                    // The unique index on the nullable Name column, which appears in the migration
                    // as IX_MacroRecords_Name.
                    b.HasIndex("Name")
                        .IsUnique();

                    // The table name is set explicitly, so renaming the class does not rename the
                    // table.
                    b.ToTable("MacroRecords");
                });

            // This table is part of the model but is not created by AddProfilesAndMacros.
            modelBuilder.Entity("Altevex.BackgroundProcess.LocalData.DeviceConfigurationCache", b =>
                {
                    b.Property<Guid>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("TEXT");

                    // The int property is stored as an SQL INTEGER.
                    b.Property<int>("ConfigurationType")
                        .HasColumnType("INTEGER");

                    b.Property<string>("DevicePid")
                        .HasColumnType("TEXT");

                    b.Property<string>("Payload")
                        .HasColumnType("TEXT");

                    // The DateTimeOffset value is kept in a TEXT column.
                    b.Property<DateTimeOffset>("Timestamp")
                        .HasColumnType("TEXT");

                    b.HasKey("Id");

                    b.ToTable("StoredDeviceConfiguration");
                });

            modelBuilder.Entity("Altevex.BackgroundProcess.LocalData.Entities.ConfigurationProfileRecord", b =>
                {
                    b.Property<Guid>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("TEXT");

                    // IsRequired is what makes the migration create DevicePid as NOT NULL.
                    // Removing it would make the next migration alter the column to nullable.
                    b.Property<string>("DevicePid")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    b.Property<string>("DeviceProfile")
                        .HasColumnType("TEXT");

                    // The bool is stored as an INTEGER column, and the filter of the index below
                    // tests that column.
                    b.Property<bool>("IsCurrentProfile")
                        .HasColumnType("INTEGER");

                    b.Property<Guid>("ProfileId")
                        .HasColumnType("TEXT");

                    b.HasKey("Id");

                    b.HasIndex("ProfileId")
                        .IsUnique();

                    // Both the column pair and the filter must match
                    // IX_DeviceProfiles_DevicePid_IsCurrentProfile. Otherwise the next migration
                    // drops the index and creates it again.
                    b.HasIndex("DevicePid", "IsCurrentProfile")
                        .IsUnique()
                        .HasFilter("[IsCurrentProfile] is True");

                    b.ToTable("DeviceProfiles");
                });
#pragma warning restore 612, 618
        }
    }
}
