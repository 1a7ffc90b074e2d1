/*
 * Maps one row of the category_label table, keyed by Id, for the MySQL model layer;
 * QueryCategoryLabel selects rows by Type and Lang.
 */
using System;


using Mirorel.Enterprise.Data;
using Mirorel.Sql;


namespace Mirorel.Portals.Data.Sql.Model
{
    [Serializable]
    [ModelAttribute(Keys="Id", TableName="category_label")]
    public class CategoryLabel:MySqlModel<CategoryLabel>
    {


        /// <summary>
        /// The maintainer queries by this constant while ModelAttribute names the table separately,
        /// so a rename has to change both.
        /// </summary>
        public const string TableName = "category_label";

        public string Id
        {
            set;
            get;

        }


       



       

        public int Type
        {
            set;
            get;

        }


       



       

        public string Lang
        {
            set;
            get;

        }


       



       

        public string Name
        {
            set;
            get;

        }


       



       

        public int Sort
        {
            set;
            get;

        }


       



    }
}
