/*
 * Calls an action's DoHeartbeat once a set interval passes without a Reset. Nothing ticks until
 * Reset is first called. Each tick stops the timer and runs the action only when Interval
 * milliseconds have passed since the last Reset or heartbeat, swallowing its exceptions. The tick
 * then re-arms the timer for another Interval.
 */
using System;
using System.Threading;


namespace Mirorel.Net 
{
    public class HeartbeatProvider : IDisposable
    {
        private Timer timer;
        private DateTime lastDtime;

        public int Interval { get; set; }

        /// <summary>
        /// With immediately false, the first check comes after half the interval, e.g. 5000 ms for
        /// the default 10000; with true, it comes after 200 ms. A check that finds less than
        /// Interval elapsed does nothing and re-arms.
        /// </summary>
        public bool Reset(bool immediately = false)
        {
            lastDtime = DateTime.Now;
            if (!immediately)
                return this.timer.Change(this.Interval / 2, this.Interval / 2);
            return this.timer.Change(200, this.Interval);
        }

        public void Stop()
        {
            this.timer.Change(Timeout.Infinite, Timeout.Infinite);
        }

        public HeartbeatProvider()
        {
            this.timer = new Timer(OnTick, null, Timeout.Infinite, Timeout.Infinite);
            this.Interval = 10 * 1000;
            this.lastDtime = DateTime.Now;
        }

        public HeartbeatProvider(int interval)
            : this(interval, true)
        {

        }

        /// <summary>
        /// b turns on the check that rejects intervals under 1000 ms; false allows shorter ones.
        /// </summary>
        public HeartbeatProvider(int interval, bool b)
            : this()
        {
            this.Interval = interval;
            if (b && this.Interval < 1000)
                throw new Exception("interval must gt 1000ms.");//心跳脉搏
        }

        public HeartbeatProvider(int interval, IHeartbeatAction action)
            : this(interval, action, true)
        {

        }

        public HeartbeatProvider(int interval, IHeartbeatAction action, bool b)
            : this(interval, b)
        {
            this.Action = action;
        }

        public IHeartbeatAction Action { get; set; }

        private void OnTick(object state)
        {
            this.timer.Change(Timeout.Infinite, Timeout.Infinite);
            DateTime now = DateTime.Now;
            if (now.Subtract(this.lastDtime).TotalMilliseconds >= this.Interval)
            {
                if (this.Action != null)
                {
                    try
                    {
                        this.Action.DoHeartbeat();
                    }
                    catch { }
                }
                this.lastDtime = now;
            }
            this.timer.Change(this.Interval, this.Interval);
        }

        public void Dispose()
        {
            this.Stop();
            timer.Dispose();
        }
    }
}
