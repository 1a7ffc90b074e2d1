/*
 * Describes one workflow request; GetInfo reads only requestid and fills main and detail, which
 * stay null until it runs.
 */
using System.Collections.Generic;

namespace Mirorel.OA.InterfaceService.Models
{
    public class ProcurementPriceWorkflow
    {
        public int? requestid { get; set; }
        public string requestname { get; set; }
        public string src { get; set; }
        public int? workflowid { get; set; }
        public string tablename { get; set; }
        public int? billid { get; set; }

        public OAUser user { get; set; }
        public int? formid { get; set; }
        public ProcurementPriceMainTable main { get; set; }
        /// <summary>
        /// Holds buffered rows, so it can be enumerated again after GetInfo returns.
        /// </summary>
        public IEnumerable<ProcurementPriceDetailTable> detail { get; set; }
    }
}
