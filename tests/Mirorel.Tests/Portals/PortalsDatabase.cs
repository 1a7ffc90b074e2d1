using System;
using System.Configuration;
using System.IO;
using Mirorel.Enterprise;
using Mirorel.Enterprise.Data;
using MySql.Data.MySqlClient;

namespace Mirorel.Tests.Portals
{
    /// <summary>
    /// Creates the database of the "MirorelPortals" connection string afresh from the schema shipped with 008, once per run.
    /// </summary>
    public static class PortalsDatabase
    {
        public const string Name = "MirorelPortals";
        static bool created;

        public static string Ensure()
        {
            lock (typeof(PortalsDatabase))
            {
                if (created) return Name;
                var builder = new MySqlConnectionStringBuilder(ConfigurationManager.ConnectionStrings[Name].ConnectionString);
                string database = builder.Database;
                builder.Database = "";
                string schema = File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Mirorel.Portals.schema.sql"));
                using (var connection = new MySqlConnection(builder.ConnectionString))
                {
                    connection.Open();
                    // Dropped only when present: the note of a DROP IF EXISTS that finds nothing breaks MySql.Data 6.9 on MariaDB.
                    var exists = new MySqlCommand("SELECT COUNT(*) FROM information_schema.schemata WHERE schema_name='" + database + "'", connection).ExecuteScalar();
                    new MySqlCommand((Convert.ToInt32(exists) > 0 ? "DROP DATABASE `" + database + "`; " : "") + "CREATE DATABASE `" + database + "`; USE `" + database + "`;" + schema, connection).ExecuteNonQuery();
                }
                created = true;
                return Name;
            }
        }

        public static void Execute(string sql)
        {
            using (var connection = new MySqlConnection(ConfigurationManager.ConnectionStrings[Name].ConnectionString))
            {
                connection.Open();
                new MySqlCommand(sql, connection).ExecuteNonQuery();
            }
        }

        public static FieldCondition<string> Eq(string field, params string[] values)
        {
            return new FieldCondition<string> { Field = field, ComparePattern = values.Length == 1 ? ComparePatterns.EQ : ComparePatterns.IN, Values = values };
        }
    }
}
