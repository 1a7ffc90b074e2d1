/*
 * Maps the commit_history table, keyed by cmt_id, to a model, a search condition and a maintainer.
 * The model holds one row with its account, time, path and added, deleted and changed counts, and
 * converts from a DataRow or from a JSON "parameters" value. commit_historyCondition reads request
 * keys into column filters and can also write them back out, so a condition can be sent as a
 * NameValueCollection and rebuilt from it. The maintainer checks cmt_id for duplicates before each
 * insert, and its searches take the table name from the Model attribute.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using Mirorel.Repository.Data;
using Mirorel.Enterprise.Data;
using Mirorel.Sql;
using Mirorel.Enterprise;
using System.Collections.Specialized;
using System.Data.SqlClient;
using System.Data.OleDb;

//! Model And Maintainer !//

namespace Mirorel.Repository.Data
{
	#region Notationtable(commit_history)
	
	/// <summary>
	/// The single key cmt_id is the column that Add and AddRange probe before inserting.
	/// </summary>
	[Serializable]
	[Mirorel.Enterprise.Data.Model( TableName = "commit_history", Keys = "cmt_id" )]
	public class commit_history: MySqlModel<commit_history>
	{
        /// <summary>
        /// Add reads this constant while Search reads the TableName of the Model attribute, so both
        /// must name the same table.
        /// </summary>
        public const string TableName = "commit_history";
        /// <summary>
        /// 提交编号
        /// </summary>
        public string cmt_id {get; set;}
        
        /// <summary>
        /// 帐号
        /// </summary>
        public string acc_id {get; set;}
        
        /// <summary>
        /// 创建时间
        /// </summary>
        public DateTime? cmt_time {get; set;}
        
        public string remarks {get; set;}
        
        /// <summary>
        /// 路径
        /// </summary>
        public string path {get; set;}
        
        /// <summary>
        /// 新增数量
        /// </summary>
        public int? add_num {get; set;}
        
        /// <summary>
        /// 删除数量
        /// </summary>
        public int? del_num {get; set;}
        
        /// <summary>
        /// 变化数量
        /// </summary>
        public int? chg_num {get; set;}
        
        /// <summary>
        /// 添加DataRow的转化规则(用于设置ModelMaintainer[存储默认单位]泛型函数GetRecord()的默认参数:"Convert")
        /// </summary>
        /// <param name="row">数据行</param>
        /// <returns>数据类</returns>
        public static explicit operator commit_history( DataRow row )
        {
            // This is the conversion used by every GetRecords call in the maintainer below.
            return row.ToMySqlModel<commit_history>();
        }
        
        public override bool CanInsert()
        {
			// An insert needs cmt_id and acc_id, while time, path, remarks and the counts are
			// optional; update and delete apply the same rule.
			return !string.IsNullOrEmpty(cmt_id) && 
				!string.IsNullOrEmpty(acc_id);
		}
        
        public override bool CanUpdate()
        {
			return CanInsert();
		}
		
		public override bool CanDelete()
		{
			return CanInsert();
		}
        
		/// <summary>
        /// 从 JSON 数据中得到 Model
        /// </summary>
        /// <param name="parameters">参数</param>
        /// <returns>Model对象</returns>
        public static commit_history FromHttpJSON(NameValueCollection parameters)
        {
            var stringOfParameters = parameters["parameters"];
            // A missing or empty "parameters" entry yields null; otherwise the whole value must
            // deserialize as one commit_history.
            if(string.IsNullOrEmpty(stringOfParameters)) return null;
            return stringOfParameters.DeserializeFromJSONEx<commit_history>();
        }

        /// <summary>
        /// 从 JSON 数据中得到 Model 数组
        /// </summary>
        /// <param name="parameters">参数</param>
        /// <returns>Model数组</returns>
        public static commit_history[] FromHttpJSONArray( NameValueCollection parameters )
        {
            // Works the same way as FromHttpJSON, except that the value must be a JSON array.
            var stringOfParameters = parameters["parameters"];
            if(string.IsNullOrEmpty(stringOfParameters)) return null;
            return stringOfParameters.DeserializeFromJSONEx<commit_history[]>();
        }
	}
	
	#endregion
	
	#region Notationtable(commit_history-constraints)
	
	public class commit_historyCondition: DataSearchCondition{

        /// <summary>
        /// 提交编号
        /// </summary>
		public FieldCondition<string> cmt_id { get; set; }
        /// <summary>
        /// 帐号
        /// </summary>
		public FieldCondition<string> acc_id { get; set; }
        /// <summary>
        /// 创建时间
        /// </summary>
		public FieldCondition<DateTime> cmt_time { get; set; }
		public FieldCondition<string> remarks { get; set; }
        /// <summary>
        /// 路径
        /// </summary>
		public FieldCondition<string> path { get; set; }
        /// <summary>
        /// 新增数量
        /// </summary>
		public FieldCondition<int> add_num { get; set; }
        /// <summary>
        /// 删除数量
        /// </summary>
		public FieldCondition<int> del_num { get; set; }
        /// <summary>
        /// 变化数量
        /// </summary>
		public FieldCondition<int> chg_num { get; set; }
		/// <summary>
        /// 从NameValueCollection转换为条件类
        /// </summary>
        /// <param name="data">NameValueCollection对象</param>
        /// <returns>条件对象</returns>
		public static commit_historyCondition FromNameValueCollection( System.Collections.Specialized.NameValueCollection data )
		{
			var condition = new commit_historyCondition();
			// The base parser reads the collection first, and the column keys below are then added
			// onto that condition, each only when it is present and non-empty.
			condition.ParseNameValueCollection( data );
			string jsonValue = data["cmt_id"];
			if(!string.IsNullOrEmpty( jsonValue ))condition.cmt_id = jsonValue.DeserializeFromJSONEx<FieldCondition<string>>();
			jsonValue = data["acc_id"];
			if(!string.IsNullOrEmpty( jsonValue ))condition.acc_id = jsonValue.DeserializeFromJSONEx<FieldCondition<string>>();
			jsonValue = data["cmt_time"];
			// Filters are typed: cmt_time expects DateTime values and the three counts expect
			// integers, which match the model's columns without their nullability.
			if(!string.IsNullOrEmpty( jsonValue ))condition.cmt_time = jsonValue.DeserializeFromJSONEx<FieldCondition<DateTime>>();
			jsonValue = data["remarks"];
			if(!string.IsNullOrEmpty( jsonValue ))condition.remarks = jsonValue.DeserializeFromJSONEx<FieldCondition<string>>();
			jsonValue = data["path"];
			if(!string.IsNullOrEmpty( jsonValue ))condition.path = jsonValue.DeserializeFromJSONEx<FieldCondition<string>>();
			jsonValue = data["add_num"];
			if(!string.IsNullOrEmpty( jsonValue ))condition.add_num = jsonValue.DeserializeFromJSONEx<FieldCondition<int>>();
			jsonValue = data["del_num"];
			if(!string.IsNullOrEmpty( jsonValue ))condition.del_num = jsonValue.DeserializeFromJSONEx<FieldCondition<int>>();
			jsonValue = data["chg_num"];
			if(!string.IsNullOrEmpty( jsonValue ))condition.chg_num = jsonValue.DeserializeFromJSONEx<FieldCondition<int>>();
			return condition;
		}
		/// <summary>
        /// 转换为NameValueCollection
        /// </summary>
        /// <returns>NameValueCollection对象</returns>
		public System.Collections.Specialized.NameValueCollection ToNameValueCollection()
        {
            // Starts from the base class's collection and adds each non-null column filter as JSON
            // under the same key that FromNameValueCollection reads, so the two methods round-trip
            // the column filters; null filters are left out rather than written as empty.
            var condition = base.ToNameValueCollectionBase();
            if(cmt_id != null) condition.Add("cmt_id", cmt_id.SerializeToJSONEx());
            if(acc_id != null) condition.Add("acc_id", acc_id.SerializeToJSONEx());
            if(cmt_time != null) condition.Add("cmt_time", cmt_time.SerializeToJSONEx());
            if(remarks != null) condition.Add("remarks", remarks.SerializeToJSONEx());
            if(path != null) condition.Add("path", path.SerializeToJSONEx());
            if(add_num != null) condition.Add("add_num", add_num.SerializeToJSONEx());
            if(del_num != null) condition.Add("del_num", del_num.SerializeToJSONEx());
            if(chg_num != null) condition.Add("chg_num", chg_num.SerializeToJSONEx());
            return condition;
        }
	}
	
	#endregion
	
	#region Notationtable(commit_history-maintainer)
	
	/// <summary>
	/// Callers reach this internal class through Icommit_historyMaintainer, and its constructor
	/// only forwards accesserName to DataMaintainer.
	/// </summary>
	internal class commit_historyMaintainer: DataMaintainer, Icommit_historyMaintainer{
        public commit_historyMaintainer(string accesserName): base(accesserName)
        { }

        /// <summary>
        /// 增加: 向数据表增加一条数据
        /// </summary>
        /// <param name="data">待增数据</param>
        public bool Add( commit_history data )
        {
			// The id is escaped before it is spliced into the literal filter, and a hit on an
			// existing cmt_id makes Add return false.
			if((from commit_history d in base.GetRecords<commit_history>( ( DataRow row )=>{ return (commit_history)row; }, commit_history.TableName, "cmt_id='" + EscapeSqlValue(data.cmt_id) + "'" )
				select d).FirstOrDefault() != null) return false;
            return base.Add<commit_history>(data);
        }

        /// <summary>
        /// 增加范围: 向数据表增加多条数据
        /// </summary>
        /// <param name="data">待增数组</param>
        public bool AddRange( commit_history[] data )
        {
			// A single In list covers all incoming cmt_id values, with a page size of 1, because
			// only the Total matters.
			var condition = new commit_historyCondition{PageIndex = 1, PageSize = 1, cmt_id = new FieldCondition<string>(){ComparePattern = ComparePatterns.In, Field = "cmt_id", Values = (from d in data select d.cmt_id).ToArray()}};
			Search( condition );
			// Total is read from the condition passed to Search, so this depends on the search
			// setting it; any existing id in the batch refuses all of it.
			if(condition.Total > 0) return false;
            return base.AddRange<commit_history>(data);
        }
        
        /// <summary>
        /// 删除: 向数据表删除一条数据
        /// </summary>
        /// <param name="data">已删数据</param>
        public bool Delete( commit_history data )
        {
            return base.Delete<commit_history>(data);
        }

        /// <summary>
        /// 更新: 向数据表更新一条数据
        /// </summary>
        /// <param name="data">旧数据/新数据</param>
        public bool Update( commit_history data )
        {
            return base.Update<commit_history>(data);
        }
        
        /// <summary>
        /// 查询: 向数据表得到多条数据
        /// </summary>
        /// <param name="condition">查询条件</param>
        public commit_history[] Search( DataSearchCondition condition )
        {
            // The table name comes from the Model attribute on commit_history, which declares
            // "commit_history", the same text as the TableName constant.
            var data = base.GetRecords<commit_history>((DataRow row) => ((commit_history)row), ModelAttribute.GetInstanceOf(typeof(commit_history)).TableName, (commit_historyCondition)condition);
			// When no rows match, the result is null rather than an empty array, so callers must
			// test for null.
			if(data == null || data.Count == 0) return null;
            return data.ToArray();
        }

        /// <summary>
        /// Doubles backslashes and single quotes so the id stays inside its quotes, so ab'c becomes
        /// ab''c; null is returned unchanged.
        /// </summary>
        private static string EscapeSqlValue( string value )
        {
            if(value == null) return null;
            return value.Replace("\\", "\\\\").Replace("'", "''");
        }
        
    }
	
	#endregion
}

//! Model! //
