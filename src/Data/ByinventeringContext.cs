/*
 * Connects to the Byinventering database on SQL Server LocalDB with Windows authentication; only
 * Ort is mapped, through the Ort set.
 */
using Bygdeinventering.Models;
using Microsoft.EntityFrameworkCore;

namespace Bygdeinventering.Data
{
    public class ByinventeringContext : DbContext
    {
        public DbSet<Ort> Ort { get; set; }

        protected override void OnConfiguring(DbContextOptionsBuilder optionsBuilder)
        {
            optionsBuilder.UseSqlServer(@"Server=(localdb)\MSSQLLocalDB;Database=Byinventering;Trusted_Connection=True;");
        }
    }
}
