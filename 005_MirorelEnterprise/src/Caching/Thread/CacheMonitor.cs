using System.Threading;
using Newtonsoft.Json;

namespace Mirorel.Enterprise.Caching.Thread
{
    /// <summary>
    /// 缓存监视
    /// </summary>
    public class CacheMonitor : CacheMonitorBase
    {
        #region function

        /// <summary>
        /// 构造函数，设置默认监控周期
        /// </summary>
        public CacheMonitor()
            : base()
        {

        }

        /// <summary>
        /// 构造函数，设置默认监控周期
        /// </summary>
        /// <param name="cache">缓存</param>
        public CacheMonitor(ICache cache)
            : base(cache)
        {

        }

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="cache">要监视的缓存对象</param>
        /// <param name="timespan">监控周期</param>
        public CacheMonitor(ICache cache, long timespan)
            : base(cache, timespan)
        {

        }

        #endregion
    }
}
