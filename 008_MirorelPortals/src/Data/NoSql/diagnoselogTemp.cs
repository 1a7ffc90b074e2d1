using MongoDB.Bson;
using MongoDB.Bson.Serialization.Attributes;
using Mirorel.NoSql;

namespace Mirorel.Portals.Data.NoSql
{
	/// <summary>
	/// 诊断数据临时记录 - 模型
	/// </summary>
	[BsonIgnoreExtraElements]
	public class diagnoselogTemp : IMongoModel
	{
		/// <summary>
		/// Stored fields that have no property here are dropped when the document is read, because
		/// of BsonIgnoreExtraElements.
		/// </summary>
		public ObjectId Id { get; set; }

		/// <summary>
        /// Sno
		/// </summary>
		/// <value>The Sno</value>
		public string sno { get; set; }

		/// <summary>
        /// RepGuid
		/// </summary>
		/// <value>The RepGuid</value>
		public string rep_guid { get; set; }

		/// <summary>
        /// 程序名称
		/// </summary>
		/// <value>The 程序名称</value>
		public string pack_id { get; set; }

		/// <summary>
        /// ModelName
		/// </summary>
		/// <value>The ModelName</value>
		public string model { get; set; }

		/// <summary>
        /// Time
		/// </summary>
		/// <value>The Time</value>
		public System.DateTime? time { get; set; }
	}
}
