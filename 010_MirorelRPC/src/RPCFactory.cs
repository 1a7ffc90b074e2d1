/*
 * Runs remote calls through pooled callers chosen per service. Config lazily loads the
 * "Mirorel.RPC" section once. Invoke looks up the service entry, picks the WCF pool when the entry
 * has a binding and the web-service pool otherwise, and creates that pool on first use. The
 * generic Invoke borrows a caller, runs the call and returns the caller to the pool. syncRoot
 * guards both the configuration load and pool creation.
 */
using System;
using System.Configuration;
using System.Collections.Specialized;
using Mirorel.Enterprise.Caching;

namespace Mirorel.RPC
{
    /// <summary>
    /// 远程调用入口：按服务名读取配置项（配置节 "Mirorel.RPC"），从调用池取出调用者执行后放回。
    /// 配置项带 binding 时走 WCF 调用池，否则走 Web 服务（HTTP POST）调用池。
    /// </summary>
    public static class RPCFactory
    {
        /// <summary>
        /// 配置文件中服务配置节的名称
        /// </summary>
        public const string SectionName = "Mirorel.RPC";

        /// <summary>
        /// 每个调用池的容量
        /// </summary>
        public const int PoolCapacity = 10;

        /// <summary>
        /// A single lock shared by the configuration load and by both pool initialisations.
        /// </summary>
        private static readonly object syncRoot = new object();
        private static ServiceConfigSection config;
        private static WebServiceCallerPool webServicePool;
        private static WCFCallerPool wcfPool;

        /// <summary>
        /// 当前使用的服务配置
        /// </summary>
        public static ServiceConfigSection Config
        {
            get
            {
                lock (syncRoot)
                {
                    // Loaded at most once; "as" yields null when the section is absent or of
                    // another type.
                    if (config == null) config = ConfigurationManager.GetSection(SectionName) as ServiceConfigSection;
                    return config;
                }
            }
        }

        public static string CallFor(string service, string parameter)
        {
            // All four overloads route by the service name only; host and port are passed through
            // to the caller and do not affect which pool is used.
            return Invoke(service, caller => caller.CallFor(service, parameter));
        }

        public static string CallFor(string service, NameValueCollection parameters)
        {
            return Invoke(service, caller => caller.CallFor(service, parameters));
        }

        public static string CallFor(string host, int port, string service, string parameter)
        {
            return Invoke(service, caller => caller.CallFor(host, port, service, parameter));
        }

        public static string CallFor(string host, int port, string service, NameValueCollection parameters)
        {
            return Invoke(service, caller => caller.CallFor(host, port, service, parameters));
        }

        private static string Invoke(string service, Func<IRPCaller, string> call)
        {
            ServiceConfigSection section = Config;
            // The collection indexer returns null for an unknown name, and such services go to the
            // web-service pool.
            ServiceConfigElement element = section.Services[service];
            if (element != null && !string.IsNullOrEmpty(element.Binding))
            {
                lock (syncRoot)
                {
                    // Created lazily inside the lock so concurrent first calls build only one
                    // pool; the call itself runs outside the lock.
                    if (wcfPool == null) wcfPool = new WCFCallerPool(section, PoolCapacity, PoolStyle.Fixed);
                }
                return Invoke(wcfPool, call);
            }

            lock (syncRoot)
            {
                // The web-service pool is built the same way, with a fixed style and a capacity of
                // 10.
                if (webServicePool == null) webServicePool = new WebServiceCallerPool(section, PoolCapacity, PoolStyle.Fixed);
            }
            return Invoke(webServicePool, call);
        }

        private static string Invoke<T>(RPCallerPool<T> pool, Func<IRPCaller, string> call) where T : class, IRPCaller
        {
            // ForceGet is the only way a caller is taken from the pool here.
            ObjectPoolItem<T> item = pool.ForceGet();
            try
            {
                return call(item.PoolObject);
            }
            finally
            {
                // Returned in finally, so a call that throws still gives its caller back to the
                // pool.
                pool.Put(item);
            }
        }
    }
}
