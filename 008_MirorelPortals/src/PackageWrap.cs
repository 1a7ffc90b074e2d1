/*
 * Carries package data between form data and SoftPackage records keyed by MongoDB ObjectIds: a
 * PackageWrap is a PackageModel plus a string Id and a Deadline. Wrap and WrapWithId copy a
 * package's fields into a new wrap, turning the ObjectId into a string, while FromHttp and
 * ArrayFromHttp read one wrap or many from the JSON in the "parameters" field. Unwrap and
 * UnwrapWithId go the other way, copying the same fields back and parsing the Id string into an
 * ObjectId.
 */
namespace Mirorel.Portals
{
    using System;
    

    using System.Collections.Specialized;

    using global::MongoDB.Bson;
    using global::MongoDB.Driver;

    using Mirorel.Enterprise;
    using Mirorel.NoSql;
    using Mirorel.Portals.NoSql;

    public class PackageWrap : PackageModel
    {
        public DateTime? Deadline { get; set; }

        public string Id { get; set; }

        public static PackageWrap Wrap(PackageModel package)
        {
            if (package == null)
                return null;
            // Values are assigned as they are, so reference-typed values are shared with the
            // source; Deadline starts null and Id is left unset.
            return new PackageWrap()
                       {
                           Category = package.Category,
                           Culture = package.Culture,
                           Deadline = null,
                           Dealer = package.Dealer,
                           Desc = package.Desc,
                           DescPlus = package.DescPlus,
                           FirmwareCharacters = package.FirmwareCharacters,
                           FirmwareVersions = package.FirmwareVersions,
                           Folder = package.Folder,
                           Groups = package.Groups,
                           HardwareModels = package.HardwareModels,
                           Markets = package.Markets,
                           Models = package.Models,
                           Name = package.Name,
                           Package = package.Package,
                           PackageCode = package.PackageCode,
                           Products = package.Products,
                           Status = package.Status,
                           Time = package.Time,
                           Url = package.Url,
                           Version = package.Version,
                           VersionCode = package.VersionCode,
                           Size = package.Size,
                           MD5 = package.MD5,
                       };
        }

        public static PackageWrap WrapWithId(SoftPackage package)
        {
            var ret = Wrap(package);
            if (ret == null)
                return null;
            // An empty ObjectId becomes a null Id; any other becomes its 24-character hex string.
            ret.Id = (package.Id == ObjectId.Empty) ? null : package.Id.ToString();
            return ret;
        }

        public static PackageWrap FromHttp(NameValueCollection data)
        {
            // Reads the JSON text from the "parameters" entry of the collection.
            return HelperRoutines.DeserializeFromJSONEx<PackageWrap>(data["parameters"]);
        }

        public static PackageWrap[] ArrayFromHttp(NameValueCollection data)
        {
            return HelperRoutines.DeserializeFromJSONEx<PackageWrap[]>(data["parameters"]);
        }

        public PackageModel Unwrap()
        {
            // Returns this same object as its base type, not a copy, so Deadline and Id remain on
            // it.
            return this;
        }

        /// <summary>
        /// Copies the shared fields onto an existing package; Deadline and Id are not copied.
        /// </summary>
        public void Unwrap(PackageModel package)
        {
            package.Category = this.Category;
            package.Culture = this.Culture;
            package.Dealer = this.Dealer;
            package.Desc = this.Desc;
            package.DescPlus = this.DescPlus;
            package.FirmwareCharacters = this.FirmwareCharacters;
            package.FirmwareVersions = this.FirmwareVersions;
            package.Folder = this.Folder;
            package.Groups = this.Groups;
            package.HardwareModels = this.HardwareModels;
            package.Markets = this.Markets;
            package.Models = this.Models;
            package.Name = this.Name;
            package.Package = this.Package;
            package.PackageCode = this.PackageCode;
            package.Products = this.Products;
            package.Status = this.Status;
            package.Time = this.Time;
            package.Url = this.Url;
            package.Version = this.Version;
            package.VersionCode = this.VersionCode;
            package.Size = this.Size;
            package.MD5 = this.MD5;
        }

        public SoftPackage UnwrapWithId()
        {
            SoftPackage pkg = new SoftPackage();
            this.Unwrap(pkg);
            // A null or empty Id leaves the new package's Id as SoftPackage set it; any other
            // string must be a valid ObjectId or Parse throws.
            if (!string.IsNullOrEmpty(this.Id))
                pkg.Id = ObjectId.Parse(Id);
            return pkg;
        }
    }
}
