/*
 * Adds the StoredDeviceConfiguration table for the DeviceConfigurationCache entity, keyed by a
 * Guid Id, and removes it again on rollback. Up and Down are exact inverses, so reverting drops
 * the table with every cached row. BuildTargetModel records the whole model as it stands once this
 * migration is applied, including the SoftwareFunctions mapping that Up leaves untouched, and EF
 * reads it to work out later differences.
 */
using System;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using Altevex.Infrastructure.LocalData.Storage;

namespace Altevex.Infrastructure.Migrations
{
    [DbContext(typeof(LocalProfilesContext))]
    [Migration("20210329144308_AddLocalConfigCacheTable")]
    public class AddLocalConfigCacheTable : Migration
    {
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // DevicePid and Payload accept null, while Timestamp and ConfigurationType do not, so
            // every row must supply those two.
            migrationBuilder.CreateTable(
                name: "StoredDeviceConfiguration",
                columns: table => new
                {
                    Id = table.Column<Guid>(nullable: false),
                    DevicePid = table.Column<string>(nullable: true),
                    Timestamp = table.Column<DateTimeOffset>(nullable: false),
                    ConfigurationType = table.Column<int>(nullable: false),
                    Payload = table.Column<string>(nullable: true)
                },
                constraints: table => { table.PrimaryKey("PK_StoredDeviceConfiguration", x => x.Id); });
        }

        protected override void Down(MigrationBuilder migrationBuilder)
        {
            migrationBuilder.DropTable(
                name: "StoredDeviceConfiguration");
        }

        protected override void BuildTargetModel(ModelBuilder modelBuilder)
        {
            modelBuilder
                .HasAnnotation("ProductVersion", "3.1.13");

            modelBuilder.Entity("Altevex.Infrastructure.LocalData.Storage.Models.DeviceConfigurationCache", b =>
            {
                // Guid and DateTimeOffset values both go into SQLite TEXT columns, and the Guid Id
                // is produced by EF when the entity is added rather than by the database.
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
                // SoftwareFunction is owned by SoftwareFunctionAssignment and shares its
                // SoftwareFunctions row. Its shadow key SoftwareFunctionAssignmentId is both its
                // primary key and its foreign key to the owner, so each assignment holds at most
                // one function and that function's columns sit in the same row as ButtonNr and
                // Pid.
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

                        b1.HasKey("SoftwareFunctionAssignmentId");

                        b1.ToTable("SoftwareFunctions");

                        b1.WithOwner()
                            .HasForeignKey("SoftwareFunctionAssignmentId");
                    });
            });
        }
    }
}
