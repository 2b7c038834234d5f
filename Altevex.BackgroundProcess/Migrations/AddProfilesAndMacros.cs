/*
 * Adds the tables for device profiles and macros, together with their unique indexes, and removes
 * them again on rollback. Up creates both tables first and then the three indexes, because each
 * CreateIndex names a table that must already exist. Down needs no DropIndex calls, since dropping
 * a table in SQL also removes the indexes on it. The columns, types and nullability here must
 * agree with the target model that the Designer half of this partial class builds.
 */
using System;
using Microsoft.EntityFrameworkCore.Migrations;

namespace Altevex.BackgroundProcess.Migrations
{
    public partial class AddProfilesAndMacros : Migration
    {
        /// <summary>
        /// Creates the tables of the device profiles and of the macros, which InitialCreate left
        /// out. At most one profile per device is current, profile ids are unique, and so are
        /// macro names.
        /// </summary>
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // DevicePid and ProfileId are NOT NULL, so every profile row must name its device and
            // its profile. DeviceProfile is the only column that may be null.
            migrationBuilder.CreateTable(
                name: "DeviceProfiles",
                columns: table => new
                {
                    Id = table.Column<Guid>(type: "TEXT", nullable: false),
                    DevicePid = table.Column<string>(type: "TEXT", nullable: false),
                    ProfileId = table.Column<Guid>(type: "TEXT", nullable: false),
                    IsCurrentProfile = table.Column<bool>(type: "INTEGER", nullable: false),
                    DeviceProfile = table.Column<string>(type: "TEXT", nullable: true)
                },
                constraints: table =>
                {
                    // Id is the only key. The model marks it ValueGeneratedOnAdd, so EF Core fills
                    // in the Guid when a record is added, and SQL supplies no default.
                    table.PrimaryKey("PK_DeviceProfiles", x => x.Id);
                });

            // Name and MacroData are both nullable. The rule that names are unique comes from the
            // index created further down, not from this column definition.
            migrationBuilder.CreateTable(
                name: "MacroRecords",
                columns: table => new
                {
                    Id = table.Column<Guid>(type: "TEXT", nullable: false),
                    Name = table.Column<string>(type: "TEXT", nullable: true),
                    MacroData = table.Column<string>(type: "TEXT", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_MacroRecords", x => x.Id);
                });

            // The filter limits the uniqueness to rows where IsCurrentProfile is true. For
            // example, a device may have rows (D, false), (D, false) and (D, true), but a second
            // (D, true) is rejected.
            migrationBuilder.CreateIndex(
                name: "IX_DeviceProfiles_DevicePid_IsCurrentProfile",
                table: "DeviceProfiles",
                columns: new[] { "DevicePid", "IsCurrentProfile" },
                unique: true,
                filter: "[IsCurrentProfile] is True");

            // ProfileId is unique across every device, so one profile id can never be stored for
            // two different devices.
            migrationBuilder.CreateIndex(
                name: "IX_DeviceProfiles_ProfileId",
                table: "DeviceProfiles",
                column: "ProfileId",
                unique: true);

            // The index enforces unique macro names at the database level, so adding a second
            // macro with an existing name fails when the changes are saved.
            migrationBuilder.CreateIndex(
                name: "IX_MacroRecords_Name",
                table: "MacroRecords",
                column: "Name",
                unique: true);
        }

        /// <summary>
        /// Dropping the tables deletes every stored profile and macro.
        /// </summary>
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Down drops only the tables this migration created. StoredDeviceConfiguration is left
            // untouched because this migration does not create it.
            migrationBuilder.DropTable(
                name: "DeviceProfiles");

            migrationBuilder.DropTable(
                name: "MacroRecords");
        }
    }
}
