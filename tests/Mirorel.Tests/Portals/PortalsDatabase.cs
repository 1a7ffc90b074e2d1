/*
 * Manages the shared Portals MySQL test database. Ensure builds the database once per process
 * under a lock and returns the connection string name for callers to pass on. Execute runs a
 * single statement on a new connection. Eq builds string field conditions for searches.
 */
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
            // The lock and the created flag together keep concurrent tests from recreating the
            // database while another test is using it.
            lock (typeof(PortalsDatabase))
            {
                if (created) return Name;
                TestDatabase.Create(ConfigurationManager.ConnectionStrings[Name].ConnectionString, "Mirorel.Portals.schema.sql");
                created = true;
                return Name;
            }
        }

        public static void Execute(string sql)
        {
            using (var connection = new MySqlConnection(ConfigurationManager.ConnectionStrings[Name].ConnectionString))
            {
                connection.Open();
                // Runs exactly one non-query statement; the connection is closed when the using
                // block ends.
                new MySqlCommand(sql, connection).ExecuteNonQuery();
            }
        }

        public static FieldCondition<string> Eq(string field, params string[] values)
        {
            // One value gives EQ and more than one gives IN; an empty values array also gives IN,
            // with nothing to match.
            return new FieldCondition<string> { Field = field, ComparePattern = values.Length == 1 ? ComparePatterns.EQ : ComparePatterns.IN, Values = values };
        }
    }
}
