/*
 * Translates profile functions between the stored ProfileFunction, identified by an ObjectId, and
 * a transfer object carrying the id as text. Wrap and Unwrap move ten fields, including the
 * SerialNos, LanguageCodes and FunctionCodes arrays, without touching Id. The WithId variants call
 * them and add the id conversion. FromHttp and ArrayFromHttp deserialize from the request's
 * "parameters" entry.
 */
using System;
using System.Collections.Specialized;
using MongoDB.Bson;

using Mirorel.Enterprise;
using Mirorel.Portals.Data.NoSql;

namespace Mirorel.Portals.Data
{
    public class ProfileFunctionWrap
    {
        /// <summary>
        /// Text form of the ObjectId. It is null after plain Wrap or when the stored Id is
        /// ObjectId.Empty.
        /// </summary>
        public string Id { get; set; }

        public string Name { get; set; }

        public string[] SerialNos { get; set; }

        public string[] LanguageCodes { get; set; }

        public string[] FunctionCodes { get; set; }

        public string Description { get; set; }

        /// <summary>
        /// Nullable, so a missing flag can be told apart from 0.
        /// </summary>
        public int? EnableFlag { get; set; }

        public string Creator { get; set; }

        public DateTime? CreatedTime { get; set; }

        public string LastModifier { get; set; }

        public DateTime? LastModificationTime { get; set; }

        /// <summary>
        /// A null input gives null. Id is filled only by WrapWithId.
        /// </summary>
        public static ProfileFunctionWrap Wrap(ProfileFunction function)
        {
            if (function == null)
            {
                return null;
            }

            return new ProfileFunctionWrap
            {
                Name = function.Name,
                SerialNos = function.SerialNos,
                LanguageCodes = function.LanguageCodes,
                FunctionCodes = function.FunctionCodes,
                Description = function.Description,
                EnableFlag = function.EnableFlag,
                Creator = function.Creator,
                CreatedTime = function.CreatedTime,
                LastModifier = function.LastModifier,
                LastModificationTime = function.LastModificationTime
            };
        }

        public static ProfileFunctionWrap WrapWithId(ProfileFunction function)
        {
            var dto = Wrap(function);
            if (dto == null)
            {
                return null;
            }

            dto.Id = function.Id == ObjectId.Empty ? null : function.Id.ToString();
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

        /// <summary>
        /// Assigns all ten fields, so a null array or string here replaces the target's value.
        /// Creator and CreatedTime are overwritten like the rest.
        /// </summary>
        public void Unwrap(ProfileFunction function)
        {
            function.Name = this.Name;

            function.SerialNos = this.SerialNos;

            function.LanguageCodes = this.LanguageCodes;

            function.FunctionCodes = this.FunctionCodes;

            function.Description = this.Description;

            function.EnableFlag = this.EnableFlag;

            function.Creator = this.Creator;

            function.CreatedTime = this.CreatedTime;

            function.LastModifier = this.LastModifier;

            function.LastModificationTime = this.LastModificationTime;
            
        }

        public ProfileFunction UnwrapWithId()
        {
            ProfileFunction function = new ProfileFunction();
            this.Unwrap(function);
            // The id is parsed only when present. Text that is not a valid ObjectId makes
            // ObjectId.Parse throw.
            if (!string.IsNullOrEmpty(this.Id))
            {
                function.Id = ObjectId.Parse(this.Id);
            }

            return function;
        }
    }
}
