/*
 * Carries one sync-queue row: its id, table name, status, execution count, and a completion time
 * that stays null until it is set.
 */
using System;

namespace Mirorel.OA.InterfaceService.Models
{
    /// <summary>
    /// 同步队列；TableName 与 ESyncQueueMaintainer 的表名常量比较
    /// </summary>
    public class e_sync_queue
    {
        public int id { get; set; }
        public string TableName { get; set; }
        public int Status { get; set; }
        public int ExcuteCount { get; set; }
        public DateTime? completeTime { get; set; }
    }
}
