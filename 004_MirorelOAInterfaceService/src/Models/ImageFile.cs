/*
 * Holds only the integer id of one image file record.
 */
namespace Mirorel.OA.InterfaceService.Models
{
    /// <summary>
    /// 文件
    /// </summary>
    public class ImageFile
    {
        public int imagefileid { get; set; }
    }
}
