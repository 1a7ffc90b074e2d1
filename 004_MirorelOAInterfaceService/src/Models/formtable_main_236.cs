/*
 * Holds only the integer id of one form main record.
 */
namespace Mirorel.OA.InterfaceService.Models
{
    /// <summary>
    /// 序列号开放申请单
    /// </summary>
    public class formtable_main_236
    {
        public int id { get; set; }
    }
}
