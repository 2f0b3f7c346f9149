/*
 * Checks that the migrations of ByinventeringContext match its current model and that the SQL they
 * generate creates the Ort table with the expected columns.
 */
using Bygdeinventering.Data;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using Xunit;

namespace Bygdeinventering.Tests
{
    public class DatabaseTests
    {
        [Fact]
        public void MigrationsMatchModelAndCreateOrt()
        {
            using var db = new ByinventeringContext();

            Assert.False(db.Database.HasPendingModelChanges());

            // GenerateScript builds the SQL for every migration from an empty database without
            // connecting to one; the expected text uses SQL Server syntax.
            var script = db.GetService<IMigrator>().GenerateScript();
            Assert.Contains("CREATE TABLE [Ort]", script);
            Assert.Contains("[Id] int NOT NULL IDENTITY", script);
            Assert.Contains("[By] nvarchar(max) NOT NULL", script);
            Assert.Contains("[ByggId] int NOT NULL", script);
            Assert.Contains("[PNamn] nvarchar(max) NOT NULL", script);
        }
    }
}
