/*
 * Records the model as of the latest migration, so that Entity Framework can compare the current
 * ByinventeringContext against it when a new migration is added. It declares one entity, Ort, with
 * the same columns and key as the InitialCreate migration, and it has to stay in step with the
 * migrations rather than be edited on its own.
 */
using Bygdeinventering.Data;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Storage.ValueConversion;

#nullable disable

namespace Bygdeinventering.Migrations
{
    [DbContext(typeof(ByinventeringContext))]
    partial class ByinventeringContextModelSnapshot : ModelSnapshot
    {
        protected override void BuildModel(ModelBuilder modelBuilder)
        {
#pragma warning disable 612, 618
            modelBuilder
                .HasAnnotation("ProductVersion", "10.0.5")
                .HasAnnotation("Relational:MaxIdentifierLength", 128);

            SqlServerModelBuilderExtensions.UseIdentityColumns(modelBuilder);

            modelBuilder.Entity("Bygdeinventering.Models.Ort", b =>
                {
                    b.Property<int>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("int");

                    // Identity generation for Id, matching the "1, 1" identity annotation in the
                    // migration.
                    SqlServerPropertyBuilderExtensions.UseIdentityColumn(b.Property<int>("Id"));

                    // IsRequired matches nullable: false in the table; ByggId needs no such call
                    // because int cannot be null.
                    b.Property<string>("By")
                        .IsRequired()
                        .HasColumnType("nvarchar(max)");

                    b.Property<int>("ByggId")
                        .HasColumnType("int");

                    b.Property<string>("PNamn")
                        .IsRequired()
                        .HasColumnType("nvarchar(max)");

                    b.HasKey("Id");

                    b.ToTable("Ort", (string)null);
                });
#pragma warning restore 612, 618
        }
    }
}
