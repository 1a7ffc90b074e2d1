/*
 * Calls the MaterialNextNo service in three ways: by name through RemoteServiceHelper and the
 * RPCFactory caller pools, by explicit URL through CallRestService, and to a local HttpListener
 * through WebServiceInvokeContext. The tests check replies and the error codes carried by
 * RemoteException and CallServiceException. Replies are the mt_id followed by six-digit numbers,
 * so RCA with count 2 gives "RCA000001,RCA000002". All tests share the "service" collection, so
 * xUnit creates one ServiceFixture for them and does not run them in parallel.
 */
using System;
using System.Collections.Specialized;
using System.Linq;
using System.Net;
using System.Security;
using System.ServiceModel;
using System.Text;
using System.Threading;
using Mirorel.RPC;
using Xunit;

namespace Mirorel.Tests.RPC
{
    [ServiceContract]
    public interface IEchoContract
    {
        [OperationContract]
        string Echo(string text);
    }

    /// <summary>
    /// Ties ServiceFixture to every test class marked [Collection("service")].
    /// </summary>
    [CollectionDefinition("service")]
    public class ServiceCollection : ICollectionFixture<ServiceFixture> { }

    /// <summary>
    /// Remote calls by name through RPCFactory's caller pools to the stand-in service.
    /// </summary>
    [Collection("service")]
    public class RemoteCallTests
    {
        private const string Url = "http://127.0.0.1:18089/svc/MaterialNextNo";

        private static NameValueCollection NextNo(string mt_id, string count)
        {
            var nv = new NameValueCollection();
            // A null mt_id leaves the key out, which the service answers with error code 1.
            if (mt_id != null) nv.Add("mt_id", mt_id);
            nv.Add("count", count);
            return nv;
        }

        [Fact]
        public void CallRemoteService_ByNameThroughThePool_RaisesRemoteExceptionWithTheCode()
        {
            Assert.Equal("RCA000001,RCA000002", RemoteServiceHelper.CallRemoteService<string>(NextNo("RCA", "2"), "MaterialNextNo", o => o.ToString()));
            // more calls at once than the pool holds: ForceGet waits for a caller to come back
            var results = new string[3 * RPCFactory.PoolCapacity];
            // Each thread writes only its own slot i, and i is a fresh lambda parameter on each
            // call.
            var threads = Enumerable.Range(0, results.Length).Select(i => new Thread(() =>
                results[i] = RemoteServiceHelper.CallRemoteService<string>(NextNo("RCB", (i + 1).ToString()), "MaterialNextNo", o => o.ToString()))).ToList();
            threads.ForEach(t => t.Start());
            threads.ForEach(t => t.Join());
            Assert.All(results, r => Assert.StartsWith("RCB000001", r));
            // A count of 0 gives code 2 and the service's message.
            var ex = Assert.Throws<RemoteException>(() => RemoteServiceHelper.CallRemoteService<string>(NextNo("RCA", "0"), "MaterialNextNo", o => o.ToString()));
            Assert.Equal(2, ex.Code);
            Assert.Equal("count must be a positive number", ex.Message);
#pragma warning disable 618
            Assert.Equal(1, Assert.Throws<RemoteException>(() => ServiceHelper.CallRemoteService<string>(NextNo(null, "1"), "MaterialNextNo", o => o.ToString())).Code);
#pragma warning restore 618
        }

        [Fact]
        public void CallRestService_ExplicitUrl()
        {
            // The form can also be passed as a ready-made query string.
            Assert.Equal("RCC000001", RemoteServiceHelper.CallRestService<string>(Url, "mt_id=RCC&count=1", o => o.ToString()));
            Assert.Equal(1, Assert.Throws<RemoteException>(() => RemoteServiceHelper.CallRestService<string>(Url, NextNo(null, "1"), o => o.ToString())).Code);
            // form fields are encoded, so "&" and "=" stay inside the value
            Assert.Equal("R&D=1000001", RemoteServiceHelper.CallRestService<string>(Url, NextNo("R&D=1", "1"), o => o.ToString()));
            // This variant returns the reply state with its code instead of throwing.
            var state = RemoteServiceHelper.CallRestServiceForRespState<string>(Url, NextNo("RCC", "0"));
            Assert.Equal(2, state.code);
            // a GET that cannot reach the server fails, instead of reading the error text as the reply
            Assert.Throws<WebException>(() => RemoteServiceHelper.CallRestService("http://127.0.0.1:18098/svc", new NameValueCollection(), false));
        }

        [Fact]
        public void CallService_PutsTheMethodAtTheEndOfAQueryAndThrowsWhenTheServerIsGone()
        {
            // The URL ends in "m=", so the method name becomes that query value and culture is
            // appended after it.
            const string url = "http://127.0.0.1:18097/handler?m=";
            var listener = new HttpListener();
            listener.Prefixes.Add("http://127.0.0.1:18097/");
            listener.Start();
            // Serves exactly one request, echoing its path and query as an XML string element. The
            // second call below therefore finds no server.
            var served = new Thread(() =>
            {
                var c = listener.GetContext();
                var body = Encoding.UTF8.GetBytes("<string>" + SecurityElement.Escape(c.Request.Url.PathAndQuery) + "</string>");
                c.Response.OutputStream.Write(body, 0, body.Length);
                c.Response.Close();
            });
            served.Start();
            Assert.Equal("/handler?m=Echo&culture=en", WebServiceInvokeContext.CallService(url, "Echo", null, "en"));
            served.Join();
            listener.Close();
            // Once the listener is closed, the call fails with ErrorCode -1.
            Assert.Equal(-1, Assert.Throws<CallServiceException>(() => WebServiceInvokeContext.CallService(url, "Echo", null, "en")).ErrorCode);
        }

        [Fact]
        public void WcfEntry_GoesToTheWcfCaller()
        {
            // an entry with a binding is called through WCFCaller, which has no form-field calls
            Assert.Throws<NotImplementedException>(() => RPCFactory.CallFor("WcfEcho", new NameValueCollection()));
            // no WCF service exists here: the call reaches the WCF client stack and fails there
            Assert.Contains("System.ServiceModel.Channels.HttpRequestChannel", Assert.ThrowsAny<Exception>(() => RPCFactory.CallFor("WcfEcho", "hello")).ToString());
        }
    }
}
