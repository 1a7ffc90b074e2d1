/*
 * Defines the calling contract for remote services identified by a configuration key. There are
 * four axes: no argument, one preformatted string, name/value form parameters, or URL template
 * items plus parameters; each can optionally override host and port. Call variants return nothing,
 * and CallFor variants return the reply as a string.
 */
using System.Collections.Specialized;

namespace Mirorel.RPC
{
    /// <summary>
    /// 不同实现的RPC调用约定接口
    /// </summary>
    public interface IRPCaller
    {
        void Call(string serviceName, string parameter);
        string CallFor(string serviceName, string parameter);
        void Call(string serviceName);
        string CallFor(string serviceName);
        void Call(string host, int port, string serviceName, string parameter);
        string CallFor(string host, int port, string serviceName, string parameter);
        void Call(string host, int port, string serviceName);
        string CallFor(string host, int port, string serviceName);

        void Call(string serviceName, NameValueCollection parameters);
        string CallFor(string serviceName, NameValueCollection parameters);

        void Call(string host, int port, string serviceName, NameValueCollection parameters);
        string CallFor(string host, int port, string serviceName, NameValueCollection parameters);

        void Call(string serviceName, NameValueCollection urlItems, NameValueCollection parameters);
        string CallFor(string serviceName, NameValueCollection urlItems, NameValueCollection parameters);
    }
}
