/*
 * Tests for SocketController, SocketControllerClient and SocketControllerClientPool over loopback,
 * each test on ports from FreePort. StartEchoController opens a controller whose handler echoes
 * every request, so a reply shows which command and body reached the server. The tests cover a
 * request and reply, a status report pushed to a client, pooling, a port already in use, a reply
 * timeout, and clients sharing an id.
 */
using System;
using System.Linq;
using System.Text;
using Mirorel.Enterprise;
using Mirorel.Net;
using Xunit;
using static Mirorel.Tests.Net.NetTestHelper;

namespace Mirorel.Tests.Net
{
    public class ControllerTests
    {
        // The server answers a command with "<cmd>:" followed by the request body.
        private static SocketController StartEchoController(int port, Action<ControllerSession> onSession = null)
        {
            var ctrl = new SocketController(Host, port);
            ctrl.OnControllerMessageArrived += (sender, args) =>
            {
                // The first four bytes of the data are read as the command. The reply is its
                // decimal text, a colon, then the rest of the data: command 42 with body "ping"
                // gives "42:ping".
                uint cmd = HelperRoutines.ByteArray2UInt(args.Package.Data, 0, true);
                byte[] reply = Encoding.ASCII.GetBytes(cmd + ":").Concat(args.Package.Data.Skip(4)).ToArray();
                // The session is handed over before replying, so once Control returns the test
                // already holds the session to report status to.
                onSession?.Invoke(args.Session);
                ((SocketController)sender).ReplyRequest(args.Package.MsgNo, cmd, args.Session, reply);
            };
            ctrl.Open();
            return ctrl;
        }

        [Fact]
        public void ControlGetsTheReplyReportStatusReachesTheClientAndThePoolKeepsOneClient()
        {
            int port = FreePort(), port2 = FreePort();
            ControllerSession session = null;
            using (var ctrl = StartEchoController(port, s => session = s))
            using (var ctrl2 = StartEchoController(port2))
            using (var client = new SocketControllerClient("ctl-1", Host, port))
            using (var pool = new SocketControllerClientPool("ctl-pool"))
            {
                byte[] status = null;
                client.OnControllerReportStatus += (s, data) => status = data;
                client.Open();
                Assert.True(client.IsOpened);

                byte[] reply = client.Control(42, Encoding.ASCII.GetBytes("ping"), 5000);
                Assert.Equal("42:ping", Encoding.ASCII.GetString(reply));

                // ReportStatus sends to the captured session, and the bytes arrive through the
                // client's OnControllerReportStatus.
                Assert.True(ctrl.ReportStatus(new byte[] { 9, 8 }, session));
                Assert.True(WaitFor(() => status != null));
                Assert.Equal(new byte[] { 9, 8 }, status);

                // Get returns the same opened client for the same host and port; an empty body
                // comes back as just "7:".
                var pooled = pool.Get(Host, port);
                Assert.NotNull(pooled);
                Assert.Same(pooled, pool.Get(Host, port));
                Assert.Equal("7:", Encoding.ASCII.GetString(pooled.Control(7, new byte[0], 5000)));

                // Dispose closes every pooled client, one per controller.
                var other = pool.Get(Host, port2);
                Assert.True(other.IsOpened);
                pool.Dispose();
                Assert.False(pooled.IsOpened || other.IsOpened);
            }
        }

        [Fact]
        public void AControllerOnATakenPortFailsToOpen()
        {
            int port = FreePort();
            using (var ctrl = StartEchoController(port))
            using (var second = new SocketController(Host, port))
            {
                // The second controller's Open throws a SocketException and leaves it unopened,
                // while the first keeps the port.
                Assert.ThrowsAny<System.Net.Sockets.SocketException>(() => second.Open());
                Assert.False(second.IsOpened);
            }
        }

        [Fact]
        public void ControlTimesOutWhenTheControllerDoesNotAnswer()
        {
            int port = FreePort();
            // This controller has no message handler and never replies, so Control throws
            // Exception with message "timeout" after its 500 ms.
            using (var ctrl = new SocketController(Host, port))
            using (var client = new SocketControllerClient("ctl-2", Host, port))
            {
                ctrl.Open();
                client.Open();
                var ex = Assert.Throws<Exception>(() => client.Control(1, new byte[0], 500));
                Assert.Equal("timeout", ex.Message);
            }
        }

        [Fact]
        public void ASecondClientWithTheSameIdLeavesTheFirstConnected()
        {
            int port = FreePort();
            // Unlike SocketMonitor, a second client with the same id does not push the first one
            // off; both get replies.
            using (var ctrl = StartEchoController(port))
            using (var first = new SocketControllerClient("same", Host, port))
            using (var second = new SocketControllerClient("same", Host, port))
            {
                bool firstLost = false;
                first.OnControllerDisconnected += s => firstLost = true;
                first.Open();
                second.Open();
                Assert.True(second.IsOpened);
                Assert.Equal("5:", Encoding.ASCII.GetString(second.Control(5, new byte[0], 5000)));
                Assert.Equal("6:", Encoding.ASCII.GetString(first.Control(6, new byte[0], 5000)));
                Assert.False(firstLost);

                // an empty id is refused at once, not after the client's 10 s wait
                using (var nameless = new SocketControllerClient("", Host, port))
                {
                    var sw = System.Diagnostics.Stopwatch.StartNew();
                    nameless.Open();
                    Assert.False(nameless.IsOpened);
                    Assert.True(sw.ElapsedMilliseconds < 5000);
                }
            }
        }
    }
}
