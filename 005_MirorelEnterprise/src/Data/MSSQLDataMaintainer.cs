/*
 * Gives data-access classes a base layer that builds SQL Server query text from table names,
 * condition fragments and sort expressions. The text runs through one IDataAccesser obtained by
 * name at construction, and a caller-supplied converter delegate turns each returned DataRow into
 * the caller's type. Paged reads send a COUNT statement and a row_number window in one batch, then
 * strip the row-number column before conversion. Write helpers ask the IModel whether the
 * operation is allowed and then execute the SQL text it produces. The Status variants wrap the
 * same calls in OperationResult, and disposal releases the accesser.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Data;
using System.Data.SqlClient;


namespace Mirorel.Enterprise.Data
{
    public abstract class MSSQLDataMaintainer : Disposable
    {
        protected IDataAccesser DataAccesser
        {
            get;
            private set;
        }

        protected MSSQLDataMaintainer(string accesserName)
        {
            // Resolved once per instance; every query and command below goes through this
            // accesser, and DisposeManagedResource releases it.
            this.DataAccesser = DataAccesserFactory.CreateDataAccesser(accesserName);
        }

        protected override void DisposeNonManagedResource()
        {
            //pass
        }

        protected override void DisposeManagedResource()
        {
            // The null check keeps disposal from throwing if the factory returned null.
            if (this.DataAccesser != null)
                this.DataAccesser.Dispose();
        }
         

        #region Query



        protected List<T> GetAll<T>(Func<DataRow, T> converter, string tableName)
        {
            List<T> list = new List<T>();
            string sql = "SELECT * FROM " + tableName;

            // Only the first result table is read, and each row goes to the converter in table
            // order.
            DataTable tableSource = this.DataAccesser.ExecuteDataSet(sql, false).Tables[0];

            foreach (DataRow dataRow in tableSource.Rows)
            {
                list.Add(converter(dataRow));
            }

            return list;
        }



        protected List<T> GetRecords<T>(Func<DataRow, T> converter, string tableName, string conditions)
        {
            List<T> list = new List<T>();

            // A null or empty condition becomes the always-true 1=1, so the call returns every
            // row, the same as GetAll.
            if (string.IsNullOrEmpty(conditions))
                conditions = " 1=1 ";

            string sql = "SELECT * FROM " + tableName + " WHERE " + conditions;

            DataTable tableSource = this.DataAccesser.ExecuteDataSet(sql, false).Tables[0];

            foreach (DataRow dataRow in tableSource.Rows)
            {
                list.Add(converter(dataRow));
            }

            return list;
        }



        protected List<T> GetRecords<T>(Func<DataRow, T> converter, string tableName, string conditions, int pageIndex, int pageSize, out int totalRecords, string orderBy)
        {
            // Forwards with the projection "*", so all columns of the table are read.
            return GetRecords<T>(converter, tableName, "*", conditions, pageIndex, pageSize, out totalRecords, orderBy);
        }


        protected List<T> GetRecords<T>(Func<DataRow, T> converter, string fromSentence, string projectionSentence, string conditions, int pageIndex, int pageSize, out int totalRecords, string orderBy)
        {
            // The 1=1 seed lets a caller's condition always be appended with AND; for conditions
            // "Age>5" the clause becomes " 1=1  AND Age>5 ". The same clause feeds both the count
            // and the page query, so the total matches the filtered set.
            string whereSql = " 1=1 ";
            if (!string.IsNullOrEmpty(conditions))
            {
                whereSql += " AND " + conditions + " ";
            }

            List<T> list = new List<T>();
            totalRecords = 0;

            // Two statements go in one batch: this COUNT fills Tables[0], and the CTE page query
            // from BuildLimitSQL fills Tables[1].
            string sql = "SELECT COUNT(*) FROM " + fromSentence + " WHERE " + whereSql + "; " + Environment.NewLine;

            sql += this.BuildLimitSQL(pageSize, pageIndex, orderBy, fromSentence, projectionSentence, whereSql);

            DataSet ds = this.DataAccesser.ExecuteDataSet(sql, false);
            // The count comes back as a scalar in row 0, column 0; totalRecords counts all
            // matching rows, not just this page.
            totalRecords = int.Parse(ds.Tables[0].Rows[0][0].ToString());

            // Column 0 of the page table is the resultNum row number added by BuildLimitSQL;
            // removing it leaves only the projected columns for the converter. A null result (a
            // table with no columns) yields an empty list.
            DataTable dt = RemoveNumColumn(ds.Tables[1], 0);

            if (dt != null)
            {
                foreach (DataRow dataRow in dt.Rows)
                {
                    list.Add(converter(dataRow));
                    
                }

            }
            return list;
        }

        protected string BuildLimitSQL(int pageSize, int pageIndex, string orderBy, string fromSql, string projectionSentence, string conditions)
        {

            string fromString = fromSql;
            // FROM text containing " join " in any case, found after the first character, is
            // wrapped in parentheses before it is placed after FROM in the inner query.
            if (fromSql.ToLower().IndexOf(" join ") > 0)
            {
                fromString = "(" + fromSql + ")";
            }

            // Pages are 1-based. The inner TOP takes the first pageSize*pageIndex rows by orderBy
            // and numbers them, and the outer filter keeps rows numbered above
            // (pageIndex-1)*pageSize. With pageSize 10 and pageIndex 3 this gives TOP(30) and
            // resultNum > 20, so rows 21 to 30; pageIndex 0 gives TOP(0) and no rows. The leading
            // semicolon ends any preceding statement before WITH, which SQL Server requires.
            string sql = ";with cte as("
                            + "SELECT * FROM (SELECT Top(" + (pageSize * pageIndex).ToString() + ") "
                            + "row_number() OVER (Order By " + orderBy + ") as resultNum,"
                            + projectionSentence + " FROM "
                            + fromString + " WHERE " + conditions + " ORDER BY " + orderBy + " ) as numberResults"
                            + " WHERE resultNum > " + (((pageIndex - 1) * pageSize).ToString())
                            + ")";
           
            

            return sql + @" Select * from cte";

        }

        protected DataTable RemoveNumColumn(DataTable table,int colIndex=0)
        {
            // Returns null when there is no table or when colIndex is past the last column.
            if (table == null || table.Columns.Count<=colIndex)
                return null;

             DataTable dataTable = new DataTable();
            // Builds an empty copy of the schema without the removed column; source column names
            // must be distinct, because DataTable rejects duplicate column names.
            for (int i = 0; i < table.Columns.Count;i++)
            {
               if (i!=colIndex)
               {
                   dataTable.Columns.Add(table.Columns[i].ColumnName, table.Columns[i].DataType);
               }
            }

            foreach (DataRow rowSource in table.Rows)
            {
                DataRow dataRow = dataTable.NewRow();

                foreach (DataColumn column in dataTable.Columns)
                {
                    // Values are copied by column name, so the position of each column in the
                    // source does not matter.
                    dataRow[column.ColumnName] = rowSource[column.ColumnName];
                }

                dataTable.Rows.Add(dataRow);
            }

            // Marks the copied rows as unchanged so the new table carries no pending Added state.
            dataTable.AcceptChanges();
            return dataTable;
        }

        #endregion



        #region OperationResult



        protected OperationResult<List<T>> StatusGetAll<T>(Func<DataRow, T> converter, string tableName)
        {
            // The query is deferred into the delegate handed to OperationResult.CreateInstance;
            // the other Status methods follow the same pattern.
            return OperationResult<List<T>>.CreateInstance(() =>
            {
                return this.GetAll<T>(converter, tableName);
            });
        }



        protected OperationResult<List<T>> StatusGetRecords<T>(Func<DataRow, T> converter, string tableName, string conditions)
        {
            return OperationResult<List<T>>.CreateInstance(() =>
            {
                return this.GetRecords<T>(converter, tableName, conditions);
            });
        }



        protected OperationResult<List<T>> StatusGetRecords<T>(Func<DataRow, T> converter, string tableName, string conditions, int pageIndex,
                                                               int pageSize, out int totalRecords, string orderBy)
        {
            // The query runs here, outside the delegate, because C# does not let a lambda use an
            // out parameter; the delegate only returns the list already read.
            List<T> list = this.GetRecords<T>(converter, tableName, conditions, pageIndex, pageSize, out totalRecords, orderBy);

            return OperationResult<List<T>>.CreateInstance(() =>
            {
                return list;
            });
        }



        #endregion



        #region Common



        protected bool Add<T>(T data) where T : class, IModel
        {
            if (!data.CanInsert())
                return false;

            // Success means exactly one affected row; a CanInsert veto returns false without
            // touching the database.
            return this.DataAccesser.ExecuteNonQuery(data.ToInsertSQLString(), false) == 1;
        }

        protected bool AddRange<T>(T[] data) where T : class, IModel
        {
            // Null or empty input returns false without a database call.
            if (data == null || data.Length == 0)
                return false;

            StringBuilder sqlStringBuilder = new StringBuilder();

            for (int i = 0; i < data.Length; i++)
            {
                T dataItem = data[i];

                // Items that veto insertion are skipped without notice; the rest are concatenated
                // into one batch that runs through ExecuteNonQueryTransaction.
                if (dataItem.CanInsert())
                    sqlStringBuilder.Append(dataItem.ToInsertSQLString());
            }

            // Returns true when the reported affected count is above zero, so the result does not
            // show whether every item was inserted.
            return (this.DataAccesser.ExecuteNonQueryTransaction(sqlStringBuilder.ToString(), false) > 0);
        }


        protected bool Delete<T>(T data) where T : class, IModel
        {
            if (!data.CanDelete())
                return false;

            // As with Add, success means exactly one removed row.
            return this.DataAccesser.ExecuteNonQuery(data.ToDeleteSQLString(), false) == 1;
        }

        protected bool Update<T>(T data) where T : class, IModel
        {
            if (!data.CanUpdate())
                return false;

            return this.DataAccesser.ExecuteNonQuery(data.ToUpdateSQLString(), false) == 1;
        }

        /// <summary>
        /// Unlike Update, returns the raw affected count: 0 when CanUpdate vetoes or no row
        /// matches, and more than 1 if the statement matches several rows.
        /// </summary>
        protected int UpdateIfExists<T>(T data) where T : class, IModel
        {
            if (data.CanUpdate())
                return this.DataAccesser.ExecuteNonQuery(data.ToUpdateSQLString(), false);
            else
                return 0;
        }

        #endregion



        #region OperationResult Common



        protected OperationResult<bool> StatusAdd<T>(T data) where T : class, IModel
        {
            return OperationResult<bool>.CreateInstance(() =>
            {
                return this.Add<T>(data);
            });
        }


        protected OperationResult<bool> StatusDelete<T>(T data) where T : class, IModel
        {
            return OperationResult<bool>.CreateInstance(() =>
            {
                return this.Delete<T>(data);
            });
        }

        protected OperationResult<bool> StatusUpdate<T>(T data) where T : class, IModel
        {
            return OperationResult<bool>.CreateInstance(() =>
            {
                return this.Update<T>(data);
            });
        }

        protected OperationResult<int> StatusUpdateIfExists<T>(T data) where T : class, IModel
        {
            return OperationResult<int>.CreateInstance(() =>
            {
                return this.UpdateIfExists<T>(data);
            });
        }



        #endregion
    }
}
