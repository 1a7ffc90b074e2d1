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
            TestDatabase.Create("Server=127.0.0.1;Port=3307;Uid=root;Pwd=;CharSet=utf8mb4;SslMode=none;AllowUserVariables=true;Database=" + Database, SchemaFiles);
            if (Listening()) return;
            started = Process.Start(new ProcessStartInfo("mono", "\"" + Path.Combine(dir, "Mirorel.ServiceStub.exe") + "\" " + Port) { UseShellExecute = false, RedirectStandardOutput = true });
            for (int i = 0; i < 100 && !Listening(); i++) Thread.Sleep(100);
        }

        /// <summary>Schema files shipped with 008 and 009, copied to the test output.</summary>
        public static readonly string[] SchemaFiles = { "Mirorel.Portals.schema.sql", "Mirorel.Repository.Data.schema.sql" };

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
