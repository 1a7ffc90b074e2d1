/*
 * Runs SQL through any ADO.NET provider named by the generic type arguments. Each call opens a
 * fresh connection from the stored connection string and disposes it before returning. Queries
 * fill a DataSet through the adapter and commands return the affected-row count. The transactional
 * variant commits on success, or rolls back and rethrows on failure. No connection is held between
 * calls, so Dispose has nothing to release.
 */
using System;
using System.Data;
using System.Data.Common;

namespace Mirorel.Enterprise.Data
{
    /// <summary>
    /// 基于 ADO.NET 提供程序类型的默认数据访问器，每次调用使用一个新连接（由连接池复用）。
    /// </summary>
    public class DefaultDataAccesser<TConnection, TCommand, TAdapter, TParameter> : IDataAccesser
        where TConnection : DbConnection, new()
        where TCommand : DbCommand, new()
        where TAdapter : DbDataAdapter, new()
        where TParameter : DbParameter
    {
        /// <summary>
        /// 连接字符串
        /// </summary>
        protected string ConnectionString { get; private set; }

        public DefaultDataAccesser(string connectionString)
        {
            this.ConnectionString = connectionString;
        }

        /// <summary>
        /// Builds a command bound to the given connection; the caller owns both and disposes them.
        /// </summary>
        private TCommand CreateCommand(TConnection connection, string sql, bool isStoredProcedure)
        {
            TCommand command = new TCommand();
            command.Connection = connection;
            command.CommandText = sql;
            command.CommandType = isStoredProcedure ? CommandType.StoredProcedure : CommandType.Text;
            return command;
        }

        public DataSet ExecuteDataSet(string sql, bool isStoredProcedure)
        {
            using (TConnection connection = new TConnection { ConnectionString = this.ConnectionString })
            using (TCommand command = this.CreateCommand(connection, sql, isStoredProcedure))
            using (TAdapter adapter = new TAdapter())
            {
                DataSet dataSet = new DataSet();
                adapter.SelectCommand = command;
                // Fill opens and closes the connection itself, so no Open call is needed, and a
                // batch of several SELECTs yields one table each.
                adapter.Fill(dataSet);
                return dataSet;
            }
        }

        public int ExecuteNonQuery(string sql, bool isStoredProcedure)
        {
            using (TConnection connection = new TConnection { ConnectionString = this.ConnectionString })
            using (TCommand command = this.CreateCommand(connection, sql, isStoredProcedure))
            {
                connection.Open();
                return command.ExecuteNonQuery();
            }
        }

        public int ExecuteNonQueryTransaction(string sql, bool isStoredProcedure = false)
        {
            using (TConnection connection = new TConnection { ConnectionString = this.ConnectionString })
            using (TCommand command = this.CreateCommand(connection, sql, isStoredProcedure))
            {
                connection.Open();
                using (DbTransaction transaction = connection.BeginTransaction())
                {
                    // Binding the transaction to the command puts every statement of the batch
                    // inside it.
                    command.Transaction = transaction;
                    try
                    {
                        int result = command.ExecuteNonQuery();
                        transaction.Commit();
                        return result;
                    }
                    catch
                    {
                        // Rolling back before rethrowing undoes the statements in the batch that
                        // already ran, and the original exception still reaches the caller.
                        transaction.Rollback();
                        throw;
                    }
                }
            }
        }

        public void Dispose()
        {
            //pass: 连接在每次调用后已释放
        }
    }
}
