/*
 * Stores and converts device location reports. Position holds one report with nullable fields.
 * DbPosition adds the MongoDB ObjectId and can be read from JSON, and ToPositionArray strips the
 * storage id from results. PositionMaintainer keys stored documents by DevId: AddOrUpdate keeps
 * one document per device by deleting the old ones before inserting, and Remove deletes them all.
 * PositionSearchCondition holds string field conditions for DevId and the address fields.
 */
using System;
using System.Linq;
using Mirorel.NoSql;
using MongoDB.Bson;
using Mirorel.Enterprise;
using MongoDB.Driver.Builders;

namespace Mirorel.Portals.NoSql.Location
{
    /// <summary>
    /// Adds the MongoDB ObjectId to Position so a report can be stored through PositionMaintainer.
    /// </summary>
    public class DbPosition : Position,IMongoModel
    {
        public ObjectId Id
        {
            set;
            get;
        }

        /// <summary>
        /// Null or empty text gives null. Unlike the form readers elsewhere, the JSON is
        /// deserialized as it stands, Id key included.
        /// </summary>
        public static DbPosition FromJSON(string json)
        {
            if (string.IsNullOrEmpty(json))
                return null;

            return HelperRoutines.DeserializeFromJSONEx<DbPosition>(json);
        }

        /// <summary>
        /// 将数据库模型转化为结果模型
        /// </summary>
        /// <param name="source"></param>
        /// <returns></returns>
        public static Position[] ToPositionArray(DbPosition[] source)
        {
            // A null or empty source gives null, not an empty array, and each element must be
            // non-null. Each of the 24 Position properties is copied into a new Position, so the
            // result carries no Id. A property added to Position must also be added here, or it is
            // lost.
            if (source == null || source.Length == 0)
                return null;
            else
            {
                var poss = new Position[source.Length];
                for (int i = 0; i < source.Length; i++)
                {
                    poss[i] = new Position
                    {
                        Accuracy = source[i].Accuracy,
                        AdCode = source[i].AdCode,
                        Address = source[i].Address,
                        Altitude = source[i].Altitude,
                        AoiName = source[i].AoiName,
                        Bearing = source[i].Bearing,
                        BuildingId = source[i].BuildingId,
                        City = source[i].City,
                        CityCode = source[i].CityCode,
                        Country = source[i].Country,
                        DevId = source[i].DevId,
                        District = source[i].District,
                        Floor = source[i].Floor,
                        GpsAccuracyStatus = source[i].GpsAccuracyStatus,
                        Latitude = source[i].Latitude,
                        LocationTime = source[i].LocationTime,
                        LocationType = source[i].LocationType,
                        Longitude = source[i].Longitude,
                        PoiName = source[i].PoiName,
                        Province = source[i].Province,
                        RecTime = source[i].RecTime,
                        Speed = source[i].Speed,
                        Street = source[i].Street,
                        StreetNum = source[i].StreetNum
                    };
                }
                return poss;
            }
        }
    }

    /// <summary>
    /// Each property holds a FieldCondition for the Position field of the same name; this class
    /// holds the conditions but does not apply them.
    /// </summary>
    public class PositionSearchCondition : Mirorel.Enterprise.Data.DataSearchCondition
    {
        public Mirorel.Enterprise.Data.FieldCondition<string> DevId
        {
            set;
            get;
        }

        public Mirorel.Enterprise.Data.FieldCondition<string> Country { set; get; }

        public Mirorel.Enterprise.Data.FieldCondition<string> Province
        {
            set;
            get;
        }

        public Mirorel.Enterprise.Data.FieldCondition<string> City
        {
            set;
            get;
        }

        public Mirorel.Enterprise.Data.FieldCondition<string> District
        {
            set;
            get;
        }
    }

    /// <summary>
    /// Value-type fields are nullable, so a report can leave them unset and they stay null instead
    /// of becoming zero.
    /// </summary>
    public class Position
    {
        /// <summary>
        /// PositionMaintainer uses this key to find, replace and remove a device's stored
        /// positions.
        /// </summary>
        public string DevId
        {
            set;
            get;
        }

        /// <summary>
        /// 定位结果来源，参见定位类型表 http://lbs.amap.com/api/android-location-sdk/guide/utilities/location-type/
        /// </summary>
        public int? LocationType
        {
            set;
            get;
        }

        /// <summary>
        /// 获取纬度
        /// </summary>
        public double? Latitude
        {
            set;
            get;
        }

        /// <summary>
        /// 获取经度
        /// </summary>
        public double? Longitude
        {
            set;
            get;
        }

        /// <summary>
        /// 获取精度信息
        /// </summary>
        public float? Accuracy
        {
            set;
            get;
        }

        /// <summary>
        /// 获取高度信息，只有 GPS 的定位结果中会包含高度信息。
        /// 如不包括高度信息，此方法返回0.0。单位：米。
        /// </summary>
        public double? Altitude
        {
            set;
            get;
        }

        /// <summary>
        /// 获取速度信息，只有 GPS 的定位结果中会包含速度信息。
        /// 如不包括速度信息，此方法返回0.0。单位：米/秒。
        /// </summary>
        public float? Speed
        {
            set;
            get;
        }

        /// <summary>
        /// 获取方向角信息，指设备行驶的方向。
        /// 这个方向并不是指设备头部的朝向，而是设备移动的方向。只有 GPS 定位才有方向角，其他定位方式没有方向角。
        /// </summary>
        public float? Bearing
        {
            set;
            get;
        }

        /// <summary>
        /// 获取逆地理编码地址描述，用以描述当前定位点的大概位置，
        /// 需要定位选项 AMapLocationClientOption 的isNeedAddress字段为true才能够获取地址信息。
        /// 另外，只有通过高德提供的精确定位能够获取地址描述，不管是GPS定位还是网络定位。
        /// </summary>
        public string Address
        {
            set;
            get;
        }

        /// <summary>
        /// 获取国家信息
        /// </summary>
        public string Country
        {
            set;
            get;
        }

        /// <summary>
        /// 获取省信息
        /// </summary>
        public string Province
        {
            set;
            get;
        }

        /// <summary>
        /// 获取城市信息
        /// </summary>
        public string City
        {
            set;
            get;
        }

        /// <summary>
        /// 获取城区信息
        /// </summary>
        public string District
        {
            set;
            get;
        }

        /// <summary>
        /// 获取街道信息
        /// </summary>
        public string Street
        {
            set;
            get;
        }

        /// <summary>
        /// 获取街道门牌号信息
        /// </summary>
        public string StreetNum
        {
            set;
            get;
        }

        /// <summary>
        /// 获取城市编码
        /// </summary>
        public string CityCode
        {
            set;
            get;
        }

        /// <summary>
        /// 获取地区编码
        /// </summary>
        public string AdCode
        {
            set;
            get;
        }

        /// <summary>
        /// 获取当前定位点的POI名称
        /// </summary>
        public string PoiName
        {
            set;
            get;
        }

        /// <summary>
        /// 获取当前定位点AOI名称
        /// </summary>
        public string AoiName
        {
            set;
            get;
        }

        /// <summary>
        /// 获取当前室内定位的建筑物Id
        /// </summary>
        public string BuildingId
        {
            set;
            get;
        }

        /// <summary>
        /// 获取当前室内定位的楼层
        /// </summary>
        public string Floor
        {
            set;
            get;
        }

        /// <summary>
        /// 返回GPS质量判断状态，如用于上传服务器为了更精确的跟踪需求
        /// </summary>
        public int? GpsAccuracyStatus
        {
            set;
            get;
        }

        /// <summary>
        /// 定位请求时设备所处时间
        /// </summary>
        public DateTime? LocationTime
        {
            set;
            get;
        }

        /// <summary>
        /// 定位请求到达服务器时间
        /// </summary>
        public DateTime? RecTime
        {
            set;
            get;
        }
    }

    public class PositionMaintainer : MongoDataMaintainer<DbPosition>
    {
        public PositionMaintainer()
            : base("Location", "Position")
        {
        }

        /// <summary>
        /// A null record is rejected; otherwise success means the insert result has no error
        /// message.
        /// </summary>
        public bool Add(DbPosition data)
        {
            if (data == null)
                return false;

            return !Collection.Insert(data).HasLastErrorMessage;
        }

        /// <summary>
        /// Removes every stored document with the same DevId and then inserts data, so the device
        /// ends with one document. Example: two stored positions for device "A" are both deleted,
        /// and the new one is inserted. The Remove result is not checked, and only the insert
        /// result decides the return value.
        /// </summary>
        public bool AddOrUpdate(DbPosition data)
        {
            if (data == null)
                return false;

            var col = Collection;

            var q = Query.EQ("DevId", data.DevId);
            
            // Counting the matches first means Remove runs only when the device already has a
            // stored position.
            var r = col.Find(Query.EQ("DevId",data.DevId));
            if (r.Count() >0)
                col.Remove(q);

            return !col.Insert(data).HasLastErrorMessage;
        }

        public bool AddRange(DbPosition[] data)
        {
            if (data == null || data.Length == 0)
                return false;

            // One null element rejects the whole batch before anything is written, and the
            // InsertBatch result is not checked.
            foreach (DbPosition r in data)
            {
                if (r == null)
                    return false;
            }

            Collection.InsertBatch(data);
            return true;
        }

        /// <summary>
        /// An empty DevId is rejected. Otherwise every document with that DevId is deleted, and the
        /// result is true when no error message is reported, even if nothing matched.
        /// </summary>
        public bool Remove(string DevId)
        {
            if (string.IsNullOrEmpty(DevId))
                return false;

            return !Collection.Remove(Query.EQ("DevId", DevId)).HasLastErrorMessage;
        }
    }
}
