/*
 * Abstract base for RPC callers that holds a ServiceConfigSection. It declares overloads that
 * either call a service without a result (Call) or return its string result (CallFor). A service
 * is addressed by name alone or by explicit host and port, with parameters as a string or
 * NameValueCollection. Derived classes supply the transport; the shared helper rewrites a URL's
 * host and port.
 */
using System;
using System.Collections.Specialized;

namespace Mirorel.RPC
{
	/// <summary>
	/// 封装PEP服务器对同一服务请求的调用。
	/// </summary>
	public abstract class RPCaller : IRPCaller
	{
		public ServiceConfigSection ConfigSection
		{ get; private set; }

		protected RPCaller(ServiceConfigSection config)
		{
			this.ConfigSection = config;
		}

		/// <summary>
		/// 发起对指定服务的调用。
		/// </summary>
		public abstract void Call(string serviceName);

		public abstract void Call(string serviceName, string parameter);

		public abstract string CallFor(string serviceName);

		public abstract string CallFor(string serviceName, string parameter);

		public abstract void Call(string host, int port, string serviceName);

		public abstract void Call(string host, int port, string serviceName, string parameter);

		public abstract string CallFor(string host, int port, string serviceName);

		public abstract string CallFor(string host, int port, string serviceName, string parameter);

		public abstract void Call(string serviceName, NameValueCollection parameters);

		public abstract void Call(string host, int port, string serviceName, NameValueCollection parameters);

		public abstract string CallFor(string serviceName, NameValueCollection parameters);
		public abstract string CallFor(string host, int port, string serviceName, NameValueCollection parameters);

		public abstract void Call(string serviceName, NameValueCollection urlItems, NameValueCollection parameters);

		public abstract string CallFor(string serviceName, NameValueCollection urlItems, NameValueCollection parameters);

		protected string ChangeURIHostPort(string host, int port, string url)
		{
			return String.IsNullOrEmpty(url) ? null : ((Func<string>)(() =>
			{
				string[] parts = url.Split(new string[] { "//" }, StringSplitOptions.RemoveEmptyEntries);
				return parts[0] + "//" + host + ":" + port + parts[1].Substring(parts[1].IndexOf("/"));
			}))();
		}
	}
}
