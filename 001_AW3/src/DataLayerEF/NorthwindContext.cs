using DataLayerEF.Entities;
using Microsoft.EntityFrameworkCore;
using System.Configuration;

namespace DataLayerEF
{
    /// <summary>
    /// The Northwind database, reached through the connection string named NorthwindContext in
    /// Web.config.
    /// </summary>
    public class NorthwindContext : DbContext
    {
        public DbSet<Category> Categories { get; set; }

        protected override void OnConfiguring(DbContextOptionsBuilder optionsBuilder)
        {
            optionsBuilder.UseSqlite(ConfigurationManager.ConnectionStrings["NorthwindContext"].ConnectionString);
        }
    }
}
