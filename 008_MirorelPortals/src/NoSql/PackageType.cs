/*
 * Holds a package type record: a code, the vehicles, fuels and zones it applies to, package,
 * category and folder text, free-form Misc pairs and a Models condition. ToUpdateParameters emits
 * one name-value pair per non-null property and turns Misc and Models into BSON documents first.
 * The two form readers deserialize the JSON in the "parameters" field and rename its "Id" keys so
 * they are not bound.
 */
using System;
using System.Collections.Generic;
using Mirorel.NoSql;
using MongoDB.Bson;
using Mirorel.Enterprise;
using MongoDB.Driver;
using MongoDB.Driver.Linq;

namespace Mirorel.Portals.NoSql
{
    public class PackageType : MongoModel
    {
        public string Code
        {
            set;
            get;
        }

        /// <summary>
        /// 适用车辆
        /// </summary>
        public string[] Vehicles
        {
            set;
            get;
        }

        /// <summary>
        /// 适用动力
        /// </summary>
        public string[] Fuels
        {
            set;
            get;
        }

        /// <summary>
        /// 适用区域
        /// </summary>
        public string[] Zones
        {
            set;
            get;
        }

        public string Package
        {
            set;
            get;
        }

        /// <summary>
        /// 分类
        /// </summary>
        public string Category
        {
            set;
            get;
        }

        public string Folder
        {
            set;
            get;
        }

        public NameValueObject<object>[] Misc
        {
            set;
            get;
        }

        public ConditionObject Models
        {
            set;
            get;
        }

        /// <summary>
        /// A null property produces no entry, while an empty array is not null and does produce
        /// one. Entries follow a fixed order: Code, Vehicles, Fuels, Zones, Package, Category,
        /// Folder, Misc, Models. Example: with only Code "X" and two Misc items set, the list has
        /// two entries, Code and a Misc array of two documents.
        /// </summary>
        public List<NameValueObject<object>> ToUpdateParameters()
        {
            List<NameValueObject<object>> parameters = new List<NameValueObject<object>>();

            if (Code != null)
            {
                parameters.Add(new NameValueObject<object>()
                               {
                                   name = "Code",
                                   value = Code
                               });
            }

            if (Vehicles != null)
                parameters.Add(new NameValueObject<object>()
                               {
                                   name = "Vehicles",
                                   value = this.Vehicles
                               });

            if (Fuels != null)
                parameters.Add(new NameValueObject<object>()
                               {
                                   name = "Fuels",
                                   value = this.Fuels
                               });

            if (Zones != null)
                parameters.Add(new NameValueObject<object>()
                               {
                                   name = "Zones",
                                   value = this.Zones
                               });

            if (Package != null)
                parameters.Add(new NameValueObject<object>()
                               {
                                   name = "Package",
                                   value = this.Package
                               });

            if (Category != null)
                parameters.Add(new NameValueObject<object>()
                               {
                                   name = "Category",
                                   value = this.Category
                               });

            if (Folder != null)
                parameters.Add(new NameValueObject<object>()
                               {
                                   name = "Folder",
                                   value = this.Folder
                               });

            if (Misc != null)
            {
                // Each item is serialized to JSON and parsed back as a BsonDocument, so the array
                // holds BSON documents rather than CLR objects. Every item must serialize to a
                // JSON object, or BsonDocument.Parse throws.
                BsonArray bl = new BsonArray();

                foreach (var item in Misc)
                {
                    bl.Add(BsonDocument.Parse(HelperRoutines.SerializeToJSONEx(item)));
                }

                parameters.Add(new NameValueObject<object>()
                               {
                                   name = "Misc",
                                   value = bl
                               });
            }

            if(Models!=null)
            {
                // Models goes through the same JSON round trip and likewise must serialize to a
                // JSON object.
                parameters.Add(new NameValueObject<object>()
                               {
                                   name = "Models",
                                   value = BsonDocument.Parse(HelperRoutines.SerializeToJSONEx(Models))
                               });
            }
            return parameters;
        }

        public static PackageType FromNameValueCollection(System.Collections.Specialized.NameValueCollection data)
        {
            // data must contain "parameters", or Replace throws on null. Only the exact text "Id":
            // is renamed, but anywhere in the string, nested objects included.
            string parameterString = data["parameters"];
            return HelperRoutines.DeserializeFromJSONEx<PackageType>(parameterString.Replace("\"Id\":", "\"Ignored\":"));
        }

        public static PackageType[] ArrayFromNameValueCollection(System.Collections.Specialized.NameValueCollection data)
        {
            // Works like FromNameValueCollection, for a JSON array of package types.
            string parameterString = data["parameters"];
            return HelperRoutines.DeserializeFromJSONEx<PackageType[]>(parameterString.Replace("\"Id\":", "\"Ignored\":"));
        }
    }
}
