using MongoDB.Bson;

namespace Mirorel.Portals.Data.NoSql.Diagnosis
{
	/// <summary>
	/// 经纬度坐标点数据（冗余记录）
	/// </summary>
	public class Location 
	{
        /// <summary>
        /// 纬度
        /// </summary>
		public double? lat { get; set; }
        /// <summary>
        /// 经度
        /// </summary>
        public double? lon { get; set; }
        /// <summary>
        /// 地址
        /// </summary>
        public string addr { get; set; }
        /// <summary>
        /// POI名称
        /// </summary>
        public string poi { get; set; }
        /// <summary>
        /// 行政区划
        /// </summary>
        public string aoi { get; set; }
	}
}
