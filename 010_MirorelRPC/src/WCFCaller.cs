/*
 * Runs configured services over WCF. Each CallFor looks up the service entry by key in
 * ConfigSection.Services and passes its Binding, Prototype, URL and Method to
 * WCFInvokeContext.CallMetod. It returns the result's ToString, or null. The host/port variants
 * first rewrite the URL through ChangeURIHostPort. Call variants run the matching CallFor and
 * discard its result.
 */
using System;
using System.Collections.Specialized;
using System.ServiceModel.Channels;
using Mirorel.Enterprise.Caching;

namespace Mirorel.RPC
{
    /// <summary>
    /// WCF远程调用封装对象
    /// </summary>
    public class WCFCaller : RPCaller
    {
        /// <summary>
        /// 构造WCF远程调用代理对象
        /// </summary>
        /// <param name="config">客户端配置节点</param>
        public WCFCaller(ServiceConfigSection config)
            : base(config)
        {

        }
        /// <summary>
        /// 调用远程方法
        /// </summary>
        /// <param name="serviceName">远程方法的键名</param>
        public override void Call(string serviceName)
        {
            // Runs the remote method just as CallFor does; exceptions still propagate, and only
            // the returned string is dropped.
            this.CallFor(serviceName);
        }
        /// <summary>
        /// 带参调用远程方法
        /// </summary>
        /// <param name="serviceName">远程方法的键名</param>
        /// <param name="parameter">远程方法的调用参数 多个参数时请使用json格式手动格式化好参数</param>
        public override void Call(string serviceName, string parameter)
        {
            this.CallFor(serviceName, parameter);
        }

        /// <summary>
        /// 调用远程方法并返回结果字符串
        /// </summary>
        /// <param name="serviceName">远程方法的键名</param>
        public override string CallFor(string serviceName)
        {

            // Prototype names the contract type, which CallMetod resolves with Type.GetType. It
            // must therefore be assembly-qualified unless the type lives in the calling assembly
            // or mscorlib.
            ServiceConfigElement config = ConfigSection.Services[serviceName];
            // No argument is passed, so the remote operation is invoked with an empty argument
            // array and must take no parameters. Errors arrive wrapped in
            // TargetInvocationException by the reflection call inside CallMetod.
            object result = WCFInvokeContext.CallMetod(config.Binding, config.Prototype, config.URL, config.Method);
            // A null result stays null rather than becoming an empty string.
            return result == null ? null : result.ToString();

        }
        /// <summary>
        /// 带参调用远程方法并返回结果字符串
        /// </summary>
        /// <param name="serviceName">远程方法的键名</param>
        /// <param name="parameter">远程方法的调用参数 多个参数时请使用json格式手动格式化好参数</param>
        public override string CallFor(string serviceName, string parameter)
        {
            ServiceConfigElement config = ConfigSection.Services[serviceName];
            // The parameter string becomes the single argument, so the remote operation must take
            // exactly one parameter that accepts a string.
            object result = WCFInvokeContext.CallMetod(config.Binding, config.Prototype, config.URL, config.Method, parameter);
            return result == null ? null : result.ToString();
        }

        /// <summary>
        /// 公开方法调用远程方法
        /// </summary>
        /// <param name="host">远程主机</param>
        /// <param name="port">远程端口</param>
        /// <param name="serviceName">远程方法的键名</param>
        public override void Call(string host, int port, string serviceName)
        {
            this.CallFor(host, port, serviceName);
        }

        /// <summary>
        /// 公开方法带参调用远程方法
        /// </summary>
        /// <param name="host">远程主机</param>
        /// <param name="port">远程端口</param>
        /// <param name="serviceName">远程方法的键名</param>
        /// <param name="parameter">远程方法的调用参数 多个参数时请使用json格式手动格式化好参数</param>
        public override void Call(string host, int port, string serviceName, string parameter)
        {
            this.CallFor(host, port, serviceName, parameter);
        }

        /// <summary>
        /// 公开方法调用远程方法并返回结果字符串
        /// </summary>
        /// <param name="host">远程主机</param>
        /// <param name="port">远程端口</param>
        /// <param name="serviceName">远程方法的键名</param>
        public override string CallFor(string host, int port, string serviceName)
        {
            ServiceConfigElement config = ConfigSection.Services[serviceName];
            // Only the endpoint changes: binding, contract type and method still come from the
            // configuration entry, and the URL is rewritten with the given host and port.
            object result = WCFInvokeContext.CallMetod(config.Binding, config.Prototype, ChangeURIHostPort(host, port, config.URL), config.Method);
            return result == null ? null : result.ToString();
        }

        /// <summary>
        /// 公开方法调用远程方法并返回结果字符串
        /// </summary>
        /// <param name="host">远程主机</param>
        /// <param name="port">远程端口</param>
        /// <param name="serviceName">远程方法的键名</param>
        /// <param name="parameter">远程方法的调用参数 多个参数时请使用json格式手动格式化好参数</param>
        public override string CallFor(string host, int port, string serviceName, string parameter)
        {
            ServiceConfigElement config = ConfigSection.Services[serviceName];
            // Same as the keyed one-argument call, but sent to the rewritten endpoint.
            object result = WCFInvokeContext.CallMetod(config.Binding, config.Prototype, ChangeURIHostPort(host, port, config.URL), config.Method, parameter);
            return result == null ? null : result.ToString();
        }

        public override void Call(string serviceName, System.Collections.Specialized.NameValueCollection parameters)
        {
            throw new NotImplementedException();
        }

        public override void Call(string host, int port, string serviceName, System.Collections.Specialized.NameValueCollection parameters)
        {
            throw new NotImplementedException();
        }

        public override string CallFor(string serviceName, System.Collections.Specialized.NameValueCollection parameters)
        {
            throw new NotImplementedException();
        }

        public override string CallFor(string host, int port, string serviceName, System.Collections.Specialized.NameValueCollection parameters)
        {
            throw new NotImplementedException();
        }

        public override void Call(string serviceName, System.Collections.Specialized.NameValueCollection urlItems, System.Collections.Specialized.NameValueCollection parameters)
        {
            throw new NotImplementedException();
        }

        public override string CallFor(string serviceName, System.Collections.Specialized.NameValueCollection urlItems, System.Collections.Specialized.NameValueCollection parameters)
        {
            throw new NotImplementedException();
        }
    }
}
