/*
 * Builds a data accesser from a named connection string in the application config, choosing the
 * implementation by provider name and loading it by type name at run time.
 */
using System;
using System.Configuration;

namespace Mirorel.Enterprise.Data
{
    /// <summary>
    /// 数据访问器工厂。
    /// </summary>
    public static class DataAccesserFactory
    {
        /// <summary>
        /// 按程序配置文件中的连接字符串名称创建数据访问器：providerName 含 "MySql" 时为 MySQLAccesser，
        /// 否则为 MSSQLAccesser（两者在 Mirorel.Data.Accesser 程序集中，按类型名加载）。
        /// </summary>
        /// <param name="name">连接字符串名称</param>
        /// <returns>数据访问器</returns>
        public static IDataAccesser CreateDataAccesser(string name)
        {
            ConnectionStringSettings settings = ConfigurationManager.ConnectionStrings[name];
            string typeName = (settings.ProviderName ?? "").IndexOf("MySql", StringComparison.OrdinalIgnoreCase) >= 0
                ? "Mirorel.Data.Accesser.MySQLAccesser, Mirorel.Data.Accesser"
                : "Mirorel.Data.Accesser.MSSQLAccesser, Mirorel.Data.Accesser";

            // Type.GetType with throwOnError true throws if the type or assembly can't be found,
            // and the chosen type needs a constructor taking the connection string.
            return (IDataAccesser)Activator.CreateInstance(Type.GetType(typeName, true), settings.ConnectionString);
        }
    }
}
