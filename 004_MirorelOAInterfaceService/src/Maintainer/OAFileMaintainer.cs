/*
 * Looks up file records by document id or image file id: DocImageFile rows link a docid to an
 * imagefileid, and ImageFile holds the file row itself. The join methods fetch ImageFile rows
 * straight from document ids in one query.
 */
using System.Collections.Generic;
using System.Linq;
using System.Data.Common;
using Dapper;
using Mirorel.OA.InterfaceService.Models;

namespace Mirorel.OA.InterfaceService.Maintainer
{
    public class OAFileMaintainer: BaseMaintainer
    {
        /// <summary>
        /// 获取文件数据
        /// </summary>
        /// <param name="docid"></param>
        /// <returns></returns>
        public DocImageFile GetFileInfo(int docid)
        {
            string sql = "select * from DocImageFile where docid=@docid";
            // No order is given, so when one docid has several rows, which one comes first is not
            // fixed.
            var data = conn.QueryFirstOrDefault<DocImageFile>(sql, new { docid });
            return data;
        }
        /// <summary>
        /// 获取文件数据
        /// </summary>
        /// <param name="imagefileid"></param>
        /// <returns></returns>
        public ImageFile GetFile(int imagefileid)
        {
            string sql = "select * from ImageFile where imagefileid=@imagefileid";
            var data = conn.QueryFirstOrDefault<ImageFile>(sql, new { imagefileid });
            return data;
        }
        /// <summary>
        /// 获取文件数据
        /// </summary>
        /// <param name="docid"></param>
        /// <returns></returns>
        public ImageFile GetFileByDoc(int docid)
        {
            // Because of the left join, a DocImageFile row with no matching ImageFile yields a row
            // of nulls, so the result can be an object with empty fields rather than null.
            string sql = "select b.* from DocImageFile a left join ImageFile b on a.imagefileid=b.imagefileid where a.docid=@docid";
            var data = conn.QueryFirstOrDefault<ImageFile>(sql, new { docid });
            return data;
        }
        /// <summary>
        /// 获取多个文件
        /// </summary>
        /// <param name="docids"></param>
        /// <returns></returns>
        public List<ImageFile> GetFileByDocIds(int[] docids)
        {
            string sql = "select b.* from DocImageFile a left join ImageFile b on a.imagefileid=b.imagefileid where a.docid in @docids";
            // Dapper expands the array into an in list with one parameter per element; a document
            // with several files yields several entries.
            var data = conn.Query<ImageFile>(sql, new { docids });
            return data.ToList();
        }

    }
}
