/*
 * Converts between PackageCompareData storage objects and a flat transfer object whose Id is a
 * string. Wrap and Unwrap copy the same fifteen fields in each direction and leave Id alone.
 * WrapWithId and UnwrapWithId call them and add the ObjectId-to-string conversion. FromHttp and
 * ArrayFromHttp build transfer objects from the serialized text in a request's "parameters" entry.
 */
using System;
using System.Collections.Specialized;
using MongoDB.Bson;

using Mirorel.Enterprise;
using Mirorel.Portals.Data.NoSql;

namespace Mirorel.Portals.Data
{
    public class PackageCompareWrap
    {
        /// <summary>
        /// Holds the ObjectId as text. It is null when the stored Id is ObjectId.Empty or when the
        /// object came from plain Wrap.
        /// </summary>
        public string Id { get; set; }

        public string Name { get; set; }

        public string Culture { get; set; }

        public string PackageCode { get; set; }

        public string Category { get; set; }

        public string Status { get; set; }

        public DateTime? CreatedTime { get; set; }

        public DateTime? UpdatedTime { get; set; }

        public string Url { get; set; }

        public string FullUrl { get; set; }

        public string FileSize { get; set; }

        public string MD5 { get; set; }

        public string OriginVersion { get; set; }

        public string DestVersion { get; set; }

        public string OriginIndexUrl { get; set; }

        public string DestIndexUrl { get; set; }


        /// <summary>
        /// A null input gives null rather than an empty object. Id is left null, so callers that
        /// need it use WrapWithId.
        /// </summary>
        public static PackageCompareWrap Wrap(PackageCompareData package)
        {
            if (package == null)
            {
                return null;
            }

            return new PackageCompareWrap
            {
                Name = package.Name,
                Culture = package.Culture,
                PackageCode = package.PackageCode,
                Category = package.Category,
                Status = package.Status,
                CreatedTime = package.CreatedTime,
                UpdatedTime = package.UpdatedTime,
                Url = package.Url,
                FullUrl = package.FullUrl,
                FileSize = package.FileSize,
                MD5 = package.MD5,
                OriginVersion = package.OriginVersion,
                DestVersion = package.DestVersion,
                OriginIndexUrl = package.OriginIndexUrl,
                DestIndexUrl = package.DestIndexUrl
            };
        }

        public static PackageCompareWrap WrapWithId(PackageCompareData package)
        {
            var dto = Wrap(package);
            if (dto == null)
            {
                return null;
            }

            // ObjectId.Empty maps to null, so an unsaved object produces no Id. Any other value
            // becomes its 24-character hex text.
            dto.Id = package.Id == ObjectId.Empty ? null : package.Id.ToString();
            return dto;
        }

        public static PackageCompareWrap FromHttp(NameValueCollection data)
        {
            // The whole object comes from the single "parameters" key as serialized text, not from
            // one key per field.
            return HelperRoutines.DeserializeFromJSONEx<PackageCompareWrap>(data["parameters"]);
        }

       public static PackageCompareWrap[] ArrayFromHttp(NameValueCollection data)
        {
            return HelperRoutines.DeserializeFromJSONEx<PackageCompareWrap[]>(data["parameters"]);
        }

        /// <summary>
        /// Every copied field overwrites the target, so a field left null here sets the target's
        /// field to null. The target's Id is not touched.
        /// </summary>
        public void Unwrap(PackageCompareData package)
        {
            package.Name = this.Name;

            package.Culture = this.Culture;

            package.PackageCode = this.PackageCode;

            package.Category = this.Category;

            package.Status = this.Status;

            package.CreatedTime = this.CreatedTime;

            package.UpdatedTime = this.UpdatedTime;

            package.Url = this.Url;

            package.FullUrl = this.FullUrl;

            package.FileSize = this.FileSize;

            package.MD5 = this.MD5;

            package.OriginVersion = this.OriginVersion;

            package.DestVersion = this.DestVersion;

            package.OriginIndexUrl = this.OriginIndexUrl;

            package.DestIndexUrl = this.DestIndexUrl;
            
        }

        /// <summary>
        /// Id is set only when this.Id is non-empty. ObjectId.Parse throws when the text is not a
        /// valid ObjectId, such as "abc".
        /// </summary>
        public PackageCompareData UnwrapWithId()
        {
            PackageCompareData package = new PackageCompareData();
            this.Unwrap(package);
            if (!string.IsNullOrEmpty(this.Id))
            {
                package.Id = ObjectId.Parse(this.Id);
            }

            return package;
        }
    }
}
