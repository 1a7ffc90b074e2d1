/*
 * Represents a Category, a named string array plus a Group and a MongoDB ObjectId, and builds one
 * or many from form-style name/value data whose value fields carry JSON.
 */
using System.Collections.Specialized;
using Mirorel.Enterprise;
using Mirorel.NoSql;

namespace Mirorel.Portals.NoSql
{
    public class Category : NameValueStringArray, IMongoModel
    {
        public new MongoDB.Bson.ObjectId Id { get; set; }
        public string Group { get; set; }

        public static Category FromNameValueCollection(NameValueCollection data)
        {
            return new Category
            {
                name = data["name"],
                Group = data["Group"],
                value = data["value"].DeserializeFromJSONEx<string[]>()
            };
        }

        public static Category[] ArrayFromNameValueCollection(NameValueCollection data)
        {
            // Renaming "Id" keys keeps the posted JSON from setting Id.
            return data["parameters"].Replace("\"Id\":", "\"Ignored\":").DeserializeFromJSONEx<Category[]>();
        }
    }
}
