/*
 * Wraps the remote category operations: each method checks its input locally, sends it through
 * RPCFactory.CallFor under a fixed operation name, and parses the JSON reply as a RespState. Add,
 * AddRange, Update and Remove turn an empty reply, an unparsed reply or a non-zero code into
 * false. Get turns the same cases into null. The class holds no state, so its static methods can
 * be called in any order.
 */
using System;

using Mirorel.RPC;
using Mirorel.Portals.Data.Sql.Material;

using Mirorel.Enterprise;
using Mirorel.Enterprise.Data;

namespace Mirorel.Service.Material
{
    /// <summary>
    /// 类别
    /// </summary>
    public class MaterialCategoryClient
    {
        /// <summary>
        /// A null record, or one whose CanInsert check fails, returns false before any remote call.
        /// On a zero code the reply's data must hold a boolean, because it is unboxed directly.
        /// </summary>
        public static bool Add(mate_cate data)
        {   
            if (data == null || !data.CanInsert()) return false;
            string respJson = RPCFactory.CallFor("MaterialCategoryAdd", HelperRoutines.SerializeToJSONEx(data));
            if (string.IsNullOrEmpty(respJson)) return false;
            RespState<object> resp = HelperRoutines.DeserializeFromJSONEx<RespState<object>>(respJson);
            if (resp == null || resp.code != 0) return false;
            return (bool)resp.data;
        }

        public static bool AddRange(mate_cate[] data)
        {
            // Validation is all or nothing: an empty array, or a single null or non-insertable
            // item, returns false and nothing is sent.
            if (data == null || data.Length == 0) return false;
            foreach (var item in data)
                if (item == null || !item.CanInsert()) return false;
            string respJson = RPCFactory.CallFor("MaterialCategoryAddRange", HelperRoutines.SerializeToJSONEx(data));
            if (string.IsNullOrEmpty(respJson)) return false;
            RespState<object> resp = HelperRoutines.DeserializeFromJSONEx<RespState<object>>(respJson);
            if (resp == null || resp.code != 0) return false;
            return (bool)resp.data;
        }

        public static bool Update(mate_cate data)
        {
            if (data == null || !data.CanUpdate()) return false;
            string respJson = RPCFactory.CallFor("MaterialCategoryUpdate", HelperRoutines.SerializeToJSONEx(data));
            if (string.IsNullOrEmpty(respJson)) return false;
            RespState<object> resp = HelperRoutines.DeserializeFromJSONEx<RespState<object>>(respJson);
            if (resp == null || resp.code != 0) return false;
            return (bool)resp.data;
        }

        public static bool Remove(string mc_id)
        {
            if (string.IsNullOrEmpty(mc_id)) return false;
            // Backslashes are escaped before quotes so the backslashes added for quotes are not
            // doubled; for example a"b\c is sent as {"mc_id":"a\"b\\c"}.
            string jsonargs = "{\"mc_id\":\"" + mc_id.Replace("\\", "\\\\").Replace("\"", "\\\"") + "\"}";
            string respJson = RPCFactory.CallFor("MaterialCategoryRemove", jsonargs);
            if (string.IsNullOrEmpty(respJson)) return false;
            RespState<object> resp = HelperRoutines.DeserializeFromJSONEx<RespState<object>>(respJson);
            if (resp == null || resp.code != 0) return false;
            return (bool)resp.data;
        }

        public static DataSearchResult<mate_cate> Get(mate_cateCondition condition)
        {
            // A null condition throws instead of returning null, so a null result from Get comes
            // only from the call or its reply.
            if (condition == null) throw new ArgumentException("search condition must be set.");
            string respJson = RPCFactory.CallFor("MaterialCategoryGet", condition.ToNameValueCollection());
            if (string.IsNullOrEmpty(respJson)) return null;
            RespState<DataSearchResult<mate_cate>> resp = HelperRoutines.DeserializeFromJSONEx<RespState<DataSearchResult<mate_cate>>>(respJson);
            if (resp == null || resp.code != 0 || resp.data == null) return null;
            return resp.data;
        }
    }
}
