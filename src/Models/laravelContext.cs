/*
 * Entity Framework Core context over a MariaDB database with dev, ticket and ticket_history sets.
 * Model building maps ticket's _object property to the object column. It also ties ticket.dev_id
 * and both history value columns to dev, so queries can Include those dev rows and read their
 * names.
 */
using Microsoft.EntityFrameworkCore;

namespace Ticket.Models
{
    public partial class laravelContext : DbContext
    {
        public virtual DbSet<dev> devs { get; set; }
        public virtual DbSet<ticket> tickets { get; set; }
        public virtual DbSet<ticket_history> ticket_histories { get; set; }

        // Laravel's default database settings; the schema is database/laravel.sql.
        protected override void OnConfiguring(DbContextOptionsBuilder optionsBuilder)
        {
            optionsBuilder.UseMySql("server=localhost;database=laravel;user=root;password=",
                ServerVersion.Parse("10.11.0-mariadb"));
        }

        protected override void OnModelCreating(ModelBuilder modelBuilder)
        {
            modelBuilder.Entity<ticket>(entity =>
            {
                // Maps the property to the column named object, since the two names differ.
                entity.Property(e => e._object).HasColumnName("object");
                entity.HasOne(d => d.dev).WithMany().HasForeignKey(d => d.dev_id);
            });

            modelBuilder.Entity<ticket_history>(entity =>
            {
                // Both value columns are nullable, so each link to dev is optional and a null id
                // leaves its navigation null.
                entity.HasOne(d => d.previous_valueNavigation).WithMany().HasForeignKey(d => d.previous_value);
                entity.HasOne(d => d.new_valueNavigation).WithMany().HasForeignKey(d => d.new_value);
            });
        }
    }
}
