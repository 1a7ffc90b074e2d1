using System;
using System.Timers;


namespace Mirorel.Enterprise
{
    /// <summary>
    /// One scheduled entry: an interval, a trigger limit, a callback and counters. Tick runs the
    /// callback through HelperRoutines.DoActionSecurity and records the time of each firing; when
    /// the limit is positive, it also counts calls and stops once the limit is reached. IsDie
    /// reports whether a limited entry has used up its calls.
    /// </summary>
    public class TickerItem
    {
        public TickerItem()
        {
            this.TriggeredNum = 0;
        }
        /// <summary>
        /// ID
        /// </summary>
        public int ID { get; internal set; }

        /// <summary>
        /// 触发间隔
        /// </summary>
        public TimeSpan Interval { get; set; }
        /// <summary>
        /// 触发次数
        /// </summary>
        /// <remarks>
        /// 小于0表示无限触发，在移除之前，将一直触发下去
        /// </remarks>
        public int TriggerNum { get; set; }
        /// <summary>
        /// 已触发次数
        /// </summary>
        public int TriggeredNum { get; private set; }

        /// <summary>
        /// 回调
        /// </summary>
        public ITickerCallback Callback { get; set; }

        /// <summary>
        /// 上次触发的时间
        /// </summary>
        internal DateTime LastTriggerTime { get; set; }

        /// <summary>
        /// 心跳
        /// </summary>
        internal void Tick()
        {
            if (this.Callback == null)
                return;
            // A TriggerNum of zero or less means no limit: each tick fires and TriggeredNum stays
            // at 0.
            if (this.TriggerNum <= 0)
            {
                this.LastTriggerTime = DateTime.Now;
                HelperRoutines.DoActionSecurity(() => { this.Callback.OnTick(this); }, null);
                return;
            }
            // With TriggerNum 3, the first three ticks fire with TriggeredNum 1, 2 and 3, and
            // later ticks do nothing.
            if (this.TriggeredNum < this.TriggerNum)
            {
                // The count rises before the callback runs, so the callback already sees the
                // updated TriggeredNum.
                this.TriggeredNum++;
                this.LastTriggerTime = DateTime.Now;
                HelperRoutines.DoActionSecurity(() => { this.Callback.OnTick(this); }, null);
            }
        }

        public bool IsDie()
        {
            // TriggerNum 3 with TriggeredNum 3 gives true. Any TriggerNum of zero or less always
            // gives false.
            return !(this.TriggerNum <= 0 || this.TriggerNum > this.TriggeredNum);
        }
    }//TickerItem class   
}
