/*
 * Static helpers that call a remote method through RPCFactory, or a URL through HttpHelper, and
 * unwrap the JSON RespState envelope. The filter-based methods return default(TResult) for an
 * empty reply, a reply not starting with "{" or null data. They throw RemoteException for an
 * unparsable envelope (code -1) or a nonzero code, and otherwise pass the data object to the
 * filter for conversion. The RespState variants return the parsed envelope without checking its
 * code. The NameValueCollection overloads flatten entries into a form-style body.
 */
using System;
using System.Collections.Specialized;
using Mirorel.Enterprise;
using Mirorel.Web;

namespace Mirorel.RPC
{
	public static class RemoteServiceHelper
	{
		public static TResult CallRemoteService<TResult>(string parameters, string rpcMethod, Func<object, TResult> filter)
		{
			// A raw string is sent as the sole "parameters" entry.
			return CallRemoteService<TResult>(new NameValueCollection() { { "parameters", parameters } }, rpcMethod, filter);
		}

		public static TResult CallRemoteService<TResult>(NameValueCollection parameters, string rpcMethod, Func<object, TResult> filter)
		{
			if (filter == null) throw new Exception("Filter must be set");

			string json = RPCFactory.CallFor(rpcMethod, parameters);
			// IndexOf("{") != 0 requires the reply to begin with "{": a leading space or a JSON
			// array such as "[1]" yields default instead of an exception.
			if (String.IsNullOrEmpty(json) || json.IndexOf("{") != 0) return default(TResult);
			var ret = json.DeserializeFromJSONEx<RespState<object>>();

			if (ret == null) throw new RemoteException(-1, "unknown", null);
			if (ret.code != 0)
			{
				throw new RemoteException(ret.code, ret.msg, null);
			}

			if (ret.data == null) return default(TResult);
			return filter(ret.data);
		}

		public static TResult CallRestService<TResult>(string url, string postParameters, Func<object, TResult> filter, bool isPost = true, string contentType = null)
		{
			if (filter == null) throw new Exception("Filter must be set");

			// POST sends postParameters, passing an empty string as null. GET ignores
			// postParameters and uses the url alone.
			string json = isPost ? HttpHelper.HttpPost(url,
				String.IsNullOrEmpty(postParameters) ? null : postParameters, true, true, contentType)
                : HttpHelper.HttpGet(url);

			if (String.IsNullOrEmpty(json) || json.IndexOf("{") != 0) return default(TResult);
			var ret = json.DeserializeFromJSONEx<RespState<object>>();

			if (ret == null) throw new RemoteException(-1, "unknown", null);
			if (ret.code != 0)
			{
				throw new RemoteException(ret.code, ret.msg, null);
			}

			if (ret.data == null) return default(TResult);
			return filter(ret.data);
		}

		public static RespState<TResult> CallRestServiceForRespState<TResult>(string url, string postParameters, bool isPost = true)
		{
			string json = isPost ? HttpHelper.HttpPost(url,
				String.IsNullOrEmpty(postParameters) ? null : postParameters, true, true, null)
                : HttpHelper.HttpGet(url);

			// Returns null for a reply that does not start with "{"; a parsed envelope with a
			// nonzero code is returned as is.
			if (String.IsNullOrEmpty(json) || json.IndexOf("{") != 0) return null;
            return json.DeserializeFromJSONEx<RespState<TResult>>();
		}

		public static TResult CallRestService<TResult>(string url, NameValueCollection postParameters, Func<object, TResult> filter)
		{
			string postData = "";
			foreach (var k in postParameters.Keys)
			{
				// Keys and values are URL encoded and joined, e.g. a=1, b=2 gives "a=1&b=2".
				// The trailing "&" is trimmed below.
				postData += String.Format("{0}={1}&", Uri.EscapeDataString(k.ToString()), Uri.EscapeDataString(postParameters[k.ToString()] ?? ""));
			}
			if (!String.IsNullOrEmpty(postData))
			{
				postData = postData.Substring(0, postData.Length - 1);
			}
			// The string overload is called with its isPost default, so this always posts.
			return CallRestService<TResult>(url, postData, filter);
		}

		public static RespState<TResult> CallRestServiceForRespState<TResult>(string url, NameValueCollection postParameters)
		{
			string postData = "";
			foreach (var k in postParameters.Keys)
			{
				postData += String.Format("{0}={1}&", Uri.EscapeDataString(k.ToString()), Uri.EscapeDataString(postParameters[k.ToString()] ?? ""));
			}
			if (!String.IsNullOrEmpty(postData))
			{
				postData = postData.Substring(0, postData.Length - 1);
			}
			return CallRestServiceForRespState<TResult>(url, postData);
		}

        public static RespState<object> CallRestService(string url, NameValueCollection postParameters, bool isPost = true)
        {
            string postData = "";
            foreach (var k in postParameters.Keys)
            {
                // Unlike the overloads above, keys and values are written unescaped, so a value "x
                // y" gives "a=x y".
                postData += String.Format("{0}={1}&", k, postParameters[k.ToString()]);
            }
            if (!String.IsNullOrEmpty(postData))
            {
                postData = postData.Substring(0, postData.Length - 1);
            }

            string json = isPost ? HttpHelper.HttpPost(url,
                 String.IsNullOrEmpty(postData) ? null : postData, true, true, null)
                : HttpHelper.HttpGet(url);

            if (String.IsNullOrEmpty(json) || json.IndexOf("{") != 0) return null;
            return json.DeserializeFromJSONEx<RespState<object>>();
        }
	}
}
