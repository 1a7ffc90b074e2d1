/*
 * Abstract object pool of IRPCaller instances that keeps the ServiceConfigSection set for the
 * pool.
 */
using System.Collections.Concurrent;
using Mirorel.Enterprise.Caching;

namespace Mirorel.RPC
{
	/// <summary>
	/// 服务访问池。对于同一进程，如果要高频率调用同一服务，应该保证：
	/// 1. 对于多线程/多进程的情况，处于对进程控制的考量，建立统一的池，降低PEP服务器负担；
	/// 2. 统一的日志配置；
	/// 注意：对象池聚合了RPCaller对象，而后者需要配置服务器访问项！（可通过外部配置，或者调用RPCFactory工厂方法生成对象池）
	/// </summary>
	public abstract class RPCallerPool<T> : ObjectPool<T> where T : class, IRPCaller
	{
		public ServiceConfigSection ConfigSection
		{ get; private set; }

		protected RPCallerPool(ServiceConfigSection config, int capacity, PoolStyle style) : base(capacity, style)
		{
			// The config is assigned before AddNewObjects is called with the capacity, so code
			// reached from that call can already read ConfigSection.
			this.ConfigSection = config;
			AddNewObjects(capacity);
		}
	}
}
