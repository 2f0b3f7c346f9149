/*
 * Creates and drops the Ort table in SQL Server. Up builds it with an identity key Id that starts
 * at 1 and steps by 1, plus By, ByggId and PNamn columns that all reject null. Down drops the same
 * table, so applying and then reverting leaves the database as before.
 */
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace Bygdeinventering.Migrations
{
    /// <inheritdoc />
    public partial class InitialCreate : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            migrationBuilder.CreateTable(
                name: "Ort",
                columns: table => new
                {
                    Id = table.Column<int>(type: "int", nullable: false)
                        .Annotation("SqlServer:Identity", "1, 1"),
                    By = table.Column<string>(type: "nvarchar(max)", nullable: false),
                    ByggId = table.Column<int>(type: "int", nullable: false),
                    PNamn = table.Column<string>(type: "nvarchar(max)", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_Ort", x => x.Id);
                });
        }

        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            migrationBuilder.DropTable(
                name: "Ort");
        }
    }
}
