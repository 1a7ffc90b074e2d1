using System;
using System.Data;

namespace Mirorel.Enterprise.Data
{
    /// <summary>
    /// 数据访问器。
    /// </summary>
    public interface IDataAccesser : IDisposable
    {
        /// <summary>
        /// 执行查询，多条语句时每条结果为一个表。
        /// </summary>
        /// <param name="sql">SQL 文本或存储过程名</param>
        /// <param name="isStoredProcedure">是否为存储过程</param>
        DataSet ExecuteDataSet(string sql, bool isStoredProcedure);

        /// <summary>
        /// 执行命令，返回受影响行数。
        /// </summary>
        int ExecuteNonQuery(string sql, bool isStoredProcedure);

        /// <summary>
        /// 在一个事务内执行命令，失败时回滚；返回受影响行数。
        /// </summary>
        int ExecuteNonQueryTransaction(string sql, bool isStoredProcedure = false);
    }
}
