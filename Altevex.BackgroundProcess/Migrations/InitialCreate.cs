/*
 * Creates the StoredDeviceConfiguration table when the migration is applied and drops it when
 * reverted, so Up and Down undo each other. Each row holds a Guid key, a device pid, a timestamp,
 * an integer configuration type and a text payload.
 */
using System;
using Microsoft.EntityFrameworkCore.Migrations;

namespace Altevex.BackgroundProcess.Migrations
{
    public partial class InitialCreate : Migration
    {
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // Only DevicePid and Payload may be null.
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
                constraints: table =>
                {
                    // Id is the sole key, so several rows may share one DevicePid.
                    table.PrimaryKey("PK_StoredDeviceConfiguration", x => x.Id);
                });
        }

        protected override void Down(MigrationBuilder migrationBuilder)
        {
            migrationBuilder.DropTable(
                name: "StoredDeviceConfiguration");
        }
    }
}
