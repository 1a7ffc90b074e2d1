/*
 * Returns a new, unopened SqlConnection to the OA database, built from configuration each time
 * ecology is read, so callers own each connection.
 */
using System.Configuration;
using System.Data.SqlClient;

namespace Mirorel.OA.InterfaceService
{
    /// <summary>
    /// OA（ecology）数据库连接；每次取用都新建一个连接，由各维护类自行打开和关闭。
    /// </summary>
    public static class DbBase
    {
        /// <summary>
        /// 取配置文件中名为 "ecology" 的连接字符串建立 SqlConnection
        /// </summary>
        public static SqlConnection ecology
        {
            // Without an "ecology" connection string the indexer yields null and this throws
            // NullReferenceException.
            get { return new SqlConnection(ConfigurationManager.ConnectionStrings["ecology"].ConnectionString); }
        }
    }
}
