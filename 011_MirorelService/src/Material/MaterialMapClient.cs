/*
 * Manages material-to-material links on a remote service through static calls that share one
 * pattern. Each method validates its input, calls RPCFactory.CallFor with a fixed operation name,
 * and parses the JSON reply as a RespState. The write methods report false on an empty reply or a
 * non-zero code, and Get reports null. Links are removed by a parent and child pair rather than by
 * a single id.
 */
using System;

using Mirorel.RPC;
using Mirorel.Portals.Data.Sql.Material;

using Mirorel.Enterprise;
using Mirorel.Enterprise.Data;

namespace Mirorel.Service.Material
{
    /// <summary>
    /// 物料关联
    /// </summary>
    public class MaterialMapClient
    {
        public static bool Add(mate_map data)
        {   
            // A null record, or one whose CanInsert check fails, returns false before any call. On
            // success the reply's data must be a boolean, because it is unboxed.
            if (data == null || !data.CanInsert()) return false;
            string respJson = RPCFactory.CallFor("MaterialMapAdd", HelperRoutines.SerializeToJSONEx(data));
            if (string.IsNullOrEmpty(respJson)) return false;
            RespState<object> resp = HelperRoutines.DeserializeFromJSONEx<RespState<object>>(respJson);
            if (resp == null || resp.code != 0) return false;
            return (bool)resp.data;
        }

        public static bool AddRange(mate_map[] data)
        {
            if (data == null || data.Length == 0) return false;
            // One null or non-insertable item rejects the whole batch before anything is sent.
            foreach (var item in data)
                if (item == null || !item.CanInsert()) return false;
            string respJson = RPCFactory.CallFor("MaterialMapAddRange", HelperRoutines.SerializeToJSONEx(data));
            if (string.IsNullOrEmpty(respJson)) return false;
            RespState<object> resp = HelperRoutines.DeserializeFromJSONEx<RespState<object>>(respJson);
            if (resp == null || resp.code != 0) return false;
            return (bool)resp.data;
        }

        public static bool Update(mate_map data)
        {
            if (data == null || !data.CanUpdate()) return false;
            string respJson = RPCFactory.CallFor("MaterialMapUpdate", HelperRoutines.SerializeToJSONEx(data));
            if (string.IsNullOrEmpty(respJson)) return false;
            RespState<object> resp = HelperRoutines.DeserializeFromJSONEx<RespState<object>>(respJson);
            if (resp == null || resp.code != 0) return false;
            return (bool)resp.data;
        }

        public static bool Remove(string p_mate,string c_mate)
        {
            if (string.IsNullOrEmpty(p_mate)) return false;
            // The parent key is required, but a null child is sent as an empty string. Both values
            // are escaped backslash first, so Remove("P1", null) sends
            // {"p_mate":"P1","c_mate":""}.
            string jsonargs = "{\"p_mate\":\"" + p_mate.Replace("\\", "\\\\").Replace("\"", "\\\"") + "\",\"c_mate\":\"" + (c_mate ?? "").Replace("\\", "\\\\").Replace("\"", "\\\"") + "\"}";
            string respJson = RPCFactory.CallFor("MaterialMapRemove", jsonargs);
            if (string.IsNullOrEmpty(respJson)) return false;
            RespState<object> resp = HelperRoutines.DeserializeFromJSONEx<RespState<object>>(respJson);
            if (resp == null || resp.code != 0) return false;
            return (bool)resp.data;
        }

        public static DataSearchResult<mate_map> Get(mate_mapCondition condition)
        {
            // A null condition throws. A failed call, a non-zero code or missing data gives null.
            if (condition == null) throw new ArgumentException("search condition must be set.");
            string respJson = RPCFactory.CallFor("MaterialMapGet", condition.ToNameValueCollection());
            if (string.IsNullOrEmpty(respJson)) return null;
            RespState<DataSearchResult<mate_map>> resp = HelperRoutines.DeserializeFromJSONEx<RespState<DataSearchResult<mate_map>>>(respJson);
            if (resp == null || resp.code != 0 || resp.data == null) return null;
            return resp.data;
        }
    }
}
