/*
 * Binds the generic data accesser to the System.Data.SqlClient connection, command, adapter and
 * parameter types for SQL Server.
 */
using System.Data.SqlClient;

using Mirorel.Enterprise.Data;

namespace Mirorel.Data.Accesser
{
    /// <summary>
    /// 默认实现MSSQL访问器。
    /// </summary>
    public class MSSQLAccesser : DefaultDataAccesser<SqlConnection, SqlCommand, SqlDataAdapter, SqlParameter>
    {
        /// <summary>
        /// Hands the connection string unchanged to the base class and adds no checks of its own.
        /// </summary>
        public MSSQLAccesser(string connectionString) :
            base(connectionString) { }
    }
}
