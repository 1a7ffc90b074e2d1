namespace Mirorel.OA.InterfaceService.Models
{
    /// <summary>
    /// 供应商
    /// </summary>
    public class uf_supplier
    {
        /// <summary>
        /// 供应商内码
        /// </summary>
        public int? FItemID { get; set; }
        /// <summary>
        /// 结算方式内码
        /// </summary>
        public int? FSetID { get; set; }
        /// <summary>
        /// 供应商编码
        /// </summary>
        public string FNumber { get; set; }
        /// <summary>
        /// 供应商名称
        /// </summary>
        public string FName { get; set; }
    }
}
