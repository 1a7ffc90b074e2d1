using System;
namespace Mirorel.Sql
{
	/// <summary>
	/// 数据维护者（非泛型，供工厂创建与释放）
	/// </summary>
	public interface IDataMaintainer : IDisposable
	{
	}
	/// <summary>
	/// 数据维护者
	/// </summary>
	public interface IDataMaintainer<ModelType> : IDataMaintainer, IDisposable
		where ModelType : Mirorel.Enterprise.Data.IModel
	{
		/// <summary>
		/// 添加数据模型
		/// </summary>
		/// <param name="data">数据模型</param>
		/// <returns>是否成功</returns>
		bool Add(ModelType data);
		/// <summary>
		/// 批量添加数据模型
		/// </summary>
		/// <param name="data">数据模型数组</param>
		/// <returns>是否成功</returns>
		bool AddRange(ModelType[] data);
		/// <summary>
		/// 删除数据模型
		/// </summary>
		/// <param name="data">数据模型</param>
		/// <returns>是否成功</returns>
		bool Delete(ModelType data);
		/// <summary>
		/// 更新数据模型
		/// </summary>
		/// <param name="data">数据模型</param>
		/// <returns>是否成功</returns>
		bool Update(ModelType data);
		/// <summary>
		/// 搜索数据模型
		/// </summary>
		/// <param name="condition">搜索条件</param>
		/// <returns>符合条件的数据模型集合</returns>
		ModelType[] Search(Mirorel.Enterprise.Data.DataSearchCondition condition);
	}
}
