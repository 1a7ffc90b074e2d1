/*
 * Reads the e_sync_queue rows still due for work and records each attempt: a row stays due until
 * its Status becomes 1 or its ExcuteCount reaches 3.
 */
using System.Collections.Generic;
using System.Linq;
using System.Data.Common;
using Dapper;
using Mirorel.OA.InterfaceService.Models;

namespace Mirorel.OA.InterfaceService.Maintainer
{
    public class ESyncQueueMaintainer : BaseMaintainer
    {
        public const string formtable_main_112 = "formtable_main_112";
        public const string formtable_main_236 = "formtable_main_236";
        public List<e_sync_queue> QueryWatiExcuteSyncQueue()
        {
            string sql = "select * from e_sync_queue where Status <> 1 and ExcuteCount < 3;";
            var result = conn.Query<e_sync_queue>(sql).ToList();
            return result;
        }

        public bool Update(int id, int status)
        {
            // Every call counts as one attempt, so a row failing three times goes 0, 1, 2, 3 and
            // then drops out of QueryWatiExcuteSyncQueue.
            string sql = "update e_sync_queue set Status = @status,ExcuteCount=ExcuteCount+1,completeTime=SYSDATETIME() where id = @id";
            var result = conn.Execute(sql, new
            {
                status,
                id
            });
            return result > 0;
        }
    }
}
