/*
 * Serves as a base for models that produce their own insert, update, delete and key-condition SQL
 * through a MySqlModelSerializer built for the concrete type. These models can also be rebuilt
 * from a name-value collection such as HTTP form data. Each subclass is expected to name itself as
 * TModel, because every SQL method casts this to TModel. FromHttp first reads a JSON payload under
 * the "parameters" key; when that key is absent or the payload fails to deserialize, it builds
 * JSON from keys that match TModel's public property names.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Collections.Specialized;
using System.Reflection;

namespace Mirorel.Enterprise.Data
{
    [Serializable]
    public abstract class MySqlModel<TModel> : IModel where TModel : MySqlModel<TModel>, new()
    {        
        protected MySqlModelSerializer<TModel> Serializer { get; set; }

        public MySqlModel()
        {         
            // Each instance gets its own serializer, created before any SQL method can run.
            Serializer = new MySqlModelSerializer<TModel>();
        }

        /// <summary>
        /// 主表显示列名，用于指示该表对外 UI 显示的内容
        /// </summary>
        [Newtonsoft.Json.JsonIgnore]
        public virtual String ShowColumn
        {
            get { return null; }
        }

        #region Implement IModel
        public virtual String ToInsertSQLString()
        {
            return Serializer.ToInsertSql((TModel)this);
        }
        public virtual String ToUpdateSQLString()
        {
            return Serializer.ToUpdateSql((TModel)this, true);
        }
        public virtual String ToDeleteSQLString()
        {
            return Serializer.ToDeleteSql((TModel)this);
        }
        public virtual String ToKeysConditionExpr()
        {
            return Serializer.ToKeysConditionExpr((TModel)this);
        }
        /// <summary>
        /// Permission hooks checked by MSSQLDataMaintainer's Add, Update and Delete helpers; the
        /// base allows every operation, and subclasses override them to veto.
        /// </summary>
        public virtual Boolean CanInsert()
        {
            return true;
        }
        public virtual Boolean CanUpdate()
        {
            return true;
        }
        public virtual Boolean CanDelete()
        {
            return true;
        }
        #endregion

        public static TModel FromHttp(NameValueCollection nameValue)
        {
            TModel retValue = FromParameters(nameValue);
            if (retValue == null)
                retValue = FromNameValue(nameValue);
            return retValue;
        }

        public static TModel[] FromHttpArray(NameValueCollection nameValue)
        {
            // Unlike FromParameters, this does not catch deserialization errors; a missing or
            // empty key returns null.
            String json = nameValue["parameters"];

            if (String.IsNullOrEmpty(json))
                return null;

            return HelperRoutines.DeserializeFromJSONEx<TModel[]>(json);
        }

        public static TModel FromParameters(NameValueCollection nameValue)
        {
            String json = nameValue["parameters"];

            if (String.IsNullOrEmpty(json))
                return default(TModel);

            TModel retValue = default(TModel);
            // Any exception from deserialization becomes null, so FromHttp can fall back to
            // FromNameValue.
            try
            {
                retValue = HelperRoutines.DeserializeFromJSONEx<TModel>(json);
            }
            catch
            {
                retValue = default(TModel);
            }
            return retValue;
        }

        public static TModel FromNameValue(NameValueCollection nameValue)
        {
            StringBuilder jsonBuilder = new StringBuilder();
            jsonBuilder.Append("{");

            foreach (PropertyInfo property in typeof(TModel).GetProperties())
            {
                // Only keys that match a public property name are read, and missing keys are
                // skipped. Every value is written as a JSON string, so Name=Ann and Age=5 give
                // {"Name":"Ann","Age":"5"}.
                String valueItem = nameValue[property.Name];

                if (valueItem != null)
                {
                    jsonBuilder.AppendFormat("\"{0}\":{1},", property.Name, Newtonsoft.Json.JsonConvert.ToString(valueItem));
                }
            }

            // A length above 1 means at least one property matched; the trailing comma is dropped
            // before the object is closed. With no match the result is null.
            if (jsonBuilder.Length > 1)
            {
                jsonBuilder.Remove(jsonBuilder.Length - 1, 1);
                jsonBuilder.Append("}");
                return HelperRoutines.DeserializeFromJSONEx<TModel>(jsonBuilder.ToString());
            }

            return default(TModel);
        }
    }
}
