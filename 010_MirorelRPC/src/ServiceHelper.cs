/*
 * Calls a named remote method through RPCFactory.CallFor and unpacks a JSON envelope of code, msg
 * and data. An empty reply, or one that does not start with '{', gives default(TResult). A
 * non-zero code or an envelope that deserializes to null becomes a RemoteException. Otherwise the
 * caller's convertor maps the data object to TResult.
 */
#region

using System;
using System.Collections.Specialized;
using System.Xml.Serialization;

using Mirorel.Enterprise;

#endregion

namespace Mirorel.RPC
{
    /// <summary>
    /// 用于RemoteRPCService调用返回的帮助类
    /// </summary>
    [Obsolete("新项目使用RemoteServiceHelper类替代。")]
    public static class ServiceHelper
    {
        /// <summary>
        /// 在这公共方法中执行WebService调用，封装错误信息。返回类型TResult由convert类决定
        /// </summary>
        public static TResult CallRemoteService<TResult>(string parameters, String rpcMethod, Func<Object, TResult> convertor)
        {
            // The whole string travels as the single form field "parameters".
            NameValueCollection postParameters = new NameValueCollection() { { "parameters", parameters } };

            return CallRemoteService(postParameters, rpcMethod, convertor);
        }

        /// <summary>
        /// 在这公共方法中执行WebService调用，封装错误信息。返回类型TResult由convert类决定
        /// </summary>
        public static TResult CallRemoteService<TResult>(NameValueCollection parameters, String rpcMethod, Func<Object, TResult> convertor)
        {
            if (convertor == null)
            {
                // This check runs before any remote call, so a missing convertor never sends a
                // request.
                throw new Exception("Filter must be set");
            }

            string rpcResult = RPCFactory.CallFor(rpcMethod, parameters);
            // The '{' must be the very first character, so a reply with leading whitespace, or an
            // XML reply, counts as no result rather than as an error.
            if (String.IsNullOrEmpty(rpcResult) || rpcResult.IndexOf("{") != 0)
            {
                return default(TResult);
            }

            RespState<object> obj = HelperRoutines.DeserializeFromJSONEx<RespState<Object>>(rpcResult);
            if (obj == null)
            {
                throw new RemoteException(-1, "unknown");
            }

            if (obj.code != 0)
            {
                throw new RemoteException(obj.code, obj.msg);
            }

            if (obj.data == null)
            {
                // A successful envelope with null data also yields default(TResult), such as null
                // for reference types or 0 for int, without calling convertor.
                return default(TResult);
            }

            return convertor(obj.data);
        }
    }

    public sealed class ServicePoolManager
    {
        public ServicePoolManager()
        {
        }
    }
}
