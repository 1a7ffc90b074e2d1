/*
 * Maps one row of the category_label_item table, keyed by Id, linking an item code to a category
 * label.
 */
using System;


using Mirorel.Enterprise.Data;
using Mirorel.Sql;


namespace Mirorel.Portals.Data.Sql.Model
{
    [Serializable]
    [ModelAttribute(Keys="Id", TableName="category_label_item")]
    public class CategoryLabelItem:MySqlModel<CategoryLabelItem>
    {


        public const string TableName = "category_label_item";

        public string Id
        {
            set;
            get;

        }


       



       

        /// <summary>
        /// Holds a CategoryLabel Id; QueryCategoryLabelItem selects items by this column.
        /// </summary>
        public string CategoryLabelId
        {
            set;
            get;

        }


       



       

        public string ItemCode
        {
            set;
            get;

        }


       



    }
}
