/*
 * Builds data maintainer instances by reflection from an interface type and runs delegates against
 * them, disposing them afterwards. The public create method forwards to the helper, which derives
 * a concrete class name from the interface and searches for it in assemblies named after prefixes
 * of its namespace. The using overloads create a maintainer, hand it to the delegate and dispose
 * it in a finally block, even when the delegate throws.
 */
using System;
namespace Mirorel.Sql
{
	/// <summary>
	/// 数据维护者工厂
	/// </summary>
	public class DataMaintainerFactory
	{
		/// <summary>
		/// 创建数据维护者
		/// </summary>
		/// <param name="accesserName">数据访问者连接字符串名称，对应程序或网站配置文件里面的数据连接字符串名称</param>
		/// <param name="enableCache">是否启用查询的数据缓存</param>
		/// <returns>数据维护者实例</returns>
		public static MaintainerType CreateDataMaintainer<MaintainerType>(string accesserName, bool enableCache = false) where MaintainerType : class, IDataMaintainer
		{
			return DataMaintainerFactory.CreateDataMaintainerHelper<MaintainerType>(accesserName);
		}
		/// <summary>
		/// 创建数据维护者
		/// </summary>
		/// <param name="accesserName">数据访问者连接字符串名称，对应程序或网站配置文件里面的数据连接字符串名称</param>
		/// <returns>数据维护者实例</returns>
		private static MaintainerType CreateDataMaintainerHelper<MaintainerType>(string accesserName) where MaintainerType : IDataMaintainer
		{
			if (string.IsNullOrEmpty(accesserName))
			{
				throw new ArgumentNullException();
			}

			Type maintainerType = typeof(MaintainerType);
			// The first character of the interface name is dropped, so Mirorel.Sql.IUserMaintainer
			// maps to Mirorel.Sql.UserMaintainer.
			string typeString = maintainerType.Namespace + "." + maintainerType.Name.Substring(1);
			string[] namespaceSegment = maintainerType.Namespace.Split('.');
			Type type = null;

			for (int i = 0; i < namespaceSegment.Length; i++)
			{
				// For namespace Mirorel.Sql this tries assembly Mirorel.Sql first, then Mirorel;
				// the first match wins.
				type = Type.GetType(typeString + "," + string.Join(".", namespaceSegment, 0, namespaceSegment.Length - i));

				if (type != null)
				{
					break;
				}
			}

			if (type == null)
			{
				// When no assembly holds the type, callers get null rather than an exception.
				return default(MaintainerType);
			}

			// The concrete class needs a public constructor taking one string, which receives the
			// accesser name.
			return (MaintainerType)Activator.CreateInstance(type, accesserName);
		}
		/// <summary>
		/// 使用数据维护者
		/// </summary>
		/// <typeparam name="TResult">结果</typeparam>
		/// <typeparam name="TMaintainer">数据访问者类型</typeparam>
		/// <param name="func">使用数据访问者的操作委托</param>
		/// <param name="accesserName">数据访问者名称</param>
		/// <returns>操作委托结果</returns>
		public static TResult UsingDataMaintainer<TResult, TMaintainer>(Func<TMaintainer, TResult> func, string accesserName) where TMaintainer : class, IDataMaintainer
		{
			TResult result;
			TMaintainer maintainer = DataMaintainerFactory.CreateDataMaintainer<TMaintainer>(accesserName);

			try
			{
				// The maintainer may be null here if no class was found.
				result = func(maintainer);
			}
			finally
			{
				if (maintainer != null)
				{
					maintainer.Dispose();
				}
			}

			return result;
		}
		/// <summary>
		/// 使用数据维护者
		/// </summary>
		/// <typeparam name="TMaintainer">数据访问者类型</typeparam>
		/// <param name="action">使用数据访问者的操作委托</param>
		/// <param name="accesserName">数据访问者名称</param>
		public static void UsingDataMaintainer<TMaintainer>(Action<TMaintainer> action, string accesserName) where TMaintainer : class, IDataMaintainer
		{
			TMaintainer maintainer = DataMaintainerFactory.CreateDataMaintainer<TMaintainer>(accesserName);

			try
			{
				action(maintainer);
			}
			finally
			{
				if (maintainer != null)
				{
					maintainer.Dispose();
				}
			}
		}
	}
}
