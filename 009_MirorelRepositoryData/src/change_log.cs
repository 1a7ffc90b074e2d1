/*
 * Maps the change_log table, whose rows are keyed by the pair cmt_id and path, to a model, a
 * search condition and a maintainer. The model holds one row and converts from a DataRow or from a
 * JSON "parameters" value. change_logCondition turns request keys into paging, sorting and column
 * filters, and change_logMaintainer does the writes and searches. Because the key has two parts,
 * both duplicate checks must match cmt_id and path together. AddRange does this in two stages: a
 * combined search first, then a per-record key lookup only when that search finds something.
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
	#region Notationtable(change_log)
	
	/// <summary>
	/// Keys lists two columns, so a row is identified only by cmt_id and path together, and rows
	/// that share a cmt_id differ by path.
	/// </summary>
	[Serializable]
	[Mirorel.Enterprise.Data.Model( TableName = "change_log", Keys = "cmt_id,path" )]
	public class change_log: MySqlModel<change_log>
	{
        public const string TableName = "change_log";
        /// <summary>
        /// 提交批次编号
        /// </summary>
        public string cmt_id {get; set;}
        
        /// <summary>
        /// 路径
        /// </summary>
        public string path {get; set;}
        
        public bool? isfile {get; set;}
        
        /// <summary>
        /// 文件编号
        /// </summary>
        public string f_id {get; set;}
        
        /// <summary>
        /// 动作
        /// </summary>
        public string act {get; set;}
        
        /// <summary>
        /// 添加DataRow的转化规则(用于设置ModelMaintainer[存储默认单位]泛型函数GetRecord()的默认参数:"Convert")
        /// </summary>
        /// <param name="row">数据行</param>
        /// <returns>数据类</returns>
        public static explicit operator change_log( DataRow row )
        {
            // The maintainer below passes this conversion as the row converter in each of its
            // GetRecords calls.
            return row.ToMySqlModel<change_log>();
        }
        
        public override bool CanInsert()
        {
			// Requires both key parts, while isfile, f_id and act may be empty; update and delete
			// reuse this rule, so each operation asks for the same full key.
			return !string.IsNullOrEmpty(cmt_id) && 
				!string.IsNullOrEmpty(path);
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
        public static change_log FromHttpJSON(NameValueCollection parameters)
        {
            var stringOfParameters = parameters["parameters"];
            // A missing or empty "parameters" entry yields null, so callers must check the result
            // before using it.
            if(string.IsNullOrEmpty(stringOfParameters)) return null;
            return stringOfParameters.DeserializeFromJSONEx<change_log>();
        }

        /// <summary>
        /// 从 JSON 数据中得到 Model 数组
        /// </summary>
        /// <param name="parameters">参数</param>
        /// <returns>Model数组</returns>
        public static change_log[] FromHttpJSONArray( NameValueCollection parameters )
        {
            var stringOfParameters = parameters["parameters"];
            if(string.IsNullOrEmpty(stringOfParameters)) return null;
            return stringOfParameters.DeserializeFromJSONEx<change_log[]>();
        }
	}
	
	#endregion
	
	#region Notationtable(change_log-constraints)
	
	public class change_logCondition: DataSearchCondition{

        /// <summary>
        /// 提交批次编号
        /// </summary>
		public FieldCondition<string> cmt_id { get; set; }
        /// <summary>
        /// 路径
        /// </summary>
		public FieldCondition<string> path { get; set; }
		public FieldCondition<bool> isfile { get; set; }
        /// <summary>
        /// 文件编号
        /// </summary>
		public FieldCondition<string> f_id { get; set; }
        /// <summary>
        /// 动作
        /// </summary>
		public FieldCondition<string> act { get; set; }
		/// <summary>
        /// 从NameValueCollection转换为条件类
        /// </summary>
        /// <param name="data">NameValueCollection对象</param>
        /// <returns>条件对象</returns>
		public static change_logCondition FromNameValueCollection( System.Collections.Specialized.NameValueCollection data )
		{
			var condition = new change_logCondition();
			int integerIndex;
			string jsonValue = data["PageIndex"];
			// Paging values are applied only when they parse as integers; "10" sets 10, while an
			// empty or non-numeric value keeps the default.
			if(!string.IsNullOrEmpty( jsonValue ) && int.TryParse( jsonValue, out integerIndex ))condition.PageIndex = integerIndex;
			jsonValue = data["PageSize"];
            if (!string.IsNullOrEmpty(jsonValue) && int.TryParse(jsonValue, out integerIndex)) condition.PageSize = integerIndex;
			jsonValue = data["SortFields"];
			if(!string.IsNullOrEmpty( jsonValue ))condition.SortFields = jsonValue.DeserializeFromJSONEx<SortField[]>();
			jsonValue = data["cmt_id"];
			if(!string.IsNullOrEmpty( jsonValue ))condition.cmt_id = jsonValue.DeserializeFromJSONEx<FieldCondition<string>>();
			jsonValue = data["path"];
			if(!string.IsNullOrEmpty( jsonValue ))condition.path = jsonValue.DeserializeFromJSONEx<FieldCondition<string>>();
			jsonValue = data["isfile"];
			// isfile is read as FieldCondition<bool>, so its JSON values must be true or false,
			// unlike the string filters around it.
			if(!string.IsNullOrEmpty( jsonValue ))condition.isfile = jsonValue.DeserializeFromJSONEx<FieldCondition<bool>>();
			jsonValue = data["f_id"];
			if(!string.IsNullOrEmpty( jsonValue ))condition.f_id = jsonValue.DeserializeFromJSONEx<FieldCondition<string>>();
			jsonValue = data["act"];
			if(!string.IsNullOrEmpty( jsonValue ))condition.act = jsonValue.DeserializeFromJSONEx<FieldCondition<string>>();
			return condition;
		}
	}
	
	#endregion
	
	#region Notationtable(change_log-maintainer)
	
	internal class change_logMaintainer: DataMaintainer, Ichange_logMaintainer{
        public change_logMaintainer(string accesserName): base(accesserName)
        { }

        /// <summary>
        /// 增加: 向数据表增加一条数据
        /// </summary>
        /// <param name="data">待增数据</param>
        public bool Add( change_log data )
        {
			// Both key parts are escaped and joined with and, so only a row equal on both cmt_id
			// and path blocks the insert; the same cmt_id with another path does not.
			if((from change_log d in base.GetRecords<change_log>( ( DataRow row )=>{ return (change_log)row; }, change_log.TableName, "cmt_id='" + EscapeSqlValue(data.cmt_id) + "' and path='" + EscapeSqlValue(data.path) + "'" )
				select d).FirstOrDefault() != null) return false;
            return base.Add<change_log>(data);
        }

        /// <summary>
        /// 增加范围: 向数据表增加多条数据
        /// </summary>
        /// <param name="data">待增数组</param>
        public bool AddRange( change_log[] data )
        {
			// Builds two separate In lists, one per key column, with a page size of 1 because only
			// the count matters.
			var condition = new change_logCondition{PageIndex = 1, PageSize = 1, cmt_id = new FieldCondition<string>(){ComparePattern = ComparePatterns.In, Field = "cmt_id", Values = (from d in data select d.cmt_id).ToArray()},path = new FieldCondition<string>(){ComparePattern = ComparePatterns.In, Field = "path", Values = (from d in data select d.path).ToArray()}};
			// Total counts rows that hit the per-column lists, and these can include pairs that
			// are not in the batch: incoming (c1,a) and (c2,b) against a stored (c1,b) gives a
			// hit. The per-record lookup below tells such cases apart, and the short-circuiting &&
			// runs it only when Total is positive.
			Search( condition );
			// If any incoming record matches a row on both key parts at once, the whole batch is refused.
			if(condition.Total > 0 && data.Any(r => GetRecords<change_log>( ( DataRow row )=>{ return (change_log)row; }, change_log.TableName, r.ToKeysConditionExpr() ).FirstOrDefault() != null)) return false;
            return base.AddRange<change_log>(data);
        }
        
        /// <summary>
        /// 删除: 向数据表删除一条数据
        /// </summary>
        /// <param name="data">已删数据</param>
        public bool Delete( change_log data )
        {
            return base.Delete<change_log>(data);
        }

        /// <summary>
        /// 更新: 向数据表更新一条数据
        /// </summary>
        /// <param name="data">旧数据/新数据</param>
        public bool Update( change_log data )
        {
            return base.Update<change_log>(data);
        }
        
        /// <summary>
        /// 查询: 向数据表得到多条数据
        /// </summary>
        /// <param name="condition">查询条件</param>
        public change_log[] Search( DataSearchCondition condition )
        {
            // Casting to change_logCondition throws for any other condition type; when no rows
            // match, the result is null rather than an empty array.
            var data = base.GetRecords<change_log>((DataRow row) => ((change_log)row), change_log.TableName, (change_logCondition)condition);
			if(data == null || data.Count == 0) return null;
            return data.ToArray();
        }

        /// <summary>
        /// Doubles backslashes and single quotes for the quoted literals in Add; for example a path
        /// of it's\x becomes it''s\\x, and null is returned as null.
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
