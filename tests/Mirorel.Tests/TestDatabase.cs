using System;
using System.IO;
using MySql.Data.MySqlClient;

namespace Mirorel.Tests
{
    /// <summary>
    /// Creates the database of a connection string afresh on the test MariaDB, from schema files in the test output.
    /// </summary>
    public static class TestDatabase
    {
        public static void Create(string connectionString, params string[] schemaFiles)
        {
            var builder = new MySqlConnectionStringBuilder(connectionString);
            string database = builder.Database;
            builder.Database = "";
            using (var connection = new MySqlConnection(builder.ConnectionString))
            {
                connection.Open();
                // dropped only when present: the note of a DROP ... IF EXISTS that finds nothing breaks MySql.Data 6.9 on MariaDB
                var exists = new MySqlCommand("SELECT COUNT(*) FROM information_schema.schemata WHERE schema_name = @db", connection);
                exists.Parameters.AddWithValue("@db", database);
                if (Convert.ToInt32(exists.ExecuteScalar()) > 0)
                    new MySqlCommand("DROP DATABASE `" + database + "`", connection).ExecuteNonQuery();
                new MySqlCommand("CREATE DATABASE `" + database + "`", connection).ExecuteNonQuery();
            }
            using (var connection = new MySqlConnection(connectionString))
            {
                connection.Open();
                foreach (var schema in schemaFiles)
                    new MySqlCommand(System.IO.File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, schema)), connection).ExecuteNonQuery();
            }
        }
    }
}
