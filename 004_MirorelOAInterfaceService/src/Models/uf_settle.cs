/*
 * Holds one uf_settle row; AddorUpdSettle upserts it by FItemID and relinks the suppliers whose
 * FSetID matches.
 */
namespace Mirorel.OA.InterfaceService.Models
{
    /// <summary>
    /// 采购价格结算方式
    /// </summary>
    public class uf_settle
    {
        public int? FItemID { get; set; }
        public string FNumber { get; set; }
        public string FName { get; set; }
    }
}
