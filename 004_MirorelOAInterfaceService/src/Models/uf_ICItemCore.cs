using System;

namespace Mirorel.OA.InterfaceService.Models
{
    /// <summary>
    /// Item record keyed by FItemID for upserts and by FNumber for last-price updates.
    /// </summary>
    public class uf_ICItemCore
    {
        /// <summary>
        /// 物料内码
        /// </summary>
        public int? FItemID { get; set; }
        /// <summary>
        /// 物料编码
        /// </summary>
        public string FNumber { get; set; }
        /// <summary>
        /// 物料名称
        /// </summary>
        public string FName { get; set; }
        /// <summary>
        /// 物料规格型号
        /// </summary>
        public string FModel { get; set; }
        /// <summary>
        /// 最后价格（本币、含税、单位库存单位）
        /// </summary>
        public decimal PCS_LastPrice { get; set; }
        /// <summary>
        /// 属性字段采购币别
        /// </summary>
        public int? FCurrencyID { get; set; }
        /// <summary>
        /// 采购币别
        /// </summary>
        public string FCurrencyName { get; set; }
        /// <summary>
        /// 增值税率
        /// </summary>
        public decimal? FValueAddRate { get; set; }
        /// <summary>
        /// 最后价格变动时间
        /// </summary>
        public DateTime? FCheckDate { get; set; }
    }
}
