/*
 * Models one stored package-comparison document and moves it between form data and an update list.
 * The static readers take a JSON string from the "parameters" entry of a NameValueCollection and
 * pass it to HelperRoutines.DeserializeFromJSONEx, as either one object or an array. The two
 * FromNameValueCollection variants first rename keys written exactly as "Id":, while the FromHttp
 * variants pass the text unchanged. ToUpdateParameters turns the properties that hold values into
 * name/value pairs and skips nulls, so a partly filled object yields pairs only for the fields it
 * carries.
 */
using System.Collections.Generic;
using System.Collections.Specialized;
using Mirorel.Enterprise;
using MongoDB.Bson;
using MongoDB.Bson.IO;
using MongoDB.Bson.Serialization.Attributes;
using Mirorel.NoSql;

namespace Mirorel.Portals.Data.NoSql
{
    /// <summary>
    /// Every property except Id is a reference or nullable type, so null is how each one reads as
    /// unset; Id is the one property ToUpdateParameters never emits.
    /// </summary>
    public class PackageCompareData : IMongoModel
    {
		/// <summary>
		/// ObjectId is a struct, so an instance whose Id was never assigned holds
		/// default(ObjectId), not null.
		/// </summary>
		public ObjectId Id { get; set; }

		/// <summary>
        /// 生成名称
		/// </summary>
		/// <value>The 生成名称</value>
		public string Name { get; set; }

		/// <summary>
        /// 语言设置
		/// </summary>
		/// <value>The 语言设置</value>
		public string Culture { get; set; }

		/// <summary>
        /// 生成编号
		/// </summary>
		/// <value>The 生成编号</value>
		public string PackageCode { get; set; }

		/// <summary>
        /// 软件种类
		/// </summary>
		/// <value>The 软件种类</value>
		public string Category { get; set; }

		/// <summary>
        /// 状态
		/// </summary>
		/// <value>The 状态</value>
		public string Status { get; set; }

		/// <summary>
        /// 到DataCenter时间
		/// </summary>
		/// <value>The 到DataCenter时间</value>
		public System.DateTime? CreatedTime { get; set; }

		/// <summary>
        /// 下载时间
		/// </summary>
		/// <value>The 下载时间</value>
		public System.DateTime? UpdatedTime { get; set; }

		/// <summary>
        /// 原始升级包路径
		/// </summary>
		/// <value>The 原始升级包路径</value>
		public string Url { get; set; }

		/// <summary>
        /// 升级服务器链接地址
		/// </summary>
		/// <value>The 升级服务器链接地址</value>
		public string FullUrl { get; set; }

		/// <summary>
        /// 文件大小
		/// </summary>
		/// <value>The 文件大小</value>
		public string FileSize { get; set; }

		/// <summary>
        /// 文件MD5
		/// </summary>
		/// <value>The 文件MD5</value>
		public string MD5 { get; set; }

		/// <summary>
        /// 起始版本
		/// </summary>
		/// <value>The 起始版本</value>
		public string OriginVersion { get; set; }

		/// <summary>
        /// 目标版本
		/// </summary>
		/// <value>The 目标版本</value>
		public string DestVersion { get; set; }

		/// <summary>
        /// 起始版本索引链接
		/// </summary>
		/// <value>The 起始版本索引链接</value>
		public string OriginIndexUrl { get; set; }

		/// <summary>
        /// 目标版本本索引链接
		/// </summary>
		/// <value>The 目标版本本索引链接</value>
		public string DestIndexUrl { get; set; }

		/// <summary>
        /// 升级包索引链接
		/// </summary>
		/// <value>The 升级包索引链接</value>
		public string IndexUrl { get; set; }

		/// <summary>
        /// 部分升级百分比
		/// </summary>
		/// <value>The 部分升级百分比</value>
		public decimal? PartialPercent { get; set; }

		/// <summary>
        /// 下载次数
		/// </summary>
		/// <value>The 下载次数</value>
		public long? DownCnt { get; set; }

		/// <summary>
        /// 升级包文件名
		/// </summary>
		/// <value>The 升级包文件名</value>
		public string PackageName { get; set; }

		/// <summary>
        /// 起始版本升级包文件名
		/// </summary>
		/// <value>The 起始版本升级包文件名</value>
		public string OriginPackName { get; set; }

		/// <summary>
        /// 起始版本升级包文件大小
		/// </summary>
		/// <value>The 起始版本升级包文件大小</value>
		public long? OriginPackSize { get; set; }

		/// <summary>
        /// 原始升级包起始版本升级包链接地址
		/// </summary>
		/// <value>The 原始升级包起始版本升级包链接地址</value>
		public string OriginPackUrl { get; set; }

		/// <summary>
        /// 目标版本升级包文件名
		/// </summary>
		/// <value>The 目标版本升级包文件名</value>
		public string DestPackName { get; set; }

		/// <summary>
        /// 目标版本升级包文件大小
		/// </summary>
		/// <value>The 目标版本升级包文件大小</value>
		public long? DestPackSize { get; set; }

		/// <summary>
        /// 启用标识
		/// </summary>
		/// <value>The 启用标识</value>
		public int? EnableFlag { get; set; }

		/// <summary>
		/// Precondition: data must contain a "parameters" entry; if it is missing, the indexer
		/// returns null and the Replace call throws a NullReferenceException before any parsing.
		/// </summary>
		public static PackageCompareData FromNameValueCollection(NameValueCollection data)
		{
            // The rename is plain text replacement over the whole payload, so nested objects and
            // string values are affected too. For example {"Id":"abc","PackageId":"p1"} becomes
            // {"Ignored":"abc","PackageId":"p1"}, because "PackageId": has no quote directly
            // before Id; a key written "Id" : with a space before the colon is left alone.
            return HelperRoutines.DeserializeFromJSONEx<PackageCompareData>(data["parameters"].Replace("\"Id\":","\"Ignored\":"));
		}
		
		/// <summary>
		/// Same rename as FromNameValueCollection, but the payload is read as a JSON array, so
		/// every element loses keys spelled exactly "Id":.
		/// </summary>
		public static PackageCompareData[] ArrayFromNameValueCollection(NameValueCollection data)
		{
            return HelperRoutines.DeserializeFromJSONEx<PackageCompareData[]>(data["parameters"].Replace("\"Id\":","\"Ignored\":"));
		}
				
		/// <summary>
		/// Unlike FromNameValueCollection, the text is passed through untouched, so an Id key in
		/// the payload reaches the deserializer under its own name.
		/// </summary>
		public static PackageCompareData FromHttp(NameValueCollection data)
		{
            return HelperRoutines.DeserializeFromJSONEx<PackageCompareData>(data["parameters"]);
		}
		
		/// <summary>
		/// Array form of FromHttp, with no key renaming.
		/// </summary>
		public static PackageCompareData[] ArrayFromHttp(NameValueCollection data)
		{
            return HelperRoutines.DeserializeFromJSONEx<PackageCompareData[]>(data["parameters"]);
		}
		
		/// <summary>
		/// Builds one pair per property that holds a value, in a fixed order that follows the
		/// declarations except that DownCnt comes before PartialPercent. A null property is
		/// omitted, so this list cannot clear a field to null, while an empty string is not null
		/// and is still emitted. Example: an object with only Name = "a" and EnableFlag = 1 yields
		/// [Name:"a", EnableFlag:1].
		/// </summary>
		public List<NameValueObject<object>> ToUpdateParameters()
		{
			// A new list on each call; an object with every property null returns it empty, not
			// null.
			List<NameValueObject<object>> nameValues = new List<NameValueObject<object>>();

			if(this.Name != null)
			{
				nameValues.Add(new NameValueObject<object>
				{
					name = "Name",
					value = this.Name
				});
			}

			if(this.Culture != null)
			{
				nameValues.Add(new NameValueObject<object>
				{
					name = "Culture",
					value = this.Culture
				});
			}

			if(this.PackageCode != null)
			{
				nameValues.Add(new NameValueObject<object>
				{
					name = "PackageCode",
					value = this.PackageCode
				});
			}

			if(this.Category != null)
			{
				nameValues.Add(new NameValueObject<object>
				{
					name = "Category",
					value = this.Category
				});
			}

			if(this.Status != null)
			{
				nameValues.Add(new NameValueObject<object>
				{
					name = "Status",
					value = this.Status
				});
			}

			// Boxing a Nullable<T> that has a value stores the underlying value, so the pair holds
			// a plain DateTime, not a nullable wrapper.
			if(this.CreatedTime.HasValue)
			{
				nameValues.Add(new NameValueObject<object>
				{
					name = "CreatedTime",
					value = this.CreatedTime
				});
			}

			if(this.UpdatedTime.HasValue)
			{
				nameValues.Add(new NameValueObject<object>
				{
					name = "UpdatedTime",
					value = this.UpdatedTime
				});
			}

			if(this.Url != null)
			{
				nameValues.Add(new NameValueObject<object>
				{
					name = "Url",
					value = this.Url
				});
			}

			if(this.FullUrl != null)
			{
				nameValues.Add(new NameValueObject<object>
				{
					name = "FullUrl",
					value = this.FullUrl
				});
			}

			if(this.FileSize != null)
			{
				nameValues.Add(new NameValueObject<object>
				{
					name = "FileSize",
					value = this.FileSize
				});
			}

			if(this.MD5 != null)
			{
				nameValues.Add(new NameValueObject<object>
				{
					name = "MD5",
					value = this.MD5
				});
			}

			if(this.OriginVersion != null)
			{
				nameValues.Add(new NameValueObject<object>
				{
					name = "OriginVersion",
					value = this.OriginVersion
				});
			}

			if(this.DestVersion != null)
			{
				nameValues.Add(new NameValueObject<object>
				{
					name = "DestVersion",
					value = this.DestVersion
				});
			}

			if(this.OriginIndexUrl != null)
			{
				nameValues.Add(new NameValueObject<object>
				{
					name = "OriginIndexUrl",
					value = this.OriginIndexUrl
				});
			}

			if(this.DestIndexUrl != null)
			{
				nameValues.Add(new NameValueObject<object>
				{
					name = "DestIndexUrl",
					value = this.DestIndexUrl
				});
			}

			if(this.IndexUrl != null)
			{
				nameValues.Add(new NameValueObject<object>
				{
					name = "IndexUrl",
					value = this.IndexUrl
				});
			}

			// DownCnt is tested with != null while PartialPercent below uses HasValue; on a long?
			// both checks are equivalent.
			if(this.DownCnt != null)
			{
				nameValues.Add(new NameValueObject<object>
				{
					name = "DownCnt",
					value = this.DownCnt
				});
			}

			if(this.PartialPercent.HasValue)
			{
				nameValues.Add(new NameValueObject<object>
				{
					name = "PartialPercent",
					value = this.PartialPercent
				});
			}

			if(this.PackageName != null)
			{
				nameValues.Add(new NameValueObject<object>
				{
					name = "PackageName",
					value = this.PackageName
				});
			}

			if(this.OriginPackName != null)
			{
				nameValues.Add(new NameValueObject<object>
				{
					name = "OriginPackName",
					value = this.OriginPackName
				});
			}

			if(this.OriginPackSize != null)
			{
				nameValues.Add(new NameValueObject<object>
				{
					name = "OriginPackSize",
					value = this.OriginPackSize
				});
			}

			if(this.OriginPackUrl != null)
			{
				nameValues.Add(new NameValueObject<object>
				{
					name = "OriginPackUrl",
					value = this.OriginPackUrl
				});
			}

			if(this.DestPackName != null)
			{
				nameValues.Add(new NameValueObject<object>
				{
					name = "DestPackName",
					value = this.DestPackName
				});
			}

			if(this.DestPackSize != null)
			{
				nameValues.Add(new NameValueObject<object>
				{
					name = "DestPackSize",
					value = this.DestPackSize
				});
			}

			if(this.EnableFlag.HasValue)
			{
				nameValues.Add(new NameValueObject<object>
				{
					name = "EnableFlag",
					value = this.EnableFlag
				});
			}

			return nameValues;
		}
	}
}
