/*
 * Sends material records to a remote service and also asks it for new material numbers. Each
 * method validates its input, calls RPCFactory.CallFor with a fixed operation name, and reads the
 * JSON reply as a RespState. An empty reply, an unparsed reply or a non-zero code gives false from
 * the write methods. In the same cases Get and NextNo return null. No state is kept between calls.
 */
using System;
using System.Collections.Specialized;

using Mirorel.RPC;
using Mirorel.Portals.Data.Sql.Material;

using Mirorel.Enterprise;
using Mirorel.Enterprise.Data;

namespace Mirorel.Service.Material
{
    /// <summary>
    /// 物料
    /// </summary>
    public class MaterialClient
    {
        public static bool Add(mate data)
        {   
            if (data == null || !data.CanInsert()) return false;
            // The whole record is serialized to JSON and sent as the request body under
            // MaterialAdd. An empty reply counts as no usable answer and yields false.
            string respJson = RPCFactory.CallFor("MaterialAdd", HelperRoutines.SerializeToJSONEx(data));
            if (string.IsNullOrEmpty(respJson)) return false;
            RespState<object> resp = HelperRoutines.DeserializeFromJSONEx<RespState<object>>(respJson);
            if (resp == null || resp.code != 0) return false;
            return (bool)resp.data;
        }

        public static bool AddRange(mate[] data)
        {
            if (data == null || data.Length == 0) return false;
            // Every item is checked before the single batched call, so the service receives either
            // the whole array or nothing.
            foreach (var item in data)
                if (item == null || !item.CanInsert()) return false;
            string respJson = RPCFactory.CallFor("MaterialAddRange", HelperRoutines.SerializeToJSONEx(data));
            if (string.IsNullOrEmpty(respJson)) return false;
            RespState<object> resp = HelperRoutines.DeserializeFromJSONEx<RespState<object>>(respJson);
            if (resp == null || resp.code != 0) return false;
            return (bool)resp.data;
        }

        public static bool Update(mate data)
        {
            // Update relies on the record's CanUpdate check rather than CanInsert.
            if (data == null || !data.CanUpdate()) return false;
            string respJson = RPCFactory.CallFor("MaterialUpdate", HelperRoutines.SerializeToJSONEx(data));
            if (string.IsNullOrEmpty(respJson)) return false;
            RespState<object> resp = HelperRoutines.DeserializeFromJSONEx<RespState<object>>(respJson);
            if (resp == null || resp.code != 0) return false;
            return (bool)resp.data;
        }

        public static bool Remove(string mate_no)
        {
            if (string.IsNullOrEmpty(mate_no)) return false;
            // The number is escaped backslash first, then quotes, and wrapped by hand as the only
            // field; for example x"1 becomes {"mate_no":"x\"1"}.
            string jsonargs = "{\"mate_no\":\"" + mate_no.Replace("\\", "\\\\").Replace("\"", "\\\"") + "\"}";
            string respJson = RPCFactory.CallFor("MaterialRemove", jsonargs);
            if (string.IsNullOrEmpty(respJson)) return false;
            RespState<object> resp = HelperRoutines.DeserializeFromJSONEx<RespState<object>>(respJson);
            if (resp == null || resp.code != 0) return false;
            return (bool)resp.data;
        }

        public static DataSearchResult<mate> Get(mateCondition condition)
        {
            // A null condition throws ArgumentException. A failed call, a non-zero code or a reply
            // without data all return null.
            if (condition == null) throw new ArgumentException("search condition must be set.");
            string respJson = RPCFactory.CallFor("MaterialGet", condition.ToNameValueCollection());
            if (string.IsNullOrEmpty(respJson)) return null;
            RespState<DataSearchResult<mate>> resp = HelperRoutines.DeserializeFromJSONEx<RespState<DataSearchResult<mate>>>(respJson);
            if (resp == null || resp.code != 0 || resp.data == null) return null;
            return resp.data;
        }

        public static string NextNo(string mt_id, int count = 1)
        {
            // A null or empty type id returns null without contacting the service.
            if(string.IsNullOrEmpty(mt_id))
                return null;

            NameValueCollection nv = new System.Collections.Specialized.NameValueCollection();
            nv.Add("mt_id", mt_id);
            // Count is sent as text with no range check: the default 1 is sent as "1", and zero or
            // negative values pass through unchanged.
            nv.Add("count", count.ToString());
            string respJson = RPCFactory.CallFor("MaterialNextNo", nv);
            if (string.IsNullOrEmpty(respJson)) return null;
            RespState<object> resp = HelperRoutines.DeserializeFromJSONEx<RespState<object>>(respJson);
            if (resp == null || resp.code != 0) return null;
            // The reply's data is cast to string, so a reply with null data returns null rather
            // than throwing.
            return (string)resp.data;
        }
    }
}
