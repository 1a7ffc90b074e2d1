#region Imports

using System;
using System.Threading;

#endregion

namespace Mirorel.Enterprise
{
    public class TTimer:IDisposable
    {
        #region Fields

        Timer innerTimer;
        private bool innerIsDisposed;
        private const int DEFAULT_PERIOD = 60 * 1000;

        #endregion

        #region Delegates

        /// <summary>
        /// 时间到时执行的实例
        /// </summary>
        public delegate void OnTickEventHanlder();
        public event OnTickEventHanlder OnTick;

        #endregion

        #region Properties

        /// <summary>
        /// 时间属性
        /// </summary>
        public long TimeSpan { get; set; }

        #endregion

        #region Constructors

        /// <summary>
        /// 默认1分钟
        /// </summary>
        public TTimer()
            : this(DEFAULT_PERIOD)
        {
        }

        /// <summary>
        /// 指定周期的构造函数
        /// </summary>
        /// <param name="span">周期 ： 单位 毫秒</param>
        public TTimer(long span)
        {
            this.TimeSpan = span;
            this.innerIsDisposed = false;

            // An infinite due time creates the timer stopped, so nothing fires until Start is called. The
            // period is read from TimeSpan only here and in Start, so changing the property takes
            // effect on the next Start.
            this.innerTimer = new Timer(this.PostTick, null, Timeout.Infinite, this.TimeSpan);
        }
        #endregion

        #region Methods

        public void Start(bool immediately = false)
        {
            // With immediately set, the first tick fires at once. Otherwise it fires one period
            // later. Ticks run on thread-pool threads and can overlap if a handler outlasts the
            // period.
            this.innerTimer.Change(immediately ? 0 : this.TimeSpan, this.TimeSpan);
        }

        public void Stop()
        {
            // Infinite for both due time and period disables the timer without disposing it, so Start
            // can be called again.
            this.innerTimer.Change(Timeout.Infinite, Timeout.Infinite);
        }

        public void Reset()
        {
            this.Stop();
            this.Start();
        }

        private void PostTick(object userState)
        {
            // A handler removed between this check and the call can cause a
            // NullReferenceException.
            if (this.OnTick != null)
                this.OnTick();
        }

        #endregion

        #region IDisposable Members

        public void Dispose() 
        {
            if (!this.innerIsDisposed)
            {
                this.innerIsDisposed = true;
                this.innerTimer.Dispose();
            }
        }

        #endregion
    }
}
