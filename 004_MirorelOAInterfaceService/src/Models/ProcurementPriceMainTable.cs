/*
 * Maps the formtable_main_111 row; sqr_name is filled by a separate HrmResource lookup, and
 * gysdm_id must be set or GetInfo throws.
 */
namespace Mirorel.OA.InterfaceService.Models
{
    public class ProcurementPriceMainTable
    {
        public int? id { get; set; }
        public int? sqr { get; set; }
        public string sqr_name { get; set; }
        public string sgrq { get; set; }
        public string sgdh { get; set; }
        public string baojiadan { get; set; }
        public int? fplx { get; set; }
        public int? fplx_name { get; set; }
        public int? gysdm_id { get; set; }
    }
}
