/*
 * Tests for smaller net helpers: HeartbeatProvider, Statistics, DomainHelper.LookIP and
 * SessionManager's timeout handling. CountingAction counts heartbeats with Interlocked.
 * TestSession is a minimal ISession whose EqualsWhenDuplicateID always returns false.
 */
using System;
using System.Threading;
using Mirorel.Net;
using Mirorel.Net.Session;
using Mirorel.Enterprise.Caching;
using Xunit;
using static Mirorel.Tests.Net.NetTestHelper;

namespace Mirorel.Tests.Net
{
    public class HelperTests
    {
        private class CountingAction : IHeartbeatAction
        {
            public int Beats;
            public void DoHeartbeat() { Interlocked.Increment(ref Beats); }
        }

        private class TestSession : ISession
        {
            public string ID { get; set; }
            public object UserState { get { return null; } }
            public bool EqualsWhenDuplicateID(ISession session) { return false; }
        }

        [Fact]
        public void HeartbeatCallsItsActionOnceAnIntervalHasPassed()
        {
            var action = new CountingAction();
            using (var heartbeat = new HeartbeatProvider(1000, action))
            {
                // After Reset(true) no beat comes within 600 ms, under the 1000 ms interval, but
                // one must come within the next 3 s.
                heartbeat.Reset(true);
                Thread.Sleep(600);
                Assert.Equal(0, action.Beats);
                Assert.True(WaitFor(() => action.Beats >= 1, 3000));
                heartbeat.Stop();
            }
        }

        [Fact]
        public void StatisticsCountUpAndDownAndRefuseUnknownNames()
        {
            var stats = new Statistics();
            // Add registers the name at 0: Increase by 2 gives 2, and Decrease gives 1. For an
            // unregistered name, Increase throws Exception but Decrease returns 0.
            stats.Add("Clients", 0);
            Assert.Equal(2, stats.Increase("Clients", 2));
            Assert.Equal(1, stats.Decrease("Clients"));
            Assert.Equal(1, stats.Get("Clients"));
            Assert.Throws<Exception>(() => stats.Increase("Other"));
            Assert.Equal(0, stats.Decrease("Other"));
        }

        [Fact]
        public void LookIpResolvesLocalhost()
        {
            Assert.Contains("127.0.0.1", DomainHelper.LookIP("localhost"));
        }

        [Fact]
        public void AnIdleSessionEndsAsTimeoutWhileAnOnGetSessionInUseStays()
        {
            var manager = new SessionManager();
            var ended = new System.Collections.Concurrent.ConcurrentDictionary<string, SessionEndReason>();
            manager.OnSessionEnd += (s, args) => ended[args.Session.ID] = args.Reason;
            // Each session expires after 1 s without use; OnGet refresh means that reading a
            // session keeps it alive.
            var policy = new TimeoutCacheItemPolicy { Interval = TimeSpan.FromSeconds(1), Refresh = TimeoutCacheItemRefreshPolicy.OnGet };
            Assert.True(manager.SessionBegin(new TestSession { ID = "idle" }, policy));
            Assert.True(manager.SessionBegin(new TestSession { ID = "used" }, policy));

            // Every 20 ms poll calls Refresh("used"), keeping that session alive while "idle" ages
            // out; the wait allows up to 12 s for "idle" to end.
            Assert.True(WaitFor(() => { manager.Refresh("used"); return ended.ContainsKey("idle"); }, 12000));
            Assert.Equal(SessionEndReason.Timeout, ended["idle"]);
            Assert.False(ended.ContainsKey("used"));
            Assert.NotNull(manager.GetSession("used"));
        }
    }
}
