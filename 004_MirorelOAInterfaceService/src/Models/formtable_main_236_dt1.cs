namespace Mirorel.OA.InterfaceService.Models
{
    /// <summary>
    /// 序列号开放申请单明细
    /// </summary>
    public class formtable_main_236_dt1
    {
        public int id { get; set; }
        public int mainid { get; set; }
        /// <summary>
        /// 产品序列号
        /// </summary>
        public string cpxlh { get; set; }
        /// <summary>
        /// 申请原因
        /// </summary>
        public string sqyy { get; set; }
        /// <summary>
        /// 备注
        /// </summary>
        public string bz { get; set; }
    }
}
