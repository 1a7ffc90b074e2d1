/*
 * Tests for SocketMonitor and MonitorClient over loopback. TestMonitor fills in the two hooks: how
 * a control is answered and how a report's bytes are built. The client's reports therefore show
 * exactly what the monitor output. The second test shows that a duplicate client id disconnects
 * the earlier client, unlike SocketController.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Mirorel.Net;
using Xunit;
using static Mirorel.Tests.Net.NetTestHelper;

namespace Mirorel.Tests.Net
{
    public class MonitorTests
    {
        // Answers a control whose first byte is 1 with success, any other with failure.
        private class TestMonitor : SocketMonitor
        {
            public TestMonitor(int port) : base(NetTestHelper.Host, port) { }

            /// <summary>
            /// Replies with MSG_CTRL_REPLY carrying one byte, 1 or 0. In the tests, control 1 gives
            /// true and control 2 gives false even with empty bodies, so Data[0] here matches the
            /// command number.
            /// </summary>
            protected override void ProcessControlMessage(SocketClient client, MonitorTransportProtocol package)
            {
                SendPackage(client, new MonitorTransportProtocol
                {
                    MsgId = MonitorTransportProtocol.MSG_CTRL_REPLY,
                    MsgNo = NextUint32SerialNo(),
                    Data = new byte[] { (byte)(package.Data[0] == 1 ? 1 : 0) }
                });
            }

            protected override byte[] BuildMonitorMessage(MonitorMessageArrivedEventArgs args)
            {
                // A report is "event:data" for OutputData or "error:message" for OutputError;
                // MONITOR_EVENT_RECEIVED appears as "Receive", giving "Receive:abc".
                return Encoding.UTF8.GetBytes(args.Error != null ? "error:" + args.Error.Message : args.Content.Event + ":" + args.Content.Data);
            }
        }

        [Fact]
        public void ClientRegistersGetsReportsAndControlGetsTheMonitorsAnswer()
        {
            int port = FreePort();
            using (var monitor = new TestMonitor(port))
            using (var client = new MonitorClient("mon-1", Host, port))
            {
                var reports = new List<string>();
                client.OnMonitorMessageReported += (s, p) => { lock (reports) reports.Add(Encoding.UTF8.GetString(p.Data)); };
                monitor.Open();
                client.Open();
                Assert.True(client.IsOpened);

                monitor.OutputData(new MonitorContent { Event = MonitorContent.MONITOR_EVENT_RECEIVED, Data = "abc" });
                monitor.OutputError(new Exception("boom"));
                // Both reports must arrive in output order, data first, then the error.
                Assert.True(WaitFor(() => { lock (reports) return reports.Count == 2; }));
                Assert.Equal(new[] { "Receive:abc", "error:boom" }, reports);

                Assert.True(client.Control(1, new byte[] { 7 }));
                Assert.False(client.Control(2, new byte[0]));
            }
        }

        [Fact]
        public void ASecondClientWithTheSameIdDisconnectsTheFirst()
        {
            int port = FreePort();
            using (var monitor = new TestMonitor(port))
            using (var first = new MonitorClient("dup", Host, port))
            using (var second = new MonitorClient("dup", Host, port))
            {
                bool firstLost = false;
                first.OnMonitorDisconnected += s => firstLost = true;
                monitor.Open();
                first.Open();
                second.Open();
                Assert.True(second.IsOpened);
                // The first client both gets OnMonitorDisconnected and reports IsOpened false once
                // the second takes the id.
                Assert.True(WaitFor(() => firstLost && !first.IsOpened));
                Assert.True(second.Control(1, new byte[0]));
            }
        }
    }
}
