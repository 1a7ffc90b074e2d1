/*
 * Maps a formtable_main_111_dt1 row read with select *; Dapper fills properties by column name and
 * ignores columns that have no property.
 */
namespace Mirorel.OA.InterfaceService.Models
{
    public class ProcurementPriceDetailTable
    {
        public int? mainid { get; set; }
        public string pmgg { get; set; }
        public string gysdm { get; set; }
        public string dw { get; set; }
        public string sl { get; set; }
        public string qgyy { get; set; }
        public string bz { get; set; }
        public string sadas2 { get; set; }
        public string sadas3 { get; set; }
        public string xjgsxrq { get; set; }
        public string sadas7 { get; set; }
        /// <summary>
        /// bb1, jgdw1 and djlx hold select values that GetInfo turns into text; if any of them is
        /// null, the request fails.
        /// </summary>
        public int? bb1 { get; set; }
        public string bb1_name { get; set; }
        public int? jgdw1 { get; set; }
        public string jgdw1_name { get; set; }
        public int? djlx { get; set; }
        public int djlx_name { get; set; }
        public int? f_start_qty { get; set; }
        public int? f_end_qty { get; set; }
        public int? wldm_id { get; set; }
    }
}
