/*
 * Maps a table of client records onto Entity Framework Core over PostgreSQL, with the connection
 * string read from the application configuration and rows keyed on the client id.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.Configuration;
using Microsoft.EntityFrameworkCore;

namespace dblib
{
    public class NEWPMSEntities : DbContext
    {
        public DbSet<LINE_clientdoc> LINE_clientdoc { get; set; }

        protected override void OnConfiguring(DbContextOptionsBuilder optionsBuilder)
        {
            // If the configuration lacks this named entry, the indexer gives null and this line
            // throws NullReferenceException.
            optionsBuilder.UseNpgsql(ConfigurationManager.ConnectionStrings["NEWPMSEntities"].ConnectionString);
        }
    }

    public class LINE_clientdoc
    {
        [Key]
        public string Client_ID { get; set; }
        public string Client_Secret { get; set; }
        public string Client_NAME { get; set; }
        public string REMARK { get; set; }
        public string CREATE_ID { get; set; }
        public DateTime? CREATE_DT { get; set; }
    }
}
