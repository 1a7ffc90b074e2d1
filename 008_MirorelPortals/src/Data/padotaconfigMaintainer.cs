/*
 * Writes per-model OTA configuration documents in the padotaconfig collection of the Diagnosis
 * database, with model as the lookup key of every operation. AddOrUpdate upserts the allowota flag
 * and the whole settings array. AddOrUpdateSettings merges new settings into the stored ones by
 * name, RemoveSettings pulls named settings out, and Remove deletes by model. Each returns false
 * on empty input, and otherwise reports whether the driver result carries an error message.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Mirorel.NoSql;
using System.Linq.Expressions;
using MongoDB.Driver;
using MongoDB.Bson;
using MongoDB.Driver.Builders;

namespace Mirorel.Portals.Data
{
    public class padotaconfigMaintainer : MongoDataMaintainer<padotaconfig>
    {
        public padotaconfigMaintainer()
            : base("Diagnosis", "padotaconfig")
        {
        }
		
        public bool AddOrUpdate(padotaconfigModel data, bool ignoreNull = true)
        {
            if (data == null || String.IsNullOrEmpty(data.model))
            {
                return false;
            }
			var col = this.Collection;
			var query = MongoDB.Driver.Builders.Query.EQ("model", data.model);
			var update = Update.Set("model", data.model);
			// With ignoreNull true, a null allowota or settings leaves the stored value as it is;
			// with false, the null is written, clearing it.
			if (data.allowota != null || !ignoreNull) update = update.Set("allowota", data.allowota == null ? BsonNull.Value : BsonValue.Create( data.allowota));
			if (data.settings != null || !ignoreNull) update = update.SetWrapped<OTASetting[]>("settings" , data.settings);
			var result = col.Update( query , update, new MongoUpdateOptions() { Flags = UpdateFlags.Upsert });
            return !result.HasLastErrorMessage;
        }
		
        public bool AddOrUpdateSettings(string model, OTASetting[] settings)
        {
            if (String.IsNullOrEmpty(model)||settings==null||settings.Length==0)
            {
                return false;
            }
			var query = MongoDB.Driver.Builders.Query.EQ("model", model);
			// The stored document is read first because the merge happens in memory and the full
			// array is written back.
			var oldmodel = this.Collection.Find(query).FirstOrDefault();
			
			UpdateBuilder update=null;
			if (oldmodel==null||oldmodel.settings==null||oldmodel.settings.Length==0)
			{
				update = Update.SetWrapped<OTASetting[]>("settings", settings);
			}
			else
			{
				List<OTASetting> confs = new List<OTASetting>();
				confs.AddRange(oldmodel.settings);
				foreach (var item in settings)
				{
					if (item==null)
					{
						continue;
					}

					// Matching is by name. For old [A(valid=true, vals=v1), B] and new
					// [A(valid=false, vals=null), C], the result is [A(valid=false, vals=v1), B,
					// C].
					var conf = confs.Where(d => d.name == item.name).FirstOrDefault();
					if (conf==null)
					{
						confs.Add(item);
						continue;
					}

					// A null valid or vals on an incoming item keeps the stored value rather than
					// clearing it.
					if (item.valid!=null)
					{
						conf.valid = item.valid;
					}

					if (item.vals!=null)
					{
						conf.vals = item.vals;
					}
				}
				if (confs.Count>0)
				{
					update = Update.SetWrapped<OTASetting[]>("settings", confs.ToArray());
				}
			}
			if (update==null)
			{
				return false;
			}
			// Upsert, so the first settings of a model create its document.
			var result = this.Collection.Update(query, update, new MongoUpdateOptions() { Flags = UpdateFlags.Upsert });
			return !result.HasLastErrorMessage;
        }

        

        public bool RemoveSettings(string model, string[] settings)
        {
            if (String.IsNullOrEmpty(model) || settings == null || settings.Length == 0)
            {
                return false;
            }
			var query = MongoDB.Driver.Builders.Query.EQ("model", model);
			// Pulls every array element whose name is in the list, and Multi applies this to all
			// documents with this model.
			var update = Update.Pull("settings", Query.In("name", settings.ToBsonValueArray()));
			var result = this.Collection.Update(query, update, new MongoUpdateOptions() { Flags = UpdateFlags.Multi });
            return !result.HasLastErrorMessage;
        }

        public bool Remove(string model)
        {
            if (String.IsNullOrEmpty(model))
            {
                return false;
            }
            var query = MongoDB.Driver.Builders.Query.EQ("model", model);
            var result = this.Collection.Remove(query);
            return !result.HasLastErrorMessage;
        }
    }
}
