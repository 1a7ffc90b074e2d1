using System;
using System.Diagnostics;
using System.IO;
using System.Net.Sockets;
using System.Threading;
using MySql.Data.MySqlClient;

namespace Mirorel.Tests.RPC
{
    /// <summary>
    /// Makes sure the stand-in service (stubs/ServiceStub) answers on 127.0.0.1:18089 — started by test.sh, or else
    /// here from the test's output folder — and that its database mirorel_service exists, empty, with the material
    /// (008) and commit_history (009) tables.
    /// </summary>
    public class ServiceFixture : IDisposable
    {
        public const int Port = 18089;
        public const string Database = "mirorel_service";
        private Process started;

        public ServiceFixture()
        {
            string dir = Path.GetDirectoryName(new Uri(typeof(ServiceFixture).Assembly.CodeBase).LocalPath);
            const string server = "Server=127.0.0.1;Port=3307;Uid=root;Pwd=;CharSet=utf8mb4;SslMode=none;AllowUserVariables=true";
            using (var conn = new MySqlConnection(server))
            {
                conn.Open();
                // a DROP ... IF EXISTS of nothing gives a note, on which MySql.Data 6.9 fails against MariaDB
                using (var cmd = new MySqlCommand("SELECT COUNT(*) FROM information_schema.schemata WHERE schema_name = '" + Database + "'", conn))
                    if (System.Convert.ToInt32(cmd.ExecuteScalar()) > 0) Execute(conn, "DROP DATABASE `" + Database + "`");
                Execute(conn, "CREATE DATABASE `" + Database + "`");
            }
            using (var conn = new MySqlConnection(server + ";Database=" + Database))
            {
                conn.Open();
                foreach (var schema in SchemaFiles) Execute(conn, System.IO.File.ReadAllText(Path.Combine(dir, schema)));
            }
            if (Listening()) return;
            started = Process.Start(new ProcessStartInfo("mono", "\"" + Path.Combine(dir, "Mirorel.ServiceStub.exe") + "\" " + Port) { UseShellExecute = false, RedirectStandardOutput = true });
            for (int i = 0; i < 100 && !Listening(); i++) Thread.Sleep(100);
        }

        /// <summary>Schema files shipped with 008 and 009, copied to the test output.</summary>
        public static readonly string[] SchemaFiles = { "Mirorel.Portals.schema.sql", "Mirorel.Repository.Data.schema.sql" };

        private static void Execute(MySqlConnection conn, string sql)
        {
            using (var cmd = new MySqlCommand(sql, conn)) cmd.ExecuteNonQuery();
        }

        private static bool Listening()
        {
            try { using (var c = new TcpClient()) { c.Connect("127.0.0.1", Port); return true; } }
            catch (SocketException) { return false; }
        }

        public void Dispose()
        {
            if (started != null && !started.HasExited) started.Kill();
        }
    }
}
