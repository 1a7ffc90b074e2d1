namespace Mirorel.OA.InterfaceService.Models
{
    /// <summary>
    /// 供应商申请单
    /// </summary>
    public class formtable_main_112
    {
        public int id { get; set; }
        /// <summary>
        /// 供应商名称
        /// </summary>
        public string gysmc { get; set; }
        /// <summary>
        /// 供应商地址
        /// </summary>
        public string gysdz { get; set; }
    }
}
