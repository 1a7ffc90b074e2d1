/*
 * Links one document id to one image file id.
 */
namespace Mirorel.OA.InterfaceService.Models
{
    /// <summary>
    /// 文档与文件的关联
    /// </summary>
    public class DocImageFile
    {
        public int docid { get; set; }
        public int imagefileid { get; set; }
    }
}
