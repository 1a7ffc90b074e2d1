/*
 * Base for maintainer classes that read and write a MySQL database through an IDataAccesser, which
 * is built from a named connection string in the constructor and disposed with the maintainer.
 * Queries build SQL text by concatenation, run it through the accesser and map each result DataRow
 * with a converter the caller supplies. Paged queries send a count or FOUND_ROWS statement in the
 * same batch and read the total from the other result table. Write helpers first ask the model
 * whether the action is allowed, then run the SQL the model generates.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Data;

namespace Mirorel.Enterprise.Data
{
    /// <summary>
    /// MySQL 数据维护者基类（MSSQLDataMaintainer 的 MySQL 版本）。
    /// </summary>
    public abstract class DataMaintainer : Disposable
    {
        /// <summary>
        /// Set only in the constructor; subclasses use it for any SQL these helpers don't cover.
        /// </summary>
        protected IDataAccesser DataAccesser
        {
            get;
            private set;
        }

        /// <summary>
        /// 创建数据维护者
        /// </summary>
        /// <param name="accesserName">程序配置文件里的连接字符串名称</param>
        protected DataMaintainer(string accesserName)
        {
            this.DataAccesser = DataAccesserFactory.CreateDataAccesser(accesserName);
        }

        protected override void DisposeNonManagedResource()
        {
            //pass
        }

        protected override void DisposeManagedResource()
        {
            if (this.DataAccesser != null)
                this.DataAccesser.Dispose();
        }

        #region Query

        /// <summary>
        /// Keeps row order, and an empty table gives an empty list rather than null.
        /// </summary>
        private static List<T> Convert<T>(Func<DataRow, T> converter, DataTable table)
        {
            List<T> list = new List<T>();

            foreach (DataRow dataRow in table.Rows)
            {
                list.Add(converter(dataRow));
            }

            return list;
        }

        /// <summary>
        /// 按条件文本（不含 WHERE，空时取全部）查询。
        /// </summary>
        protected List<T> GetRecords<T>(Func<DataRow, T> converter, string tableName, string conditions)
        {
            // Null or empty conditions become an always-true predicate so the WHERE clause stays
            // valid.
            if (string.IsNullOrEmpty(conditions))
                conditions = " 1=1 ";

            string sql = "SELECT * FROM " + tableName + " WHERE " + conditions;

            return Convert<T>(converter, this.DataAccesser.ExecuteDataSet(sql, false).Tables[0]);
        }

        /// <summary>
        /// 按查询条件分页查询；condition.Total 设为分页前的记录总数。
        /// </summary>
        protected List<T> GetRecords<T>(Func<DataRow, T> converter, string tableName, DataSearchCondition condition)
        {
            // The count statement runs first, so Tables[0] holds the total and Tables[1] holds the
            // rows.
            string sql = "SELECT COUNT(*) FROM " + tableName + condition.ToMySql(true, false, false) + ";" + Environment.NewLine
                       + "SELECT * FROM " + tableName + condition.ToMySql() + ";";

            DataSet ds = this.DataAccesser.ExecuteDataSet(sql, false);
            condition.Total = System.Convert.ToInt64(ds.Tables[0].Rows[0][0]);

            return Convert<T>(converter, ds.Tables[1]);
        }

        /// <summary>
        /// 分页查询：conditions 为不含 WHERE 的条件文本，可带 ORDER BY 与 LIMIT（如 ToMySql(condition, false) 的结果）；
        /// 不带 LIMIT 时按 pageIndex/pageSize 追加。totalRecords 为分页前的记录总数。
        /// </summary>
        protected List<T> GetRecords<T>(Func<DataRow, T> converter, string fromSentence, string projectionSentence, string conditions, int pageIndex, int pageSize, out int totalRecords)
        {
            if (string.IsNullOrEmpty(conditions))
                conditions = " 1=1 ";

            // SQL_CALC_FOUND_ROWS lets the FOUND_ROWS() that follows in the batch report the row
            // count as if there were no LIMIT.
            string sql = "SELECT SQL_CALC_FOUND_ROWS " + projectionSentence + " FROM " + fromSentence + " WHERE " + conditions;

            // Example: pageIndex 3 and pageSize 20 append LIMIT 40,20, while a LIMIT already in
            // conditions or a zero page value leaves the text unchanged.
            if (pageIndex > 0 && pageSize > 0 && conditions.IndexOf(" LIMIT ", StringComparison.OrdinalIgnoreCase) < 0)
                sql += " LIMIT " + ((pageIndex - 1) * pageSize).ToString() + "," + pageSize.ToString();

            DataSet ds = this.DataAccesser.ExecuteDataSet(sql + ";" + Environment.NewLine + "SELECT FOUND_ROWS();", false);
            // FOUND_ROWS() comes back as the second table and the rows as the first.
            totalRecords = System.Convert.ToInt32(ds.Tables[1].Rows[0][0]);

            return Convert<T>(converter, ds.Tables[0]);
        }

        #endregion

        #region Common

        protected bool Add<T>(T data) where T : class, IModel
        {
            if (!data.CanInsert())
                return false;

            // Add, Delete and Update all count success as exactly one affected row.
            return this.DataAccesser.ExecuteNonQuery(data.ToInsertSQLString(), false) == 1;
        }

        protected bool AddRange<T>(T[] data) where T : class, IModel
        {
            // Null or empty input returns false without touching the database.
            if (data == null || data.Length == 0)
                return false;

            StringBuilder sqlStringBuilder = new StringBuilder();

            for (int i = 0; i < data.Length; i++)
            {
                T dataItem = data[i];

                // Items that refuse insertion are skipped silently; the rest run as one batch in
                // one transaction, so a failing statement rolls back all of them.
                if (dataItem.CanInsert())
                    sqlStringBuilder.Append(dataItem.ToInsertSQLString());
            }

            return (this.DataAccesser.ExecuteNonQueryTransaction(sqlStringBuilder.ToString(), false) > 0);
        }

        protected bool Delete<T>(T data) where T : class, IModel
        {
            if (!data.CanDelete())
                return false;

            return this.DataAccesser.ExecuteNonQuery(data.ToDeleteSQLString(), false) == 1;
        }

        protected bool Update<T>(T data) where T : class, IModel
        {
            if (!data.CanUpdate())
                return false;

            return this.DataAccesser.ExecuteNonQuery(data.ToUpdateSQLString(), false) == 1;
        }

        /// <summary>
        /// 把满足条件的记录的指定字段设为 NULL，返回受影响行数。
        /// </summary>
        protected int SetFieldsNull(string tableName, string[] fields, string conditions)
        {
            // Example: fields {"a","b"} and conditions "id=1" give UPDATE t SET a=NULL,b=NULL
            // WHERE id=1.
            string sql = "UPDATE " + tableName + " SET " + string.Join("=NULL,", fields) + "=NULL WHERE " + conditions;

            return this.DataAccesser.ExecuteNonQuery(sql, false);
        }

        #endregion
    }
}
