/*
 * Binds the generic data accesser to the MySql.Data.MySqlClient connection, command, adapter and
 * parameter types for MySQL.
 */
using MySql.Data.MySqlClient;

using Mirorel.Enterprise.Data;

namespace Mirorel.Data.Accesser
{
    /// <summary>
    /// 默认实现MySQL访问器。
    /// </summary>
    public class MySQLAccesser : DefaultDataAccesser<MySqlConnection, MySqlCommand, MySqlDataAdapter, MySqlParameter>
    {
        /// <summary>
        /// Hands the connection string unchanged to the base class and adds no checks of its own.
        /// </summary>
        public MySQLAccesser(string connectionString) :
            base(connectionString) { }
    }
}
