/*
 * Maps the acc table to a model, a search condition and a maintainer. The acc model holds one row,
 * its own insert rule, and converters from a DataRow or from a JSON "parameters" request value.
 * accCondition turns request keys into paging, sorting and per-column filters. accMaintainer runs
 * inserts, deletes, updates and searches, and uses the model's DataRow conversion for every read.
 * Both insert paths look up acc_id first and refuse to insert when a row with that key already
 * exists.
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
	#region Notationtable(acc)
	
	/// <summary>
	/// The Keys value acc_id is the same single column that Add and AddRange probe for duplicates
	/// before inserting.
	/// </summary>
	[Serializable]
	[Mirorel.Enterprise.Data.Model( TableName = "acc", Keys = "acc_id" )]
	public class acc: MySqlModel<acc>
	{
        /// <summary>
        /// The maintainer queries the table named here, so it has to name the same table as the
        /// TableName in the Model attribute above.
        /// </summary>
        public const string TableName = "acc";
        public string acc_name {get; set;}
        
        /// <summary>
        /// 主服务器地址
        /// </summary>
        public string acc_id {get; set;}
        
        /// <summary>
        /// 主服务器访问授权
        /// </summary>
        public string repo_base {get; set;}
        
        /// <summary>
        /// 添加DataRow的转化规则(用于设置ModelMaintainer[存储默认单位]泛型函数GetRecord()的默认参数:"Convert")
        /// </summary>
        /// <param name="row">数据行</param>
        /// <returns>数据类</returns>
        public static explicit operator acc( DataRow row )
        {
            return row.ToMySqlModel<acc>();
        }
        
        /// <summary>
        /// A record qualifies only when both acc_name and acc_id are non-empty, so acc_name is
        /// required even though it is not the key; the update and delete checks below reuse this
        /// same rule.
        /// </summary>
        public override bool CanInsert()
        {
			return !string.IsNullOrEmpty(acc_name) && 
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
        public static acc FromHttpJSON(NameValueCollection parameters)
        {
            // A missing or empty "parameters" entry yields null, so callers must test the result
            // before using it.
            var stringOfParameters = parameters["parameters"];
            if(string.IsNullOrEmpty(stringOfParameters)) return null;
            return stringOfParameters.DeserializeFromJSONEx<acc>();
        }

        /// <summary>
        /// 从 JSON 数据中得到 Model 数组
        /// </summary>
        /// <param name="parameters">参数</param>
        /// <returns>Model数组</returns>
        public static acc[] FromHttpJSONArray( NameValueCollection parameters )
        {
            var stringOfParameters = parameters["parameters"];
            if(string.IsNullOrEmpty(stringOfParameters)) return null;
            return stringOfParameters.DeserializeFromJSONEx<acc[]>();
        }
	}
	
	#endregion
	
	#region Notationtable(acc-constraints)
	
	public class accCondition: DataSearchCondition{

		public FieldCondition<string> acc_name { get; set; }
        /// <summary>
        /// 主服务器地址
        /// </summary>
		public FieldCondition<string> acc_id { get; set; }
        /// <summary>
        /// 主服务器访问授权
        /// </summary>
		public FieldCondition<string> repo_base { get; set; }
		/// <summary>
        /// 从NameValueCollection转换为条件类
        /// </summary>
        /// <param name="data">NameValueCollection对象</param>
        /// <returns>条件对象</returns>
		public static accCondition FromNameValueCollection( System.Collections.Specialized.NameValueCollection data )
		{
			var condition = new accCondition();
			int integerIndex;
			string jsonValue = data["PageIndex"];
			// PageIndex and PageSize are set only when the value parses as an integer; for example
			// "3" sets 3, while "abc" or an absent key leaves the condition's default untouched.
			if(!string.IsNullOrEmpty( jsonValue ) && int.TryParse( jsonValue, out integerIndex ))condition.PageIndex = integerIndex;
			jsonValue = data["PageSize"];
            if (!string.IsNullOrEmpty(jsonValue) && int.TryParse(jsonValue, out integerIndex)) condition.PageSize = integerIndex;
			jsonValue = data["SortFields"];
			// Every other key is expected to hold JSON: SortFields an array of SortField, and each
			// column key a serialized FieldCondition; an empty or missing key leaves that filter
			// null.
			if(!string.IsNullOrEmpty( jsonValue ))condition.SortFields = jsonValue.DeserializeFromJSONEx<SortField[]>();
			jsonValue = data["acc_name"];
			if(!string.IsNullOrEmpty( jsonValue ))condition.acc_name = jsonValue.DeserializeFromJSONEx<FieldCondition<string>>();
			jsonValue = data["acc_id"];
			if(!string.IsNullOrEmpty( jsonValue ))condition.acc_id = jsonValue.DeserializeFromJSONEx<FieldCondition<string>>();
			jsonValue = data["repo_base"];
			if(!string.IsNullOrEmpty( jsonValue ))condition.repo_base = jsonValue.DeserializeFromJSONEx<FieldCondition<string>>();
			return condition;
		}
	}
	
	#endregion
	
	#region Notationtable(acc-maintainer)
	
	internal class accMaintainer: DataMaintainer, IaccMaintainer{
        public accMaintainer(string accesserName): base(accesserName)
        { }

        /// <summary>
        /// 增加: 向数据表增加一条数据
        /// </summary>
        /// <param name="data">待增数据</param>
        public bool Add( acc data )
        {
			// The existence probe splices the id into a literal filter string, so the id goes
			// through EscapeSqlValue first; any matching row makes Add return false without
			// inserting.
			if((from acc d in base.GetRecords<acc>( ( DataRow row )=>{ return (acc)row; }, acc.TableName, "acc_id='" + EscapeSqlValue(data.acc_id) + "'" )
				select d).FirstOrDefault() != null) return false;
            return base.Add<acc>(data);
        }

        /// <summary>
        /// 增加范围: 向数据表增加多条数据
        /// </summary>
        /// <param name="data">待增数组</param>
        public bool AddRange( acc[] data )
        {
			// One In condition covers every incoming acc_id, with a page size of 1, because only
			// whether any match exists matters, not the rows themselves.
			var condition = new accCondition{PageIndex = 1, PageSize = 1, acc_id = new FieldCondition<string>(){ComparePattern = ComparePatterns.In, Field = "acc_id", Values = (from d in data select d.acc_id).ToArray()}};
			Search( condition );
			// This reads Total from the condition object that Search was given, so it relies on
			// that search filling Total in; a single clash refuses the whole batch.
			if(condition.Total > 0) return false;
            return base.AddRange<acc>(data);
        }
        
        /// <summary>
        /// 删除: 向数据表删除一条数据
        /// </summary>
        /// <param name="data">已删数据</param>
        public bool Delete( acc data )
        {
            return base.Delete<acc>(data);
        }

        /// <summary>
        /// 更新: 向数据表更新一条数据
        /// </summary>
        /// <param name="data">旧数据/新数据</param>
        public bool Update( acc data )
        {
            return base.Update<acc>(data);
        }
        
        /// <summary>
        /// 查询: 向数据表得到多条数据
        /// </summary>
        /// <param name="condition">查询条件</param>
        public acc[] Search( DataSearchCondition condition )
        {
            // The cast requires an accCondition, so any other DataSearchCondition subtype throws
            // InvalidCastException; when no rows match, the result is null rather than an empty
            // array.
            var data = base.GetRecords<acc>((DataRow row) => ((acc)row), acc.TableName, (accCondition)condition);
			if(data == null || data.Count == 0) return null;
            return data.ToArray();
        }

        /// <summary>
        /// Doubles backslashes and single quotes so the value stays inside its quoted literal: it's
        /// becomes it''s and a\b becomes a\\b. Null comes back as null, and concatenating that null
        /// in Add yields acc_id=''.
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
