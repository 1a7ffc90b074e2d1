/*
 * Reads single rows from formtable_main_112 and formtable_main_236, the formtable_main_236_dt1
 * rows linked to a main row by mainid, and display text for select values from
 * workflow_selectitem. Each method runs one Dapper query on the inherited connection. Lookups
 * return null when no row matches, and the detail list is empty when no row matches.
 */
using System.Collections.Generic;
using System.Linq;
using System.Data.Common;
using Dapper;
using Mirorel.OA.InterfaceService.Models;

namespace Mirorel.OA.InterfaceService.Maintainer
{
    /// <summary>
    /// Oa 简道云申请单动态表数据维护
    /// </summary>
    public class FormtableMainMaintainer : BaseMaintainer
    {
        public formtable_main_112 GetSupplierApplayInfo(string gysmc, string gysdz)
        {
            // When several rows share both values, ordering by id desc makes QueryFirstOrDefault
            // return the one with the highest id.
            string sql = "select * from formtable_main_112 where gysmc=@gysmc and gysdz=@gysdz order by id desc";
            var data = conn.QueryFirstOrDefault<formtable_main_112>(sql, new
            {
                gysmc, gysdz
            });
            return data;
        }

        public formtable_main_112 GetSupplierApplayInfo(int id)
        {
            // Returns the row with exactly the given id, or null when none exists.
            string sql = "select * from formtable_main_112 where id = @id order by id asc";
            var data = conn.QueryFirstOrDefault<formtable_main_112>(sql, new
            {
                id
            });
            return data;
        }

        public formtable_main_236 GetSNoOpenIPApplayInfo(int id)
        {
            string sql = "select * from formtable_main_236 where id = @id order by id asc";
            var data = conn.QueryFirstOrDefault<formtable_main_236>(sql, new
            {
                id
            });
            return data;
        }

        /// <summary>
        /// Takes the id of a formtable_main_236 row, which is matched against mainid.
        /// </summary>
        public List<formtable_main_236_dt1> GetSNoOpenIPApplayInfoDetial(int id)
        {
            string sql = "select id,mainid,cpxlh,sqyy,bz from formtable_main_236_dt1 where mainid = @id";
            var list = conn.Query<formtable_main_236_dt1>(sql, new
            {
                id
            }).ToList();
            return list;
        }

        public string GetSelectText(int fieldid,int value)
        {
            string sql = "select selectname from workflow_selectitem where fieldid=@fieldid and selectvalue=@value";
            // ExecuteScalar gives null when no item has this field and value pair.
            var text = conn.ExecuteScalar<string>(sql,new
            {
                fieldid,
                value
            });

            return text;
        }
    }
}
