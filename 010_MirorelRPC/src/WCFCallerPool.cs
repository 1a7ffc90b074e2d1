using System.ServiceModel;
using Mirorel.Enterprise.Caching;

namespace Mirorel.RPC
{
    /// <summary>
    /// WCF远程调用池
    /// </summary>
    public class WCFCallerPool : RPCallerPool<WCFCaller>
    {
        /// <summary>
        /// 构造WCF远程调用池
        /// </summary>
        /// <param name="config">调用配置</param>
        /// <param name="capacity">池的最大容量</param>
        public WCFCallerPool(ServiceConfigSection config, int capacity, PoolStyle style) : base(config, capacity, style) { }

        /// <summary>
        /// 池对象创建方法
        /// </summary>
        protected override WCFCaller NewObject()
        {
            // Every pooled caller shares the pool's configuration section.
            return new WCFCaller(this.ConfigSection);
        }
    }
}
