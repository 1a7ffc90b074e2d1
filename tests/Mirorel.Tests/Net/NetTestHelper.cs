/*
 * A loopback host, a free-port finder and a 20 ms polling wait, shared by the net tests.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace Mirorel.Tests.Net
{
    internal static class NetTestHelper
    {
        public const string Host = "127.0.0.1";

        public static int FreePort()
        {
            // Port 0 lets the system choose a free port; the listener is stopped at once so the
            // test can bind that port.
            var l = new TcpListener(IPAddress.Loopback, 0);
            l.Start();
            int port = ((IPEndPoint)l.LocalEndpoint).Port;
            l.Stop();
            return port;
        }

        public static bool WaitFor(Func<bool> cond, int ms = 5000)
        {
            // Same as the timing tests' WaitFor, but polls every 20 ms, up to ms / 20 times.
            for (int i = 0; i < ms / 20 && !cond(); i++) Thread.Sleep(20);
            return cond();
        }
    }
}
