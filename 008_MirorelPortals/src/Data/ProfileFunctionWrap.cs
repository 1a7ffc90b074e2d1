using System;
using System.Collections.Specialized;
using MongoDB.Bson;

using Mirorel.Enterprise;
using Mirorel.Portals.Data.NoSql;

namespace Mirorel.Portals.Data
{
    public class ProfileFunctionWrap
    {
        public string Id { get; set; }

        public string Name { get; set; }

        public string[] SerialNos { get; set; }

        public string[] LanguageCodes { get; set; }

        public string[] FunctionCodes { get; set; }

        public string Description { get; set; }

        public int? EnableFlag { get; set; }

        public string Creator { get; set; }

        public DateTime? CreatedTime { get; set; }

        public string LastModifier { get; set; }

        public DateTime? LastModificationTime { get; set; }

        public static ProfileFunctionWrap Wrap(ProfileFunction package)
        {
            if (package == null)
            {
                return null;
            }

            return new ProfileFunctionWrap
            {
                Name = package.Name,
                SerialNos = package.SerialNos,
                LanguageCodes = package.LanguageCodes,
                FunctionCodes = package.FunctionCodes,
                Description = package.Description,
                EnableFlag = package.EnableFlag,
                Creator = package.Creator,
                CreatedTime = package.CreatedTime,
                LastModifier = package.LastModifier,
                LastModificationTime = package.LastModificationTime
            };
        }

        public static ProfileFunctionWrap WrapWithId(ProfileFunction package)
        {
            var dto = Wrap(package);
            if (dto == null)
            {
                return null;
            }

            dto.Id = package.Id == ObjectId.Empty ? null : package.Id.ToString();
            return dto;
        }

        public static ProfileFunctionWrap FromHttp(NameValueCollection data)
        {
            return HelperRoutines.DeserializeFromJSONEx<ProfileFunctionWrap>(data["parameters"]);
        }

       public static ProfileFunctionWrap[] ArrayFromHttp(NameValueCollection data)
        {
            return HelperRoutines.DeserializeFromJSONEx<ProfileFunctionWrap[]>(data["parameters"]);
        }

        public void Unwrap(ProfileFunction package)
        {
            package.Name = this.Name;

            package.SerialNos = this.SerialNos;

            package.LanguageCodes = this.LanguageCodes;

            package.FunctionCodes = this.FunctionCodes;

            package.Description = this.Description;

            package.EnableFlag = this.EnableFlag;

            package.Creator = this.Creator;

            package.CreatedTime = this.CreatedTime;

            package.LastModifier = this.LastModifier;

            package.LastModificationTime = this.LastModificationTime;
            
        }

        public ProfileFunction UnwrapWithId()
        {
            ProfileFunction package = new ProfileFunction();
            this.Unwrap(package);
            if (!string.IsNullOrEmpty(this.Id))
            {
                package.Id = ObjectId.Parse(this.Id);
            }

            return package;
        }
    }
}
