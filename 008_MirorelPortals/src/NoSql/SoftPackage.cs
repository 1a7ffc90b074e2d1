/*
 * A software package document for MongoDB: the package model plus an ObjectId and a vehicle ID.
 * ToUpdateParameters turns the fields that are set into name/value pairs in the shape
 * PackageMaintainer.Update(ObjectId, pvs) takes for a $set. The two static builders read a
 * package, or an array of packages, from a request's "parameters" JSON after renaming its "Id"
 * keys.
 */
using MongoDB.Bson;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using Mirorel.Enterprise;
using Mirorel.NoSql;

namespace Mirorel.Portals.NoSql
{
    public class SoftPackage : PackageModel, IMongoModel
    {
        /// <summary>
        /// Mapped to the document's _id by the driver's naming convention. PackageMaintainer
        /// queries on "_id" and treats ObjectId.Empty as no id.
        /// </summary>
        public MongoDB.Bson.ObjectId Id { get; set; }

        /// <summary>
        /// 适配车型ID（PackageMaintainer 按车型查找时匹配此字段）
        /// </summary>
        public string Vehicle { get; set; }

        /// <summary>
        /// Only fields that are set are listed, so a $set built from the result leaves the stored
        /// values of unset fields untouched; Id and Vehicle are never listed. Each rule field
        /// becomes two dotted paths. For Name "P", Version null and Groups with Cond IN, the list
        /// is Name "P", Groups.Cond "IN", Groups.Expr.
        /// </summary>
        public List<NameValueObject<object>> ToUpdateParameters()
        {
            List<NameValueObject<object>> l = new List<NameValueObject<object>>();
            if (Name != null)
                l.Add(new NameValueObject<object>() { name = "Name", value = Name });
            if (Version != null)
                l.Add(new NameValueObject<object>() { name = "Version", value = Version });
            if (Culture != null)
                l.Add(new NameValueObject<object>() { name = "Culture", value = Culture });
            if (Time != null)
                l.Add(new NameValueObject<object>() { name = "Time", value = Time });
            if (PackageCode != null)
                l.Add(new NameValueObject<object>() { name = "PackageCode", value = PackageCode });
            if (Status != null)
                l.Add(new NameValueObject<object>() { name = "Status", value = Status });
            if (Url != null)
                l.Add(new NameValueObject<object>() { name = "Url", value = Url });
            if (Package != null)
                l.Add(new NameValueObject<object>() { name = "Package", value = Package });
            if (Category != null)
                l.Add(new NameValueObject<object>() { name = "Category", value = this.Category });
            if (Groups != null)
            {
                // Cond is written as its ToString text, and Expr as its own value, into the two
                // subfields.
                l.Add(new NameValueObject<object>() { name = "Groups.Cond", value = Groups.Cond.ToString() });
                l.Add(new NameValueObject<object>() { name = "Groups.Expr", value = Groups.Expr });
            }
            if (Products != null)
            {
                l.Add(new NameValueObject<object>() { name = "Products.Cond", value = Products.Cond.ToString() });
                l.Add(new NameValueObject<object>() { name = "Products.Expr", value = Products.Expr });
            }
            if (Models != null)
            {
                l.Add(new NameValueObject<object>() { name = "Models.Cond", value = Models.Cond.ToString() });
                l.Add(new NameValueObject<object>() { name = "Models.Expr", value = Models.Expr });
            }
            if (Markets != null)
            {
                l.Add(new NameValueObject<object>() { name = "Markets.Cond", value = Markets.Cond.ToString() });
                l.Add(new NameValueObject<object>() { name = "Markets.Expr", value = Markets.Expr });
            }
            if (Dealer != null)
            {
                l.Add(new NameValueObject<object>() { name = "Dealer.Cond", value = Dealer.Cond.ToString() });
                l.Add(new NameValueObject<object>() { name = "Dealer.Expr", value = Dealer.Expr });
            }
            // Desc and DescPlus are skipped when empty as well as when null.
            if (Desc != null && Desc.Length > 0)
                l.Add(new NameValueObject<object>() { name = "Desc", value = Desc });
            if (DescPlus != null && DescPlus.Length > 0)
                l.Add(new NameValueObject<object>() { name = "DescPlus", value = DescPlus });
            if (Folder != null)
                l.Add(new NameValueObject<object>() { name = "Folder", value = Folder });
            if (Size != null)
                l.Add(new NameValueObject<object>() { name = "Size", value = Size });
            if (MD5 != null)
                l.Add(new NameValueObject<object>() { name = "MD5", value = MD5 });

            return l;
        }

        /// <summary>
        /// A missing "parameters" entry is not checked here, so calling Replace on the null value
        /// throws.
        /// </summary>
        public static SoftPackage FromNameValueCollection(NameValueCollection data)
        {
            // in the parameters, "Id" is deployed as a ObjectId, json doesn't support this directly, so the
            // parameters used "\"Id\":" which causes problem when deserializing, so here it's changed to another key name "Ignored", this should be handled.
            return HelperRoutines.DeserializeFromJSONEx<SoftPackage>(data["parameters"].Replace("\"Id\":", "\"Ignored\":"));
        }

        public static SoftPackage[] ArrayFromNameValueCollection(NameValueCollection data)
        {
            // The rename covers the whole text, so the "Id" key of every array element becomes
            // "Ignored".
            return HelperRoutines.DeserializeFromJSONEx<SoftPackage[]>(data["parameters"].Replace("\"Id\":", "\"Ignored\":"));
        }
    }
}
