/*
 * Reads and writes commit history records over RPC in two ways. The static methods call
 * RPCFactory.CallFor without an endpoint, while the instance methods pass the Host and Port given
 * to the constructor on each call. When an instance has an empty host or a port of zero or less,
 * each instance method hands its argument to the matching static method instead. Both routes share
 * the same validation and reply handling. Writes fall to false and searches to null on an empty
 * reply or a non-zero code.
 */
using System;

using Mirorel.RPC;
using Mirorel.Repository.Data;

using Mirorel.Enterprise;
using Mirorel.Enterprise.Data;

namespace Mirorel.Service.Repo
{
    /// <summary>
    /// @commit_history数据访问服务
    /// </summary>
    public class CommitHistoryClient
    {
        /// <summary>
        /// Host and Port are set only by the constructor, which does not validate them. The
        /// instance methods check them again on every call.
        /// </summary>
        public string Host { get; private set; }
        public int Port { get; private set; }

        public CommitHistoryClient(string host, int port)
        {
            Host = host;
            Port = port;
        }

        public bool AddData(commit_history data)
        {
            // For example, new CommitHistoryClient("", 9000).AddData(x) goes to Add(x) because the
            // host is empty, and a port of 0 does the same.
            if (string.IsNullOrEmpty(Host) || Port <= 0)
                return Add(data);

            // Validation runs after the endpoint check, because the static fallback performs the
            // same check itself.
            if (data == null || !data.CanInsert()) return false;
            string respJson = RPCFactory.CallFor(Host, Port, "CommitAdd", HelperRoutines.SerializeToJSONEx(data));
            if (string.IsNullOrEmpty(respJson)) return false;
            RespState<object> resp = HelperRoutines.DeserializeFromJSONEx<RespState<object>>(respJson);
            if (resp == null || resp.code != 0) return false;
            return (bool)resp.data;
        }

        public bool AddDataRange(commit_history[] data)
        {
            // The fallback decision comes before the array checks, so an empty or invalid array
            // returns false on either route.
            if (string.IsNullOrEmpty(Host) || Port <= 0)
                return AddRange(data);

            if (data == null || data.Length == 0) return false;
            foreach (var item in data)
                if (item == null || !item.CanInsert()) return false;
            string respJson = RPCFactory.CallFor(Host, Port, "CommitAddRange", HelperRoutines.SerializeToJSONEx(data));
            if (string.IsNullOrEmpty(respJson)) return false;
            RespState<object> resp = HelperRoutines.DeserializeFromJSONEx<RespState<object>>(respJson);
            if (resp == null || resp.code != 0) return false;
            return (bool)resp.data;
        }

        public DataSearchResult<commit_history> SearchData(commit_historyCondition condition)
        {
            // A null condition throws ArgumentException on both routes, since Search repeats the
            // check.
            if (string.IsNullOrEmpty(Host) || Port <= 0)
                return Search(condition);

            if (condition == null) throw new ArgumentException("search condition must be set.");
            string respJson = RPCFactory.CallFor(Host, Port, "CommitSearch", condition.ToNameValueCollection());
            if (string.IsNullOrEmpty(respJson)) return null;
            RespState<DataSearchResult<commit_history>> resp = HelperRoutines.DeserializeFromJSONEx<RespState<DataSearchResult<commit_history>>>(respJson);
            if (resp == null || resp.code != 0 || resp.data == null) return null;
            return resp.data;
        }

        /// <summary>
        /// Uses the same operation name as AddData but no explicit endpoint.
        /// </summary>
        public static bool Add(commit_history data)
        {   
            if (data == null || !data.CanInsert()) return false;
            string respJson = RPCFactory.CallFor("CommitAdd", HelperRoutines.SerializeToJSONEx(data));
            if (string.IsNullOrEmpty(respJson)) return false;
            RespState<object> resp = HelperRoutines.DeserializeFromJSONEx<RespState<object>>(respJson);
            if (resp == null || resp.code != 0) return false;
            return (bool)resp.data;
        }

        public static bool AddRange(commit_history[] data)
        {
            if (data == null || data.Length == 0) return false;
            // A single null or non-insertable item rejects the whole batch before anything is
            // sent.
            foreach (var item in data)
                if (item == null || !item.CanInsert()) return false;
            string respJson = RPCFactory.CallFor("CommitAddRange", HelperRoutines.SerializeToJSONEx(data));
            if (string.IsNullOrEmpty(respJson)) return false;
            RespState<object> resp = HelperRoutines.DeserializeFromJSONEx<RespState<object>>(respJson);
            if (resp == null || resp.code != 0) return false;
            return (bool)resp.data;
        }

        public static DataSearchResult<commit_history> Search(commit_historyCondition condition)
        {
            // Same contract as SearchData's direct route: a null condition throws, and a failed
            // call or missing data returns null.
            if (condition == null) throw new ArgumentException("search condition must be set.");
            string respJson = RPCFactory.CallFor("CommitSearch", condition.ToNameValueCollection());
            if (string.IsNullOrEmpty(respJson)) return null;
            RespState<DataSearchResult<commit_history>> resp = HelperRoutines.DeserializeFromJSONEx<RespState<DataSearchResult<commit_history>>>(respJson);
            if (resp == null || resp.code != 0 || resp.data == null) return null;
            return resp.data;
        }
    }
}
