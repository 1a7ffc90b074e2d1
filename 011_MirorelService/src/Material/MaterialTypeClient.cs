/*
 * Exposes the remote material type operations as stateless static methods. Each method checks its
 * argument, serializes it or builds a small JSON object, and sends it through RPCFactory.CallFor.
 * It then reads the reply as a RespState whose code must be 0. The write methods report false on
 * an empty reply or a non-zero code, and Get returns null in those cases.
 */
using System;

using Mirorel.RPC;
using Mirorel.Portals.Data.Sql.Material;

using Mirorel.Enterprise;
using Mirorel.Enterprise.Data;

namespace Mirorel.Service.Material
{
    /// <summary>
    /// 类型
    /// </summary>
    public class MaterialTypeClient
    {
        public static bool Add(mate_type data)
        {   
            // Rejects a null record, or one failing CanInsert, without a remote call. A successful
            // reply must carry a boolean in data, since it is unboxed.
            if (data == null || !data.CanInsert()) return false;
            string respJson = RPCFactory.CallFor("MaterialTypeAdd", HelperRoutines.SerializeToJSONEx(data));
            if (string.IsNullOrEmpty(respJson)) return false;
            RespState<object> resp = HelperRoutines.DeserializeFromJSONEx<RespState<object>>(respJson);
            if (resp == null || resp.code != 0) return false;
            return (bool)resp.data;
        }

        public static bool AddRange(mate_type[] data)
        {
            if (data == null || data.Length == 0) return false;
            // The check covers every item before the single batched call, so a partly valid array
            // is never sent.
            foreach (var item in data)
                if (item == null || !item.CanInsert()) return false;
            string respJson = RPCFactory.CallFor("MaterialTypeAddRange", HelperRoutines.SerializeToJSONEx(data));
            if (string.IsNullOrEmpty(respJson)) return false;
            RespState<object> resp = HelperRoutines.DeserializeFromJSONEx<RespState<object>>(respJson);
            if (resp == null || resp.code != 0) return false;
            return (bool)resp.data;
        }

        public static bool Update(mate_type data)
        {
            if (data == null || !data.CanUpdate()) return false;
            string respJson = RPCFactory.CallFor("MaterialTypeUpdate", HelperRoutines.SerializeToJSONEx(data));
            if (string.IsNullOrEmpty(respJson)) return false;
            RespState<object> resp = HelperRoutines.DeserializeFromJSONEx<RespState<object>>(respJson);
            if (resp == null || resp.code != 0) return false;
            return (bool)resp.data;
        }

        public static bool Remove(string mt_id)
        {
            if (string.IsNullOrEmpty(mt_id)) return false;
            // The id is escaped backslash first, then quotes; for example t\1 becomes
            // {"mt_id":"t\\1"}.
            string jsonargs = "{\"mt_id\":\"" + mt_id.Replace("\\", "\\\\").Replace("\"", "\\\"") + "\"}";
            string respJson = RPCFactory.CallFor("MaterialTypeRemove", jsonargs);
            if (string.IsNullOrEmpty(respJson)) return false;
            RespState<object> resp = HelperRoutines.DeserializeFromJSONEx<RespState<object>>(respJson);
            if (resp == null || resp.code != 0) return false;
            return (bool)resp.data;
        }

        public static DataSearchResult<mate_type> Get(mate_typeCondition condition)
        {
            // A null condition throws ArgumentException, while a failed call or a reply without
            // data yields null.
            if (condition == null) throw new ArgumentException("search condition must be set.");
            string respJson = RPCFactory.CallFor("MaterialTypeGet", condition.ToNameValueCollection());
            if (string.IsNullOrEmpty(respJson)) return null;
            RespState<DataSearchResult<mate_type>> resp = HelperRoutines.DeserializeFromJSONEx<RespState<DataSearchResult<mate_type>>>(respJson);
            if (resp == null || resp.code != 0 || resp.data == null) return null;
            return resp.data;
        }
    }
}
