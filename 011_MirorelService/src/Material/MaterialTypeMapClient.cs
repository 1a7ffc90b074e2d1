/*
 * Manages links between material types on a remote service through static methods. Each method
 * validates its input, sends it through RPCFactory.CallFor under a fixed operation name, and
 * parses the JSON reply as a RespState. The write methods return false on an empty reply or a
 * non-zero code, and Get returns null. A link is identified by a parent and child pair.
 */
using System;

using Mirorel.RPC;
using Mirorel.Portals.Data.Sql.Material;

using Mirorel.Enterprise;
using Mirorel.Enterprise.Data;

namespace Mirorel.Service.Material
{
    /// <summary>
    /// 类型关联
    /// </summary>
    public class MaterialTypeMapClient
    {
        public static bool Add(mt_map data)
        {   
            // A null or non-insertable record returns false before any call. The reply's data is
            // unboxed as a boolean.
            if (data == null || !data.CanInsert()) return false;
            string respJson = RPCFactory.CallFor("MaterialTypeMapAdd", HelperRoutines.SerializeToJSONEx(data));
            if (string.IsNullOrEmpty(respJson)) return false;
            RespState<object> resp = HelperRoutines.DeserializeFromJSONEx<RespState<object>>(respJson);
            if (resp == null || resp.code != 0) return false;
            return (bool)resp.data;
        }

        public static bool AddRange(mt_map[] data)
        {
            if (data == null || data.Length == 0) return false;
            // Validation is all or nothing across the array, and an empty array returns false.
            foreach (var item in data)
                if (item == null || !item.CanInsert()) return false;
            string respJson = RPCFactory.CallFor("MaterialTypeMapAddRange", HelperRoutines.SerializeToJSONEx(data));
            if (string.IsNullOrEmpty(respJson)) return false;
            RespState<object> resp = HelperRoutines.DeserializeFromJSONEx<RespState<object>>(respJson);
            if (resp == null || resp.code != 0) return false;
            return (bool)resp.data;
        }

        public static bool Update(mt_map data)
        {
            if (data == null || !data.CanUpdate()) return false;
            string respJson = RPCFactory.CallFor("MaterialTypeMapUpdate", HelperRoutines.SerializeToJSONEx(data));
            if (string.IsNullOrEmpty(respJson)) return false;
            RespState<object> resp = HelperRoutines.DeserializeFromJSONEx<RespState<object>>(respJson);
            if (resp == null || resp.code != 0) return false;
            return (bool)resp.data;
        }

        public static bool Remove(string p_mate, string c_mate)
        {
            if (string.IsNullOrEmpty(p_mate)) return false;
            // Whatever their parameter names, the values go out under the keys p_mt and c_mt. A
            // null child becomes an empty string, so Remove("T1", null) sends
            // {"p_mt":"T1","c_mt":""}.
            string jsonargs = "{\"p_mt\":\"" + p_mate.Replace("\\", "\\\\").Replace("\"", "\\\"") + "\",\"c_mt\":\"" + (c_mate ?? "").Replace("\\", "\\\\").Replace("\"", "\\\"") + "\"}";
            string respJson = RPCFactory.CallFor("MaterialTypeMapRemove", jsonargs);
            if (string.IsNullOrEmpty(respJson)) return false;
            RespState<object> resp = HelperRoutines.DeserializeFromJSONEx<RespState<object>>(respJson);
            if (resp == null || resp.code != 0) return false;
            return (bool)resp.data;
        }

        public static DataSearchResult<mt_map> Get(mt_mapCondition condition)
        {
            // A null condition throws. A failed call, a non-zero code or missing data returns
            // null.
            if (condition == null) throw new ArgumentException("search condition must be set.");
            string respJson = RPCFactory.CallFor("MaterialTypeMapGet", condition.ToNameValueCollection());
            if (string.IsNullOrEmpty(respJson)) return null;
            RespState<DataSearchResult<mt_map>> resp = HelperRoutines.DeserializeFromJSONEx<RespState<DataSearchResult<mt_map>>>(respJson);
            if (resp == null || resp.code != 0 || resp.data == null) return null;
            return resp.data;
        }
    }
}
