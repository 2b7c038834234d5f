using System;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Metadata;
using Microsoft.EntityFrameworkCore.Migrations;
using Altevex.BackgroundProcess.LocalData;

namespace Altevex.BackgroundProcess.Migrations
{
    [DbContext(typeof(DeviceConfigStorageContext))]
    [Migration("20210525183620_InitialCreate")]
    partial class InitialCreate
    {
        protected override void BuildTargetModel(ModelBuilder modelBuilder)
        {
#pragma warning disable 612, 618
            modelBuilder.HasAnnotation("ProductVersion", "3.1.15");

            modelBuilder.Entity("Altevex.BackgroundProcess.LocalData.DeviceConfigurationCache", b =>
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
#pragma warning restore 612, 618
        }
    }
}
