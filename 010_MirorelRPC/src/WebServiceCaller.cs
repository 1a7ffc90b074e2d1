/*
 * Runs configured services as HTTP form POSTs. Each CallFor looks up the entry by key in
 * ConfigSection.Services and passes its URL and Method to WebServiceInvokeContext.CallService with
 * an empty culture, so the calling thread's culture is sent. That call throws CallServiceException
 * on any failure. A single string parameter travels as the form field "parameters"; a
 * NameValueCollection is posted as given. Host/port variants rewrite the URL through
 * ChangeURIHostPort first.
 */
using System;
using System.Collections.Specialized;

namespace Mirorel.RPC
{
    public class WebServiceCaller : RPCaller
    {
        public WebServiceCaller(ServiceConfigSection config)
            : base(config)
        {

        }
        public override void Call(string serviceName)
        {
            // Performs the full call and drops the reply; a CallServiceException still propagates.
            this.CallFor(serviceName);
        }
        public override void Call(string serviceName, string parameter)
        {
            this.CallFor(serviceName, parameter);
        }

        public override string CallFor(string serviceName)
        {

            ServiceConfigElement config = ConfigSection.Services[serviceName];
            // With null parameters, HttpPost sends a POST with an empty body.
            return WebServiceInvokeContext.CallService(config.URL, config.Method, null, "");

        }
        public override string CallFor(string serviceName, string parameter)
        {

            ServiceConfigElement config = ConfigSection.Services[serviceName];
            // The one string becomes the form field "parameters"; for example, {"id":3} is posted
            // as parameters=%7B%22id%22%3A3%7D.
            NameValueCollection postParameters = new NameValueCollection() { { "parameters", parameter } };
            return WebServiceInvokeContext.CallService(config.URL, config.Method, postParameters, "");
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
            // Only the endpoint differs from the keyed call; the configured Method is still
            // appended by HttpPost.
            return WebServiceInvokeContext.CallService(ChangeURIHostPort(host, port, config.URL), config.Method, null, "");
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
            NameValueCollection postParameters = new NameValueCollection() { { "parameters", parameter } };
            return WebServiceInvokeContext.CallService(ChangeURIHostPort(host, port, config.URL), config.Method, postParameters, "");
        }

        public override void Call(string serviceName, NameValueCollection parameters)
        {
            this.CallFor(serviceName, parameters);
        }

        public override void Call(string host, int port, string serviceName, NameValueCollection parameters)
        {
            this.CallFor(host, port, serviceName, parameters);

        }

        public override string CallFor(string serviceName, NameValueCollection parameters)
        {
            ServiceConfigElement config = ConfigSection.Services[serviceName];
            // Keys are posted as given and values are escaped, so several fields can be sent
            // without preformatting them into one string.
            return WebServiceInvokeContext.CallService(config.URL, config.Method, parameters, "");
        }

        public override string CallFor(string host, int port, string serviceName, NameValueCollection parameters)
        {
            ServiceConfigElement config = ConfigSection.Services[serviceName];
            // Same as the keyed form post, but sent to the URL rewritten with the given host and
            // port.
            return WebServiceInvokeContext.CallService(ChangeURIHostPort(host, port, config.URL), config.Method, parameters, "");
        }

        public override void Call(string serviceName, NameValueCollection urlItems, NameValueCollection parameters)
        {
            throw new NotImplementedException();
        }

        public override string CallFor(string serviceName, NameValueCollection urlItems, NameValueCollection parameters)
        {
            ServiceConfigElement config = ConfigSection.Services[serviceName];

            // The configured URL is a template whose "{key}" placeholders are filled from
            // urlItems, which must not be null.
            string url = config.URL;
            foreach (string key in urlItems.Keys)
            {
                // For example, "orders/{id}/items" with id=42 becomes "orders/42/items". Matching
                // is exact and case-sensitive; placeholders with no matching key stay in the URL,
                // and a null value removes its placeholder.
                url = url.Replace("{" + key + "}", urlItems[key]);
            }

            return WebServiceInvokeContext.CallService(url, config.Method, parameters, "");
        }
    }
}
