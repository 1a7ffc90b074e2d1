/*
 * Reads category labels and their items through the base GetRecords, converting each row with
 * ToMySqlModel. Filter text is built by string formatting, with backslashes and single quotes
 * removed from string values before they go inside quotes.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Mirorel.Portals.Data.Sql.Model;
using Mirorel.Enterprise.Data;
using Mirorel.Sql;
using System.Data;
using System.Data.Common;

namespace Mirorel.Portals.Data.Sql.Maintainer
{   
    public class CategoryLabelMaintainer: DataMaintainer, Mirorel.Sql.IDataMaintainer 
    {

        public CategoryLabelMaintainer(string accesserName) : base(accesserName) { }
        
         /// <summary>
         /// A null lang throws at Replace. Returns an empty array, never null, when nothing
         /// matches. For example, type 2 and lang "en" give " type = 2 and lang = 'en'".
         /// </summary>
         public Mirorel.Portals.Data.Sql.Model.CategoryLabel[] QueryCategoryLabel(int type, string lang)
        {
            var catergoryLabels = GetRecords<Mirorel.Portals.Data.Sql.Model.CategoryLabel>(row => row.ToMySqlModel<Mirorel.Portals.Data.Sql.Model.CategoryLabel>(), Mirorel.Portals.Data.Sql.Model.CategoryLabel.TableName, string.Format(" type = {0} and lang = '{1}'", type, lang.Replace("\\", "").Replace("'", "")));
            if (catergoryLabels == null || catergoryLabels.Count == 0)
            {
                return new Mirorel.Portals.Data.Sql.Model.CategoryLabel[0];
            }
            return catergoryLabels.ToArray();  
        }

      /// <summary>
      /// Returns null, not an empty array, when nothing matches. For example, ids "a" and "b" give
      /// " CategoryLabelId in ('a','b')". A null id becomes '' and an empty list gives in ('').
      /// </summary>
      public Mirorel.Portals.Data.Sql.Model.CategoryLabelItem[] QueryCategoryLabelItem(IEnumerable<string> categoryLabelIds)
        {
            var items = string.Concat("'", string.Join("','", categoryLabelIds.Select(id => id == null ? null : id.Replace("\\", "").Replace("'", ""))), "'");
            var cateLabelItems = GetRecords<Mirorel.Portals.Data.Sql.Model.CategoryLabelItem>(row => row.ToMySqlModel<Mirorel.Portals.Data.Sql.Model.CategoryLabelItem>(), Mirorel.Portals.Data.Sql.Model.CategoryLabelItem.TableName,string.Concat(" CategoryLabelId in (", items, ")"));
            if (cateLabelItems == null || cateLabelItems.Count == 0)
            {
                return null;
            }
            return cateLabelItems.ToArray();
        }

    }
}
