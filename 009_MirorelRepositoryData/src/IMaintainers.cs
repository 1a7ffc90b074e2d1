using System;
using Mirorel.Sql;

namespace Mirorel.Repository.Data
{
	/// <summary>
	/// acc 数据维护者接口（DataMaintainerFactory 按名称创建 accMaintainer）
	/// </summary>
	public interface IaccMaintainer : IDataMaintainer<acc>
	{
	}

	/// <summary>
	/// commit_history 数据维护者接口
	/// </summary>
	public interface Icommit_historyMaintainer : IDataMaintainer<commit_history>
	{
	}

	/// <summary>
	/// change_log 数据维护者接口
	/// </summary>
	public interface Ichange_logMaintainer : IDataMaintainer<change_log>
	{
	}
}
