/*
 * Forwards create, update, delete and paged search requests for a model type to named RPC methods
 * through RPCFactory.CallFor. Each method builds a NameValueCollection, usually putting the JSON
 * payload under the reserved "parameters" key and merging in extras from the caller, then parses
 * the reply as a RespState envelope. Write operations return true only when the envelope code is 0
 * and its data is true. Search returns the envelope's data or null. The members are protected
 * virtual, so only derived classes can reach them, and those classes can also override them.
 */
using System;
using System.Collections.Specialized;

using Mirorel.Enterprise;
using Mirorel.Enterprise.Data;

using Mirorel.RPC;

namespace Mirorel.RPC
{
	/// <summary>
	/// 系统CRUD远程服务调用基"适配器"类（原型）。
	/// </summary>
	public class CRUDServiceBase<TData> where TData : IModel
	{
		/// <summary>
		/// 新增一条数据记录。
		/// 
		/// proto: {"code":0, "msg":"OK", "data":true}
		/// </summary>
		protected virtual bool Add(TData data, string rpcMethod, NameValueCollection exParams = null)
		{
			// Rejects a null record, or a record whose CanInsert check fails, before any remote
			// call is made.
			if (data == null || !data.CanInsert())
				return false;

			NameValueCollection nvc = new NameValueCollection();
			nvc.Add("parameters", data.SerializeToJSONEx(true, false));
			if (exParams != null)
			{
				foreach (var k in exParams.Keys)
				{
					// The "parameters" key is reserved for the serialized record, so an extra with
					// that name throws instead of being merged. NameValueCollection.Add would
					// otherwise append a second value under the same key.
					if (k.ToString() == "parameters")
					{
						throw new ArgumentException("exParams cannot contains key named parameters");
					}
					nvc.Add(k.ToString(), exParams[k.ToString()]);
				}
			}
			string json = RPCFactory.CallFor(rpcMethod, nvc);
            // An empty or null reply counts as failure, not as an error.
            if (String.IsNullOrEmpty(json)) return false;
            var ret = json.DeserializeFromJSONEx<RespState<object>>();

			// Short-circuiting means ret.data is unboxed only after a parsed envelope reports code
			// 0.
			return
				ret != null
				&& ret.code == 0
				&& (bool) ret.data;
		}

		/// <summary>
		/// 新增多条数据记录。
		/// </summary>
		protected virtual bool AddRange(TData[] data, string rpcMethod, NameValueCollection exParams = null)
		{
			// A null or empty array fails. A single null or non-insertable element fails the whole
			// batch before anything is sent.
			if (data == null || data.Length == 0)
				return false;

			foreach (var d in data)
			{
				if (d == null || !d.CanInsert())
					return false;
			}

			NameValueCollection nvc = new NameValueCollection();
			// The whole array is serialized as one JSON value in "parameters", so the batch goes
			// out in a single call.
			nvc.Add("parameters", data.SerializeToJSONEx(true, false));
			if (exParams != null)
			{
				foreach (var k in exParams.Keys)
				{
					if (k.ToString() == "parameters")
					{
						throw new ArgumentException("exParams cannot contains key named parameters");
					}
					nvc.Add(k.ToString(), exParams[k.ToString()]);
				}
			}
			string json = RPCFactory.CallFor(rpcMethod, nvc);
			if (String.IsNullOrEmpty(json)) return false;
			var ret = json.DeserializeFromJSONEx<RespState<object>>();

			return
				ret != null
				&& ret.code == 0
				&& (bool) ret.data;
		}

		/// <summary>
		/// 更新一条数据记录。
		/// 
		/// proto: {"code":0, "msg":"OK", "data":true}
		/// </summary>
		protected virtual bool Update(TData data, string rpcMethod, NameValueCollection exParams = null)
		{
			// Same flow as Add, but gated on CanUpdate instead of CanInsert.
			if (data == null || !data.CanUpdate())
				return false;

			NameValueCollection nvc = new NameValueCollection();
			nvc.Add("parameters", data.SerializeToJSONEx(true, false));
			if (exParams != null)
			{
				foreach (var k in exParams.Keys)
				{
					if (k.ToString() == "parameters")
					{
						throw new ArgumentException("exParams cannot contains key named parameters");
					}
					nvc.Add(k.ToString(), exParams[k.ToString()]);
				}
			}
			string json = RPCFactory.CallFor(rpcMethod, nvc);
            if (String.IsNullOrEmpty(json)) return false;
            var ret = json.DeserializeFromJSONEx<RespState<object>>();

			return
				ret != null
				&& ret.code == 0
				&& (bool) ret.data;
		}

		/// <summary>
		/// 删除一条数据记录。
		/// 
		/// proto: {"code":0, "msg":"OK", "data":true}
		/// </summary>
		protected virtual bool Remove(NameValueCollection parameters, string rpcMethod, NameValueCollection exParams = null)
		{
			NameValueCollection nvc = new NameValueCollection();
			// When the caller has not supplied a ready "parameters" value, the other entries are
			// folded into a JSON object. Values are inserted verbatim and not quoted: id=5 and
			// type="a" give {"id":5,"type":"a"}, so string values must already carry their JSON
			// quotes.
			if (String.IsNullOrEmpty(parameters["parameters"]))
			{
				nvc.Clear();
				string tmpSub = "";
				foreach (var p in parameters.Keys)
				{
					tmpSub += ",\"" + p.ToString() + "\":" + parameters[p.ToString()];
				}
				if (!String.IsNullOrEmpty(tmpSub))
				{
					// Substring(1) drops the leading comma that each entry is prefixed with. With
					// no keys the payload stays an empty string.
					tmpSub = "{" + tmpSub.Substring(1) + "}";
				}
				nvc.Add("parameters", tmpSub);
			}
			else
			{
				// A non-empty "parameters" value means the caller built the payload, so every
				// entry is copied as given.
				foreach (var p in parameters.Keys)
				{
					nvc.Add(p.ToString(), parameters[p.ToString()]);
				}
			}
			
			if (exParams != null)
			{
				foreach (var k in exParams.Keys)
				{
					if (k.ToString() == "parameters")
					{
						throw new ArgumentException("exParams cannot contains key named parameters");
					}
					nvc.Add(k.ToString(), exParams[k.ToString()]);
				}
			}
			string json = RPCFactory.CallFor(rpcMethod, nvc);
            if (String.IsNullOrEmpty(json)) return false;
            var ret = json.DeserializeFromJSONEx<RespState<object>>();

			return
				ret != null
				&& ret.code == 0
				&& (bool) ret.data;
		}

		/// <summary>
		/// 分页查询。
		/// 
		/// proto: {"code":0, "msg":"OK", "data":{"totalCount":277,"pageSize":12,"pageIndex":2,"result":[]}}
		/// </summary>
		protected virtual DataSearchResult<TData> Search(NameValueCollection condition, string rpcMethod, NameValueCollection exParams = null)
		{
			// A condition collection is required, even an empty one; null throws instead of
			// returning null.
			if (condition == null)
			{
				throw new ArgumentException("search condition must be set.");
			}

			NameValueCollection nvc = new NameValueCollection();
			// Condition entries are sent as top-level keys, not wrapped in "parameters". Extras
			// are merged after them without the reserved-key check.
			foreach (var c in condition.Keys)
			{
				nvc.Add(c.ToString(), condition[c.ToString()]);
			}
			if (exParams != null)
			{
				foreach (var k in exParams.Keys)
				{
					nvc.Add(k.ToString(), exParams[k.ToString()]);
				}
			}
			
			string json = RPCFactory.CallFor(rpcMethod, nvc);
			// Unlike the write methods, failure here gives null: an empty reply, an unparsable
			// envelope, a nonzero code or missing data all return null.
			if (String.IsNullOrEmpty(json)) return null;

			var ret = json.DeserializeFromJSONEx<RespState<DataSearchResult<TData>>>();

			return
				ret != null
				&& ret.code == 0
				&& ret.data != null
				? ret.data : null;
		}
	}
}
